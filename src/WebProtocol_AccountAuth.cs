/*
 * Logs in to an existing account or creates a new one (packet 230). Ack turns nickname rejections
 * (1601–1605) into a Reason and reports success. Only a result of 0 with no Reason fills
 * AccountInfo and the ban fields from the response, and any other code goes through Failed.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

//---------------------------------------------------------------------//
// 계정 인증: 기존 계정으로 들어가거나, 닉네임을 주어 새 계정을 만든다.
//---------------------------------------------------------------------//
public class WebProtocol_AccountAuth : WebProtocol
{
	public enum FailedReason
	{
		None = 0,
		ExistNickName,				// 1601
		InvaildNickName,			// 1602
		ShortNickName,				// 1603
		UseSpecialCharacter,		// 1604
		RestrictedIPaddress,		// 1605
		UsableNickName,
	}

	/// <summary>
	/// Set by Ack and cleared by Reset; callers read it through reason after success.
	/// </summary>
	private FailedReason Reason = FailedReason.None;
	public FailedReason reason { get { return Reason; } }

	/// <summary>
	/// Write-only; sent as the mac_addr field.
	/// </summary>
	private string UniqueID = string.Empty;
	public string uniqueID
	{
		set { UniqueID = value; }
	}

	public string nickName = string.Empty;

	public int accountValidType;					// 0: 정상, 1: 탈퇴 대기(복구 가능), 2: 삭제됨
	public int blackListType;						// 0 이 아니면 감옥
	/// <summary>
	/// Stays MinValue when the response has no parseable prison_end_time.
	/// </summary>
	public DateTime outPrisonTime = DateTime.MinValue;

	protected override void Reset()
	{
		base.Reset();
		Reason = FailedReason.None;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("mac_addr", UniqueID));
		parameters.Add(new Parameter("nickname", nickName));
		parameters.Add(new Parameter("auth_type", ((int)AccountInfo.AuthType).ToString()));
		parameters.Add(new Parameter("packet_type", "230"));

		StartCoroutine(httpPost(parameters, Ack_AccountAuth));
		return true;
	}

	/// <summary>
	/// Unlike the base class, any transport error counts as CannotConnect and leads to the retry
	/// popup. For example, 1603 gives ShortNickName and a return of 0, while an unlisted code such
	/// as 1700 goes to Failed with the code as its text.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		if (bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}

		ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);
		switch (ErrorCode)
		{
		case 0:		Reason = FailedReason.None;					break;
		case 1601:	Reason = FailedReason.ExistNickName;		break;
		case 1602:	Reason = FailedReason.InvaildNickName;		break;
		case 1603:	Reason = FailedReason.ShortNickName;		break;
		case 1604:	Reason = FailedReason.UseSpecialCharacter;	break;
		case 1605:	Reason = FailedReason.RestrictedIPaddress;	break;
		default:	Failed(ErrorCode.ToString());				return ErrorCode;
		}

		// 닉네임 창은 성공 응답에서 reason 을 읽는다.
		ErrorCode = 0;
		return ErrorCode;
	}

	void Ack_AccountAuth(bool bError, string result)
	{
		Ack(bError, result);
		// After a Failed, this Succeed is ignored because the request is already complete. With a
		// Reason set, OnSucceed receives 0 and the caller checks reason.
		if (ErrorCode != 0 || Reason != FailedReason.None)
		{
			Succeed(result);
			return;
		}

		// Reached only on a plain success, so JsonData_Ack holds the account fields.
		Singleton<AccountInfo>.instance.Account.UID = JsonData_Ack["user_seq"].Value;
		Singleton<AccountInfo>.instance.Account.NickName = JsonData_Ack["nickname"].Value;
		Singleton<AccountInfo>.instance.SetServerTime(JsonData_Ack["time"].Value);

		accountValidType = JsonData_Ack["account_state"].AsInt;
		blackListType = JsonData_Ack["black_list"].AsInt;
		if (!DateTime.TryParse(JsonData_Ack["prison_end_time"].Value, out outPrisonTime))
			outPrisonTime = DateTime.MinValue;

		Succeed(result);
	}
}
