/*
 * Shows a fixed table of guild champion league rewards in twelve rows, each with a rank condition,
 * a medal line and a reward amount. Init binds the labels of slots Rank01 to Rank12, and the first
 * OpenWindow fills every text from constant tables and localized formats. bInitData keeps the
 * texts from being rebuilt on later openings.
 */
using UnityEngine;

public class PopupUI_GuildChampLeagueGift : Singleton_PrefabUI<PopupUI_GuildChampLeagueGift>
{
	bool		bInitData 	= false;

	/// <summary>
	/// One label per row in each array, matching the twelve slots found in Init.
	/// </summary>
	UILabel[]	LbGuildVSRankTitle		= new UILabel[12];
	UILabel[] 	LbGuildVSMedalTtile		= new UILabel[12];
	UILabel[]	LbGuildVSReward			= new UILabel[12];
	
	public override void Init()
	{
		Transform tDragPanelTable = transform.FindChild("Anchor_Center/RootPanel/PnDragList/GuildVS_GiftTable");
		for(int i=0; i<12; i++)
		{
			Utility.Game.stringBuilder.Length = 0;
			// D2 pads the slot number, so i = 0 looks up "Rank01" and i = 11 looks up "Rank12".
			Utility.Game.stringBuilder.AppendFormat("Rank{0:D2}", i+1);
			Transform tSlot = tDragPanelTable.FindChild(Utility.Game.stringBuilder.ToString());
			
			LbGuildVSRankTitle[i]			= tSlot.FindChild("LbTitle").GetComponent<UILabel>();
			LbGuildVSMedalTtile[i]		= tSlot.FindChild("LbGuildGift").GetComponent<UILabel>();
			LbGuildVSReward[i]			= tSlot.FindChild("LbMemberGift").GetComponent<UILabel>();
		}
		
		Utility.Game.stringBuilder.Length = 0;
		
		gameObject.SetActive(false);
	}
	
	public void OpenWindow(ResultDelegate InResultDelegate = null)
	{
		base.OpenWindow(InResultDelegate);
		
		if(bInitData == false)
		{
			string[] Condition = new string[12];

			// MainKey and SubKey pair into the rank ranges 2~10, 11~30, 31~60 and 61~100 for rows
			// 1 to 4.
			int[] MainKey = new int[4]{2, 11, 31, 61};
			int[] SubKey  = new int[4]{10, 30, 60, 100};

			// KeyTwo and KeyTwo2 pair into the percent bands 0~5% through 71~100% for rows 5 to
			// 11, so 1 + 4 + 7 fills all 12 rows.
			int[] KeyTwo  = new int[7]{0, 6, 11, 21, 31, 51, 71};
			int[] KeyTwo2 = new int[7]{5, 10, 20,  30, 50, 70, 100};	

			int[] Reward = new int[12]{1000, 800, 700, 600, 500, 400, 300, 250, 200, 150, 100, 50};
			
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("Rank"), 1);
			Condition[0] = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;

			// iIndex carries the next free row between loops: row 0 is taken, the rank loop leaves
			// it at 5, and the percent loop starts there.
			int iIndex = 1;
			for(int i=0, IndexKey=iIndex; i<MainKey.Length; i++, IndexKey++)
			{
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("Rank"), MainKey[i]);
				Utility.Game.stringBuilder.Append("~");
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("Rank"), SubKey[i]);
				Condition[IndexKey] = Utility.Game.stringBuilder.ToString();
				Utility.Game.stringBuilder.Length = 0;

				iIndex = IndexKey + 1;
			}

			for(int i=0, IndexKey=iIndex; i<KeyTwo.Length; i++, IndexKey++)
			{
				Utility.Game.stringBuilder.AppendFormat("{0}", KeyTwo[i]);
				Utility.Game.stringBuilder.Append("~");
				Utility.Game.stringBuilder.AppendFormat("{0}%", KeyTwo2[i]);
				Condition[IndexKey] = Utility.Game.stringBuilder.ToString();
				Utility.Game.stringBuilder.Length = 0;

				iIndex = IndexKey + 1;
			}
		
			for(int i=0; i<Condition.Length; i++)
			{
				Utility.Game.stringBuilder.Length = 0;
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildGiftItemTitle"), i+1, Condition[i]);
				LbGuildVSRankTitle[i].text = Utility.Game.stringBuilder.ToString();
				
				// Rows 0 to 5 name medals GuildMedal01 to GuildMedal06, while rows 6 to 11 show
				// the localized NoneText.
				if(i <= 5)
				{
					Utility.Game.stringBuilder2.Length = 0;
					Utility.Game.stringBuilder2.AppendFormat("GuildMedal{0:D2}", i+1);
					string strClass = Localization.Get(Utility.Game.stringBuilder2.ToString());
					Utility.Game.stringBuilder2.Length = 0;
					Utility.Game.stringBuilder.Length = 0;
					Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildTowerGiftMedal"), strClass);
					LbGuildVSMedalTtile[i].text = Utility.Game.stringBuilder.ToString();
				}
				else
				{
					LbGuildVSMedalTtile[i].text = Localization.Get("NoneText");
				}
				
				Utility.Game.stringBuilder.Length = 0;
				// Reward is indexed by row, so row 0 shows 1000 and row 11 shows 50.
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildChampLeagueGiftReward"), Reward[i]);
				LbGuildVSReward[i].text = Utility.Game.stringBuilder.ToString();
			}
		
			Utility.Game.stringBuilder.Length = 0;
			
			// The texts depend only on constants and localization, so they are built once and
			// reused on every later opening.
			bInitData = true;
		}
	}
	
	public void OnClose()
	{
		CloseWindow();
	}
};
