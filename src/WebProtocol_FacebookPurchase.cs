/*
 * Confirms a Facebook crystal payment with the server. Request posts the payment ID, an optional
 * friend and the purchase type, and on a zero error code Ack_ReqPurchase sets the account gem
 * count from the reply. Completed restores the purchase type and friend fields to their defaults
 * after each exchange, so a gift setting does not carry into the next purchase.
 */
using System.Collections.Generic;
using SimpleJSON;
using Utility;


//---------------------------------------------------------------------//
// 크리스탈 구매 (Facebook)
//---------------------------------------------------------------------//
public class WebProtocol_FacebookPurchase : WebProtocol
{
	//---------------------------------------------------------------------//
	private string PaymentId;

	public Game.EPurcahseType PurcahseType;

	public string FriendSeq;

	//---------------------------------------------------------------------//
	public string paymentId { set { PaymentId = value; } }

	//---------------------------------------------------------------------//
	public WebProtocol_FacebookPurchase()
	{
	}

	//---------------------------------------------------------------------//
	// Web Connect 초기화
	//---------------------------------------------------------------------//
	protected override void Reset()
	{
		base.Reset();
	}

	//---------------------------------------------------------------------//
	// 네트워크 쓰기 완료
	//---------------------------------------------------------------------//
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		this.PurcahseType = Game.EPurcahseType.Normal;
		this.FriendSeq = string.Empty;
	}

	//---------------------------------------------------------------------//
	// 응답처리
	//---------------------------------------------------------------------//
	protected override int Ack(bool bError, string result)
	{
		if (bError)
		{
			// Transport errors take a code derived locally from the result text, rather than the
			// fixed connect-failure code used elsewhere.
			this.ErrorCode = this.GetLocalErrorCode(result);
			this.Failed(result);
			return ErrorCode;
		}

		this.ErrorCode = WebProtocol.GetResultToJsonData(result, out this.JsonData_Ack, true);
		// Codes above 800 collapse to ErrorCode_HandledException; for example, 801 becomes that
		// constant while 500 passes through unchanged. In either case Ack_ReqPurchase stops before
		// touching the gem count.
		if (this.ErrorCode > 800)
		{
			this.ErrorCode = ErrorCode_HandledException;
		}

		return this.ErrorCode;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}

		List<WebProtocol.Parameter> postContext = new List<WebProtocol.Parameter>();
		postContext.Add(new Parameter("payment_id", PaymentId));
		// FriendSeq is empty unless the caller set it for this purchase.
		postContext.Add(new Parameter("friend_seq", FriendSeq));
		postContext.Add(new Parameter("purchase_type", ((int)PurcahseType).ToString()));
		postContext.Add(new Parameter("packet_type", 2003.ToString()));

		StartCoroutine(httpPost(postContext, new OnResultDelegate(Ack_ReqPurchase)));

		return true;
	}

	void Ack_ReqPurchase(bool bError, string result)
	{
		Ack(bError, result);
		if (this.ErrorCode != 0)
		{
			Succeed(result);
			return;
		}

		Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["crystal"].Value;
		Succeed(result);
	}
}
