/*
 * Expels an existing mentee (packet 153) and removes the matching Mentee entry from AccountInfo
 * once the server replies with no error.
 */
using UnityEngine;
using System.Collections.Generic;

//153 제자 추방하기

/*WEB 패킷 설명서
제자 추방하기	153
입력 칼럼	칼럼명	데이터형	설명
		packet_type	nvarchar2(15)	「153」
		mentee_seq	nvarchar2(38)	추방하려는 제자SEQ
*/

public class WebProtocol_MenteeRemove : WebProtocol
{
	private string strMenteeUID;

	public WebProtocol_MenteeRemove() {}

	public string MenteeUID
	{
		set{strMenteeUID = value;}
		get{return strMenteeUID;}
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

		listFields.Add(new Parameter("packet_type", "153"));
		listFields.Add(new Parameter("mentee_seq", MenteeUID));
		StartCoroutine(httpPost(listFields, AckMenteeRemove));
		
		return true;
	}
	/// <summary>
	/// This class has no Ack override, so base.Ack alone sets ErrorCode. On any error the handler
	/// returns without touching local data or calling Succeed.
	/// </summary>
	void AckMenteeRemove(bool bError, string result)
	{
		base.Ack(bError, result);
		if (ErrorCode != ErrorCode_NoError) 
			return;

		Singleton<AccountInfo>.instance.RemoveMentee(MenteeInfo.MenteeType.Mentee, MenteeUID);
		
		Succeed( result );
	}
}
