// Stands in for the Kakao SDK and the game's KakaoHandler: nobody is signed in to Kakao and the friend lists are empty.
using System.Collections.Generic;
using UnityEngine;

public class KakaoHandler : Singleton<KakaoHandler>
{
	public static readonly bool IsUsable = false;

	public GameObject target;

	public bool IsRefreshTimeFriends()
	{
		return false;
	}

	// Not signed in: the friend request fails at once.
	public void Request_Friends()
	{
		if (target != null)
			target.SendMessage("KakaoResult_FriendsInfo", false);
	}
}

public class KakaoLocalUser
{
	public static readonly KakaoLocalUser Instance = new KakaoLocalUser();

	public string profileImageUrl = string.Empty;
}

public class KakaoFriends
{
	public class Friend
	{
		public string profileImageUrl;
	}

	public static readonly KakaoFriends Instance = new KakaoFriends();

	public List<Friend> appFriends = new List<Friend>();
	public List<Friend> friends = new List<Friend>();
}
