/*
 * Posts the attendance check (packet 236). On success it stores the day counts and the monthly
 * card end date, and works out from that date whether the card is still active.
 */
using System;
using System.Collections.Generic;

//---------------------------------------------------------------------//
// 출석 체크: 오늘 처음이면 DayCount 가 이번 출석 일차(보상은 우편함), 이미 했으면 0.
//---------------------------------------------------------------------//
public class WebProtocol_DailyCheck : WebProtocol
{
	public int DayCount;
	public int OldDayCount;						// 지금까지 출석한 일차 (보기용)
	public bool bTitleReqSuccess;				// 타이틀에서 이미 받았으면 로비에서 다시 요청하지 않는다
	public bool bHasMonthlyCard;
	public DateTime MonthlyCardDate = DateTime.MinValue;

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("packet_type", "236"));

		StartCoroutine(httpPost(parameters, Ack_DailyCheck));
		return true;
	}

	void Ack_DailyCheck(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
			return;

		DayCount = JsonData_Ack["day_count"].AsInt;
		OldDayCount = JsonData_Ack["total_day_count"].AsInt;

		if (!DateTime.TryParse(JsonData_Ack["monthly_card_end"].Value, out MonthlyCardDate))
			MonthlyCardDate = DateTime.MinValue;
		// The card counts as active only while its end date is strictly after AccountInfo's server
		// time.
		bHasMonthlyCard = MonthlyCardDate > Singleton<AccountInfo>.instance.serverTime;

		Succeed(result);
	}
}
