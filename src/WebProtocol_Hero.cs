/*
 * Two request objects that change a hero's medicine state on the server and copy the reply into
 * the AccountInfo singleton. Each one builds a form with packet_type and hero_seq in Request,
 * posts it through a coroutine, and its ack handler first runs Ack. Ack turns the raw reply into
 * ErrorCode, JsonData_Ack and a FailedReason. Known refusal codes become
 * ErrorCode_HandledException so that Completed can show a specific localized popup, and other
 * non-zero codes go to Failed. Only a zero error code lets the handler write the returned counts
 * into the account and the hero.
 */
using UnityEngine;
using System.Collections.Generic;

/* 용병 약초 흡수*/
public class WebProtocol_MedicineDivideHero : WebProtocol
{
	/// <summary>
	/// Refusal causes that Ack can record for this request; None covers both success and any code
	/// Ack does not map.
	/// </summary>
	private enum FailedReason
	{
		None,
		NoTranscend2nd,
		HeroHasItems,
		HeroIsLeader,
		HeroIsInParty,
	}

	private FailedReason Reason;
	
	private string HeroUID;
	/// <summary>
	/// Amounts gained for attack, defense and HP, in that index order. Reset does not clear it, so
	/// it keeps its values between requests.
	/// </summary>
	private byte[] AcquiredMedicineCnt = new byte[3];
	
	public WebProtocol_MedicineDivideHero() {}
	
	public string heroUID { get { return HeroUID; } set { HeroUID = value; } }
	/// <summary>
	/// Returns the array itself, so a caller holding it sees later writes from
	/// AckMedicineDivideHero.
	/// </summary>
	public byte[] AddMedicineCnt{
		get{return AcquiredMedicineCnt;}
	}

	protected override void Reset()
	{
		base.Reset();
	}
	/// <summary>
	/// Reason is cleared first so a refusal from an earlier call cannot trigger a popup. A
	/// transport error returns ErrorCode_CannotConnect before any JSON is parsed.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		Reason = FailedReason.None;
		if (bError) 
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}
		
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);
		// Mapped codes fall through to the rewrite below. For example, 1063 sets NoTranscend2nd
		// and is returned as ErrorCode_HandledException, while an unlisted code such as 999 goes
		// straight to Failed and is returned unchanged.
		switch(ErrorCode)
		{
		case ErrorCode_NoError: Reason = FailedReason.None; break;
		case 1021: Reason = FailedReason.HeroIsInParty; break;
		case 1022: Reason = FailedReason.HeroIsLeader; break;
		case 1063: Reason = FailedReason.NoTranscend2nd; break;
		case 1064: Reason = FailedReason.HeroHasItems; break;
		default:
			Failed(ErrorCode.ToString());
            return ErrorCode;
		}
		if (ErrorCode != ErrorCode_NoError)
			ErrorCode = ErrorCode_HandledException;
		
		return ErrorCode;
	}
	protected override void Completed(bool bError, string result)
	{
		base.Completed (bError, result);
		// Runs after base.Completed. With Reason None it shows nothing here, so connection errors
		// and unmapped codes get no popup from this method.
		switch(Reason)
		{
		case FailedReason.HeroHasItems:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("DestroyTargetHaveItem"), null,null,null,null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.HeroIsInParty:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCantDivideInParty"), null,null,null,null, TextAlignment.Center,"Sound_Ui_lobby_button_click");
			break;
		case FailedReason.HeroIsLeader:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCantDivideShared"), null,null,null,null, TextAlignment.Center,"Sound_Ui_lobby_button_click");
			break;
		case FailedReason.NoTranscend2nd:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyNoTranscend2ndHero"), null,null,null,null, TextAlignment.Center,"Sound_Ui_lobby_button_click");
			break;
		}
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed)) 
			return false;
		
		var listFields = new List<Parameter>(4);
		
		listFields.Add(new Parameter("packet_type", "158"));
		listFields.Add(new Parameter("hero_seq", HeroUID));
		// AckMedicineDivideHero handles the reply later, so returning true only means the post was
		// started.
		StartCoroutine(httpPost(listFields, AckMedicineDivideHero));
		
		return true;
	}
	void AckMedicineDivideHero(bool bError, string result)
	{
		Ack(bError, result);
		// Any non-zero code leaves account data untouched and ends the request through Succeed
		// with the raw reply.
		if (ErrorCode != ErrorCode_NoError) 
		{
			Succeed( result );
			return;
		}
		// The totals and gain counts are written only if the hero named by remove_hero_seq was
		// deleted locally. Otherwise AddMedicineCnt keeps its previous contents.
		if(Singleton<AccountInfo>.instance.DeleteHero(JsonData_Ack["remove_hero_seq"].Value))
		{
			// These replace the account totals with the server's values instead of adding to them.
			Singleton<AccountInfo>.instance.Account.MedicineAtkCount = JsonData_Ack["medicine_attack_added"].AsFloat;
			Singleton<AccountInfo>.instance.Account.MedicineDefCount = JsonData_Ack["medicine_defense_added"].AsFloat;
			Singleton<AccountInfo>.instance.Account.MedicineHPCount = JsonData_Ack["medicine_hp_added"].AsFloat;
			// The byte cast keeps only the low eight bits, so a reply of 300 would be stored as
			// 44.
			AddMedicineCnt[0] = (byte)JsonData_Ack["medicine_attack"].AsInt;
			AddMedicineCnt[1] = (byte)JsonData_Ack["medicine_defense"].AsInt;
			AddMedicineCnt[2] = (byte)JsonData_Ack["medicine_hp"].AsInt;
		}
		Succeed( result );
	}
}
/* 약초 사용*/
public class WebProtocol_MedicineUse : WebProtocol
{
	private enum FailedReason
	{
		None,
		NoHasMedicine,
		AlreadyMaxUseMedicine
	}

