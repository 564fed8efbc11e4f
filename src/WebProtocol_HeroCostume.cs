/*
 * Handles three costume requests over packet 176, chosen by reqType: fetching the costume list,
 * equipping a costume on a hero, and unequipping one. The list reply replaces every costume in
 * AccountInfo. The equip and unequip replies find the hero by its sequence in AccountInfo.heroes
 * and rewrite its resource and costume IDs from the reply. Request identifiers and reply values
 * are held only as AES-encrypted strings and are decrypted on every property read.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_HeroCostume : WebProtocol
{
    public enum EReqType
    {
        Req_None        = 0,
        Req_CostumeInfo,
        Req_Equip,
        Req_UnEquip,
    }

    public enum FailedReason
    {
        None = 0,
        Failed_NotValid_Costume,
        Failed_NotValid_Hero,
        Failed_NotEquip,
    }
    
    private FailedReason Reason;
    
    public EReqType reqType;    
    /// <summary>
    /// This field and the four like it below are filled by their setters, which encrypt
    /// value.ToString(), so assigning null throws. Every read decrypts the stored string again.
    /// </summary>
    private string encrypted_HeroSeq;
    public string HeroSeq
    {
    	get { return Utility.AES.AESDecrypt128(encrypted_HeroSeq); }
    	set
    	{
    		encrypted_HeroSeq = Utility.AES.AESEncrypt128(value.ToString());
    	}
    }
    
    private string encrypted_CostumeSeq;	
	public string CostumeSeq
    {
    	get { return Utility.AES.AESDecrypt128(encrypted_CostumeSeq); }
    	set
    	{
    		encrypted_CostumeSeq = Utility.AES.AESEncrypt128(value.ToString());
    	}
    }
    
    private string encrypted_ackHeroSeq;
    public string ackHeroSeq
    {
    	get { return Utility.AES.AESDecrypt128(encrypted_ackHeroSeq); }
    	set
    	{
    		encrypted_ackHeroSeq = Utility.AES.AESEncrypt128(value.ToString());
    	}
    }
    
    private string encrypted_ackHeroIndex;
    public int ackHeroIndex
    {
    	get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_ackHeroIndex)); }
    	set
    	{
    		encrypted_ackHeroIndex = Utility.AES.AESEncrypt128(value.ToString());
    	}
    }

    
    private string encrypted_ackCostumeSeq;
    public string ackCostumeSeq
    {
    	get { return Utility.AES.AESDecrypt128(encrypted_ackCostumeSeq); }
    	set
    	{
    		encrypted_ackCostumeSeq = Utility.AES.AESEncrypt128(value.ToString());
    	}
    }

	protected override void Reset ()
	{
		base.Reset ();
		
	}
	protected override void Completed (bool bError, string result)
	{
		base.Completed (bError, result);
	}

	protected override int Ack (bool bError, string result)
     {
        if (bError)
        {
            ErrorCode = ErrorCode_CannotConnect;
            Failed (result);
            return ErrorCode_CannotConnect;
        }

        ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);

        switch (ErrorCode) 
        {
        case    0:  Reason    = FailedReason.None;					break;
        case 1282:  Reason    = FailedReason.Failed_NotValid_Costume;	break;
        case  992:  Reason    = FailedReason.Failed_NotValid_Hero;	break;
        case 1283:  Reason    = FailedReason.Failed_NotEquip;			break;
        // Listed codes set Reason and reach the final return with ErrorCode, which is nonzero for
        // the three failure cases. Only unlisted codes also call Failed.
        default:    Failed(ErrorCode.ToString());           return ErrorCode;
        }
		
        return ErrorCode;
    }



	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if(!base.Request(InOnSucceed, InOnFailed))
			return false;
		
		List<WebProtocol.Parameter>	paramList = new List<WebProtocol.Parameter>();
		paramList.Add(new WebProtocol.Parameter("packet_type", "176"));
		// type carries the enum's integer: 1 for the list, 2 for equip and 3 for unequip. Req_None
		// (0) matches no case, so no post starts, yet Request returns true.
		paramList.Add(new WebProtocol.Parameter("type", ((int)reqType).ToString()));
		
		switch(reqType)
		{
		case EReqType.Req_CostumeInfo:	
			StartCoroutine(httpPost(paramList, Ack_CostumeInfo));
			break;
			
		case EReqType.Req_Equip:
			paramList.Add(new WebProtocol.Parameter("hero_seq", HeroSeq));
			paramList.Add(new WebProtocol.Parameter("costume_seq", CostumeSeq));
			
			StartCoroutine(httpPost(paramList, Ack_CostumeEquip));
			break;
			
		case EReqType.Req_UnEquip:
			paramList.Add(new WebProtocol.Parameter("hero_seq", HeroSeq));
			StartCoroutine(httpPost(paramList, Ack_CostumeUnEquip));
			break;
		}
		
		return true;	
	}
	
	
	// 의상 정보 요청 응답
	void Ack_CostumeInfo(bool bError, string result)
	{
		base.Ack (bError, result);
		// Errors still end in Succeed and leave the stored costumes untouched.
		if (ErrorCode != 0)
		{
			Succeed (result);
			return;
		}
		
		// 의상리스트 갱신
        Singleton<AccountInfo>.instance.ClearAllCostume();
		
		SimpleJSON.JSONNode costumes = JsonData_Ack["costume_list"];
		for (int i = 0; i < costumes.Count; i++)
		{
			CostumeInfo costume = new CostumeInfo();

			SimpleJSON.JSONNode costumeNode = costumes[i];
			costume.UID = costumeNode["etc_item_seq"].Value;
			costume.CostumeID = costumeNode["etc_item_index"].AsInt;
			
      		Singleton<AccountInfo>.instance.AddCostume(costume);
		}
		
		Succeed (result);
	}
	
	
	// 의상 장착 응답
	void Ack_CostumeEquip(bool bError, string result)
	{
		base.Ack (bError, result);
		
		if (ErrorCode != 0)
		{
			Succeed (result);
			return;
		}
		
		ackHeroSeq = JsonData_Ack["hero_seq"].Value;
		// The reply's hero_index becomes both the hero's ResID and its CostumeID.
		ackHeroIndex = JsonData_Ack["hero_index"].AsInt;
		
		// The loop scans for a key equal to the reply's hero_seq and stops at the first match. If
		// no key matches, no hero changes and Succeed still runs.
		foreach(KeyValuePair<string, HeroInfo> p in Singleton<AccountInfo>.instance.heroes)
		{
			if (p.Key.Equals(ackHeroSeq))
			{
				HeroInfo hero = p.Value;
				if (hero != null)
				{
					hero.ResID = ackHeroIndex;
					hero.CostumeID = ackHeroIndex;
				}
				break;
			}
		}

		Succeed (result);
	}
	
	
	// 의상 해제 응답
	void Ack_CostumeUnEquip(bool bError, string result)
	{
		base.Ack (bError, result);
		
		if (ErrorCode != 0)
		{
			Succeed (result);
			return;
		}
		
		ackHeroSeq = JsonData_Ack["hero_seq"].Value;
		ackHeroIndex = JsonData_Ack["hero_index"].AsInt;
		
		foreach(KeyValuePair<string, HeroInfo> p in Singleton<AccountInfo>.instance.heroes)
		{
			if (p.Key.Equals(ackHeroSeq))
			{
				HeroInfo hero = p.Value;
				if (hero != null)
				{
					// As in equip, ResID is taken from the reply's hero_index.
					hero.ResID = ackHeroIndex;
					hero.CostumeID = 0;	// 해제는 0
				}
				break;
			}
		}
		
		Succeed (result);
	}
}
