/*
 * Downloads the player's message box (packet 70) and turns each entry into a MessageInfo appended
 * to MsgList. Request picks the handler: during the tutorial only category 12 messages are kept,
 * and only at the ItemTake step. Otherwise every message is parsed, its body is built from a
 * ResMessage template, and its remaining time is computed against the server clock. Its object
 * type is then set from the attached item. Only Reset empties MsgList, so repeated requests
 * without Reset append to the same list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

/****************************************************/
/* 메세지 수신
- packet type = 70
- 입력 칼럼	칼럼명	데이터형	설명
	packet_type	nvarchar(15)	70
- 출력 칼럼	칼럼값	데이터형	설명
	message_list	array		
	date	date		
message_list	array		
	id	number	msg seq
	category	number	
	sender	number/string	1.발신자 없음일,쪽지상점지급,친구초대보상 이면 0
				2.쪽지 보낸 길드면 guild seq
				3.쪽지 보낸 사람이 siteuser면 siteuser seq
				4.sns user (fb,naver,kakao)면 fid 
	message_body	varchar(500)	category별로 보내는 변수
	item_index	number	
	recv_time	date	
*/

public class WebProtocol_MessageLoad : WebProtocol	
{	
	/// <summary>
	/// Scratch buffer shared by both handlers. Each use clears it right after ToString so the next
	/// format starts empty.
	/// </summary>
	StringBuilder sb = new StringBuilder();

	List<MessageInfo> MsgList = new List<MessageInfo>();
	public List<MessageInfo> msgList { get { return MsgList; } }

