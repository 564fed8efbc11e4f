/*
 * Reloads the account's equipment inventory in two stages: packet 143 lists item ids, then packet
 * 144 fetches their details in blocks of RequestBlockSize. Ack_LoadItemInventoryList clears all
 * equipment in AccountInfo and stores the ids. Each block reply builds EquipmentInfo objects from
 * the JSON and adds them before RecursiveRequest moves the window on. A block whose entry count
 * differs from the number of ids sent fails the load; otherwise the chain succeeds once the window
 * passes the end of the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class WebProtocol_LoadItemInventory : WebProtocol
{	//143

    private const int RequestBlockSize = 100;
    private int iStart;
    private int iEnd;
    private int iItemInvenCnt;
    private int iReqItemInvenCnt;

    private List<string> ItemUIdList = new List<string>();

	public WebProtocol_LoadItemInventory()
    {
    }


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
        if (base.Request(InOnSucceed, InOnFailed) == false)
            return false;

        List<Parameter> parameters = new List<Parameter>();
        parameters.Add(new Parameter("packet_type",
            "143"));

        StartCoroutine(httpPost(parameters, Ack_LoadItemInventoryList));

        return true;
    }

    private void Ack_LoadItemInventoryList(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
            return;

        Singleton<AccountInfo>.instance.DeleteAllEquipment();

        JSONNode jsonArray = JsonData_Ack["item_list"];
        // iItemInvenCnt bounds every later window. An empty list makes the first RecursiveRequest
        // return false, so the load succeeds with no items.
        iItemInvenCnt = jsonArray.Count;
        ItemUIdList.Clear();
        for (int i = 0; i < jsonArray.Count; i++)
        {
            JSONNode data = jsonArray[i];
            ItemUIdList.Add(data["item_seq"].Value);
        }

        if (!RecursiveRequest())
        {
            ItemUIdList.Clear();
            Succeed(result);
        }
    }

    private bool RecursiveRequest()
    {
        // Example with 130 items: the windows [0,100) and [100,130) are sent, then iStart at 130
        // ends the chain.
        iStart = iEnd;
        iEnd = iStart + RequestBlockSize;

        if (iStart >= iItemInvenCnt)
            return false;

        if (iEnd > iItemInvenCnt)
            iEnd = iItemInvenCnt;

        List<Parameter> parameters = new List<Parameter>();
        parameters.Add(new Parameter("packet_type",
            "144"));

        iReqItemInvenCnt = 0;

        int j = 1;
        for (int i = iStart; i < iEnd; ++i)
        {
            string key = "item" + j;
            j++;

            parameters.Add(new Parameter(key,
                ItemUIdList[i]));
            iReqItemInvenCnt++;

        }

        StartCoroutine(httpPost(parameters, Ack_LoadItemInventoryInfo));

        return true;
    }

    private void Ack_LoadItemInventoryInfo(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
            return;

        JSONNode jsonArray = JsonData_Ack["load_item_inventory"];

        for (int i = 0; i < jsonArray.Count; i++)
        {
            JSONNode data = jsonArray[i];
            EquipmentInfo tmpEquipment = new EquipmentInfo();
            if (tmpEquipment != null)
            {
                // SetProperty and SetOptionList both read the fields of one entry from the same
                // JSON node.
                tmpEquipment.SetProperty(data);
                tmpEquipment.SetOptionList(data);
                Singleton<AccountInfo>.instance.AddEquipment(tmpEquipment);
            }
        }

        // The entry count is checked only after the whole block was added, so a mismatch fails
        // with those items kept.
        if (iReqItemInvenCnt != jsonArray.Count)
            Failed(result);
        else
        {
            if (!RecursiveRequest())
            {
                ItemUIdList.Clear();
                Succeed(result);
            }
        }
    }
}
