/*
 * Shows another player's profile and four-hero deck inside the lobby, and lets the user rotate and
 * animate those heroes. A public entry point asks for confirmation and then sends a visit request.
 * The request fills hInfos and fVisitInfo and, on success, pushes a FriendVisit screen whose
 * activation callback builds the 3D models and the account panel. The hero models and the three
 * effect arrays are shared with MainLobbyController, so this view destroys the lobby's models
 * before building its own and releases them again when disabled. Update only reacts while
 * FriendVisit is the top screen-stack state.
 */
using System;
using UnityEngine;

public class FriendVisitUI : MonoBehaviour {

	private GuildInfo gInfo;
	/// <summary>
	/// Guards InitUI so that whichever of Start or CallbackVisit runs first does the lookups, and
	/// the other skips them.
	/// </summary>
	private bool bInitUI = false;

	private MainLobbyController MainCtrl;
	/// <summary>
	/// These three arrays are the same array objects held by MainLobbyController, so slots set or
	/// cleared here are seen there too.
	/// </summary>
	private GameObject[] TranscendEffect;
	private GameObject[] Transcend2ndEffect;
	private GameObject[] SoulMasterEffect;
	private UILabel	LbTopInfoTitle;

	/// <summary>
	/// Drag state: TouchedModel is the root of the hero pressed on, and TouchedPosition is the
	/// pointer position from the previous frame, used for rotation deltas.
	/// </summary>
	private bool	bIsTouched		= false;
	private Vector3 TouchedPosition	= new Vector3();
	private GameObject TouchedModel	= null;
	private Camera uiCamera	= null;

	private WebProtocol_FriendVisit VisitPtc;
	private GameObject FriendVisitMain;
	private GameObject FriendViewMain;

	private string UserUID	= null;

	UIButton		BtGuildView;
	UILobby_UnitInfo[] UnitInfos = new UILobby_UnitInfo[4];

	/// <summary>
	/// Both objects are handed to the visit protocol, which fills them. They are then read by
	/// UpdateCurrentDeck and UpdateAccountInfo.
	/// </summary>
	public FriendInfo fVisitInfo = new FriendInfo();
	public HeroInfo[] hInfos		= new HeroInfo[4];

	private ResultDelegate CallerFunc;

	private GameObject		Buff05;
	private GameObject		Buff06;
	private UILabel			LBBuff05;
	private UILabel			LBBuff06;

	public void Start()
	{
		if (bInitUI ==false)
		{
			InitUI();
		}
	}

	/// <summary>
	/// Finds the UI objects by fixed hierarchy paths. It assumes the scene objects exist, since
	/// none of the Find or FindChild results are null-checked apart from the buff objects.
	/// </summary>
	private void InitUI()
	{
		uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();

		MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();

		TranscendEffect = MainCtrl.TranscendEffect;
		Transcend2ndEffect = MainCtrl.Transcend2ndEffect;
		SoulMasterEffect = MainCtrl.SoulMasterEffect;

		var TopUI = uiCamera.transform.FindChild("TopUserInfoUI");
		LbTopInfoTitle = TopUI.FindChild("Anchor_Top/ModePanel_Top/Lb_ModeTitle").GetComponent<UILabel>();

		FriendVisitMain	= transform.FindChild("FriendVisitMain").gameObject;
		FriendViewMain = transform.FindChild("FriendHeroView").gameObject;
		UnitInfos[0] = FriendVisitMain.transform.FindChild("Anchor_Center/UnitInfo0").GetComponent<UILobby_UnitInfo>();
		UnitInfos[1] = FriendVisitMain.transform.FindChild("Anchor_Center/UnitInfo1").GetComponent<UILobby_UnitInfo>();
		UnitInfos[2] = FriendVisitMain.transform.FindChild("Anchor_Center/UnitInfo2").GetComponent<UILobby_UnitInfo>();
		UnitInfos[3] = FriendVisitMain.transform.FindChild("Anchor_Center/UnitInfo3").GetComponent<UILobby_UnitInfo>();

		BtGuildView = FriendVisitMain.transform.FindChild("Anchor_Bottom/Panel_Bottom_Menu/BtGuildVisit").GetComponent<UIButton>();

		var panelAccountInfo = FriendVisitMain.transform.FindChild("Anchor_Top/PnAccountInfo");

		Buff05 = panelAccountInfo.FindChild("Buff05").gameObject;
		Buff06 = panelAccountInfo.FindChild("Buff06").gameObject;
		LBBuff05 = panelAccountInfo.FindChild("Buff05/Label").GetComponent<UILabel>();
		LBBuff06 = panelAccountInfo.FindChild("Buff06/Label").GetComponent<UILabel>();
		// Both buff badges start hidden; UpdateAccountInfo only turns one on when the friend has a
		// level for it.
		if (null != Buff05)
			Buff05.SetActive(false);
		if (null != Buff06)
			Buff06.SetActive(false);
		bInitUI = true;
	}