	protected override void Reset()
	{
		MsgList.Clear();
		base.Reset();
	}
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}
	
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed)) 
			return false;

		var listFields = new List<Parameter>(1);
		listFields.Add(new Parameter("packet_type", "70"));
		
		if(PopupUI_Tutorial.IsTutorial())
			StartCoroutine(httpPost(listFields, Ack_MessageLoadTutorial));
		else
			StartCoroutine(httpPost(listFields, Ack_MessageLoad));
		return true;
	}
	
	void Ack_MessageLoad(bool bError, string result)
	{
		base.Ack(bError, result);

		if (ErrorCode != ErrorCode_NoError) 
			return;
		
		// Records the time of the last successful load; the tutorial path does not update it.
		Singleton<AccountInfo>.instance.RefreshMessageTime = System.DateTime.Now;

		// 메시지 리스트 체킹
		SimpleJSON.JSONNode messages = JsonData_Ack["message_list"];
		for(int i = 0; i < messages.Count; ++i)
		{
			var msgSeg = messages[i];
			MessageInfo newMsg = new MessageInfo();
			newMsg.UID = msgSeg["id"].Value;
			newMsg.Category = msgSeg["category"].AsInt;
			newMsg.SenderInfo = msgSeg["sender"].Value;
			
			//View에서 파싱해도 됨. 여기선 한번 만 처리 하면 되니까...
			ResMessage resMsg = ResouceManager.instance.GetResMessage(newMsg.Category, msgSeg["message_type"].AsInt);
			if(resMsg != null)
			{
				if(resMsg.IconName == ResMessage.EIconName.User)
				{
					// Category 31 carries a creature id in message_body, and that creature's name
					// is formatted into the template. A non-numeric body parses to 0, and if no
					// creature matches, the raw template text is used.
					if(newMsg.Category == 31)
					{
						int resUID = 0;
						int.TryParse(msgSeg["message_body"].Value, out resUID);
						ResCreature resCreature = ResouceManager.instance.GetRes(resUID);
						if(resCreature != null)
						{
							// Uses the shared Utility.Game builder, cleared before and after use
							// so the text does not leak to other users of the builder.
							Utility.Game.stringBuilder.Length = 0;
							Utility.Game.stringBuilder.AppendFormat(resMsg.Body, resCreature.Name);
							newMsg.MsgBody = Utility.Game.stringBuilder.ToString();
							
							Utility.Game.stringBuilder.Length = 0;
						}
						else
						{
							newMsg.MsgBody = resMsg.Body;
						}
					}
					else
					{
						// Other user-icon messages put message_body as-is into the template's
						// first placeholder.
						sb.AppendFormat(resMsg.Body, msgSeg["message_body"].Value);
						newMsg.MsgBody = sb.ToString();
						sb.Length = 0;
					}
				}
				else
				{
					newMsg.MsgBody = resMsg.Body;
				}
			}

			newMsg.ItemIndex = msgSeg["item_index"].AsInt;
			DateTime dateTime;
			if(DateTime.TryParse(msgSeg["recv_time"].Value, out dateTime))
			{	
				// CoolTime is recv_time minus the server time. A recv_time 30 minutes after
				// serverTime gives +30 minutes, an earlier one gives a negative span, and an
				// unparsable date gives zero.
				newMsg.CoolTime = dateTime.Subtract(Singleton<AccountInfo>.instance.serverTime);
			}
			else
			{	
				newMsg.CoolTime = TimeSpan.Zero;
			}
			
			SetMessageType(ref newMsg);
			MsgList.Add(newMsg);
		}
		Succeed( result );
	}

	void Ack_MessageLoadTutorial(bool bError, string result)
	{
		base.Ack(bError, result);

		if (ErrorCode != ErrorCode_NoError) 
			return;
		
		// Outside the ItemTake step the list stays empty, but Succeed is still called.
		if(Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.ItemTake)
		{
			// 튜토리얼 회복 약초
			SimpleJSON.JSONNode messages = JsonData_Ack["message_list"];
			for(int i = 0; i < messages.Count; ++i)
			{
				var msgSeg = messages[i];
				int MsgCategory = msgSeg["category"].AsInt;
				if(MsgCategory != 12)
					continue;

				MessageInfo newMsg = new MessageInfo();
				newMsg.UID = msgSeg["id"].Value;
				newMsg.Category = MsgCategory;
				newMsg.SenderInfo = msgSeg["sender"].Value;
				
				ResMessage resMsg = ResouceManager.instance.GetResMessage(newMsg.Category, msgSeg["message_type"].AsInt);
				if(resMsg != null)
				{
					// This path has no category 31 lookup; any user-icon template is filled
					// straight from message_body.
					if(resMsg.IconName == ResMessage.EIconName.User)
					{
						sb.AppendFormat(resMsg.Body, msgSeg["message_body"].Value);
						newMsg.MsgBody = sb.ToString();
						sb.Length = 0;
					}
					else
					{
						newMsg.MsgBody = resMsg.Body;
					}
				}
				newMsg.ItemIndex = msgSeg["item_index"].AsInt;
				DateTime dateTime;
				if(DateTime.TryParse(msgSeg["recv_time"].Value, out dateTime))
				{	
					newMsg.CoolTime = dateTime.Subtract(Singleton<AccountInfo>.instance.serverTime);
				}
				else
				{	
					newMsg.CoolTime = TimeSpan.Zero;
				}
				
				SetMessageType(ref newMsg);
				MsgList.Add(newMsg);
			}
		}
		Succeed( result );
	}

	/// <summary>
	/// Sets ObjType from the type of the attached item. If item_index matches no item, ObjType
	/// keeps whatever value it already had.
	/// </summary>
	void SetMessageType(ref MessageInfo msg)
	{
		ItemRes itemRes = ResouceManager.instance.GetResItem(msg.ItemIndex);
		if (itemRes != null)
		{
			switch (itemRes.ItemType)
			{
			case ItemRes.EItemType.Crystal:
			case ItemRes.EItemType.Magicpowder:
			case ItemRes.EItemType.MessageboxAncientrelic:
			case ItemRes.EItemType.Gold:
			case ItemRes.EItemType.Guildheart:
			case ItemRes.EItemType.Key:
			case ItemRes.EItemType.Stamina:
				msg.ObjType = MessageInfo.EObjectType.None;
				break;
			case ItemRes.EItemType.Heart:
				msg.ObjType = MessageInfo.EObjectType.Heart;
				break;
			case ItemRes.EItemType.DefStone:
			case ItemRes.EItemType.MeleeStone:
			case ItemRes.EItemType.RangedStone:
			case ItemRes.EItemType.HealStone:
				msg.ObjType = MessageInfo.EObjectType.None;
				break;
			case ItemRes.EItemType.GlobalBuff:
				msg.ObjType = MessageInfo.EObjectType.GlobalBuff;
				break;
			default:
				// Item types not listed above fall back to the message category: 2 gives Item, 3
				// gives Hero, and anything else gives UnknownObj.
				if(msg.Category == 2)
				{
					msg.ObjType = MessageInfo.EObjectType.Item;
				}
				else if(msg.Category == 3)
				{
					msg.ObjType = MessageInfo.EObjectType.Hero;
				}
				else
				{
					msg.ObjType = MessageInfo.EObjectType.UnknownObj;
				}
				break;
			}
		}
	}
}
