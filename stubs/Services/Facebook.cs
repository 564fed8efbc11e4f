// Stands in for the Facebook SDK and the game's FacebookHandler: nobody is signed in to Facebook and there are no Facebook friends, so the game takes its guest way.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
	public enum HttpMethod
	{
		GET,
	}
}

public class FBResult
{
	public string Text;
}

public class FBFriend
{
	public string nickname;
	public string profileImageUrl;
}

public static class FB
{
	public static bool IsInitialized = false;
	public static bool IsLoggedIn = false;

	// Not signed in: every Graph API call fails, and the callback gets no result.
	public static void API(string query, Facebook.HttpMethod method, System.Action<FBResult> callback)
	{
		if (callback != null)
			callback(null);
	}

	public static void Logout()
	{
		IsLoggedIn = false;
	}
}

public class FacebookHandler : Singleton<FacebookHandler>
{
	public static readonly bool IsUsable = false;

	public GameObject Target;
	public string Locale = string.Empty;
	public Dictionary<string, FBFriend> FBAppFriends = new Dictionary<string, FBFriend>();
	public List<FBFriend> FBInvitableFriends = new List<FBFriend>();

	// The SDK is never ready: the title hears that the sign-in failed.
	public void InitSDK()
	{
		CallFBLogin(false);
	}

	public void CallFBLogin(bool bReLogin)
	{
		if (Target != null)
			Target.SendMessage("LoginCallback", false);
	}

	// The friend list is empty, and loaded at once.
	public void GetAppFriendList()
	{
		FBAppFriends.Clear();
		if (Target != null)
			Target.SendMessage("SuccessLoadFacebookFriend");
	}

	public string GetFacebookFriendName(string userID)
	{
		FBFriend friend;
		return userID != null && FBAppFriends.TryGetValue(userID, out friend) ? friend.nickname : string.Empty;
	}

	// An invitation goes nowhere: nobody is signed in to send it.
	public void CallFriendMessage(int index)
	{
	}

	// The banner and the canvas colour belong to Facebook's web canvas, which is not shown.
	public void SetBanner()
	{
	}

	public void ConfigureCanvasBG()
	{
	}
}
