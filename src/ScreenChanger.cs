/*
 * Screen changes go through a static stack of screen states whose callbacks are switched off and
 * on. Every push, pop or bare fade is wrapped in a Transition enumerator and queued by Change.
 * RunQueue works through the queue one enumerator at a time as a coroutine. On an inactive object,
 * Change instead steps every queued enumerator to its end at once. m_fAlpha and m_bFadeOut are
 * shared by all transitions, so each fade starts from the alpha the previous one left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 로비 화면 전환: 화면(UI) 스택을 관리하고, 화면을 바꿀 때 페이드 아웃 -> 교체 -> 페이드 인을 한다.
public class ScreenChanger : MonoBehaviour
{
	public enum ECurrentUIState
	{
		Lobby,
		MainLobby,
		Prison,
		BattleMode,
		VSMode,
		ModeSC,
		ModeHero,
		ModeTower,
		ModeGuildTower,
		ModeAntique,
		AntiqueHeroSkill,
		ModeWeeklyDungeon,
		ModeDominion,
		ModeInfiniteTower,
		Arena,
		ArenaSquadMng,
		DeckMgr,
		HeroBook,
		HeroChangeExp,
		HeroCombineMgr,
		HeroEnchantMgr,
		HeroTranscendMgr,
		HeroTranscendImmortalMgr,
		ImmortalEnchant,
		BadgeCombine,
		CostumeItem,
		ItemMng,
		ItemEnchantMng,
		ItemEvolutionMng,
		ItemSmeltMng,
		ItemDivideMng,
		ItemTranscendMng,
		Shop,
		GuildCoinShop,
		SummonPage,
		TreasureStore,
		FriendMng,
		FriendVisit,
		FriendVisitGuild,
		FriendVisitHeroView,
		Guild,
		GuildVS,
		GuildVSArena,
		GuildCommunity,
		HeroCommunity,
		HallOfFrame,
		EventDungeon,
		StoryQuest,
		DroiyanAttackUI,
		DroiyanAttackDeckUI,
	}

	/// <summary>
	/// Pairs a screen's show/hide callback with its state; the stack holds these.
	/// </summary>
	public struct SUIState
	{
		public ActiveDelegate Func;
		public ECurrentUIState state;

		public SUIState(ActiveDelegate InFunc, ECurrentUIState InState)
		{
			Func = InFunc;
			state = InState;
		}
	}

	// 씬이 바뀌어도 유지된다 (전투 후 로비로 돌아오면 MainLobbyController 가 다시 연결한다).
	public static Stack<SUIState> StackFunc = new Stack<SUIState>();
	/// <summary>
	/// State of the screen most recently left through Push or Pop.
	/// </summary>
	public static ECurrentUIState OldUIState = ECurrentUIState.Lobby;

	private Queue<IEnumerator> m_ChangeQueue = new Queue<IEnumerator>();
	private bool m_bChanging;
	private bool m_bFadeOut;
	private float m_fAlpha;

	public bool isFadeOut
	{
		get { return m_bFadeOut; }
	}

	/// <summary>
	/// Pushes with no fade, without calling InFunc and without hiding the current top, so the
	/// caller must show that screen itself.
	/// </summary>
	public void AddRootDelegate(ActiveDelegate InFunc, ECurrentUIState InState)
	{
		StackFunc.Push(new SUIState(InFunc, InState));
	}

	public void PushUItack(ActiveDelegate InFunc, ECurrentUIState InState, float fFadeOutTime = 0.2f, float fFadeInTime = 0.2f, CompletedDelegate InCompleted = null)
	{
		Change(Transition(fFadeOutTime, () => Push(InFunc, InState), fFadeInTime, InCompleted));
	}

	public void PopUIStack()
	{
		Change(Transition(0.2f, Pop, 0.2f, null));
	}

	public void FadeIn(float fTime = 0.5f, CompletedDelegate InCompleted = null)
	{
		// Fade-in starts fully covered at alpha 1; the negative out time skips the fade-out.
		m_fAlpha = 1.0f;
		Change(Transition(-1.0f, null, fTime, InCompleted));
	}

	public void FadeOut(float fTime = 0.5f, CompletedDelegate InCompleted = null)
	{
		// Set before queuing, so isFadeOut is already true while earlier transitions are still
		// running.
		m_bFadeOut = true;
		Change(Transition(fTime, null, -1.0f, InCompleted));
	}

	private static void Push(ActiveDelegate InFunc, ECurrentUIState InState)
	{
		if (StackFunc.Count > 0)
		{
			SUIState top = StackFunc.Peek();
			// Pushing the screen already on top does nothing, so a repeated request neither hides
			// nor re-shows it.
			if (top.state == InState)
			{
				return;
			}

			OldUIState = top.state;
			top.Func(false);
		}

		StackFunc.Push(new SUIState(InFunc, InState));
		InFunc(true);
	}

	private static void Pop()
	{
		// The root screen is never popped; with one entry or none, the request only fades.
		if (StackFunc.Count <= 1)
		{
			return;
		}

		SUIState top = StackFunc.Pop();
		OldUIState = top.state;
		top.Func(false);
		// The new top is shown only after the old one has been hidden.
		StackFunc.Peek().Func(true);
	}

	// 전환은 요청된 차례대로 하나씩 한다 (꺼진 오브젝트면 기다리지 않고 바로 한다).
	private void Change(IEnumerator InRoutine)
	{
		m_ChangeQueue.Enqueue(InRoutine);

		if (!gameObject.activeInHierarchy)
		{
			while (m_ChangeQueue.Count > 0)
			{
				IEnumerator routine = m_ChangeQueue.Dequeue();
				// Each step runs without waiting a frame; the fade loops see activeInHierarchy
				// false and exit, so only the swap and the callback take effect.
				while (routine.MoveNext())
				{
				}
			}
		}
		else if (!m_bChanging)
		{
			m_bChanging = true;
			StartCoroutine(RunQueue());
		}
	}

	private IEnumerator RunQueue()
	{
		while (m_ChangeQueue.Count > 0)
		{
			IEnumerator routine = m_ChangeQueue.Peek();
			while (routine.MoveNext())
			{
				yield return routine.Current;
			}
			m_ChangeQueue.Dequeue();
		}
		m_bChanging = false;
	}

	// 꺼지면 코루틴이 멈춘다: 남은 전환(멈춘 것부터)은 다음 Change 가 이어서 한다.
	void OnDisable()
	{
		m_bChanging = false;
	}

	// 페이드 아웃(시간 < 0 이면 생략) -> 교체 -> 페이드 인(시간 < 0 이면 생략) -> 완료 콜백.
	private IEnumerator Transition(float fOutTime, System.Action InChange, float fInTime, CompletedDelegate InCompleted)
	{
		if (fOutTime >= 0.0f)
		{
			m_bFadeOut = true;
			// Lerps from wherever alpha stands, e.g. starting at 0.5 with fOutTime 0.2, after 0.1
			// s alpha is 0.75.
			for (float fStart = m_fAlpha, fElapsed = 0.0f; fElapsed < fOutTime && gameObject.activeInHierarchy; fElapsed += Time.deltaTime)
			{
				m_fAlpha = Mathf.Lerp(fStart, 1.0f, fElapsed / fOutTime);
				yield return null;
			}
			// Snaps to 1 because the loop ends before the full time, or early once the object goes
			// inactive.
			m_fAlpha = 1.0f;
		}

		if (InChange != null)
		{
			InChange();
		}

		if (fInTime >= 0.0f)
		{
			for (float fStart = m_fAlpha, fElapsed = 0.0f; fElapsed < fInTime && gameObject.activeInHierarchy; fElapsed += Time.deltaTime)
			{
				m_fAlpha = Mathf.Lerp(fStart, 0.0f, fElapsed / fInTime);
				yield return null;
			}
			m_fAlpha = 0.0f;
			// Cleared only when a fade-in runs, so FadeOut alone leaves isFadeOut true.
			m_bFadeOut = false;
		}

		if (InCompleted != null)
		{
			InCompleted();
		}
	}
}