	/// <summary>
	/// Detaches each active effect from its parent before the models are destroyed. Without that,
	/// an effect parented to a model's spine would be destroyed along with the model instead of
	/// being deactivated for reuse.
	/// </summary>
	private void OnDisable()
	{
		for (int i = 0; i < TranscendEffect.Length; i++)
		{
			if (TranscendEffect[i] != null && TranscendEffect[i].gameObject.activeSelf)
			{
				TranscendEffect[i].transform.parent = null;
				TranscendEffect[i].gameObject.SetActive(false);
				TranscendEffect[i] = null;
			}
			if (Transcend2ndEffect[i] != null && Transcend2ndEffect[i].gameObject.activeSelf)
			{
				Transcend2ndEffect[i].transform.parent = null;
				Transcend2ndEffect[i].gameObject.SetActive(false);
				Transcend2ndEffect[i] = null;
			}
			if (SoulMasterEffect[i] != null && SoulMasterEffect[i].gameObject.activeSelf)
			{
				SoulMasterEffect[i].transform.parent = null;
				SoulMasterEffect[i].gameObject.SetActive(false);
				SoulMasterEffect[i] = null;
			}
		}

		// Destroys the four shared hero models, so the lobby has to rebuild its own deck after
		// this view closes.
		for (int i = 0; i < 4; i++)
		{
			DestroyImmediate(MainCtrl.Models[i]);
		}
	}

