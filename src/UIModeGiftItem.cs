/*
 * Fills a reward row's rank, gift and range labels; the hero battle version shows a jewel icon and
 * the tower version a gold icon.
 */
using UnityEngine;

public class UIModeGiftItem : MonoBehaviour
{
	private void SetLabels(string Rank, string Gift, string Range)
	{
		transform.FindChild("LB_Rank").GetComponent<UILabel>().text = Rank;
		transform.FindChild("LB_Gift").GetComponent<UILabel>().text = Gift;
		transform.FindChild("LB_Range").GetComponent<UILabel>().text = Range;
	}

	public void SetHeroBattleData(string Rank, string Gift, string Range)
	{
		SetLabels(Rank, Gift, Range);
		transform.FindChild("SP_GiftIcon").GetComponent<UISprite>().spriteName = "MenuJewel";
	}

	public void SetTowerData(string Rank, string Gift, string Range)
	{
		SetLabels(Rank, Gift, Range);
		transform.FindChild("SP_GiftIcon").GetComponent<UISprite>().spriteName = "MenuGold";
	}
}
