// Stands in for the Google Play Games plug-in: nobody is signed in, so there is no achievement screen to show.
using UnityEngine;

public class PlayGameCenterManager
{
	public static readonly PlayGameCenterManager Instance = new PlayGameCenterManager();

	public bool Authenticated;

	// The sign-in fails; the title goes on to the game's own sign-in as it does without Game Center.
	public void Authenticate(GameObject target)
	{
		Authenticated = false;
		if (target != null)
			target.SendMessage("GameCenterLoginOK");
	}

	public void ShowAchievementsUI()
	{
	}
}