	/// <summary>
	/// Visiting yourself is silently ignored. Otherwise the target UID and the optional caller
	/// callback are stored for CallbackVisit, and a yes/no box is shown.
	/// </summary>
	public void ActiveFriendVisitUI(string Seq, string NickName, ResultDelegate InCallerFunc = null)
	{
		if (Seq == Singleton<AccountInfo>.instance.Account.UID)
			return;

		UserUID = Seq;
		CallerFunc = InCallerFunc;
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both,
															string.Format(Localization.Get("NoticeWinBodyMsg"), NickName),
															CallbackVisit,
															null,
															null,
															null,
															TextAlignment.Center,
															"Sound_Ui_lobby_button_click");
	}


	/// <summary>
	/// On confirm, this closes chat, reports success to the caller and clears the current models so
	/// UpdateCurrentDeck creates the friend's heroes from scratch. It then requests the visit data,
	/// using AckFriendVisit for both callbacks.
	/// </summary>
	private void CallbackVisit(bool bResult)
	{
		if (bResult)
		{
			if (Singleton_PrefabUI<PopupUI_Chat>.instance.gameObject.activeSelf)
			{
				Singleton_PrefabUI<PopupUI_Chat>.instance.CloseWindow();
			}
			if (CallerFunc != null)
			{
				CallerFunc(true);
			}

			if (bInitUI == false)
				InitUI();

			for (int i = 0; i < 4; i++)
			{
				DestroyImmediate(MainCtrl.Models[i]);
			}

			VisitPtc = (WebProtocol_FriendVisit)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendVisit));
			if ( VisitPtc != null )
			{
				VisitPtc.friendSeq			= UserUID;
				VisitPtc.hInfos				= hInfos;
				VisitPtc.fVisitInfo			= fVisitInfo;
				VisitPtc.Request( AckFriendVisit, AckFriendVisit );
			}

		}
		else
		{
			//취소
			UserUID = string.Empty;
		}
	}

	/// <summary>
	/// Any nonzero error code leaves the current screen unchanged.
	/// </summary>
	private void AckFriendVisit(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			ActiveFriendVisitUI();
		}
	}
	/// <summary>
	/// Pushes the FriendVisit state with a 0.2 second transition; the screen changer later calls
	/// SetActiveFriendVisitUI with true to show the view, or with false to hide it.
	/// </summary>
	private void ActiveFriendVisitUI()
	{
		MainCtrl.screenChanger.PushUItack(SetActiveFriendVisitUI, ScreenChanger.ECurrentUIState.FriendVisit, 0.2f);
	}

	private void SetActiveFriendVisitUI(bool b)
	{
		gameObject.SetActive(b);
		FriendVisitMain.SetActive(b);

		if (b == true)
		{
			UpdateCurrentDeck();
			UpdateAccountInfo();
			LbTopInfoTitle.text = Localization.Get("UIFriendVisit");
		}
	}

	/// <summary>
	/// Fills the account panel from fVisitInfo and VisitPtc.
	/// </summary>
	private void UpdateAccountInfo()
	{
		if (Singleton<WebClientController>.instance.IsUsable == false)
			return;

		var account = FriendVisitMain.transform.FindChild("Anchor_Top/PnAccountInfo");

		account.FindChild("Label_Level").GetComponent<UILabel>().text = string.Format(Localization.Get("Level"), fVisitInfo.Level);
		account.FindChild("Label_Name").GetComponent<UILabel>().text = fVisitInfo.NickName;

		// The bar shows progress inside the current level. For example, at level 5, with
		// GetAccountExp(5)=100 and GetAccountExp(6)=200, a FriendEXP of 150 gives
		// (150-100)/(200-100)=0.5, which is shown as "50%". The clamp keeps the value in 0 to 1.
		int CurLv = fVisitInfo.Level;
		int MaxLv = CurLv + 1;

		float MinExp = ResouceManager.instance.GetAccountExp(CurLv);
		float MaxExp = ResouceManager.instance.GetAccountExp(MaxLv);
		float CurExp = VisitPtc.FriendEXP;
		CurExp = (CurExp - MinExp) / (MaxExp - MinExp);
		CurExp = Mathf.Clamp(CurExp, 0.0f, 1.0f);

		account.FindChild("EXP_Bar").GetComponent<UISprite>().fillAmount = CurExp;
		account.FindChild("LB_Percent").GetComponent<UILabel>().text = string.Format("{0}%", Mathf.FloorToInt(CurExp * 100.0f));
		ResCreature res = ResouceManager.instance.GetRes(fVisitInfo.HeroResIdx);
		if (res != null)
		{
			account.FindChild("Photo").GetComponent<UISprite>().spriteName = (res.IconName);
		}
		else
		{
			account.FindChild("Photo").GetComponent<UISprite>().spriteName = string.Empty;
		}

		// A guild UID longer than five characters counts as being in a guild. Only then is the
		// guild-visit button enabled.
		if (VisitPtc.FriendGuildUID.Length > 5)
		{
			account.FindChild("Label_Guild").GetComponent<UILabel>().text = string.Format(Localization.Get("ProfileGuild"), VisitPtc.FriendGuildName);
			BtGuildView.isEnabled = true;
		}
		else
		{
			account.FindChild("Label_Guild").GetComponent<UILabel>().text = string.Format(Localization.Get("ProfileGuild"), Localization.Get("NoneText"));
			BtGuildView.isEnabled = false;
		}

		if (VisitPtc.FriendBuff.Length > 0 && Buff05 != null && Buff06 != null)
		{
			Buff05.SetActive(false);
			Buff06.SetActive(false);
			LBBuff05.text = string.Empty;
			LBBuff06.text = string.Empty;

			//Buff05 : 천계의 수호자,  Buff06 : 지옥의 수호자
			for (int i = 0; i < 2; i++)
			{
				var buff = VisitPtc.FriendBuff[i];
				// A null entry, or a BuffIndex that is not a number, leaves buffIndex at 0, and
				// that slot stays hidden.
				int buffIndex = 0;
				if(buff!=null)
					int.TryParse(buff.BuffIndex, out buffIndex);
				if (buffIndex > 0)
				{
					if (i == 0)
					{
						// The level is the remainder after 10000, so a BuffIndex of 10003 shows
						// LV3. A multiple of 10000 gives level 0 and keeps the badge hidden.
						int Level = buffIndex % 10000;
						if (Level > 0)
						{
							Buff05.SetActive(true);
							// The shared builder is emptied before and after use, so other code
							// never sees leftover text in it.
							Utility.Game.stringBuilder.Length = 0;
							Utility.Game.stringBuilder.AppendFormat("{0}\n{1}\nLV{2}", Localization.Get("CampHeaven"), Localization.Get("SCMaster"), Level.ToString());

							LBBuff05.text = Utility.Game.stringBuilder.ToString();
							Utility.Game.stringBuilder.Length = 0;
						}
					}
					else if (i == 1)
					{
						// The second slot takes the remainder after 20000, so 20005 shows LV5.
						int Level = buffIndex % 20000;
						if (Level > 0)
						{
							Buff06.SetActive(true);
							Utility.Game.stringBuilder.Length = 0;
							Utility.Game.stringBuilder.AppendFormat("{0}\n{1}\nLV{2}", Localization.Get("CampHell"), Localization.Get("SCMaster"), Level.ToString());

							LBBuff06.text = Utility.Game.stringBuilder.ToString();
							Utility.Game.stringBuilder.Length = 0;
						}
					}
				}
			}
		}

		account.FindChild("SpRankMark").GetComponent<UISprite>().spriteName = Utility.Game.GetSpArenaRankGrade(fVisitInfo.ArenaRank);
	}

	/// <summary>
	/// Adds the per-hero effects for slot i. Transcend 1 or higher places an effect at the display
	/// point, scaled like the model. Transcend 2 or higher also attaches one to the model's spine
	/// bone, but only if that bone is found. Immortal warriors get a third effect. Each effect is
	/// stored in its slot so OnDisable can release it.
	/// </summary>
	private void SetActiveEffect(HeroInfo hInfo, int i, float Scale)
	{
		var Models = MainCtrl.Models;
		var DisplayPoint = MainCtrl.DisplayPoint;

		if (hInfo.Transcend >= 1.0f)
		{
			GameObject TransEffect = Singleton<UIEffectManager>.instance.GetEffect(7019);
			if (TransEffect != null)
			{
				TransEffect.transform.localPosition = DisplayPoint[i].transform.position;
				TransEffect.transform.localScale = TransEffect.transform.localScale * Scale;
				TransEffect.SetActive(true);
				TranscendEffect[i] = TransEffect;
			}

			if (hInfo.Transcend >= 2.0f)
			{
				TransEffect = Singleton<UIEffectManager>.instance.GetEffect(7031);
				if (TransEffect != null)
				{
					Transform BackPivot = Models[i].transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine");
					if(BackPivot != null)
					{
						TransEffect.transform.parent = BackPivot;
						TransEffect.transform.localPosition = BackPivot.transform.localPosition;
						TransEffect.transform.localRotation = BackPivot.transform.localRotation;
						TransEffect.SetActive(true);
						Transcend2ndEffect[i] = TransEffect;
					}
				}
			}
		}
		if (hInfo.IsImmortalWarrior == true)
		{
			GameObject TransEffect = Singleton<UIEffectManager>.instance.GetEffect(7037);
			if (TransEffect != null)
			{
				TransEffect.transform.localPosition = DisplayPoint[i].transform.position;
				TransEffect.transform.localScale = TransEffect.transform.localScale * Scale;
				TransEffect.SetActive(true);
				SoulMasterEffect[i] = TransEffect;
			}
		}
	}

	/// <summary>
	/// Handles each of the four slots in one of three ways. An empty slot (null or ResID of 0 or
	/// less) destroys its model and hides its panel. A slot whose model already exists is only
	/// reactivated and relabelled. Any other slot gets a newly created model placed at its display
	/// point.
	/// </summary>
	private void UpdateCurrentDeck()
	{
		var Models = MainCtrl.Models;
		var DisplayPoint = MainCtrl.DisplayPoint;

		for (int i = 0; i < 4; i++)
		{
			var hInfo = hInfos[i];
			if (hInfo == null || hInfo.ResID <= 0)
			{
				TranscendEffect[i] = null;
				Transcend2ndEffect[i] = null;
				DestroyImmediate(Models[i]);
				if (UnitInfos[i].gameObject.activeSelf)
					UnitInfos[i].gameObject.SetActive(false);
			}
			else
			{
				var res = ResouceManager.instance.GetRes(hInfo.ResID);

				if (Models[i] != null)
				{
					if (Models[i].activeSelf == false)
						Models[i].SetActive(true);

					if (UnitInfos[i].gameObject.activeSelf == false)
						UnitInfos[i].gameObject.SetActive(true);

					UnitInfos[i].SetUnitInfo((int)hInfo.Level, (int)hInfo.Enchant, res.GetHeroName(hInfo.Transcend), (int)hInfo.Grade, hInfo.ResID, hInfo.Is2ndTranscend);
				}
				else
				{
					if (Models[i] != null)
					{
						DestroyImmediate(Models[i]);
					}
					// The model variant is 1 for heroes at Transcend 2 or higher and 0 otherwise.
					Models[i] = ResouceManager.instance.Create3DModel(hInfo.ResID, hInfo, hInfo.Transcend >= 2.0f ? 1 : 0);
					var Model = Models[i];
					Model.transform.rotation = DisplayPoint[i].transform.localRotation;
					Model.transform.localPosition = DisplayPoint[i].transform.position;
					Model.transform.localScale = Model.transform.localScale * res.Scale;

					// The shadow is parented to the model half a unit below its origin, so it
					// moves and rotates with the hero.
					GameObject shadowObject = Instantiate(Resources.Load(ResouceManager.instance.GetResEffect(5).ResEffectPath), Vector3.zero, Quaternion.identity) as GameObject;
					shadowObject.transform.parent = Model.transform;
					Vector3 outVec = Vector3.zero;
					outVec.y = -0.5f;
					shadowObject.transform.localPosition = outVec;
					shadowObject.transform.localScale = Vector3.one;
					shadowObject.SetActive(true);

					// Effects are only added when a model is newly created, so reusing an existing
					// model does not stack duplicate effects.
					SetActiveEffect(hInfo, i, res.Scale);

					if (UnitInfos[i].gameObject.activeSelf == false)
						UnitInfos[i].gameObject.SetActive(true);
					UnitInfos[i].SetUnitInfo((int)hInfo.Level, (int)hInfo.Enchant, res.GetHeroName(hInfo.Transcend), (int)hInfo.Grade, hInfo.ResID, hInfo.Is2ndTranscend);


				}
			}
		}
	}

	public void OnClickFriendReq()
	{
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both,
															string.Format( Localization.Get("FriendRecMessage"), fVisitInfo.NickName),
															CallbackReqFriend,
															null,
															null,
															null,
															TextAlignment.Center,
															"Sound_Ui_lobby_button_click");
	}

	/// <summary>
	/// Sends a friend request for the visited UID only when the user confirms; no completion
	/// callback is passed.
	/// </summary>
	private void CallbackReqFriend(bool bResult)
	{
		if (bResult)
		{
			var protocol = (WebProtocol_FriendRequest)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendRequest));

			if (protocol != null)
			{
				protocol.FriendUID		= fVisitInfo.UID;
				protocol.Request();
			}
		}
	}

	/// <summary>
	/// Reuses a single GuildInfo, filled by the protocol, with the guild UID from the last visit
	/// response. The second callback decides whether the guild screen opens.
	/// </summary>
	public void OnClickGuildVisit()
	{
		WebProtocol_GuildGetInfo ptc = (WebProtocol_GuildGetInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildGetInfo));
		if (ptc != null)
		{
			if (gInfo == null)
			{
				gInfo = new GuildInfo();
			}
			ptc.gInfo = gInfo;
			gInfo.UID = VisitPtc.FriendGuildUID;
			ptc.Request(AckGuildGetInfo, AckGuildGetUserInfo);
		}
	}
	private void AckGuildGetInfo(int iErrorCode)
	{
	}

	/// <summary>
	/// On success, this pushes the FriendVisitGuild state, which opens the guild popup through
	/// SetActiveGuildVisit.
	/// </summary>
	private void AckGuildGetUserInfo(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			MainCtrl.screenChanger.PushUItack(SetActiveGuildVisit, ScreenChanger.ECurrentUIState.FriendVisitGuild, 0.2f);
		
		}
	}

	/// <summary>
	/// Opens the guild popup in visitor mode and retitles the top bar; when the state is popped, it
	/// closes the popup.
	/// </summary>
	private void SetActiveGuildVisit(bool b)
	{
		if (b == true)
		{
			Singleton_PrefabUI<PopupUI_GuildInfo>.instance.OpenWindow(gInfo);
			Singleton_PrefabUI<PopupUI_GuildInfo>.instance.SetGuildUserData();
			Singleton_PrefabUI<PopupUI_GuildInfo>.instance.SetGuildVisiterState(true);

			LbTopInfoTitle.text = Localization.Get("UIFriendVisitGuild");
		}
		else
		{
			Singleton_PrefabUI<PopupUI_GuildInfo>.instance.CloseWindow();
		}
	}

	/// <summary>
	/// Requests the friend's hero inventory for the visited UID, without a callback.
	/// </summary>
	public void OnClickFriendHeroList()
	{
		var protocol = (WebProtocol_FriendVisitInventory)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendVisitInventory));
		if (protocol != null)
		{
			protocol.friendSeq = fVisitInfo.UID;
			protocol.Request();
		}
	}

	/// <summary>
	/// A 2D raycast with a zero direction acts as a point test at the pointer, on layers 12 and 15.
	/// It returns true when the pointer is over one of those colliders, so a touch there is not
	/// treated as touching a hero.
	/// </summary>
	private bool IsHitUI()
	{
		int Mask = (0x1000 | 0x8000);

		Vector2 worldPoint = uiCamera.ScreenToWorldPoint(Input.mousePosition);
		var worldRay = new Ray2D(worldPoint, Vector2.zero);

		var raycastHit = Physics2D.Raycast(worldRay.origin, worldRay.direction, Mathf.Infinity, Mask);
		
		if( raycastHit.collider != null )
			return true;

		return false;
	}

	/// <summary>
	/// Handles presses only while FriendVisit is at the top of the screen stack, so this is skipped
	/// while the guild popup or another pushed screen is on top.
	/// </summary>
	void Update()
	{
		if (ScreenChanger.StackFunc.Peek().state != ScreenChanger.ECurrentUIState.FriendVisit)
			return;

		if (Input.GetButtonDown("Fire1") && IsHitUI()==false )
		{
			// Layer 10 is the layer the hero colliders are raycast on; the root object of the hit
			// is kept so the whole model rotates.
			int Mask = (1 << 10);

			var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;

			if (Physics.Raycast(ray, out hit, Mathf.Infinity, Mask))
			{
				TouchedModel = hit.collider.gameObject.transform.root.gameObject;
				TouchedPosition = Input.mousePosition;
			}
		}

		// 3D등장하는 캐릭터들
		if (Input.GetButtonUp("Fire1") && TouchedModel != null)
		{
			// An animation plays only if the release is also over a layer-10 collider, and the
			// drag always ends on release.
			int Mask = (1 << 10);

			var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;

			if (Physics.Raycast(ray, out hit, Mathf.Infinity, Mask))
			{
				PlayModelAnimation(TouchedModel);
			}

			TouchedModel = null;
		}

		// 캐릭터 회전 기능
		if(TouchedModel != null)
		{
			var modelrot = TouchedModel.transform.localEulerAngles;
			// Rotation follows horizontal drag. A drag to the left of a quarter of the screen
			// width adds 0.25*800 = 200 degrees of yaw. The position is updated every frame, so
			// only that frame's movement counts.
			var offset = (TouchedPosition.x - Input.mousePosition.x);
			offset /= Screen.width;
			offset *= 800.0f;

			modelrot.y += offset;

			TouchedPosition = Input.mousePosition;

			TouchedModel.transform.localEulerAngles = modelrot;
		}
	}

	/// <summary>
	/// Plays a random animation other than the default, then queues the default clip to return to
	/// it.
	/// </summary>
	void PlayModelAnimation(GameObject TouchedModel)
	{
		string defAni = TouchedModel.animation.clip.name;
		// The array is sized by clip count, but "Clone" states are skipped, so trailing slots can
		// stay null; the filter below skips them.
		string[] Anistr = new string[TouchedModel.animation.GetClipCount()];
		int i = 0;

		foreach (AnimationState s in TouchedModel.animation)
		{
			if (s.name.Contains("Clone"))
				continue;

			Anistr[i++] = s.name;
		}

		int z = Anistr.Length;

		

		// Shuffles by swapping a random entry from the unshuffled front part with the last
		// unshuffled slot, then shrinking that part by one. With three names, the first pass picks
		// from indices 0 to 2 for slot 2, and the second picks from 0 to 1 for slot 1.
		for (int j = 0; j < Anistr.Length - 1; j++)
		{
			int index = UnityEngine.Random.Range(0, z);
			int last = z - 1;

			string Temp = Anistr[last];
			Anistr[last] = Anistr[index];
			Anistr[index] = Temp;

			z = z - 1;
		}

		int padding = 0;

		// Picks the first shuffled name that is not empty, Run, Idle, LobbyIdle or Die. If every
		// name is excluded, the default clip is played.
		for (padding = 0; padding < Anistr.Length; padding++)
		{
			if (string.IsNullOrEmpty(Anistr[padding]) || Anistr[padding] == "Run" || Anistr[padding] == "Idle" || Anistr[padding] == "LobbyIdle"  || Anistr[padding] == "Die")
				continue;
			break;
		}

		TouchedModel.animation.CrossFade(padding < Anistr.Length ? Anistr[padding] : defAni);
		TouchedModel.animation.CrossFadeQueued(defAni, 0.5f, QueueMode.CompleteOthers);
	}
}
