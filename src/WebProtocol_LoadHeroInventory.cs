/*
 * Reloads the account's hero inventory in two stages. Request posts packet 141, whose reply lists
 * hero ids. Ack_LoadHeroInventoryList clears every hero from AccountInfo, stores the ids in
 * HeroUIdList and fails when the list is empty. RecursiveRequest then posts packet 142 for up to
 * RequestBlockSize ids at a time. Ack_LoadHeroInventoryInfo turns each returned entry into a
 * HeroInfo added to AccountInfo before requesting the next block. The chain fails when a block
 * returns a different number of heroes than were asked for, and succeeds when no block remains.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class WebProtocol_LoadHeroInventory : WebProtocol
{	//141

    private const int RequestBlockSize = 100;
    private int iStart;
    private int iEnd;
    /// <summary>
    /// Number of hero ids in the 141 reply. Every block window stops at this count.
    /// </summary>
    private int iHeroInvenCnt;
    /// <summary>
    /// Number of ids sent in the current 142 block, later compared with the number of entries
    /// returned.
    /// </summary>
    private int iReqHeroInvenCnt;

    private List<string> HeroUIdList = new List<string>();

	public WebProtocol_LoadHeroInventory()
    {
    }


    protected override void Reset()
    {
        base.Reset();
        HeroUIdList.Clear();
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
            "141"));

        StartCoroutine(httpPost(parameters, Ack_LoadHeroInventoryList));

        return true;
    } // Request

    private void Ack_LoadHeroInventoryList(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
            return;

        // Existing heroes are cleared before any details arrive, so the inventory is rebuilt only
        // from the blocks that follow.
        Singleton<AccountInfo>.instance.DeleteAllHero();

        JSONNode jsonArray = JsonData_Ack["hero_list"];
        iHeroInvenCnt = jsonArray.Count;
        HeroUIdList.Clear();
        for (int i = 0; i < jsonArray.Count; i++)
        {
            JSONNode data = jsonArray[i];
            HeroUIdList.Add(data["hero_seq"].Value);
        }

        // An empty hero list is treated as failure, and no 142 block is sent.
        if (HeroUIdList.Count == 0)
        {
            Failed(result);
        }
        else
        {
            if (!RecursiveRequest())
            {
                HeroUIdList.Clear();
                Succeed(result);
            }
        }
        
    }

    private bool RecursiveRequest()
    {
        // Example with 250 heroes: the blocks are [0,100), [100,200) and [200,250). The fourth
        // call sees iStart at 250 and returns false.
        iStart = iEnd;
        iEnd = iStart + RequestBlockSize;

        if (iStart >= iHeroInvenCnt)
            return false;

        if (iEnd > iHeroInvenCnt)
            iEnd = iHeroInvenCnt;

        List<Parameter> parameters = new List<Parameter>();
        parameters.Add(new Parameter("packet_type",
            "142"));

        iReqHeroInvenCnt = 0;

        int j = 1;
        for (int i = iStart; i < iEnd; ++i)
        {
            string key = "hero" + j;
            j++;

            parameters.Add(new Parameter(key,
                HeroUIdList[i]));
            iReqHeroInvenCnt++;

        }

        StartCoroutine(httpPost(parameters, Ack_LoadHeroInventoryInfo));

        return true;
    }

    private void Ack_LoadHeroInventoryInfo(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
            return;
        JSONNode jsonArray = JsonData_Ack["load_hero_inventory"];
        for (int i = 0; i < jsonArray.Count; i++)
        {
            JSONNode data = jsonArray[i];
            HeroInfo tmpMyHero = new HeroInfo();
            tmpMyHero.UID = data["hero_seq"].Value;
            // Every loaded hero gets the current account's UID as its owner.
            tmpMyHero.OwnerAccountID = Singleton<AccountInfo>.instance.Account.UID;
            tmpMyHero.ResID = data["hero_index"].AsInt;
            tmpMyHero.Type = data["type"].Value;
            tmpMyHero.Level = data["level"].AsFloat;
            tmpMyHero.Grade = data["grade"].AsFloat;
            tmpMyHero.Enchant = data["enchant"].AsFloat;
            tmpMyHero.EnchantPoint = data["enchant_point"].AsInt;
            tmpMyHero.EnchantScore = data["reinforce_count"].AsInt;
            tmpMyHero.Exp = data["exp"].AsFloat;
            tmpMyHero.Transcend = data["transcend"].AsFloat;
            tmpMyHero.WeaponID = data["weapon_seq"].Value;
            tmpMyHero.ArmorID = data["armor_seq"].Value;
            tmpMyHero.AccessoryID = data["accessory_seq"].Value;
            tmpMyHero.MakeTime = data["make_time"].Value;
            tmpMyHero.TreeSkillIndex = data["skill_index"].AsFloat;
            tmpMyHero.TreeSkillPoint = data["skill_point"].AsInt;

            tmpMyHero.TreeSkillIndex_Raid = data["skill_index_2"].AsFloat;
            tmpMyHero.TreeSkillPoint_Raid = data["skill_point_2"].AsInt;
            tmpMyHero.RebirthCount = data["rebirth_count"].AsInt;
            tmpMyHero.MedicineUseAtk = data["medicine_attack_use"].AsFloat;
            tmpMyHero.MedicineUseDef = data["medicine_defense_use"].AsFloat;
            tmpMyHero.MedicineUseHp = data["medicine_hp_use"].AsFloat;
            tmpMyHero.SetExtraInfo(data);

            tmpMyHero.SetImmortalChangeCoolTimeDay(data["immortal_change_time"].Value);   // 불사조 전환 버튼 활성화에 필요한 시간

            Singleton<AccountInfo>.instance.AddHero(tmpMyHero);
        }

        // A reply holding fewer or more entries than iReqHeroInvenCnt fails the load, but the
        // heroes already parsed from that block stay added.
        if (iReqHeroInvenCnt != jsonArray.Count)
            Failed(result);
        else
        {
            // HeroUIdList is emptied only after the last block, because RecursiveRequest still
            // reads it between blocks.
            if (!RecursiveRequest())
            {
                HeroUIdList.Clear();
                Succeed(result);
            }
        }
    }
}
