/*
 * Sends an in-app purchase receipt for server verification and, on success, sets the account's gem
 * total from the reply. Request posts the order id, token and payload, and takes the product id
 * from the payload. Ack keeps the server code in RealErrorCode, which the errorCode override
 * exposes. Completed resets the purchase type and friend seq, so the next purchase starts as
 * Normal with no friend.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// IAB 방식 구매 
/// </summary>
public class WebProtocol_PurchaseCrystal_IAB : WebProtocol
{
	public WebProtocol_PurchaseCrystal_IAB()
	{
		fWaitingIndicatorDelayTime = 0f;
	}
	public Utility.Game.EPurcahseType PurcahseType;	// 메일을 통한 프렌드 구입
	public string FriendSeq;
	
	private string OrderID;
	public string orderID
	{
	    set {
	        OrderID = value;
	    }
	}

	private string DeveloperPayload;
	public string developerPayload
	{
		set {
			DeveloperPayload = value;
		}
	}

	private string PurchaseToken;
	public string purchaseToken
	{
		set {
			PurchaseToken = value;
		}
	}

	/// <summary>
	/// Holds the server code from before Ack rewrites codes above 800. Example: a server code of
	/// 901 leaves ErrorCode as ErrorCode_HandledException while errorCode still reports 901.
	/// </summary>
	private int RealErrorCode;
	public override int errorCode
	{
		get {
			return RealErrorCode;
		}
	}
	protected override void Reset()
	{
		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		PurcahseType = Utility.Game.EPurcahseType.Normal;
		FriendSeq = string.Empty;
	}

	protected override int Ack(bool bError, string result)
	{
		if (bError)
		{
			// Transport errors take a local code derived from the result text and leave
			// RealErrorCode unchanged.
			ErrorCode = GetLocalErrorCode(result);
			Failed(result);
			return ErrorCode;
		}

		ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);

		RealErrorCode = ErrorCode;
		if(ErrorCode > 800)
			ErrorCode = ErrorCode_HandledException;
		
		return ErrorCode;
	}

	// 구매 영수증 검증 요청, 
	public override bool Request(OnAckDelegate InOnSucceed=null, OnAckDelegate InOnFailed=null)
    {
		// 부모 호출.
		if( !base.Request(InOnSucceed, InOnFailed) )
			return false;
		
		List<Parameter> listParameter = new List<Parameter>();
		listParameter.Add(new Parameter("packet_type", "95"));
		listParameter.Add(new Parameter("orderid", OrderID));
		listParameter.Add(new Parameter("receipt", PurchaseToken));
		listParameter.Add(new Parameter("payload", DeveloperPayload));
		// The payload must split on '.' into at least three parts, and the third part becomes
		// productid. Example: "a.b.c" gives "c". Fewer parts throw IndexOutOfRangeException, and a
		// null payload throws NullReferenceException.
		string[] separator = DeveloperPayload.Split('.');
		listParameter.Add(new Parameter("productid", separator[2]));
		listParameter.Add(new Parameter("friend_seq", FriendSeq));
		listParameter.Add(new Parameter("purchase_type", ((int)PurcahseType).ToString()));

		StartCoroutine(httpPost(listParameter, Ack_ReqPurchase));
		
		return true;
	}
	
	void Ack_ReqPurchase(bool bError, string result)
	{
		Ack(bError, result);
		
		if (ErrorCode != ErrorCode_Ok)
		{
			Succeed(result);
			return;
		}
		// The gem value is replaced by the reply's crystal string, not added to.
		Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["crystal"].Value;

		Succeed(result);
	}
}
