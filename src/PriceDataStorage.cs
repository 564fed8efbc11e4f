/*
 * Holds price and rule tables for heroes, items, enchanting, skills and the plus-open data as
 * public arrays on a Unity component. Each setter replaces one table. It allocates a new array
 * sized to the incoming list and copies the elements across in the same order. Because of that
 * copy, the table keeps its contents when the caller later adds to or clears the list. The setters
 * are independent of each other, so no call order is needed.
 */
using UnityEngine;
using System.Collections.Generic;

public class PriceDataStorage : MonoBehaviour {
	public int[]				HeroPriceData;			// 영웅 가격테이블.
	public ResItemPrice[]		ItemPriceData;			// 아이템 가격테이블.
	public int[]				HeroEnchantPriceData;	// 영웅 강화 가격테이블.
	public ResItemEnchantPrice[]	ItemEnchantPriceData;// 아이템 강화 가격 테이블 
	public ResHeroEnchantRule[]	EnchantRuleData;		// 영웅 강화 규칙 . %강화 횟수로 강화 단계를 구함.
	public ResSkillPrice[]		SkillPriceData;			// 스킬강화 가격표.
	public ResHeroPlusOpenInfo[]	HeroPlusOpenData;		// 초월 개방정보 테이블.

	/// <summary>
	/// A null list throws when Count is read, and an empty list yields a zero-length table rather
	/// than null.
	/// </summary>
	public void SetHeroPriceData( List<int> inData )
	{
		HeroPriceData = null;
		// Array length follows the list: a list of 5 prices gives indices 0 to 4 in the same
		// order.
		HeroPriceData = new int[inData.Count];

		for( int i=0; i<inData.Count; i++ )
		{
			HeroPriceData[i] = inData[i];
		}
	}

	public void SetItemPriceData( List<ResItemPrice> inData )
	{
		ItemPriceData = null;
		ItemPriceData = new ResItemPrice[inData.Count];
		
		for( int i=0; i<inData.Count; i++ )
		{
			ItemPriceData[i] = inData[i];
		}
	}


	public void SetHeroEnchantPriceData( List<int> inData )
	{
		HeroEnchantPriceData = null;
		HeroEnchantPriceData = new int[inData.Count];
		
		for( int i=0; i<inData.Count; i++ )
		{
			HeroEnchantPriceData[i] = inData[i];
		}
	}
	
	public void SetItemEnchantPriceData( List<ResItemEnchantPrice> inData )
	{
		ItemEnchantPriceData = null;
		ItemEnchantPriceData = new ResItemEnchantPrice[inData.Count];
		
		for( int i=0; i<inData.Count; i++ )
		{
			ItemEnchantPriceData[i] = inData[i];
		}
	}

	public void SetSkillPrice( List<ResSkillPrice> inData )
	{
		SkillPriceData = null;
		SkillPriceData = new ResSkillPrice[inData.Count];
		
		for( int i=0; i<inData.Count; i++ )
		{
			SkillPriceData[i] = inData[i];
		}
	}

	public void SetEnchantRule( List<ResHeroEnchantRule> inData )
	{
		EnchantRuleData = null;
		EnchantRuleData = new ResHeroEnchantRule[inData.Count];
		
		for( int i=0; i<inData.Count; i++ )
		{
			EnchantRuleData[i] = inData[i];
		}
	}

	public void SetHeroPlusOpen( List<ResHeroPlusOpenInfo> inData )
	{
		HeroPlusOpenData = null;
		HeroPlusOpenData = new ResHeroPlusOpenInfo[inData.Count];
		
		for( int i=0; i<inData.Count; i++ )
		{
			HeroPlusOpenData[i] = inData[i];
		}
	}
}
