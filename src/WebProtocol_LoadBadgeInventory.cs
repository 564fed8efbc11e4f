/*
 * Reloads the whole badge inventory in two stages. Packet 168 returns the list of badge indexes,
 * then RecursiveRequest asks for their details with packet 169 in blocks of at most 100. Each
 * details reply adds badges to AccountInfo and triggers the next block, until every index has been
 * requested and Succeed is called. iStart and iEnd hold the current block window across these
 * async calls, so Reset must zero them before a new load.
 */
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_LoadBadgeInventory : WebProtocol
{
    /// <summary>
    /// Upper limit on the number of indexes sent in one packet 169 request.
    /// </summary>
    const int RequestBlockSize = 100;

    List<string> ItemUIdList = new List<string>();

    int iStart = 0;
    int iEnd = 0;

    int iItemInvenCnt = 0;
    int iReqItemInvenCnt = 0;

    protected override void Reset()
    {
        base.Reset();

        ItemUIdList.Clear();
        iStart = 0;
        iEnd = 0;
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed)) return false;

        List<WebProtocol.Parameter> lst = new List<WebProtocol.Parameter>();
        lst.Add(new WebProtocol.Parameter("packet_type", "168"));
        StartCoroutine(httpPost(lst, Ack_LoadBadgeInventoryList));

        return true;
    }

    void Ack_LoadBadgeInventoryList(bool bError, string result)
    {
        base.Ack(bError, result);

        if (ErrorCode != 0)
            return;

        // Local badges are cleared before any details arrive and are refilled block by block.
        Singleton<AccountInfo>.instance.DeleteAllBadge();

        JSONNode badges = JsonData_Ack["badge_list"];

        iItemInvenCnt = badges.Count;
        ItemUIdList.Clear();
        for (int i = 0; i < badges.Count; ++i)
        {
            JSONNode data = badges[i];
            ItemUIdList.Add(data["badge_index"].Value);
        }

        // An empty list ends here at once: with 0 badges, the first block has iStart 0 ≥ 0, so
        // Succeed runs.
        if (RecursiveRequest() == false)
        {
            ItemUIdList.Clear();
            Succeed(result);
        }
    }

    /// <summary>
    /// Advances the window and posts the next block, returning false once all indexes have been
    /// sent. For example, 250 badges give windows 0–100, 100–200 and 200–250, then iStart 250 ends
    /// the chain.
    /// </summary>
    bool RecursiveRequest()
    {
        iStart = iEnd;
        iEnd = iStart + RequestBlockSize;

        if (iStart >= iItemInvenCnt)
        {
            // 끝
            return false;
        }

        if (iEnd > iItemInvenCnt)
            iEnd = iItemInvenCnt;

        List<WebProtocol.Parameter> lst = new List<WebProtocol.Parameter>();
        lst.Add(new WebProtocol.Parameter("packet_type", "169"));
        iReqItemInvenCnt = 0;
        // Parameter names restart at index1 for every block, for example index1 to index50 for a
        // 50-badge block.
        int tmp = 1;
        for (int i = iStart; i < iEnd; ++i)
        {
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat("index{0}", tmp++);
            lst.Add(new WebProtocol.Parameter(Utility.Game.stringBuilder.ToString(), ItemUIdList[i]));
            ++iReqItemInvenCnt;
        }
        // The shared builder is cleared after use so its next user starts empty.
        Utility.Game.stringBuilder.Length = 0;

        StartCoroutine(httpPost(lst, Ack_LoadBadgeInventoryInfo));

        return true;
    }

    void Ack_LoadBadgeInventoryInfo(bool bError, string result)
    {
        base.Ack(bError, result);

        if (ErrorCode != 0)
            return;

        JSONNode badges = JsonData_Ack["badge_list"];

        for (int i = 0; i < badges.Count; ++i)
        {
            JSONNode data = badges[i];

            BadgeInfo badge = new BadgeInfo();

            if (badge != null)
            {
                badge.SetProperty(data);
                badge.SetEquipSlot(data["badge_type"].AsInt);
                badge.SetOptionList(data);
                Singleton<AccountInfo>.instance.AddBadge(badge);
            }
        }

        // 받아온 아이템 수와 원래 가지고 있는 아이템수가 다르면 패킷을 잘못 만든것입니다
        if (iReqItemInvenCnt != badges.Count)
        {
            // On a count mismatch the chain stops here, and no further blocks are requested.
            Failed(result);
        }
        else if (RecursiveRequest() == false)
        {
            ItemUIdList.Clear();
            Succeed(result);
        }
    }
}