	private FailedReason Reason;

	private string HeroUID;
	/// <summary>
	/// Request sends this as its integer value, and on success it is replaced by the medicine_type
	/// that the server echoes back.
	/// </summary>
	public HeroInfo.EMedicineType eUseType;
	
	public WebProtocol_MedicineUse() {}
	
	public string heroUID { get { return HeroUID; } set { HeroUID = value; } }
	
	/// <summary>
	/// Codes 1067 and 1069 become handled refusals with a popup reason. Any other non-zero code is
	/// reported through Failed and returned unchanged.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		Reason = FailedReason.None;
		if (bError) 
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}
		
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);
		switch(ErrorCode)
		{
		case ErrorCode_NoError: Reason = FailedReason.None; break;
		case 1069: Reason = FailedReason.AlreadyMaxUseMedicine; break;
		case 1067: Reason = FailedReason.NoHasMedicine; break;
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}
		if (ErrorCode != ErrorCode_NoError)
			ErrorCode = ErrorCode_HandledException;
		
		return ErrorCode;
	}
	protected override void Completed(bool bError, string result)
	{
		base.Completed (bError, result);
		switch(Reason)
		{
		case FailedReason.NoHasMedicine:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNotHasMedicine"), null,null,null,null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.AlreadyMaxUseMedicine:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorAlreadyMaxUseMedicine"), null,null,null,null, TextAlignment.Center,"Sound_Ui_lobby_button_click");
			break;
		}
	}
	protected override void Reset()
	{
		base.Reset();
	}
	
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed)) 
			return false;
		
		var listFields = new List<Parameter>(4);
		
		listFields.Add(new Parameter("packet_type", "159"));
		listFields.Add(new Parameter("hero_seq", HeroUID));
		listFields.Add(new Parameter("medicine_type", ((int)eUseType).ToString()));
		StartCoroutine(httpPost(listFields, AckMedicineUse));
		
		return true;
	}
	void AckMedicineUse(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != ErrorCode_NoError) 
		{
			Succeed( result );
			return;
		}

		// The hero is looked up by the hero_seq in the reply, not by HeroUID. If no hero is found,
		// neither the hero's use counts nor the account totals are updated.
		HeroInfo hero = Singleton<AccountInfo>.instance.GetHero((string)JsonData_Ack["hero_seq"]);
		if (hero != null)
		{
			hero.MedicineUseAtk = JsonData_Ack["hero_medicine_attack"].AsFloat;
			hero.MedicineUseDef = JsonData_Ack["hero_medicine_defense"].AsFloat;
			hero.MedicineUseHp = JsonData_Ack["hero_medicine_hp"].AsFloat;
			eUseType = (HeroInfo.EMedicineType)JsonData_Ack["medicine_type"].AsInt;
			
			// The account-wide medicine stock is replaced with the remaining counts the server
			// reports after the use.
			Singleton<AccountInfo>.instance.Account.MedicineAtkCount = JsonData_Ack["user_medicine_attack"].AsFloat;
			Singleton<AccountInfo>.instance.Account.MedicineDefCount = JsonData_Ack["user_medicine_defense"].AsFloat;
			Singleton<AccountInfo>.instance.Account.MedicineHPCount = JsonData_Ack["user_medicine_hp"].AsFloat;
		}
		Succeed( result );
	}
}
