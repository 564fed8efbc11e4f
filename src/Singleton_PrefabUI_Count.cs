/*
 * Keeps open windows ordered by their latest Register. Destroyed or inactive windows are pruned
 * whenever popup existence is checked, so the back key reaches the newest window that is still
 * active.
 */
using System.Collections.Generic;

// 열려 있는(활성화된) 프리팹 UI 목록: 백 키는 마지막에 열린 것에 전달된다.
public static class Singleton_PrefabUI_Count
{
	private static List<Window> m_OpenedList = new List<Window>();

	public static bool IsExistPopupObject
	{
		get
		{
			m_OpenedList.RemoveAll(w => w == null || !w.gameObject.activeInHierarchy);
			return m_OpenedList.Count > 0;
		}
	}

	public static void Register(Window InWindow)
	{
		// Removing before adding moves a re-registered window to the end instead of listing it
		// twice.
		m_OpenedList.Remove(InWindow);
		m_OpenedList.Add(InWindow);
	}

	public static void Unregister(Window InWindow)
	{
		m_OpenedList.Remove(InWindow);
	}

	public static void PressBackKeyLastPrefabUI()
	{
		if (IsExistPopupObject)
		{
			m_OpenedList[m_OpenedList.Count - 1].PressBackKey();
		}
	}
}
