/*
 * Refreshes friend data in two steps. Request points KakaoHandler at this object and asks it for
 * friends. When KakaoResult_FriendsInfo is then called with true, it posts packet type 87 listing
 * every key of FacebookHandler.FBAppFriends; with false it only closes the waiting indicator.
 */
using System.Collections.Generic;

public class WebProtocol_RefreshFacebookFriends : WebProtocol
{
	public WebProtocol_RefreshFacebookFriends()
		: base()
	{
	}

	protected override void Reset()
	{
		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}

	public void KakaoResult_FriendsInfo(bool bResult)
	{
		if (bResult)
		{
			List<Parameter> list = new List<Parameter>();
			list.Add(new Parameter("packet_type", 87.ToString()));
			List<string> list2 = new List<string>();
			foreach (KeyValuePair<string, FBFriend> fBAppFriend in Singleton<FacebookHandler>.instance.FBAppFriends)
			{
				list2.Add(fBAppFriend.Key);
			}
			for (int i = 0; i < list2.Count; i++)
			{
				// Keys are numbered from one, so three friends are sent as friend1, friend2 and
				// friend3.
				string key = "friend" + (i + 1);
				list.Add(new Parameter(key, list2[i]));
			}
			list2.Clear();
			StartCoroutine(httpPost(list, AckFriendGetInfo));
		}
		else
		{
			Singleton_PrefabUI<WaitingIndicator>.instance.Close();
		}
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		Singleton<KakaoHandler>.instance.target = base.gameObject;
		Singleton<KakaoHandler>.instance.Request_Friends();
		return true;
	}

	/// <summary>
	/// Succeed is called whether or not Ack reports an error.
	/// </summary>
	private void AckFriendGetInfo(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			Succeed(result);
			return;
		}
		Succeed(result);
	}
}
