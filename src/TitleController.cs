/*
 * Runs the title screen from startup to loading the game scene, as a chain of callbacks. Awake
 * builds the fade overlay and caches UI objects. Start picks the language, which starts the
 * version check, the bundle patch, then login through Facebook, guest or the non-Facebook path.
 * After login, web protocol requests run in sequence, each passing the next method as its success
 * callback, until the tutorial step is reconciled, the intro video offered and the "Loading" scene
 * entered. LoadingStep is the shared state: the login chain writes it and the DisplayLoadingStep
 * coroutine reads it to show status text.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Unity runs Awake before Start, so every UI reference cached in Awake exists by the time Start,
/// Update and the login callbacks use it.
/// </summary>
public class TitleController : MonoBehaviour
{
	List<string> ClosedURL = new List<string>();
	Stack<string> StkURL = new Stack<string>();
	/// <summary>
	/// Only DisplayLoadingStep reads this, to pick a status text. None, Patching, Facebook and
	/// Completed map to no text, so the last text shown stays on screen.
	/// </summary>
	enum eLoadingStep
	{
		None,
		ConnectingPatchServer,
		Patching,
		Facebook,
		LoadingUserInfo,
		Initializing,
		Completed,
	}

	/// <summary>
	/// Starts true, so Update returns early until PrepareProcess has initialised resources and
	/// cleared it.
	/// </summary>
	bool bIsPatching = true;
	/// <summary>
	/// Starts true, so the wait loop in PrepareProcess falls straight through unless this has been
	/// set to false first.
	/// </summary>
	bool bTokenSent = true;
	/// <summary>
	/// Set by ActiveTouchScreen and cleared when the intro video starts; one of the three flags
	/// OnClickTouchScreen requires.
	/// </summary>
	private bool bActiveTouch = false;
	/// <summary>
	/// Set when the nickname popup is confirmed; with mentee mode on, it makes
	/// NetCallback_AccountAuth open mentor registration before loading account data.
	/// </summary>
	private bool bNewUser = false;
	bool bOpenWeb = false;
	ScreenChanger screenChanger = null;
	/// <summary>
	/// Lets Update start the fade-in only once, on its first frame.
	/// </summary>
	bool bIsStartedFadeIn = false;
	/// <summary>
	/// Set when the fade-in completes; touches on the title screen are ignored until then.
	/// </summary>
	bool bIsStarted = false;
	/// <summary>
	/// Set once a touch or server selection begins, so further taps on the touch screen are
	/// ignored.
	/// </summary>
	bool bIsChanging = false;
	GameObject TouchScreen = null;
	GameObject BtServerSelect = null;
	UILabel LbServerName = null;
	UISprite SpServerState = null;
	GameObject Process = null;
	UILabel ProcessText = null;
	GameObject FBLoginButton = null;
	GameObject GuestLoginObject = null;

	/// <summary>
	/// Written by each stage of the login chain and polled every 0.1 seconds by DisplayLoadingStep.
	/// </summary>
	eLoadingStep LoadingStep = eLoadingStep.None;
	/// <summary>
	/// Static, so the dot animation counter and its next-tick time live on across reloads of this
	/// scene.
	/// </summary>
	static int dotCount = 0;
	static float TimeCount = 0;

	private static float fCheckTime = 0;

	/// <summary>
	/// Allocates 1024 byte arrays of 1024 bytes each, 1,048,576 bytes of payload in all. The
	/// references are dropped at the end, so all of it becomes collectable garbage once the method
	/// returns.
	/// </summary>
	private void PreAllocateMemoryBlock()
	{
		object[] objects = new object[1024];
		for( int i = 0; i < 1024; ++i)
		{
			objects[i] = new byte[1024];
		}
		objects = null;
	}

	void Awake()
	{
		PreAllocateMemoryBlock();

		// Setting transform.parent keeps the world scale, so localScale is reset to one after
		// reparenting under the UI camera.
		GameObject AnchorChangeScreen = Instantiate(Resources.Load ("Prefabs/UI/Anchor_ChangeScreen"), Vector3.zero, Quaternion.identity) as GameObject;
		GameObject UICamera = GameObject.Find ("UICamera");
		AnchorChangeScreen.transform.parent = UICamera.transform;
		AnchorChangeScreen.transform.localScale = Vector3.one;

		UIAnchor anchor = AnchorChangeScreen.GetComponent<UIAnchor>();
		// The anchor needs the UI camera to position itself; the ScreenChanger found below runs
		// every fade in this class.
		anchor.uiCamera = UICamera.GetComponent<Camera>();
		screenChanger = AnchorChangeScreen.GetComponentInChildren<ScreenChanger>();

		// These child paths must exist in the scene: FindChild returns null for a missing path,
		// and reading .gameObject would then throw inside Awake.
		GameObject MainPanel = UICamera.transform.FindChild("Anchor/MainPanel").gameObject;
		TouchScreen = MainPanel.transform.FindChild("TouchScreen").gameObject;
		// Each of these objects stays hidden until its stage of the flow turns it on.
		TouchScreen.SetActive(false);

		BtServerSelect = MainPanel.transform.FindChild("BtServerInfo").gameObject;
		LbServerName = BtServerSelect.transform.FindChild("LbServerName").GetComponent<UILabel>();
		SpServerState = BtServerSelect.transform.FindChild("SpServer").GetComponent<UISprite>();
		BtServerSelect.SetActive(false);

		FBLoginButton = UICamera.transform.FindChild("Anchor/MainPanel/FBLoginButton").gameObject;
		FBLoginButton.SetActive(false);

		Process = MainPanel.transform.FindChild("Process").gameObject;
		ProcessText = Process.transform.FindChild("ProcessText").GetComponent<UILabel>();
		Process.SetActive(false);

		GuestLoginObject = UICamera.transform.FindChild ("Anchor_DownRight/Panel/Button_GuestLogin").gameObject;
		GuestLoginObject.SetActive(false);

		UILabel LabelVersion = GameObject.Find("Label_Version").GetComponent<UILabel>();
		LabelVersion.text = "v" + VersionChecker.instance.BundleVersion;

		KeyManager.InitKeyboard();
	}

	void Init()
	{
		// The marker key makes this a one-time step: the first run without the marker deletes the
		// stored guest key and writes the marker, and later runs skip it. Init is also re-run
		// after a failed tutorial start, and then only the reset below repeats.
		if(!PlayerPrefs.HasKey("tmpAndroidDeleted"))
		{
			EncryptedPlayerPrefs.DeleteKey("LocalGuestUserKey");
			PlayerPrefs.SetInt("tmpAndroidDeleted", 1);
		}

		Application.RegisterLogCallback(Utility.Game.LogCallback_Exception);
		Application.targetFrameRate = 60;
		ResetGameData();
	}

	/// <summary>
	/// Tears down the singletons and caches that earlier scenes may have filled, so a return to the
	/// title starts clean. The managers are force-deleted before GC.Collect and UnloadUnusedAssets
	/// so that the objects and assets they held can be reclaimed in that pass.
	/// </summary>
	void ResetGameData()
	{
		// Restores normal time in case a previous scene left it slowed or paused.
		Time.timeScale = 1;
		MainLobbyController.iRetryMapIndex = 0;

		SoundManager.instance.Clear();
		ScreenChanger.StackFunc.Clear();
		GameClient.ForceDelete();
		AccountInfo.ForceDelete();
		ResouceManager.ForceDelete();
		SpawnManager.ForceDelete();
		WebClientController.ForceDelete();
		AssetBundleManager.instance.Clear();
		PopupUI_Chat.SavedChats.Clear();
		InputTimeChecker.ForceDelete();
		InAppBillingHandler_IAB.instance.Clear();

		HackException.bAlready = false;

		GC.Collect();
		Resources.UnloadUnusedAssets();

		Utility.Math.Init();
	}

	void Start()
	{
		Init();

		// First run: the system language is mapped to a config value. A language not listed leaves
		// LanguageConfig at its current value, and that value is saved. The language popup then
		// opens with ResultLanguageSet as its callback.
		if(!PlayerPrefs.HasKey("LanguageValue"))
		{
			switch(Application.systemLanguage)
			{
			case SystemLanguage.Korean:
				Utility.Game.LanguageConfig = Utility.Game.ELanguage.Kr;
				break;
			case SystemLanguage.English:
				Utility.Game.LanguageConfig = Utility.Game.ELanguage.En;
				break;
			case SystemLanguage.Thai:
				Utility.Game.LanguageConfig = Utility.Game.ELanguage.Th;
				break;
			case SystemLanguage.Japanese:
				Utility.Game.LanguageConfig = Utility.Game.ELanguage.Jp;
				break;
			}

			PlayerPrefs.SetInt("LanguageValue", (int)Utility.Game.LanguageConfig);

			PopupUI_LanguageSet.instance.OpenWindow(ResultLanguageSet);
		}
		else
		{
			Utility.Game.LanguageConfig = (Utility.Game.ELanguage)PlayerPrefs.GetInt("LanguageValue");

			// A stored Cn is replaced by En and saved back. For example, a stored Cn value ends up
			// with Localization.language set to "English".
			if(Utility.Game.LanguageConfig == Utility.Game.ELanguage.Cn)
			{
				Utility.Game.LanguageConfig = Utility.Game.ELanguage.En;
				PlayerPrefs.SetInt("LanguageValue", (int)Utility.Game.LanguageConfig);
			}

			ResultLanguageSet(true);
		}
	}

	/// <summary>
	/// bResult is not read; the saved config alone decides the Localization language. Every path
	/// into the title flow passes through here, because this starts the version check.
	/// </summary>
	void ResultLanguageSet(bool bResult)
	{
		switch(Utility.Game.LanguageConfig)
		{
		case Utility.Game.ELanguage.Kr:
			Localization.language = "Korean";
			break;
		case Utility.Game.ELanguage.En:
			Localization.language = "English";
			break;
		case Utility.Game.ELanguage.Th:
			Localization.language = "Thailand";
			break;
		case Utility.Game.ELanguage.Cn:
			Localization.language = "China";
			break;
		case Utility.Game.ELanguage.Jp:
			Localization.language = "Japan";
			break;
		}

		LoadingStep = eLoadingStep.ConnectingPatchServer;
		// The string names the public method CompletedCheckVersion below; keep the two in step
		// when renaming.
		VersionChecker.instance.StartChecker(gameObject, "CompletedCheckVersion");

		Singleton<MusicManager>.instance.PlayMusic("Music_Lobby", 1f, 0.5f);
	}

	// Patch.
	public void CompletedCheckVersion()
	{
		ProcessPatch();
	}

	/// <summary>
	/// Adding LoadBundlesScene to this object starts bundle loading; the flow continues at the
	/// public CompletedPatch.
	/// </summary>
	void ProcessPatch()
	{
		LoadingStep = eLoadingStep.Patching;
		Process.SetActive(true);
		gameObject.AddComponent<LoadBundlesScene>();
	}

	/// <summary>
	/// A null or empty string hides the whole Process panel. Otherwise the panel and its label are
	/// made active before the text is set, so a hidden panel reappears with the new text.
	/// </summary>
	void SetProcessText(string str)
	{
		if(string.IsNullOrEmpty(str))
		{
			if(Process.activeSelf)
				Process.SetActive(false);
			return;
		}

		if(!Process.activeSelf)
			Process.SetActive(true);

		if(!ProcessText.gameObject.activeSelf)
			ProcessText.gameObject.SetActive(true);

		ProcessText.text = str;
	}

	/// <summary>
	/// Waits one frame, then waits on bTokenSent before initialising resources. Clearing
	/// bIsPatching afterwards lets Update run past its early return.
	/// </summary>
	IEnumerator PrepareProcess()
	{
		yield return null;

		FacebookHandler.instance.SetBanner();

		int iLoopCount = 0;
		while(!bTokenSent)
		{
			yield return null;
		}

		// Resouce Load at first time.
		ResouceManager.instance.Init();
		DynamicAtlasManager.Instance.ClearAssetNames();
		bIsPatching = false;

		// With Facebook usable, login continues from the SDK via Target. Without it,
		// LoginCallback(false) reaches ActiveLoginObject, whose non-Facebook branch calls
		// GameCenterLoginOK directly.
		if(FacebookHandler.IsUsable)
		{
			LoadingStep = eLoadingStep.Facebook;
			FacebookHandler.instance.Target = gameObject;
			FacebookHandler.instance.InitSDK();
		}
		else
		{
			LoginCallback(false);
		}
	}

	public void OnClickFacebookLogin()
	{
		// Login buttons are hidden before the login call so they cannot be pressed again while it
		// is running.
		if(FB.IsInitialized)
		{
			ActiveLoginObject(false);
			FacebookHandler.instance.CallFBLogin(false);		
		}
	}

	/// <summary>
	/// StopCoroutine with a string only stops coroutines started by name. On success, a stored
	/// GameCenter flag without authentication sends authentication first; otherwise login goes
	/// straight to the global auth request. Either way, the login buttons are hidden on success and
	/// shown on failure.
	/// </summary>
	public void LoginCallback(bool bResult)
	{
		StopCoroutine("SetCanvasColor");
		if(bResult)
		{
			if(PlayerPrefs.GetInt("HasGameCenter", 0) == 1 && !PlayGameCenterManager.Instance.Authenticated)
			{
				PlayGameCenterManager.Instance.Authenticate(gameObject);
			}
			else
			{
				GameCenterLoginOK();
			}
		}

		ActiveLoginObject(!bResult);
	}

	/// <summary>
	/// A false result quits the application.
	/// </summary>
	void CallbackProvision(bool bResult)
	{
		if(!bResult)
		{
			Application.Quit();
		}
	}

	/// <summary>
	/// Success and failure both go to AckAuthGlobal, which only continues when the error code is 0.
	/// </summary>
	void GameCenterLoginOK()
	{
		WebClientController.instance.RequestProtocol(typeof(WebProtocol_AuthGlobal), AckAuthGlobal, AckAuthGlobal);
	}

	void ActiveLoginObject(bool bActive)
	{
		// The buttons are toggled only when their state differs. Without Facebook there are no
		// buttons to show, so login proceeds instead.
		if(FacebookHandler.IsUsable)
		{
			if(FBLoginButton.activeSelf != bActive)
			{
				FBLoginButton.SetActive(bActive);
			}

			if(GuestLoginObject.activeSelf != bActive)
			{
				GuestLoginObject.SetActive(bActive);
			}
		}
		else
		{
			GameCenterLoginOK();
		}
	}

	/// <summary>
	/// Starts the status-text loop and the post-patch preparation together, and records the start
	/// time.
	/// </summary>
	public void CompletedPatch()
	{
		Localization.Clear();

		// Complete preparing of client platform.
		StartCoroutine(DisplayLoadingStep());
		StartCoroutine(PrepareProcess());

		fCheckTime = Time.time;
	}

	void OnFailedLogin(int iErrorCode)
	{
	}

	/// <summary>
	/// Starts the account-data chain: StartLoadInfo, ValueState, block check, hero, item and badge
	/// inventories, guild, Facebook friends, game friends, mentee lists, daily check, version
	/// check, then OnSucceedLogin. Most steps give OnFailedLogin as the failure callback, and the
	/// chain continues only from success callbacks.
	/// </summary>
	void RequestAccountInfo(int iErrorCode)
	{
		LoadingStep = eLoadingStep.LoadingUserInfo;
		WebClientController.instance.RequestProtocol(typeof(WebProtocol_StartLoadInfo), RequestServerInfo, OnFailedLogin);
	}

	void RequestServerInfo(int iErrorCode)
	{
		LoadingStep = eLoadingStep.LoadingUserInfo;
		WebClientController.instance.RequestProtocol(typeof(WebProtocol_ValueState), ReqeustHackCheck, OnFailedLogin);
	}

	/// <summary>
	/// HTime is parsed with int.Parse, which throws on a non-numeric value. An absent key or a
	/// value of 0 goes straight to RequestHeroInfo(0). A positive value is cast to a block time and
	/// sent first.
	/// </summary>
	void ReqeustHackCheck(int iErrorCode)
	{
		int iNumber = 0;
		if(EncryptedPlayerPrefs.HasKey("HTime"))
		{
			iNumber = int.Parse(EncryptedPlayerPrefs.GetString("HTime"));
		}

		if(iNumber > 0)
		{
			WebProtocol_AddBlockUser Protocol = (WebProtocol_AddBlockUser)WebClientController.instance.GetProtocol(typeof(WebProtocol_AddBlockUser));
			if(Protocol != null)
			{
				Protocol.bResetLevel = false;
				Protocol.blockTime = (WebProtocol_AddBlockUser.EBlockTime)iNumber;
				Protocol.Request(RequestHeroInfo, OnFailedLogin);
			}
		}
		else
		{
			RequestHeroInfo(0);
		}
	}

	void RequestHeroInfo(int iErrorCode)
	{
		WebClientController.instance.RequestProtocol(typeof(WebProtocol_LoadHeroInventory), RequestItemInfo, OnFailedLogin);
	}

	void RequestItemInfo(int iErrorCode)
	{
		WebClientController.instance.RequestProtocol(typeof(WebProtocol_LoadItemInventory), ReqeustBadgeInfo, OnFailedLogin);
	}

	void ReqeustBadgeInfo(int iErrorCode)
	{
		WebClientController.instance.RequestProtocol(typeof(WebProtocol_LoadBadgeInventory), RequestMyGuildInfo, OnFailedLogin);
	}

	/// <summary>
	/// The guild member list comes from the StartLoadInfo response. Success and failure of the
	/// guild request both continue to the friend step, so a guild failure does not stop login.
	/// </summary>
	void RequestMyGuildInfo(int iErrorCode)
	{
		if(AccountInfo.instance.Account.HasGuild())
		{
			WebProtocol_StartLoadInfo StartLoadInfo = (WebProtocol_StartLoadInfo)WebClientController.instance.GetProtocol(typeof(WebProtocol_StartLoadInfo));
			WebProtocol_GuildMemberInfo Protocol = (WebProtocol_GuildMemberInfo)WebClientController.instance.GetProtocol(typeof(WebProtocol_GuildMemberInfo));
			
			Protocol.RefGInfo = AccountInfo.instance.Guild;
			Protocol.MemberSeqs = StartLoadInfo.GuildMembers;
			Protocol.Request(RequestFacebookFriends, RequestFacebookFriends);
		}
		else
		{
			RequestFacebookFriends(0);
		}
	}

	void RequestFacebookFriends(int iErrorCode)
	{
		// Without a Facebook session the friend fetch is skipped and the chain continues directly.
		if(FacebookHandler.IsUsable && FB.IsLoggedIn)
		{
			FacebookHandler.instance.GetAppFriendList();
		}
		else
		{
			SuccessLoadFacebookFriend();
		}
	}

	public void SuccessLoadFacebookFriend()
	{
		WebProtocol_StartLoadInfo StartLoadInfo = (WebProtocol_StartLoadInfo)WebClientController.instance.GetProtocol(typeof(WebProtocol_StartLoadInfo));
		// The guild step has already used GuildMembers by now, so it is cleared here.
		StartLoadInfo.GuildMembers.Clear();

		// The Facebook friend list request is sent only when there are app friends; otherwise this
		// moves on to game friends.
		if(FacebookHandler.IsUsable && FacebookHandler.instance.FBAppFriends.Count > 0)
		{
			WebClientController.instance.RequestProtocol(typeof(WebProtocol_LoadFacebookFriends), RequestGameFriend, OnFailedLogin);
		}
		else
		{
			RequestGameFriend(0);
		}
	}

	void RequestKakaoInviteFriends(int iErrorCode)
	{
	}

	void RequestGameFriend(int iErrorCode)
	{
		// Clears the user IDs the Facebook friend request used, once it has run.
		if(FacebookHandler.IsUsable && FB.IsLoggedIn)
		{
			WebProtocol_LoadFacebookFriends Protocol = (WebProtocol_LoadFacebookFriends)WebClientController.instance.GetProtocol(typeof(WebProtocol_LoadFacebookFriends));
			Protocol.userIds.Clear();
		}

		// With mentee mode on, both mentee lists load before the daily check; otherwise the friend
		// info goes straight to the daily check.
		if(Utility.Game.UseMentee)
		{
			WebClientController.instance.RequestProtocol(typeof(WebProtocol_FriendGetInfo), RequestMenteeFriend, OnFailedLogin);
		}
		else
		{
			WebClientController.instance.RequestProtocol(typeof(WebProtocol_FriendGetInfo), RequestDailyCheck, OnFailedLogin);
		}
	}

	/// <summary>
	/// The same LoadMenteeFriends protocol object is reused: this request asks for Mentee, and
	/// RequestApplicant then switches it to Applicant and sends it again. The type is only changed
	/// after a successful previous step.
	/// </summary>
	void RequestMenteeFriend(int iErrorCode)
	{
		WebProtocol_LoadMenteeFriends Protocol = (WebProtocol_LoadMenteeFriends)WebClientController.instance.GetProtocol(typeof(WebProtocol_LoadMenteeFriends));
		if(Protocol != null && iErrorCode == (int)WebProtocol.EResult.Success)
		{
			Protocol.MenteeType = MenteeInfo.MenteeType.Mentee;
		}
		WebClientController.instance.RequestProtocol(typeof(WebProtocol_LoadMenteeFriends), RequestApplicant, OnFailedLogin);
	}

	void RequestApplicant(int iErrorCode)
	{
		WebProtocol_LoadMenteeFriends Protocol = (WebProtocol_LoadMenteeFriends)WebClientController.instance.GetProtocol(typeof(WebProtocol_LoadMenteeFriends));
		if(Protocol != null && iErrorCode == (int)WebProtocol.EResult.Success)
		{
			Protocol.MenteeType = MenteeInfo.MenteeType.Applicant;
		}
		WebClientController.instance.RequestProtocol(typeof(WebProtocol_LoadMenteeFriends), RequestDailyCheck, OnFailedLogin);
	}

	void RequestDailyCheck(int iErrorCode)
	{
		WebClientController.instance.RequestProtocol(typeof(WebProtocol_DailyCheck), RequestCheckVersion, OnFailedLogin);
	}

	/// <summary>
	/// The daily check is marked as reported from the title screen only when it succeeded with a
	/// non-zero DayCount. Any error stops the chain. When the version checker allows skipping, the
	/// version request is bypassed.
	/// </summary>
	void RequestCheckVersion(int iErrorCode)
	{
		WebProtocol_DailyCheck Protocol = (WebProtocol_DailyCheck)WebClientController.instance.GetProtocol(typeof(WebProtocol_DailyCheck));
		if(Protocol != null)
		{
			if(iErrorCode == 0 && Protocol.DayCount != 0)
			{
				Protocol.bTitleReqSuccess = true;
			}
		}

		if(iErrorCode != 0)
		{
			OnFailedLogin(iErrorCode);
		}
		else
		{
			if(!VersionChecker.instance.canSkip)
			{
				WebClientController.instance.RequestProtocol(typeof(WebProtocol_CheckVersion), OnSucceedLogin, OnFailedLogin);
			}
			else
			{
				OnSucceedLogin(0);
			}
		}
	}

	void CompletedPrecacheFriendsPhoto(bool bResult)
	{
		StartCoroutine("Initializing");
	}

	/// <summary>
	/// Waits a frame, then reconciles the stored tutorial step with actual progress. Below Shop, an
	/// account Level that parses to 2 or more jumps to Completed. Otherwise each if below checks
	/// the value the previous one may have set, so one pass can advance several steps. For example,
	/// None with 5 heroes, 4 valid units in deck 0, one hero with Enchant at 1 or more, and any
	/// equipment goes through every step to Completed.
	/// </summary>
	IEnumerator Initializing()
	{
		yield return null;

		PopupUI_Tutorial.eTutorialStep PrevStep = AccountInfo.instance.Account.tutorialStep;
		bool bPassTutorialCheck = false;

		int AccountLevel = 0;
		if(AccountInfo.instance.Account.tutorialStep < PopupUI_Tutorial.eTutorialStep.Shop
			&& int.TryParse(AccountInfo.instance.Account.Level, out AccountLevel) && AccountLevel >= 2)
		{
			AccountInfo.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.Completed;
			bPassTutorialCheck = true;
		}

		if (!bPassTutorialCheck)
		{
			if (AccountInfo.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.None && AccountInfo.instance.HeroCount >= 3)
			{
				AccountInfo.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.JoinParty;
			}

			if (AccountInfo.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.JoinParty)
			{
				DeckInfo dInfo = AccountInfo.instance.GetDeckInfo(0);
				if (dInfo.ValidCount() >= 3)
				{
					AccountInfo.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.Battle;
				}
			}

			if (AccountInfo.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.Battle && AccountInfo.instance.HeroCount >= 4)
			{
				AccountInfo.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.HeroEnchant;
			}

			if (AccountInfo.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.HeroEnchant)
			{
				foreach (KeyValuePair<string, HeroInfo> pair in AccountInfo.instance.heroes)
				{
					HeroInfo hInfo = pair.Value;
					if (hInfo.Enchant >= 1f)
					{
						AccountInfo.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.Battle2;
						break;
					}
				}
			}

			if (AccountInfo.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.Battle2 && AccountInfo.instance.HeroCount >= 4)
			{
				AccountInfo.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.JoinParty2;
			}

			if (AccountInfo.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.JoinParty2)
			{
				DeckInfo dInfo = AccountInfo.instance.GetDeckInfo(0);
				if (dInfo.ValidCount() >= 4)
				{
					AccountInfo.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.ItemTake;
				}
			}

			if (AccountInfo.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.ItemTake && AccountInfo.instance.equipments.Count > 0)
			{
				AccountInfo.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.ItemEquipEnchant;
			}

			if (AccountInfo.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.ItemEquipEnchant)
			{
				// ItemEquipEnchant always advances to Shop; it has no progress condition of its
				// own.
				AccountInfo.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.Shop;
			}

			if (AccountInfo.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.Shop && AccountInfo.instance.HeroCount >= 5)
			{
				AccountInfo.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.Completed;
			}
		}
		
		// Only a changed step is sent to the server; both branches then continue to the video
		// prompt.
		if(PrevStep != AccountInfo.instance.Account.tutorialStep)
		{
			RequestTutorialStep();
		}
		else
		{
			CallbackPlayVideo(0);
		}
	}

	/// <summary>
	/// Resetting LoadingStep to None stops DisplayLoadingStep from writing text.
	/// SetProcessText(null) hides the panel, and the touch screen and server button take its place.
	/// </summary>
	public void ActiveTouchScreen()
	{
		float fElapsed = Time.time - fCheckTime;
		bActiveTouch = true;

		LoadingStep = eLoadingStep.None;
		SetProcessText(null);

		if(!TouchScreen.activeSelf)
		{
			TouchScreen.SetActive(true);
		}

		if(!BtServerSelect.activeSelf)
		{
			BtServerSelect.SetActive(true);
		}
	}

	/// <summary>
	/// A missing PlayedVideo key counts as 0, so the prompt appears until a choice has been made
	/// once.
	/// </summary>
	protected virtual void CallbackPlayVideo(int iErrorCode)
	{
		int iIsPlayedVideo = 0;
		if(PlayerPrefs.HasKey("PlayedVideo"))
		{
			iIsPlayedVideo = PlayerPrefs.GetInt("PlayedVideo");
		}

		if(iIsPlayedVideo == 0)
		{
			PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("AskVideo"), MessageBox_CallbackPlayVideo, null, null, null);
		}
		else
		{
			DisplayPromotionView();
		}
	}

	/// <summary>
	/// The flag is written after either answer, so the prompt is not shown again. Declining goes
	/// straight to the promotion view.
	/// </summary>
	void MessageBox_CallbackPlayVideo(bool bResult)
	{
		if(bResult)
		{
			bActiveTouch = false;
			StartCoroutine(playVideo(VersionChecker.instance.introURL));
		}
		else
		{
			DisplayPromotionView();
		}
		
		PlayerPrefs.SetInt("PlayedVideo", 1);

	}

	void MessageBox_Callback_FailedPlayMovie(bool bResult)
	{

	}

	/// <summary>
	/// Waits one second and the end of the frame before playing. An exception is shown to the
	/// player with its text, and an empty URL shows the same message with "0". Every path waits one
	/// more second and then shows the promotion view.
	/// </summary>
	IEnumerator playVideo(string URL)
	{
		if (!string.IsNullOrEmpty(URL))
		{
			yield return new WaitForSeconds(1f);
			yield return new WaitForEndOfFrame();
			try
			{
				Handheld.PlayFullScreenMovie(URL, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
			}
			catch (Exception e)
			{
				string msg = string.Format(Localization.Get("FailedPlayVideo"), e.ToString());
				PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Confirm, msg, null);
			}
		}
		else
		{
			string msg = string.Format(Localization.Get("FailedPlayVideo"), "0");
			PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Confirm, msg, null);
		}
		yield return new WaitForSeconds(1f);
		DisplayPromotionView();
	}

	/// <summary>
	/// The reconciled step is stored one lower before the request; for example, a numeric value of
	/// 7 becomes 6. Success, failure and a null protocol all continue to CallbackPlayVideo.
	/// </summary>
	protected virtual void RequestTutorialStep()
	{
		// Update tutorial step before this.
		int eTutorialStep = (int)AccountInfo.instance.Account.tutorialStep;
		eTutorialStep--;
		AccountInfo.instance.Account.tutorialStep = (PopupUI_Tutorial.eTutorialStep)eTutorialStep;
		
		WebProtocol_TutorialUpdate Protocol = (WebProtocol_TutorialUpdate)WebClientController.instance.RequestProtocol(typeof(WebProtocol_TutorialUpdate), CallbackPlayVideo, CallbackPlayVideo);
		
		if(Protocol == null)
		{
			CallbackPlayVideo(0);
		}
	}

	void StartInitializing()
	{
		LoadingStep = eLoadingStep.Initializing;
		CompletedPrecacheFriendsPhoto(true);
	}

	void MessageBoxCallback_FailedPurchaseList(bool bResult)
	{
		StartInitializing();
	}

	void Result_CheckPurchase(bool bResult)
	{
		StartInitializing();
	}

	/// <summary>
	/// The purchase check result is ignored; initialising starts whichever way it ends.
	/// </summary>
	void CheckPurchaseList()
	{
		if(InAppBillingHandler_IAB.IsUsable)
			InAppBillingHandler_IAB.instance.TryCheckPurchases(Result_CheckPurchase);
		else
			StartInitializing();
	}

	void OnSucceedLogin(int iErrorCode)
	{
		CheckPurchaseList();
	}

	void CompletedFadeIn()
	{
		bIsStarted = true;
	}

	/// <summary>
	/// The tutorial battle uses map 0 from the resource manager.
	/// </summary>
	void CompletedFadeOut_Tutorial()
	{
		ResMap map = ResouceManager.instance.GetResMap(0);
		SceneController.SetMapInfo(map, SceneController.EBattleMode.Tutorial_BasicBattle);
		LoadingController.SetLoadSceneInfo(map);
		Application.LoadLevel("Loading");
	}

	/// <summary>
	/// On failure this runs Init, which resets game data; it does not resend the tutorial request.
	/// </summary>
	void NetworkCallBack_StartTutorial(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			screenChanger.FadeOut(0.5f, CompletedFadeOut_Tutorial);
		}
		else
		{
			Init();
		}
	}

	void RequestTutorial()
	{
		WebProtocol_StoryMode_Start protocol_Start = (WebProtocol_StoryMode_Start)WebClientController.instance.GetProtocol(typeof(WebProtocol_StoryMode_Start));

		// The protocol is tested through its type's implicit bool conversion. With no protocol,
		// this fades to the Loading scene without setting up a tutorial battle.
		if(protocol_Start)
		{
			ResMap map = ResouceManager.instance.GetResMap(0);
			SceneController.SetMapInfo(map, SceneController.EBattleMode.Tutorial_BasicBattle);
			protocol_Start.friendUID = string.Empty;
			protocol_Start.Request(NetworkCallBack_StartTutorial, NetworkCallBack_StartTutorial);
		}
		else
		{
			screenChanger.FadeOut(0.5f, CompletedFadeOut);
		}
	}

	void CompletedFadeOut()
	{
		// Null load info sends the Loading scene to its default target.
		LoadingController.SetLoadSceneInfo(null);
		Application.LoadLevel("Loading");
	}

	public void OnClick_GuestLogin()
	{
		// The confirm button, labelled for guest login, logs in as guest; the other, labelled for
		// Facebook, starts Facebook login.
		PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("QuickLoginMsg"), CallbackGuest, null, Localization.Get("GuestLogin"), Localization.Get("FacebookLogin"));
	}

	void CallbackGuest(bool bResult)
	{
		if(bResult)
		{
			LoginCallback(true);
		}
		else
		{
			OnClickFacebookLogin();
		}
	}

	void MessageBoxCallback_RestoreAccountComplete(bool bResult)
	{
// Input Guest or facebook login ID
		RequestExistID(false);
	}

	/// <summary>
	/// Only a successful restore shows the confirmation, after which the ID check runs again.
	/// </summary>
	void NetCallback_AccountRestore(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("AccountRestoreCompleted"), MessageBoxCallback_RestoreAccountComplete);
		}
	}

	void MessageBoxCallback_RestoreAccount(bool bResult)
	{
		if(bResult)
		{
			// Request Protocol
			WebClientController.instance.RequestProtocol(typeof(WebProtocol_AccountRestore), NetCallback_AccountRestore, NetCallback_AccountRestore);
		}
		else
		{
			// Declining a restore reloads build scene 0.
			Application.LoadLevel(0);
		}
	}

	void MessageBoxCallback_NewAccount(bool bResult)
	{
		// Input Guest or facebook login ID
		RequestExistID(false);
	}

	/// <summary>
	/// accountValidType 0 continues to account data, 1 offers a restore, and any other value
	/// reports a deleted account. The daily counter below runs whatever the error code.
	/// </summary>
	void NetCallback_AccountAuth(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			WebProtocol_AccountAuth Protocol = (WebProtocol_AccountAuth)WebClientController.instance.GetProtocol(typeof(WebProtocol_AccountAuth));

			if(Protocol.accountValidType == 0)
			{
				if(bNewUser && Utility.Game.UseMentee)
				{
					PopupMessageBox_MentorRegister.instance.OpenWindow(MessageBoxCallback_MentorRegister);
				}
				else
				{
					RequestAccountInfo(0);
				}
			}
			else if(Protocol.accountValidType == 1)
			{
				PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("AccountRestore"), MessageBoxCallback_RestoreAccount);
			}
			else
			{
				PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("AccountDeleted"), MessageBoxCallback_NewAccount);
			}
		}

		int iLastPlayDay = PlayerPrefs.HasKey("SHPlayDayOfYear")? PlayerPrefs.GetInt("SHPlayDayOfYear"): 0;

		// When the server's day of year differs from the stored one, the stored day is updated and
		// SHCount is reset to "0"; for example, stored 45 against server 46 resets it.
		if(iLastPlayDay != AccountInfo.instance.serverTime.DayOfYear)
		{
			PlayerPrefs.SetInt("SHPlayDayOfYear", AccountInfo.instance.serverTime.DayOfYear);
			
			EncryptedPlayerPrefs.SetString("SHCount", "0");
		}
	}

	void MessageBoxCallback_MentorRegister(bool bResult)
	{
		// Only a confirmed registration continues loading.
		if(bResult)
		{
			RequestAccountInfo(0);
		}
	}

	public void RequestAccountAuth(string nickName)
	{
		// An existing account is authenticated with an empty nickname; a new one gets the nickname
		// from the popup.
		WebProtocol_AccountAuth Protocol = (WebProtocol_AccountAuth)WebClientController.instance.GetProtocol(typeof(WebProtocol_AccountAuth));
		if(Protocol != null)
		{
			Protocol.uniqueID = AccountInfo.UniqueIdentifier;
			Protocol.nickName = nickName;
			Protocol.Request(NetCallback_AccountAuth, NetCallback_AccountAuth);
		}
	}

	void MessageBoxCallback_NickName(bool bResult)
	{
		// A confirmed nickname marks the player as new and re-enters the auth result handling with
		// code 0.
		if(bResult)
		{
			// Analysis
			PartyTrackHandler.SetEvent_PartyTrack(33355);

			bNewUser = true;
			NetCallback_AccountAuth(0);
		}
	}

	/// <summary>
	/// Setting bIsChanging and hiding the touch screen block taps while the server popup is open.
	/// </summary>
	public void OnClickServerSelect()
	{
		PopupUI_ServerSelect.instance.OpenWindow(Callback_ServerSelect);

		bIsChanging = true;
		if(TouchScreen.activeSelf)
		{
			TouchScreen.SetActive(false);
		}

		if(BtServerSelect.activeSelf)
		{
			BtServerSelect.SetActive(false);
		}
	}

	public void NetCallback_ExistID(int iErrorCode)
	{
		// bIsCreated decides between authenticating an existing account and asking for a nickname;
		// a non-success code stops here.
		if(iErrorCode == (int)WebProtocol.EResult.Success)
		{
			WebProtocol_ExistID Protocol = (WebProtocol_ExistID)WebClientController.instance.GetProtocol(typeof(WebProtocol_ExistID));
			Callback_ServerSelect(Protocol.bIsCreated);	
		}
	}

	void Callback_ServerSelect(bool bResult)
	{
		// Clearing LoadingStep stops the status text while the nickname popup is up.
		if(bResult)
		{
			RequestAccountAuth(string.Empty);
		}
		else
		{
			LoadingStep = eLoadingStep.None;
			PopupMessageBox_NickName.instance.OpenWindow(MessageBoxCallback_NickName);	
		}
	}

	void AckAuthGlobal(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			// Input Guest or facebook login ID
			RequestExistID(false);
		}
	}

	public void RequestExistID(bool bIsGuest = false)
	{
		LoadingStep = eLoadingStep.LoadingUserInfo;
		// A Facebook session first fetches the locale; both paths end in ExistID.
		if(FacebookHandler.IsUsable && FB.IsLoggedIn)
		{
			FB.API("me?fields=locale", Facebook.HttpMethod.GET, CallbackLocale);
		}
		else
		{
			ExistID();
		}
	}

	void CallbackLocale(FBResult result)
	{
		// Locale is cleared first, so a null result or a failed parse leaves it empty. Only
		// strings longer than 2 characters are cut to their last two: "en_US" has length 5, giving
		// Substring(3, 2) = "US". A bare "ko" leaves it empty.
		FacebookHandler.instance.Locale = string.Empty;
		if(result != null)
		{
			SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(result.Text);
			if(node != null)
			{
				string _locale = node["locale"].Value;
				int _length = _locale.Length;
				if(_length > 2)
				{
					// ex) en_US
					// DB field 2..
					FacebookHandler.instance.Locale = _locale.Substring(_length - 2, 2);
				}
			}
		}

		ExistID();
	}

	public void ExistID()
	{
		WebProtocol_ExistID Protocol = (WebProtocol_ExistID)WebClientController.instance.GetProtocol(typeof(WebProtocol_ExistID));
		
		// With no ExistID protocol, the account check is skipped and login goes straight to the
		// purchase check.
		if(Protocol != null)
		{
			Protocol.uniqueID = AccountInfo.UniqueIdentifier;
			Protocol.Request(NetCallback_ExistID, NetCallback_ExistID);
		}
		else
		{
			OnSucceedLogin(0);
		}
	}

	void MessageBoxCallback_ExitGame(bool bResult)
	{
		if(bResult)
		{
			Application.Quit();
		}
	}

	/// <summary>
	/// Runs for the rest of the scene once CompletedPatch starts it, refreshing every 0.1 seconds.
	/// Every 0.5 seconds dotCount advances 0, 1, 2, 3, then back to 0, so "UserLoading" shows its
	/// text followed by zero to three dots.
	/// </summary>
	IEnumerator DisplayLoadingStep()
	{
		while(true)
		{
			if(TimeCount < Time.time)
			{
				TimeCount = Time.time + 0.5f;
				++dotCount;
				if(dotCount > 3)
					dotCount = 0;
			}

			string localizeKey = string.Empty;

			switch(LoadingStep)
			{
			case eLoadingStep.None:
				break;
			case eLoadingStep.ConnectingPatchServer:
				localizeKey = "Connecting";
				break;
			case eLoadingStep.Patching:
				break;
			case eLoadingStep.Facebook:
				localizeKey = string.Empty;
				break;
			case eLoadingStep.LoadingUserInfo:
				localizeKey = "UserLoading";
				break;
			case eLoadingStep.Initializing:
				localizeKey = "Initializing";
				break;
			}

			string msg = string.Empty;
			if(!string.IsNullOrEmpty(localizeKey))
			{
				msg = Localization.Get(localizeKey);
			}

			string strDot = string.Empty;
			switch(dotCount)
			{
			case 1:
				strDot = ".";
				break;
			case 2:
				strDot = "..";
				break;
			case 3:
				strDot = "...";
				break;
			}

			if(!string.IsNullOrEmpty(msg))
			{
				SetProcessText(msg + strDot);
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	public void OnClickTouchScreen()
	{
		// Needs the fade-in done, no change in progress, and the touch screen activated.
		// bIsChanging is set first so repeated taps are ignored, and the tap proceeds as for an
		// existing account.
		if(bIsStarted && !bIsChanging && bActiveTouch)
		{
			bIsChanging = true;
			Callback_ServerSelect(true);
			if(TouchScreen.activeSelf)
			{
				TouchScreen.SetActive(false);
			}

			if(BtServerSelect.activeSelf)
			{
				BtServerSelect.SetActive(false);
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// Check exit game.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// The back key goes to the top popup when one is open; otherwise it asks to exit the
			// game.
			if(!Singleton_PrefabUI_Count.IsExistPopupObject)
			{
				PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("NoticeWantExitGame"), MessageBoxCallback_ExitGame);
			}
			else
			{
				Singleton_PrefabUI_Count.PressBackKeyLastPrefabUI();
			}
		}

		// The fade-in starts on the first frame, after Awake has created screenChanger.
		if(!bIsStartedFadeIn)
		{
			screenChanger.FadeIn(0.5f, CompletedFadeIn);
			bIsStartedFadeIn = true;
			return;
		}

		if(bIsPatching)
		{
			return;
		}

		if(bOpenWeb)
		{
			return;
		}
	}

	void StartGameScene(bool bResult)
	{
		// The chosen server index is saved. An account still at tutorial step None enters the
		// tutorial battle; any other step fades to the Loading scene.
		PlayerPrefs.SetInt("PrevServerIndex", WebProtocol.ServerIndex);

		if(AccountInfo.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.None)
		{
			RequestTutorial();
		}
		else
		{
			screenChanger.FadeOut(0.5f, CompletedFadeOut);
		}
	}

	void DisplayPromotionView()
	{
		WebProtocol_StartLoadInfo Protocol = (WebProtocol_StartLoadInfo)WebClientController.instance.GetProtocol(typeof(WebProtocol_StartLoadInfo));
		
		// The promotion popup opens only when the load info has URLs; its callback is
		// StartGameScene either way.
		if(Protocol.URLs.Count > 0)
		{
			PopupUI_Promotion.instance.OpenWindow(StartGameScene);
		}
		else
		{
			StartGameScene(true);
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// When the app resumes with Facebook initialised but not logged in, the login buttons are
		// shown again.
		if(!pauseStatus && FacebookHandler.IsUsable && FB.IsInitialized && !FB.IsLoggedIn)
		{
			ActiveLoginObject(true);
		}
	}

	/// <summary>
	/// Reapplies the Facebook canvas background every 0.5 seconds; LoginCallback stops it by name.
	/// </summary>
	IEnumerator SetCanvasColor()
	{
		while(true)
		{
			FacebookHandler.instance.ConfigureCanvasBG();
			yield return new WaitForSeconds(0.5f);
		}
	}
}
