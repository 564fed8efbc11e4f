// Stands in for the AdFresca marketing SDK and the game's AdFrescaHandler: it records the custom parameters and events it is given, and shows no marketing moment.
using System.Collections.Generic;
using UnityEngine;

public static class FrescaConstsLibrary
{
	public static class AdCustomParamKey
	{
		public const int IsUsed_Gold1 = 5;
		public const int IsUsed_Gold2 = 6;
		public const int IsUsed_Gold3 = 7;
	}
}

public class AdFrescaHandler : Singleton<AdFrescaHandler>
{
	public static bool bSavedCompleteTutorial;

	public Dictionary<int, long> CustomParameters = new Dictionary<int, long>();
	public List<string> Events = new List<string>();

	public void AdFrescaStart()
	{
		Events.Add("start");
	}

	public void SetCustomParameter(int index, long value)
	{
		CustomParameters[index] = value;
	}

	public void SetCustomParameter(int index, bool value)
	{
		SetCustomParameter(index, value ? 1L : 0L);
	}

	public void SendSoftItemPurchased(string itemID, string itemName, float price, string currency)
	{
		Events.Add(string.Format("purchase {0} {1} {2} {3}", itemID, itemName, price, currency));
	}

	public void LoadMarketingMoment(int eventIndex)
	{
		Events.Add("moment " + eventIndex);
	}

	// Nothing was loaded to show.
	public void ShowMarketingMoment()
	{
	}

	// The game was not opened from a push message: there is no deep link to follow.
	public void CheckPushEnterDeepLink(MonoBehaviour lobby)
	{
	}
}
