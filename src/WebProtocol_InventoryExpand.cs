/*
 * Expands the hero, equipment or badge inventory in two steps. Request(ReqType) posts packet type
 * 189 with request_type 0 for Enter, which returns the gem price into RequestedCrystalCount. It
 * posts request_type 1 plus InvenType for Buy, which updates the expanded slot count and the gem
 * total. The overridden Ack turns 1318 and 1319 into handled reasons that Completed shows as
 * popups.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 인벤토리 확장
/// </summary>
public class WebProtocol_InventoryExpand : WebProtocol 
{
	/// <summary>
	/// The numeric value (Hero 0, Equipment 1, Badge 2) is sent and read back, so the order must
	/// match the server.
	/// </summary>
	public enum EInvenType
	{
		Hero,
		Equipment,
		Badge,
	}
	
	public enum ReqType
	{
		Enter,
		Buy,
	}
	
	public enum FailedReason
	{
		None								= 0,
		NoEnoughCrystal						= 1,	// 젬 부족
		MaxInventory						= 2,	// 인벤 확장 불가
	}
		
	private FailedReason Reason;
	
	public EInvenType InvenType;
	/// <summary>
	/// Filled only by AckEnter, from "required_crystal".
	/// </summary>
	public int RequestedCrystalCount;
		
	public WebProtocol_InventoryExpand()
	{
		
	}
	
	/**
	* 인벤 확장 진입 / 요청 호출.
	*/
	public bool Request(ReqType reqType, OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		// 패킷 송신 전 처리
		if(!base.Request(InOnSucceed, InOnFailed))
			return false;
		
		// 보낼 인자 처리
		List<Parameter> parameters = new List<Parameter>();
		// This overload takes ReqType; the base Request signature stays available as well.
		parameters.Add(new Parameter("packet_type", "189"));
		
		if(reqType == ReqType.Enter)
		{
			parameters.Add(new Parameter("request_type", "0"));
			StartCoroutine(httpPost(parameters, AckEnter));
		}
		else
		{
			parameters.Add(new Parameter("request_type", "1"));
			// Only Buy sends the inventory type, taken from the InvenType field at the moment of
			// the call.
			parameters.Add(new Parameter("inventory_type", ((int)InvenType).ToString()));
			StartCoroutine(httpPost(parameters, AckBuy));
		}
		
		return true;
	}
	
	private void AckEnter(bool bError, string result)
	{
		Ack(bError, result);
		
		// 에러처리
		if(ErrorCode != 0) 
		{
			// A handled error (1318 or 1319) still completes through Succeed, and Completed shows
			// the matching popup.
			Succeed(result);
			return; // fail
		}
		
		RequestedCrystalCount = JsonData_Ack["required_crystal"].AsInt;
		
		Succeed(result);
	}
	
	private void AckBuy(bool bError, string result)
	{
		Ack(bError, result);
		
		// 에러처리
		if(ErrorCode != 0) 
		{
			Succeed(result);
			return; // fail
		}
		
		// 갱신
		EInvenType invenType = (EInvenType)JsonData_Ack["updated_inventory_type"].AsInt;
		switch(invenType)
		{
		case EInvenType.Hero:
			Singleton<AccountInfo>.instance.Account.AddHeroInvenCount = JsonData_Ack["updated_inventory_count"].AsFloat;
			break;
		case EInvenType.Equipment:
			Singleton<AccountInfo>.instance.Account.AddItemInvenCount = JsonData_Ack["updated_inventory_count"].AsFloat;
			break;
		case EInvenType.Badge:
			Singleton<AccountInfo>.instance.Account.AddBadgeInvenCount = JsonData_Ack["updated_inventory_count"].AsFloat;
			break;
		}
		
		// The gem total is replaced by the server's post-purchase value.
		Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["updated_crystal"].Value;
		
		Succeed(result);
	}
	
	/// <summary>
	/// Example: 1318 sets NoEnoughCrystal and returns ErrorCode_HandledException; unlisted codes
	/// call Failed and return the raw code with Reason None.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		Reason = FailedReason.None;
		if(bError) {	
			ErrorCode = ErrorCode_CannotConnect;
			// 전송 실패는 persistent connection이 자연히 끊어지는 현상으로 간주한다.
			// 게임 서버로의 재접속이 필요
			Failed(result);
			return ErrorCode_CannotConnect;
		}
		
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
		switch (ErrorCode) 
		{
		case 0: Reason = FailedReason.None;						break;
		case 1318: Reason = FailedReason.NoEnoughCrystal;				break;
		case 1319: Reason = FailedReason.MaxInventory;					break;
		default: Failed(ErrorCode.ToString());	return ErrorCode;
		}
		
		if(ErrorCode != 0)
			ErrorCode = ErrorCode_HandledException;
		return ErrorCode;
	}
	
	/// <summary>
	/// Only the two handled reasons produce a popup; success and unlisted failures show none here.
	/// </summary>
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		// 에러 팝업 처리
		switch(Reason)
		{
		case FailedReason.NoEnoughCrystal:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyInvenExpandNoEnoughJwel"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.MaxInventory:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyInvenExpandNoExistBox"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		}
	}
}
