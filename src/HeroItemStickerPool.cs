/*
 * Reuses sticker overlays on hero buttons. While in use, each hero GameObject maps to one sticker.
 * Popped stickers are cleared and stacked, and a new prefab is instantiated only when the stack is
 * empty. Init must be called first so new stickers get their owner. It forgets both collections
 * but does not destroy the sticker objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroItemStickerPool
{
	private GameObject Owner;
	private Dictionary<GameObject, HeroItemSticker> UsedStickers = new Dictionary<GameObject, HeroItemSticker>();
	private Stack<HeroItemSticker> FreeStickers = new Stack<HeroItemSticker>();

	public void Init(GameObject InOwner)
	{
		Owner = InOwner;
		UsedStickers.Clear();
		FreeStickers.Clear();
	}

	private HeroItemSticker Get(GameObject Hero)
	{
		HeroItemSticker sticker;
		// A hero that already has a sticker keeps it, so a second Push only sets the same sticker
		// again.
		if (UsedStickers.TryGetValue(Hero, out sticker))
			return sticker;

		if (FreeStickers.Count > 0)
			sticker = FreeStickers.Pop();
		else
		{
			GameObject obj = Object.Instantiate(Resources.Load("Prefabs/UI/HeroItemSticker"), Vector3.zero, Quaternion.identity) as GameObject;
			sticker = obj.GetComponent<HeroItemSticker>();
			sticker.Init(Owner);
		}
		UsedStickers[Hero] = sticker;
		return sticker;
	}

	public void Push(GameObject Hero, byte bJoiningParty, bool bSharedHero = false)
	{
		Get(Hero).SetSticker(Hero, bJoiningParty, bSharedHero);
	}

	public void Push(GameObject Hero, bool bIsMaterial)
	{
		Get(Hero).SetSticker_Material(Hero, bIsMaterial);
	}

	public void Pop(GameObject Hero)
	{
		HeroItemSticker sticker;
		// Popping a hero that has no sticker does nothing.
		if (!UsedStickers.TryGetValue(Hero, out sticker))
			return;
		UsedStickers.Remove(Hero);
		sticker.Clear();
		FreeStickers.Push(sticker);
	}
}
