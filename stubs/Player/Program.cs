// Stands in for the Unity player (the host): scene table and typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine;
using Mode = SceneController.EBattleMode;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string prefs = null;
			for (int i = 0; i < args.Length; i++)
				if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
			Boot(prefs);
			Console.WriteLine("ready: scene " + Host.LoadedLevelName);
			string line;
			while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
			{
				if (line.Trim().Length == 0) continue;
				Console.WriteLine(Execute(line));
				Console.Out.Flush();
			}
			return 0;
		}

		// Prefs go to a fresh temp folder unless a file is given; scene 0 is loaded and a few frames run.
		public static void Boot(string prefsPath = null)
		{
			Host.PrefsPath = prefsPath ?? Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"), "PlayerPrefs.json");
			if (Host.Scenes.Count == 0) AddScenes();
			Prefabs();
			Host.LoadScene(0);
			for (int i = 0; i < 5 && !Host.QuitRequested; i++) Host.Step();
		}

		// click PATH | type PATH TEXT | wait SECONDS | dump [PATH] | quit (a PATH part NAME#N: the Nth child of that name)
		public static string Execute(string line)
		{
			line = line.Trim();
			int sp = line.IndexOf(' ');
			string cmd = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			string result;
			try
			{
				switch (cmd)
				{
				case "click":
					result = Click(rest);
					break;
				case "type":
					result = Type(rest);
					break;
				case "wait":
					if (!float.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float s) || s < 0f)
						return "error: wait SECONDS";
					Host.Run(s);
					return "ok";
				case "dump":
					result = Dump(rest);
					break;
				case "quit":
					Application.Quit();
					return "ok";
				default:
					return "error: unknown command '" + cmd + "' (click PATH, type PATH TEXT, wait SECONDS, dump [PATH], quit)";
				}
			}
			catch (Exception ex)
			{
				result = "error: " + ex.GetType().Name + ": " + ex.Message;
			}
			if (!Host.QuitRequested) Host.Step();
			return result;
		}

		// A tap sends OnClick to the object. A button's wiring set in the Inspector (a UIButtonMessage's target and
		// function) is not written: when nothing on the object is wired, the handler named after the click
		// (`click PATH HANDLER`) or after the button (Button_Cancel: OnClick_Cancel, TouchScreen: OnClickTouchScreen)
		// is called on the nearest object up the parents, then in the scene, that has it, with the clicked object's
		// button as UIButton.current.
		static string Click(string args)
		{
			string handler = null;
			GameObject go = Resolve(args);
			int sp = args.LastIndexOf(' ');
			if (go == null && sp > 0 && (go = Resolve(args.Substring(0, sp))) != null) handler = args.Substring(sp + 1);
			if (go == null) return "error: no active object " + args;
			// Unity sends a disabled button no click.
			if (go.GetComponents<UIButton>().Any(b => !b.isEnabled)) return "refused: " + go.name + " is disabled";
			if (handler == null && go.GetComponents<MonoBehaviour>().Any(Wired))
			{
				go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
				return "ok";
			}
			string core = new[] { "Button_", "Button", "Btn_", "Btn", "Bt_", "Bt" }.Where(go.name.StartsWith).Select(p => go.name.Substring(p.Length)).FirstOrDefault() ?? go.name;
			foreach (string name in handler != null ? new[] { handler } : new[] { "OnClick_" + core, "OnClick" + core })
			{
				foreach (GameObject target in Ancestors(go).Concat(Host.SceneObjects().Where(g => g.activeInHierarchy)))
				{
					foreach (MonoBehaviour m in target.GetComponents<MonoBehaviour>())
					{
						MethodInfo mi = Handler(m.GetType(), name);
						if (mi == null) continue;
						ParameterInfo[] ps = mi.GetParameters();
						object[] values = ps.Select(p => p.HasDefaultValue ? p.DefaultValue : go).ToArray();
						if (!UIButton.DisableAll)
						{
							UIButton.current = go.GetComponent<UIButton>();
							try { mi.Invoke(m, values); }
							catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
							finally { UIButton.current = null; }
						}
						return "ok (" + name + " on " + target.name + ")";
					}
				}
			}
			return handler != null ? "error: nothing has " + handler : "ok (nothing on " + go.name + " is wired; name its handler: click PATH HANDLER)";
		}

		// A handler the wiring can call: no parameter, the clicked object, or parameters that all have defaults.
		static MethodInfo Handler(System.Type t, string name)
		{
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name == name && (ps.All(p => p.HasDefaultValue) || (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(typeof(GameObject))))) return m;
				}
			return null;
		}

		static bool Wired(MonoBehaviour m) => m is UIButton b ? b.onClick.Count > 0
			: m is UIButtonMessage bm ? !string.IsNullOrEmpty(bm.functionName) && bm.trigger == UIButtonMessage.Trigger.OnClick
			: Handler(m.GetType(), "OnClick") != null;

		static IEnumerable<GameObject> Ancestors(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent) yield return t.gameObject;
		}

		static string Type(string args)
		{
			string path, text;
			if (args.StartsWith("\""))
			{
				int end = args.IndexOf('"', 1);
				if (end < 0) return "error: type PATH TEXT";
				path = args.Substring(1, end - 1);
				text = args.Substring(end + 1).TrimStart();
			}
			else
			{
				int sp = args.IndexOf(' ');
				path = sp < 0 ? args : args.Substring(0, sp);
				text = sp < 0 ? "" : args.Substring(sp + 1);
			}
			GameObject go = Resolve(path);
			if (go == null) return "error: no active object " + path;
			// On a pop-up list: the item chosen.
			UIPopupList list = go.GetComponents<UIPopupList>().FirstOrDefault();
			if (list != null)
			{
				if (!list.items.Contains(text)) return "error: no item '" + text + "' on " + path + " (" + string.Join(", ", list.items) + ")";
				list.value = text;
				return "ok";
			}
			UIInput input = go.GetComponents<UIInput>().FirstOrDefault() ?? go.GetComponentsInChildren<UIInput>().FirstOrDefault();
			if (input == null) return "error: no input field on " + path;
			input.value = text;
			return "ok";
		}

		static string Dump(string path)
		{
			StringBuilder sb = new StringBuilder();
			if (path.Length > 0)
			{
				GameObject go = Resolve(path);
				if (go == null) return "error: no active object " + path;
				DumpTree(go.transform, 0, sb);
			}
			else
			{
				foreach (GameObject root in Host.Roots().Where(g => g.activeInHierarchy)) DumpTree(root.transform, 0, sb);
			}
			return sb.ToString().TrimEnd('\n');
		}

		static void DumpTree(Transform t, int depth, StringBuilder sb)
		{
			sb.Append(' ', depth * 2).Append(t.gameObject.name);
			UILabel label = t.gameObject.GetComponents<UILabel>().FirstOrDefault();
			if (label != null) sb.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
			sb.Append('\n');
			foreach (Transform c in t)
				if (c.gameObject.activeInHierarchy) DumpTree(c, depth + 1, sb);
		}

		// Like GameObject.Find, but only walks what exists: a lookup here makes nothing.
		static GameObject Resolve(string path)
		{
			string[] parts = path.Trim().Trim('/').Split('/');
			if (parts[0].Length == 0) return null;
			foreach (GameObject go in Host.SceneObjects().Where(g => g.name == parts[0] && g.activeInHierarchy).OrderBy(g => g.transform.parent == null ? 0 : 1))
			{
				Transform t = go.transform;
				for (int i = 1; i < parts.Length && t != null; i++)
				{
					// NAME#N: the Nth (from 0) active child of that name, for lists of like cells.
					int hash = parts[i].LastIndexOf('#'), n = 0;
					string name = hash > 0 && int.TryParse(parts[i].Substring(hash + 1), out n) ? parts[i].Substring(0, hash) : parts[i];
					t = t.Cast<Transform>().Where(c => c.gameObject.name == name && c.gameObject.activeInHierarchy).Skip(name == parts[i] ? 0 : n).FirstOrDefault();
				}
				if (t != null) return t.gameObject;
			}
			return null;
		}

		// The scene table: what the code finds in each scene, and nothing else (the rest is made on lookup).
		static void AddScenes()
		{
			Host.AddScene("Title", () =>
			{
				GameObject cam = MakeUICamera();
				Child(cam, "Label_Version").AddComponent<UILabel>();
				new GameObject("TitleController").AddComponent<TitleController>();
			});
			Host.AddScene("Loading", () =>
			{
				MakeUICamera();
				new GameObject("LoadingController").AddComponent<LoadingController>();
			});
			Host.AddScene("MainLobby", () =>
			{
				GameObject lobbyCam = MakeUICamera();
				DroiyanMap(lobbyCam);
				ItemLists(lobbyCam);
				SearchInputs(lobbyCam);
				// The friend screen's five tabs (game friends, find, Kakao, invite, mentees), the guild screen's six (EGuildUITab), the shop's
				// six (ETabShop Box to Gift) and the hero mode screen's four parties; the find tab's script, which the screen never asks for,
				// and its search field.
				Tabs(Child(lobbyCam, "FriendMngUI/FriendUI_AnchorCenter/PN_FriendMngMain/FriendTabs"), "Tab", 5);
				Tabs(Child(lobbyCam, "GuildUI/GuildAnchor_Center/GuildTabSet"), "Tab", 6);
				Tabs(Child(lobbyCam, "ShopUI/ShopAnchor_Center/PN_ShopListBG/ButtonTabShop"), "Tab", 6);
				Tabs(Child(lobbyCam, "ModeHeroUI/ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/PartyTabs"), "PartyTab0", 4, 1);
				// The hero mode screen's four lists (EModeHeroInfoTab), each with its title, and the guild ranking's eight lands (the last, the hero arena), by their place.
				GameObject infoTabs = Child(lobbyCam, "ModeHeroUI/ModeHero_Anchor_Center/ModeHeroRootPanel/RootHeroModeList/HeroModeInfoTabs");
				Tabs(infoTabs, "Tab", 4);
				foreach (Transform tab in infoTabs.transform) Plain(tab.gameObject, "Label").AddComponent<UILabel>();
				for (int i = 1; i <= 8; i++) Child(lobbyCam, "GuildUI/GuildAnchor_Center/PN_GuildRank/GuildLandTabSet/BtLandSelect" + i).AddComponent<UIButtonTabIndex>().TabIndex = i - 1;
				// The hall of fame's two rank tabs (ERankTab Personal, Guild) and its pop-up lists, which tell it their choice; the champions league's
				// four tabs (ETabMenu FighterView to FriendRank).
				HallOfFrameUI hall = Child(lobbyCam, "HallOfFrameUI").AddComponent<HallOfFrameUI>();
				Tabs(Child(lobbyCam, "HallOfFrameUI/GuildAnchor_Center/RankTabSet"), "Tab", 2);
				Child(lobbyCam, "HallOfFrameUI/GuildAnchor_Center/PN_RankSet/PopupList_SelectLeagueRank").AddComponent<UIPopupList>().onChange.Add(new EventDelegate(hall, "OnChangeLeagueRankSelection"));
				Child(lobbyCam, "HallOfFrameUI/GuildAnchor_Center/PN_RankSet/PopupList_LandSelect").AddComponent<UIPopupList>().onChange.Add(new EventDelegate(hall, "OnChangeLandSelection"));
				Tabs(Child(lobbyCam, "ModeChampLeagueUI/Anchor_Center/RankTabSet"), "BT_Tab0", 4);
				// The dominion screen's lands, numbered from 1 as their names.
				for (int i = 1; i <= Utility.Game.DOMINION_MODE_LAND_MAX; i++)
					Child(lobbyCam, "ModeDominionUI/Anchor_Center/PnMapList/UIMapInfoList/BtMap" + i.ToString("D2")).AddComponent<UIButtonTabIndex>().TabIndex = i;
				Child(lobbyCam, "FriendMngUI/FriendUI_AnchorCenter/PN_FindGameFriend").AddComponent<FriendMng_FindUI>();
				Child(lobbyCam, "FriendMngUI/FriendUI_AnchorCenter/PN_FindGameFriend/FindFriend/InputFindFriend/Label").transform.parent.gameObject.AddComponent<UIInput>();
				// The hero list's first cell is the shop sign (DeckManager takes child 0 as it, the rest are heroes).
				Child(lobbyCam, "DeckMgrUI/Anchor_Center/Panel_DeckMgrUI/Panel_HeroList/Panel_HeroTable/HeroTable/HeroShopSign/LbFreePick").transform.parent.gameObject.hostMade = false;
				// The exp exchange screen's buttons call by name (the code sets only their target).
				Child(lobbyCam, "HeroChangeExpUI/Anchor_Center/PnChangeExpMng/PnLeft/BtChangeExp").AddComponent<UIButton>().onClick.Add(new EventDelegate(null, "OnClick_ChangeExp"));
				Child(lobbyCam, "HeroChangeExpUI/Anchor_Center/PnChangeExpMng/PnResult/BtClose").AddComponent<UIButton>().onClick.Add(new EventDelegate(null, "OnCloseResultPopup"));
				Tagged("Main Camera", "MainCamera").AddComponent<Camera>();
				for (int i = 0; i < 4; i++) new GameObject("Display_Slot" + i);
				new GameObject("UIStickerManager");
				new GameObject("MainLobbyController").AddComponent<MainLobbyController>();
			});
			foreach (string name in MapScenes())
				if (!Host.Scenes.Any(s => s.name == name)) Host.AddScene(name, Battle);
		}

		// The prefab table: prefabs whose script is called by message (SendMessage "Init") before any lookup adds it.
		static void Prefabs()
		{
			((GameObject)Resources.Load("Prefabs/UI/UIGuildUserItem")).GetComponent<UIGuildUserInfo>();
			// The hero view's buff group holds the heaven and hell buffs (found with GetComponentsInChildren).
			Transform buffs = ((GameObject)Resources.Load("Prefabs/UI/PopupUI_FriendHeroView")).transform.FindChild("Anchor_Center/PnHeroView/PnBuffGroup");
			foreach (string n in new[] { "HeavenBuff", "HellBuff" }) buffs.FindChild(n).gameObject.AddComponent<UIGlobalBuff>();
			// The immortal transcend screen's hero cells tell it which hero was tapped.
			((GameObject)Resources.Load("Prefabs/UI/HeroCharacteristic")).GetComponent<HeroCharacteristic>().FunctionName = "OnClick_HeroItem";
			// So do the hero lists' cells (the screens that list heroes set only their target).
			((GameObject)Resources.Load("Prefabs/UI/HeroItemButton")).GetComponent<HeroItem>().FunctionName = "OnClick_HeroItem";
			// A mail cell holds its script when made: the mailbox sends it InitUI.
			((GameObject)Resources.Load("Prefabs/UI/MessageItem")).GetComponent<UIMessageItem>();
			// The smelt result's item is a plain item cell, as in the item lists.
			GameObject smeltResult = ((GameObject)Resources.Load("Prefabs/UI/PopupUI_ItemSmeltResult")).transform.FindChild("Anchor_Center/PN_SmeltResult").gameObject;
			if (smeltResult.transform.childCount == 0) ItemCell(smeltResult, "EqItem");
			// The achievements' four tabs (EQuestType Normal to QEvent) and the land choice's lands, numbered from 1 as their names.
			GameObject achieve = ((GameObject)Resources.Load("Prefabs/UI/PopupUI_Achieve")).transform.FindChild("Anchor_Center/PnRoot/AchieveTabs").gameObject;
			if (achieve.transform.childCount == 0) Tabs(achieve, "Tab", 4);
			Transform lands = ((GameObject)Resources.Load("Prefabs/UI/PopupUI_LandSelect")).transform.FindChild("PnLandMain/LandSelectGroup");
			for (int i = 1; i <= Utility.Game.DOMINION_MODE_LAND_MAX; i++)
				lands.FindChild("BT_Land" + i).GetComponent<UIButtonTabIndex>().TabIndex = i;
			// The guild raid's and the space crevice's call buttons, numbered by place from 0.
			Transform callFriends = ((GameObject)Resources.Load("Prefabs/UI/PnGuildCallFriend")).transform;
			for (int i = 0; i < 3; i++) callFriends.FindChild("GuildCallFriend" + (i + 1).ToString("D2")).GetComponent<UIButtonTabIndex>().TabIndex = i;
			// The smith's hammering clip loops: each swing a hit, then the swing's end.
			AnimationState hammer = ((GameObject)Resources.Load(Utility.Game.SMITH_MODEL_ID.ToString())).GetComponent<Animation>()["Attack"];
			hammer.wrapMode = WrapMode.Loop;
			hammer.clip.length = 0.5f;
			hammer.clip.events = new[] { new AnimationEvent { time = 0.3f, functionName = "NotifySmeltProgress" }, new AnimationEvent { time = 0.5f, functionName = "NotifySmeltEnd" } };
			// The chat's field sends what is typed on submit, through its chat list (NGUI's chat field script).
			Transform chat = ((GameObject)Resources.Load("Prefabs/UI/PopupUI_Chat")).transform.FindChild("ChatPanel");
			chat.FindChild("NormalInput/Input").gameObject.AddComponent<ChatInput>().textList = chat.FindChild("ChatBodyPanel/DragObj/ChatList").GetComponent<UITextListChat>();
			// The guild war's enemy cards tell their popup when they have turned over.
			GameObject choose = (GameObject)Resources.Load("Prefabs/UI/PopupUI_GuildVSChoose");
			for (int i = 1; i <= Utility.Game.GUILD_VS_MAX_GUARDIAN_COUNT; i++)
			{
				TweenRotation turn = choose.transform.FindChild("Anchor_Center/BattlePanel/TheirTeamMemberGroup/TheirTeamMember" + i).GetComponent<TweenRotation>();
				turn.eventReceiver = choose;
				turn.callWhenFinished = "OnFinishOpenCard";
			}
		}

		// Every map's SceneName (enciphered in the map table) loads the battle scene.
		static IEnumerable<string> MapScenes()
		{
			string dir = Path.Combine(Host.ResourcesPath, "Tables");
			if (!Directory.Exists(dir)) yield break;
			HashSet<string> seen = new HashSet<string>();
			foreach (string file in Directory.GetFiles(dir, "ResMap*.json"))
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
				{
					if (doc.RootElement.ValueKind != JsonValueKind.Array) continue;
					foreach (JsonElement row in doc.RootElement.EnumerateArray())
					{
						if (row.ValueKind != JsonValueKind.Object || !row.TryGetProperty("encryptedSceneName", out JsonElement e)) continue;
						string name = Utility.AES.AESDecrypt128(e.GetString());
						if (name.Length > 0 && seen.Add(name)) yield return name;
					}
				}
			}
		}

		static void Battle()
		{
			GameObject root = Tagged("UI Root", "UIRoot");
			root.AddComponent<UIRoot>();
			GameObject cam = MakeUICamera();
			cam.transform.parent = root.transform;
			foreach (string n in new[] { "UnitInfoPanel", "Panel_Party", "Panel_PartyWaitAlly", "Panel_PartyEnemy", "Anchor_BottomRight/Panel_BottomRight/Button_CallFriend" })
				Child(cam, n);
			Child(cam, "Panel_SkillTooltip").AddComponent<UIPanel>();
			GameObject msg = Tagged("UIMsgCamera", "UIMsgCamera");
			msg.AddComponent<Camera>();
			Child(msg, "SP_BattleMapNameBG").AddComponent<UISprite>();
			Tagged("Main Camera", "MainCamera").AddComponent<Camera>();
			// Each area's trigger, where the base lays the areas out when a map has none (x = area * 80).
			for (int area = 1; area <= Mathf.Max(1, Singleton<SpawnManager>.instance.GetMaxArea()); area++)
			{
				AreaTrigger at = Tagged("AreaTrigger" + area, "AreaTrigger").AddComponent<AreaTrigger>();
				at.AreaIndex = area;
				at.transform.position = new Vector3(area * 80f, 0f, 0f);
			}
			GameObject go = new GameObject("GameController");
			foreach (System.Type t in Controllers(SceneController.Mode)) go.AddComponent(t);
			// The guild raid (the dominion war on a land) is the dominion controller set in the Inspector for the guild tower.
			if (SceneController.Mode == Mode.GuildTowerDefence) go.GetComponent<GameController_DominionMode>().bIsGuildTower = true;
		}

		static System.Type[] Controllers(Mode mode)
		{
			switch (mode)
			{
			case Mode.Tutorial_BasicBattle: return new[] { typeof(GameController_Tutorial_BasicBattle), typeof(PlayerController_Tutorial_BasicBattle) };
			case Mode.VS: case Mode.FriendVS: case Mode.HeroVS: return new[] { typeof(GameController_BattleHero), typeof(PlayerController) };
			case Mode.Arena7: case Mode.Friend7vs7: return new[] { typeof(GameController_Arena7), typeof(PlayerController_Arena7) };
			case Mode.GuildVS: return new[] { typeof(GameController_GuildVS), typeof(PlayerController_Arena7) };
			case Mode.DroiyanAttack: return new[] { typeof(GameController_DroiyanAttack), typeof(PlayerController_DroiyanAttack) };
			case Mode.TowerDefence: return new[] { typeof(GameController_TowerDefence), typeof(PlayerController_TowerDefence) };
			case Mode.GuildTowerDefence: return new[] { typeof(GameController_DominionMode), typeof(PlayerController_GuildTowerDefence) };
			case Mode.Antique: return new[] { typeof(GameController_Antique), typeof(PlayerController_Antique) };
			case Mode.InfiniteTower: return new[] { typeof(GameController_InfiniteTower), typeof(PlayerController) };
			case Mode.WeeklyDungeon: return new[] { typeof(GameController_WeeklyDungeon), typeof(PlayerController) };
			case Mode.EventDungeon: return new[] { typeof(GameController_EventDungeon), typeof(PlayerController) };
			case Mode.ModeSCTimeAttack: return new[] { typeof(GameController_SCModeTimeAttack), typeof(PlayerController_SCModeTimeAttack) };
			case Mode.ModeSCTowerAttack: return new[] { typeof(GameController_SCModeTowerAttack), typeof(PlayerController_SCModeTowerAttack) };
			default: return new[] { typeof(GameController), typeof(PlayerController) };
			}
		}

		// The Droiyan attack map walks its group's children: a button per step of the map button table (Index = step)
		// beside the battle marker and the fog, which carry no button.
		static void DroiyanMap(GameObject cam)
		{
			GameObject group = Child(cam, "ModeDroiyanAttackUI/Anchor_Center/PN_BattleMapList/PN_ClipFrame/PN_ScrollView/Grid/EnterMapButtonGroup");
			Child(group, "Battle_Point").AddComponent<UICenterOnClick>();
			Child(group, "Battle_Point/BattleIcon/Background").AddComponent<UISprite>();
			for (int i = 1; i <= 3; i++) Child(group, "Fog/Sprite_Fog_" + i);
			Child(group, "Battle_Point").hostMade = Child(group, "Fog").hostMade = false;
			for (int step = 1; step <= ResouceManager.instance.GetDroiyanAttackMaxStep(); step++)
			{
				DroiyanAttackButton b = Child(group, "BT_Step" + step).AddComponent<DroiyanAttackButton>();
				b.Index = step;
				b.eButtonType = ResouceManager.instance.GetDroiyanAttackMapButtonInfo(step).Type == ResDroiyanAttackMapButtonInfo.EButtonType.EButton_RewardBox
					? DroiyanAttackButton.EDAButtonType.EBT_RewardBoxNormal : DroiyanAttackButton.EDAButtonType.EBT_EnterMap;
			}
		}

		// The item screens' inventory lists: a row of four item cells, each with the sprites and labels of its prefab
		// (the cells' manager fields are set by the code, so they are not filled as Inspector fields).
		// Search fields whose typed text the code reads from the input's label.
		static void SearchInputs(GameObject cam)
		{
			foreach (string path in new[] { "GuildUI/GuildAnchor_Center/PN_GuildFind/Input_FindGuildName", "HallOfFrameUI/GuildAnchor_Center/PN_RankSet/SearchGroup/Input_FindGuildName" })
				Child(cam, path).AddComponent<UIInput>().label = Child(cam, path + "/LB_InputFindGuildName").GetComponent<UILabel>();
		}

		static void ItemLists(GameObject cam)
		{
			foreach (string path in new[] { "ItemMngUI/Item_AnchorCenter/RootItemList/PN_DragItemList", "ItemEnchantUI/Item_AnchorCenter/RootItemList/PN_EnchantDragItemList",
				"BadgeCombineUI/AnchorCenter/PN_Center/RootItemList/PN_EnchantDragItemList", "ImmortalEnchantUI/AnchorCenter/PN_Center/RootItemList/PN_EnchantDragItemList" })
			{
				GameObject panel = Child(cam, path);
				GameObject row = Child(panel, "ItemPrefab");
				for (int i = 1; i <= 4; i++) ItemCell(row, "Item" + i);
				panel.AddComponent<UIDraggablePanelEx>().ItemPrefab = row;
			}
			// The badge combine and immortal enchant screens' six material slots (and the combine's result slot), with their selection marks
			// (and the enchant's effect).
			GameObject slots = Child(cam, "BadgeCombineUI/AnchorCenter/PN_Center/RootItemCombine/PN_CombineBody/MaterialListGroup");
			for (int i = 1; i <= 7; i++) Plain(ItemCell(slots, i < 7 ? "MaterialTarget0" + i : "MaterialResult").gameObject, "SP_EqItemSelect");
			slots = Child(cam, "ImmortalEnchantUI/AnchorCenter/PN_Center/RootItemEnchant/PN_EnchantBody/MaterialListGroup");
			for (int i = 1; i <= 6; i++)
			{
				GameObject cell = ItemCell(slots, "MaterialTarget0" + i).gameObject;
				Plain(cell, "SP_EqItemSelect");
				Plain(cell, "7033_Gon_UI_FX003");
			}
			Child(cam, "ItemSmeltUI/Item_AnchorCenter/RootItemSmelt/PN_SmeltBody/BT_Smelt").AddComponent<UIButton>().onClick.Add(new EventDelegate(null, "OnClickItemSmelt"));
		}

		// A tab group's tabs: UIButton_Tab takes its children, in order, as its tabs, and a tab's place as its number.
		static void Tabs(GameObject group, string name, int count, int first = 0)
		{
			for (int i = 0; i < count; i++)
			{
				GameObject tab = Plain(group, name + (i + first));
				tab.AddComponent<UIButton>();
				tab.AddComponent<UIButtonTabIndex>().TabIndex = i;
			}
		}

		static UIItemData ItemCell(GameObject parent, string name)
		{
			GameObject cell = Plain(parent, name);
			foreach (string n in new[] { "SP_EqItem", "SP_EqItemGrade", "SP_GradeBG" }) Plain(cell, n).AddComponent<UISprite>();
			foreach (string n in new[] { "LB_EqItemName", "LB_Enchant" }) Plain(cell, n).AddComponent<UILabel>();
			return cell.AddComponent<UIItemData>();
		}

		static GameObject Plain(GameObject parent, string name)
		{
			GameObject go = new GameObject(name) { hostMade = false };
			go.transform.parent = parent.transform;
			return go;
		}

		static GameObject MakeUICamera()
		{
			GameObject cam = Tagged("UICamera", "UICamera");
			cam.AddComponent<Camera>();
			return cam;
		}

		static GameObject Tagged(string name, string tag) => new GameObject(name) { tag = tag };

		// A scene object's child path, made on lookup (scene objects are host-made).
		static GameObject Child(GameObject parent, string path) => parent.transform.FindChild(path).gameObject;
	}
}
