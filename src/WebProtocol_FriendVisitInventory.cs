/*
 * Asks the server for a friend's hero inventory, hands each returned hero to the friend hero
 * popup, then opens that popup. Request posts the friend sequence set through friendSeq with
 * packet type 91, and AckVisitHeroInfo runs when the coroutine finishes. AckVisitHeroInfo returns
 * early on any nonzero ErrorCode left by Ack. In that case the popup is neither filled nor opened,
 * and Succeed is not called.
 */
using SimpleJSON;
using System.Collections.Generic;

///
/// 친구 자료실 인벤토리 조회
public class WebProtocol_FriendVisitInventory : WebProtocol
{
    /// <summary>
    /// Set only through friendSeq. It is sent with the request and passed to the popup when it
    /// opens.
    /// </summary>
    string FriendSeq;

    ///
    /// 친구연동 ID
    public string friendSeq
    { set { FriendSeq = value; } }

    protected override void Reset()
    {
        base.Reset();
    }
    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (base.Request(InOnSucceed, InOnFailed) == false)
            return false;

        List<Parameter> param = new List<Parameter>();
        param.Add(new Parameter("friend_seq", FriendSeq));
        param.Add(new Parameter("packet_type", "91"));             /// 프로토콜별로 바뀜.

        StartCoroutine(httpPost(param, AckVisitHeroInfo));
        return true;
    }
    void AckVisitHeroInfo(bool bError, string result)
    {
        Ack(bError, result);
        if (ErrorCode != 0)
            return;

        // Each inven_info entry becomes one HeroInfo. An empty array adds no heroes, but the popup
        // still opens.
        var iData = JsonData_Ack["inven_info"];
        for (int i = 0; i < iData.Count; ++i)
        {
            JSONNode node = iData[i];

            HeroInfo hInfo = new HeroInfo();
            {
                hInfo.UID = node["hero_seq"].Value;
                hInfo.ResID = node["hero_index"].AsInt;
                hInfo.Type = node["type"].Value;
                hInfo.Level = node["level"].AsFloat;
                hInfo.Grade = node["grade"].AsFloat;
                hInfo.Enchant = node["enchant"].AsFloat;
                hInfo.Transcend = node["transcend"].AsFloat;
                // The inventory reply has no equipment or creation time, so these fields are
                // blanked and the extra info is cleared. WebProtocol_FriendVisitViewItem fills the
                // equipment fields for a single hero.
                hInfo.WeaponID = string.Empty;
                hInfo.ArmorID = string.Empty;
                hInfo.AccessoryID = string.Empty;
                hInfo.MakeTime = string.Empty;
                hInfo.ClearExtraInfo();
            }

            // Heroes are appended in reply order. Nothing here clears the popup's list first.
            Singleton_PrefabUI<PopupUI_FriendHeroView>.instance.AddHeroInfo(hInfo);
        }

        // Opens only after every hero has been added, in Friends mode, keyed by the same friend
        // sequence.
        Singleton_PrefabUI<PopupUI_FriendHeroView>.instance.OpenWindow(PopupUI_FriendHeroView.UIType.Friends, FriendSeq);

        Succeed(result);
    }
}
