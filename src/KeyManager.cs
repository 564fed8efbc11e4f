/*
 * Gives each game key a fixed label and keeps a list of keyboard icons; InitKeyboard turns icon
 * display on and refreshes every non-null icon in the list.
 */
using System.Collections.Generic;

// PC 키보드 단축키: 게임 키마다 눌러야 할 키 이름을 두고, 버튼 위의 키 아이콘(UIKeyboardIcon)을 갱신한다.
public static class KeyManager
{
	public enum EGameKeyCode
	{
		Skill1,
		Skill2,
		Skill3,
		Skill4,
		Skill5,
		FriendCall,
		AutoBattle,
		Pause,
		Max,
	}

	private static readonly string[] m_KeyNames = { "1", "2", "3", "4", "5", "F", "A", "Esc" };
	private static List<UIKeyboardIcon> m_KeyIcons = new List<UIKeyboardIcon>();

	public static void InitKeyboard()
	{
		UIKeyboardIcon.bShowKeyboard = true;

		m_KeyIcons.RemoveAll(icon => icon == null);
		foreach (UIKeyboardIcon icon in m_KeyIcons)
		{
			icon.UpdateData();
		}
	}

	public static string GetGameKeyName(EGameKeyCode eKey)
	{
		// Max and above give an empty string; e.g. FriendCall (5) gives "F".
		return (eKey < EGameKeyCode.Max) ? m_KeyNames[(int)eKey] : string.Empty;
	}

	public static void AddKeyIcon(UIKeyboardIcon InIcon)
	{
		// Nulls are pruned first, and the Contains check keeps each icon listed once.
		m_KeyIcons.RemoveAll(icon => icon == null);
		if (!m_KeyIcons.Contains(InIcon))
		{
			m_KeyIcons.Add(InIcon);
		}
	}
}
