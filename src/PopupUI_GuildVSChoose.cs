/*
 * Shows the opposing guild's guardians as a row of cards and lets the player flip two of them to
 * pick the opponents for a guild battle. OpenWindow copies the guardian list from the shared
 * WebProtocol_GuildVSInGame object. It puts guardians already used face-up at the front and
 * shuffles the rest behind locked cards. OnClick_OpenCard starts a flip and blocks all buttons.
 * OnFinishOpenCard must follow it: it unblocks the buttons, counts the pick and stores it in
 * TheirTeamUserInfo1 or TheirTeamUserInfo2 on that same protocol object. After the second pick a
 * coroutine closes the window with true two seconds later.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class PopupUI_GuildVSChoose : Singleton_PrefabUI<PopupUI_GuildVSChoose>
{

	/// <summary>
	/// Number of cards flipped since OpenWindow reset it to 0. Clicks are ignored once it reaches
	/// 2, and its value decides which TheirTeamUserInfo slot a pick is written to.
	/// </summary>
	private int SelectedTheirUserCount;
	/// <summary>
	/// Slot of the card most recently clicked. OpenWindow sets it to -1, and OnFinishOpenCard
	/// indexes arrays with it, so a click must come first.
	/// </summary>
	private int SelectedIndex;

	/// <summary>
	/// Cached widgets of one card slot. Because this is a struct, the code writes fields through
	/// guildVSUserInfo[i] directly; editing a copy held in a local would leave the array element
	/// unchanged.
	/// </summary>
	private struct BattleGuildVSUserInfo
	{
		public GameObject root;
		public UILabel LbStartOrder;
		public UILabel LbUserName;
		public UILabel LbUserLevel;
		public UISprite SpArenaRank;
		public UILabel LbUserRank;
		public UISprite SpPhoto;
		public UISprite SpLock;
		public TweenRotation TweenRot;
	}
	/// <summary>
	/// One entry per card slot, sized by GUILD_VS_MAX_GUARDIAN_COUNT; after OpenWindow, slot i
	/// shows guardianInfoList[i].
	/// </summary>
	private BattleGuildVSUserInfo[] guildVSUserInfo = new BattleGuildVSUserInfo[(int)Utility.Game.GUILD_VS_MAX_GUARDIAN_COUNT];
	private List<WebProtocol_GuildVSInGame.SGuardianInfo> guardianInfoList = new List<WebProtocol_GuildVSInGame.SGuardianInfo>();

	/// <summary>
	/// Puts unused guardians before used ones, then orders by ascending Rank, then by UserName
	/// through String.Compare. Equal UIDs compare as 0.
	/// </summary>
	private int GuardianInfoSortDelegate(WebProtocol_GuildVSInGame.SGuardianInfo h1, WebProtocol_GuildVSInGame.SGuardianInfo h2)
	{
		if (h1.UID == h2.UID)
		{
			return 0;
		}

		if (h1.bAlreadyUse == false && h2.bAlreadyUse == true)
		{
			return -1;
		}
		if (h1.bAlreadyUse == true && h2.bAlreadyUse == false)
		{
			return 1;
		}

		if (h1.Rank < h2.Rank)
		{
			return -1;
		}
		else if (h1.Rank > h2.Rank)
		{
			return 1;
		}

		return String.Compare(h1.UserName, h2.UserName);
	}

	public override void Init()
	{
		Transform TeamTransform = transform.FindChild("Anchor_Center/BattlePanel/TheirTeamMemberGroup");
		for (int i = 0; i < guildVSUserInfo.Length; i++)
		{
			guildVSUserInfo[i] = new BattleGuildVSUserInfo();

			// The builder is shared with the other methods here, so it is emptied before every
			// use.
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat("TheirTeamMember{0}", i + 1);
			// Child names are 1-based: slot 0 is TheirTeamMember1. This local transform hides the
			// component's own transform inside the loop.
			Transform transform = TeamTransform.FindChild(Utility.Game.stringBuilder.ToString());
			guildVSUserInfo[i].root = transform.gameObject;

			guildVSUserInfo[i].SpPhoto = transform.FindChild("UserGroup/SP_Photo").GetComponent<UISprite>();
			guildVSUserInfo[i].LbStartOrder = transform.FindChild("UserGroup/LB_StartOrder").GetComponent<UILabel>();
			guildVSUserInfo[i].LbUserName = transform.FindChild("UserGroup/LB_UserName").GetComponent<UILabel>();
			guildVSUserInfo[i].LbUserLevel = transform.FindChild("UserGroup/LB_UserLevel").GetComponent<UILabel>();
			guildVSUserInfo[i].LbUserRank = transform.FindChild("UserGroup/LB_Rank").GetComponent<UILabel>();
			guildVSUserInfo[i].SpArenaRank = transform.FindChild("UserGroup/SP_ArenaRank").GetComponent<UISprite>();
			guildVSUserInfo[i].SpLock = transform.FindChild("LockBG").GetComponent<UISprite>();
			guildVSUserInfo[i].TweenRot = transform.GetComponent<TweenRotation>();

			// The flip tween starts off, so a card only rotates once OpenCard with false enables
			// it.
			guildVSUserInfo[i].TweenRot.enabled = false;

		}

		Utility.Game.stringBuilder.Length = 0;

		// Points every UIButtonMessage under the popup at this GameObject, so click messages such
		// as OnClick_OpenCard reach this component.
		UIButtonMessage[] objList = gameObject.GetComponentsInChildren<UIButtonMessage>();
		for (int i = 0; i < objList.Length; i++)
		{
			objList[i].target = this.gameObject;
		}

		gameObject.SetActive(false);

	}

	public void OpenWindow(int InSelectNum1, int InSelectNum2, ResultDelegate InResultDelegate = null)
	{
		base.OpenWindow(InResultDelegate);

		if (InSelectNum1 == InSelectNum2)
		{
			CloseWindow(false);
		}

		// The list is rebuilt from the protocol's TheirGuardianList on every open.
		guardianInfoList.Clear();
		WebProtocol_GuildVSInGame instance = (WebProtocol_GuildVSInGame)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSInGame));


		for (int i = 0; i < instance.TheirGuardianListCount; i++)
		{
			guardianInfoList.Add(instance.TheirGuardianList[i]);
		}


		// Example: A (used, rank 3), B (unused, rank 1) and C (unused, rank 2) sort to B, C, A.
		guardianInfoList.Sort(GuardianInfoSortDelegate);

		LinkedList<WebProtocol_GuildVSInGame.SGuardianInfo> sortedTeamList = new LinkedList<WebProtocol_GuildVSInGame.SGuardianInfo>();
		for (int i = 0; i < guardianInfoList.Count; i++)
		{
			sortedTeamList.AddLast(guardianInfoList[i]);
		}

		// Unused guardians move to this list; the used ones stay in sortedTeamList in their sorted
		// order.
		LinkedList<WebProtocol_GuildVSInGame.SGuardianInfo> sortedTeamList2 = new LinkedList<WebProtocol_GuildVSInGame.SGuardianInfo>();

		LinkedListNode<WebProtocol_GuildVSInGame.SGuardianInfo> findNode = sortedTeamList.First;
		while (findNode != null)
		{
			if (!findNode.Value.bAlreadyUse)
			{
				sortedTeamList2.AddLast(findNode.Value);

				// Next is read before Remove so the walk can go on after the node leaves the list.
				LinkedListNode<WebProtocol_GuildVSInGame.SGuardianInfo> temp = findNode;
				findNode = findNode.Next;
				sortedTeamList.Remove(temp);
			}
			else
			{
				findNode = findNode.Next;
			}
		}

		// Draws the unused guardians in random order and appends them after the used ones.
		// Continuing the example, [A] and [B, C] with draws 1 then 0 give A, C, B. The sort
		// therefore only fixes the order of the used guardians.
		while (sortedTeamList2.Count > 0)
		{
			// With int arguments Range excludes the upper bound, so randIndex is a valid position
			// from 0 to Count-1.
			int randIndex = UnityEngine.Random.Range(0, sortedTeamList2.Count);
			int index = 0;
			findNode = sortedTeamList2.First;
			while (findNode != null)
			{
				if (index == randIndex)
				{
					break;
				}

				index++;
				findNode = findNode.Next;
			}

			if (findNode != null)
			{
				sortedTeamList.AddLast(findNode.Value);
				sortedTeamList2.Remove(findNode);
			}
		}

		// guardianInfoList now holds the used guardians first and the shuffled unused ones last,
		// and slot i displays entry i.
		guardianInfoList.Clear();
		findNode = sortedTeamList.First;
		while (findNode != null)
		{
			guardianInfoList.Add(findNode.Value);
			findNode = findNode.Next;
		}

		for (int i = 0; i < guardianInfoList.Count; i++)
		{
			if (guardianInfoList[i].bAlreadyUse)
			{
				// The start order 1 passed here does not stay: OpenCard(i, true) runs right after
				// and overwrites LbStartOrder with the already-chosen text, so the two calls must
				// keep this order.
				UpdateProfile(
					i,
					1,
					guardianInfoList[i].UserName,
					guardianInfoList[i].ResID,
					guardianInfoList[i].UserLevel,
					guardianInfoList[i].Rank,
					guardianInfoList[i].RankPer,
					guardianInfoList[i].ArenaGrade
					);

				OpenCard(i, true);
			}
			else
			{
				// Unused slots are reset face-down with the lock shown. The lock's active state is
				// what OnClick_OpenCard checks before allowing a flip.
				guildVSUserInfo[i].TweenRot.enabled = false;
				guildVSUserInfo[i].TweenRot.ResetToBeginning();
				guildVSUserInfo[i].SpLock.cachedGameObject.SetActive(true);
			}
		}

		SelectedTheirUserCount = 0;
		SelectedIndex = -1;

	}

	/// <summary>
	/// With false it plays the rotation tween and a sound, and leaves the lock for OnFinishOpenCard
	/// to hide. With true it sets the card turned at once, unlocks it and labels it as already
	/// chosen.
	/// </summary>
	private void OpenCard(int index, bool bImmediately)
	{
		if (!bImmediately)
		{
			guildVSUserInfo[index].TweenRot.enabled = true;
			guildVSUserInfo[index].TweenRot.ResetToBeginning();
			guildVSUserInfo[index].TweenRot.PlayForward();

			Singleton<SoundManager>.instance.Active(null, "sound_Ui_combat_friend_call");
		}
		else
		{
			guildVSUserInfo[index].root.transform.localRotation = new Quaternion(0, 180, 0, 0);
			guildVSUserInfo[index].TweenRot.enabled = false;
			guildVSUserInfo[index].SpLock.cachedGameObject.SetActive(false);
			guildVSUserInfo[index].LbStartOrder.text = Localization.Get("GuildVSAlreadyChoose");
		}
	}

	private void UpdateProfile(int index, int InStartOrder, string InUserName, int ResID, int InUserLevel, int InRank, int InRankPer, byte InArenaGrade)
	{
		// A missing creature resource leaves the photo with an empty sprite name.
		ResCreature res = ResouceManager.instance.GetRes(ResID);
		guildVSUserInfo[index].SpPhoto.spriteName = (res != null) ? res.IconName : string.Empty;

		Utility.Game.stringBuilder.Length = 0;


		Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSStartOrder"), InStartOrder);
		guildVSUserInfo[index].LbStartOrder.text = Utility.Game.stringBuilder.ToString();

		Utility.Game.stringBuilder.Length = 0;

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("Level"), InUserLevel);
		guildVSUserInfo[index].LbUserLevel.text = Utility.Game.stringBuilder.ToString();

		Utility.Game.stringBuilder.Length = 0;

		guildVSUserInfo[index].LbUserName.text = InUserName;

		Utility.Game.stringBuilder.Length = 0;

		// The localized format gets the rank as {0} and RankPer as {1}.
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("HeroBattleUserRank"), InRank, InRankPer);
		guildVSUserInfo[index].LbUserRank.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;

		guildVSUserInfo[index].SpArenaRank.spriteName = Utility.Game.GetSpArenaRankGrade(InArenaGrade);
	}

	// btn
	public void OnClick_OpenCard(GameObject target)
	{
		// DisableAll stays true from a flip until OnFinishOpenCard, so no other card can start
		// flipping during the animation.
		if (UIButton.DisableAll)
		{
			return;
		}

		if (SelectedTheirUserCount >= 2)
		{

			return;
		}

		// The clicked object is a card's lock sprite. Only a card whose lock is still active,
		// meaning still face-down, can be picked.
		for (int i = 0; i < guildVSUserInfo.Length; i++)
		{
			if (guildVSUserInfo[i].SpLock.cachedGameObject == target)
			{
				if (guildVSUserInfo[i].SpLock.cachedGameObject.activeSelf)
				{
					SelectedIndex = i;

					// On the second pick, if the clicked slot holds the same guardian as the first
					// pick, the slot's entry is replaced. The replacement is the first entry in
					// TheirGuardianList that is neither used nor has the first pick's UID; if none
					// qualifies, the entry stays.
					if (SelectedTheirUserCount == 1)
					{
						WebProtocol_GuildVSInGame instance = (WebProtocol_GuildVSInGame)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSInGame));

						if (instance.TheirTeamUserInfo1.gInfo == guardianInfoList[SelectedIndex])
						{
							for (int j = 0; j < instance.TheirGuardianListCount; ++j)
							{
								if (instance.TheirGuardianList[j].bAlreadyUse == true)
								{
									continue;
								}

								if (instance.TheirGuardianList[j].UID == instance.TheirTeamUserInfo1.gInfo.UID)
								{
									continue;
								}

								guardianInfoList[SelectedIndex] = instance.TheirGuardianList[j];
								break;

							}
						}
					}



					// The start order shown is the pick number: 1 for the first card, 2 for the
					// second.
					OpenCard(i, false);
					UpdateProfile(
						i,
						SelectedTheirUserCount + 1,
						guardianInfoList[i].UserName,
						guardianInfoList[i].ResID,
						guardianInfoList[i].UserLevel,
						guardianInfoList[i].Rank,
						guardianInfoList[i].RankPer,
						guardianInfoList[i].ArenaGrade
						);



					UIButton.DisableAll = true;
					break;
				}
			}
		}
	}

	public void OnFinishOpenCard()
	{
		UIButton.DisableAll = false;
		guildVSUserInfo[SelectedIndex].SpLock.cachedGameObject.SetActive(false);
		// Example: after the first flip the count becomes 1 and the guardian goes to
		// TheirTeamUserInfo1. After the second it becomes 2, the guardian goes to
		// TheirTeamUserInfo2 and the close is scheduled.
		SelectedTheirUserCount++;

		WebProtocol_GuildVSInGame instance = (WebProtocol_GuildVSInGame)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSInGame));

		if (SelectedTheirUserCount >= 2)
		{
			instance.TheirTeamUserInfo2.gInfo = guardianInfoList[SelectedIndex];
			StartCoroutine(StartGame());
		}
		else
		{
			instance.TheirTeamUserInfo1.gInfo = guardianInfoList[SelectedIndex];
		}

	}

	private IEnumerator StartGame()
	{
		// The two-second wait keeps the second card visible before the window closes with true.
		yield return new WaitForSeconds(2);

		CloseWindow(true);

	}
}
