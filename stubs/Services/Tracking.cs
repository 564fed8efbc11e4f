// Stands in for the PartyTrack and MAT install-tracking SDKs: they record what they are told and send nothing.
using System.Collections.Generic;

public static class PartyTrackHandler
{
	public enum EPartyEvent
	{
		Tutorial_Completed,
	}

	public static List<int> Events = new List<int>();

	public static void SetEvent_PartyTrack(int eventID)
	{
		Events.Add(eventID);
	}
}

public static class MATHandler
{
	public static int LoginCount;

	public static void Login()
	{
		++LoginCount;
	}
}
