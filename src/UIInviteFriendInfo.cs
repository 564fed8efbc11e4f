/*
 * Shows one invitable friend's photo and name in the invite list and sends an invite when its
 * button is pressed. SetData stores the list index and reads the friend from FacebookHandler's
 * invitable friends. The click handler later sends the message for that same index, so SetData
 * must run before any click.
 */
using UnityEngine;
public class UIInviteFriendInfo : MonoBehaviour
{
    int index;

    UIDownloadTexture   Profile_Photo;
    UILabel             LbName;

    UILabel             LbButtonText;
    UIButton            InviteButton;

    FriendMng_InviteUI InviteUI;

    private void Awake()
    {
        Profile_Photo   = transform.FindChild("SP_FriendPhoto").GetComponent<UIDownloadTexture>();
        LbName          = transform.FindChild("LBFriendName").GetComponent<UILabel>();
        InviteButton    = transform.FindChild("BT_InviteFriend").GetComponent<UIButton>();
        LbButtonText    = InviteButton.transform.FindChild("Label").GetComponent<UILabel>();

    }

    public void InitUI( FriendMng_InviteUI InInviteUI )
    {
        InviteUI = InInviteUI;
    }

    /// <summary>
    /// InIndex must be a valid position in FBInvitableFriends, or the list indexer throws.
    /// </summary>
    public void SetData( int InIndex )
    {
        index = InIndex;

        FBFriend fbFriend = Singleton<FacebookHandler>.instance.FBInvitableFriends[index];

        Profile_Photo.enabled   = true;
        LbName.text             = fbFriend.nickname;
        // Clearing the texture before assigning the new url removes any image the row still holds
        // from a previous friend.
        Profile_Photo.mainTexture = null;
        Profile_Photo.url = fbFriend.profileImageUrl;
    }

    public void OnClickInviteFriend()
    {
        // At a count of 30 or more only a confirm box is shown and no invite is sent; at 29 the
        // invite still goes through.
        if (Singleton<AccountInfo>.instance.Account.InviteFriendCount >= 30)
        {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("KakaoInviteOverCount"), null, null, null, null);
            return;            
        }
        else
        {
            Singleton<FacebookHandler>.instance.CallFriendMessage(index);
        }
    }
}
