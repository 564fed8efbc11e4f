/*
 * Keeps two pools of hidden, pre-built UI objects under this manager: "new" stickers and animated
 * transcendence marks. It also toggles the lobby's new-hero and new-item markers. InitUI must run
 * first, because it finds the two lobby markers and builds 15 stickers and 10 marks. SetSticker
 * and SetTranscend hand out pool entries in order by advancing a counter, re-parent each entry to
 * the caller's transform, and grow the pool when it runs out. The matching Clear method pulls
 * every entry back under this object, hides it and resets the counter.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIStickerManager : MonoBehaviour
{
	#region Init
	/// <summary>
	/// Sticker pool. Entries below ActiveStickerCount are in use; the rest are hidden and parented
	/// here.
	/// </summary>
	List<GameObject> NewStickers = new List<GameObject>();
	/// <summary>
	/// Animator components of the transcendence pool, handed out the same way using
	/// ActiveTranscendCount.
	/// </summary>
	List<UISpriteAnimator> TranscendEff = new List<UISpriteAnimator>();

	public bool bInitUI = false;
	GameObject SpNewHero;
	GameObject SpNewItem;

	int ActiveStickerCount = 0;
	int ActiveTranscendCount = 0;

	public void InitUI(GameObject InLobbyUI)
	{
		SpNewHero = InLobbyUI.transform.FindChild("Anchor_Bottom/Panel_Bottom_Menu/SpNewHero").gameObject;
		SpNewItem = InLobbyUI.transform.FindChild("Anchor_Bottom/Panel_Bottom_Menu/SpNewItem").gameObject;
		PrecacheNewSticker(15);
		PrecacheTranscend(10);

		bInitUI = true;
	}

	public void UpdateNewItemHero()
	{
		// Both markers start hidden, so each one shows only when a matching new entry is found
		// below.
		SpNewHero.SetActive(false);
		SpNewItem.SetActive(false);

		foreach (KeyValuePair<string, HeroInfo> iter in Singleton<AccountInfo>.instance.heroes)
		{
			if (iter.Value.bIsNew)
			{
				SpNewHero.SetActive(true);
				break;
			}
		}

		foreach (KeyValuePair<string, EquipmentInfo> iter in Singleton<AccountInfo>.instance.equipments)
		{
			if (iter.Value.bIsNew)
			{
				SpNewItem.SetActive(true);
				break;
			}
		}

		// Badges are searched only when no new equipment has already turned the item marker on;
		// either one is enough to show it.
		if (!SpNewItem.activeSelf)
		{
			foreach (KeyValuePair<string, BadgeInfo> iter in Singleton<AccountInfo>.instance.badgeList)
			{
				if (iter.Value.bIsNew)
				{
					SpNewItem.SetActive(true);
					break;
				}
			}
		}
	}
	#endregion

	#region New Sticker
	void PrecacheNewSticker(int Count)
	{
		for (int i = 0; i < Count; i++)
		{
			GameObject sticker = Instantiate(Resources.Load("Prefabs/UI/SpNewSticker"),Vector3.zero, Quaternion.identity) as GameObject;
			sticker.name = "SpNewSticker";
			Transform st = sticker.transform;
			// Idle stickers sit under the manager, which is also where ClearStickerList returns
			// them.
			st.parent = this.transform;
			st.localPosition = Vector3.zero;
			st.localRotation = Quaternion.identity;
			st.localScale = Vector3.one;
			sticker.SetActive(false);
			NewStickers.Add(sticker);
		}
	}

	public void SetSticker(Transform tParent, Vector3 vPos)
	{
		// Grows the pool once the counter reaches its size. For example, with 15 stickers the 16th
		// call adds 10 more and then uses index 15.
		if (ActiveStickerCount > NewStickers.Count-1)
		{
			PrecacheNewSticker(10);
		}

		NewStickers[ActiveStickerCount].transform.parent = tParent;
		NewStickers[ActiveStickerCount].transform.localPosition = vPos;
		NewStickers[ActiveStickerCount].transform.localScale = Vector3.one;
		NewStickers[ActiveStickerCount].SetActive(true);
		ActiveStickerCount++;
	}

	public void ClearStickerList()
	{
		List<GameObject> DeleteSticker = new List<GameObject>();

		foreach (GameObject go in NewStickers)
		{
			// Unity's equality reports destroyed objects as null, so entries destroyed along with
			// a former parent are collected here and dropped from the pool instead of being
			// touched.
			if(go == null)
			{
				DeleteSticker.Add(go); continue;
			}
			go.transform.parent = this.transform;
			go.SetActive(false);
		}

		foreach (GameObject go in DeleteSticker){ NewStickers.Remove(go); }
		DeleteSticker.Clear();
		// Resetting the counter makes the next SetSticker reuse the pool from index 0.
		ActiveStickerCount = 0;
	}
	#endregion

	#region Transcend
	void PrecacheTranscend(int Count)
	{
		for (int i = 0; i < Count; i++)
		{
			GameObject sticker = Instantiate(Resources.Load("Prefabs/UI/TranscendAnimate"), Vector3.zero, Quaternion.identity) as GameObject;
			sticker.name = "TranscendSticker";
			Transform st = sticker.transform;
			st.parent = this.transform;
			st.localPosition = Vector3.zero;
			st.localRotation = Quaternion.identity;
			st.localScale = Vector3.one;
			// The component is stored rather than the GameObject; its gameObject and transform are
			// reached through it.
			TranscendEff.Add(sticker.GetComponent<UISpriteAnimator>());
			sticker.SetActive(false);
		}
	}

	public void SetTranscend(Transform tParent, Vector3 vPos, Vector3 vScale, int TranscendValue)
	{
		// Same growth rule as for stickers, but the pool grows by 5 entries.
		if (ActiveTranscendCount > TranscendEff.Count - 1)
		{
			PrecacheTranscend(5);
		}

		TranscendEff[ActiveTranscendCount].transform.parent = tParent;
		TranscendEff[ActiveTranscendCount].transform.localPosition = vPos;
		TranscendEff[ActiveTranscendCount].transform.localScale = vScale;
		TranscendEff[ActiveTranscendCount].gameObject.SetActive(true);
		// Second transcendence selects its own sprite-name prefix for the animator; every other
		// value uses the default prefix.
		if (TranscendValue == (int)AssetInfo.ETranscendence.SecondTranscendence)
		{
			TranscendEff[ActiveTranscendCount].namePrefix = "ui_2st_transcendence_";
		}
		else
		{
			TranscendEff[ActiveTranscendCount].namePrefix = "ui_transcendence_";
		}
		ActiveTranscendCount++;
	}

	public void ClearTranscendList()
	{
		List<UISpriteAnimator> DeleteSticker = new List<UISpriteAnimator>();
		foreach (UISpriteAnimator Transcend in TranscendEff)
		{
			// Destroyed entries are gathered here and removed from the pool below.
			if(Transcend == null)
			{
				DeleteSticker.Add(Transcend); continue;
			}
			Transcend.gameObject.SetActive(false);
			Transcend.transform.parent = this.transform;
		}

		foreach (UISpriteAnimator Transcend in DeleteSticker)
		{
			TranscendEff.Remove(Transcend);
			Destroy(Transcend);
		}
		DeleteSticker.Clear();
		ActiveTranscendCount = 0;
	}
	#endregion
}
