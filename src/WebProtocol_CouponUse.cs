/*
 * Redeems CouponSeq (packet 235). The five known rejection codes set a Reason, and the call still
 * ends through Succeed.
 */
using System.Collections.Generic;

//---------------------------------------------------------------------//
// 쿠폰 사용: 보상은 우편함으로 온다.
//---------------------------------------------------------------------//
public class WebProtocol_CouponUse : WebProtocol
{
	public enum FailedReason
	{
		None = 0,
		FullMessageBox,			// 1611 우편함 가득
		CouponCount,			// 1612 사용 횟수 초과
		NotExistCoupon,			// 1613 없는 쿠폰
		NotFreshCoupon,			// 1614 기간 지남
		UsedCoupon,				// 1615 이미 사용
	}

	public FailedReason Reason = FailedReason.None;
	public string CouponSeq = string.Empty;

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
		parameters.Add(new Parameter("coupon_seq", CouponSeq));
		parameters.Add(new Parameter("packet_type", "235"));

		StartCoroutine(httpPost(parameters, Ack_CouponUse));
		return true;
	}

	/// <summary>
	/// For example, 1613 sets NotExistCoupon and changes ErrorCode to HandledException without
	/// calling Failed, so OnSucceed receives -1001 and the caller reads Reason. Unlisted codes and
	/// transport errors go through Failed instead.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		if (bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}

		ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
		switch (ErrorCode)
		{
		case 0:		Reason = FailedReason.None;				break;
		case 1611:	Reason = FailedReason.FullMessageBox;	break;
		case 1612:	Reason = FailedReason.CouponCount;		break;
		case 1613:	Reason = FailedReason.NotExistCoupon;	break;
		case 1614:	Reason = FailedReason.NotFreshCoupon;	break;
		case 1615:	Reason = FailedReason.UsedCoupon;		break;
		default:	Failed(ErrorCode.ToString());			return ErrorCode;
		}

		if (ErrorCode != 0)
			ErrorCode = ErrorCode_HandledException;

		return ErrorCode;
	}

	void Ack_CouponUse(bool bError, string result)
	{
		Ack(bError, result);
		// Runs even after a Failed inside Ack, where the completed flag turns it into a no-op.
		Succeed(result);
	}
}
