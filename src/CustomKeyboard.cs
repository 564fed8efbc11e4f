using UnityEngine;

// 기기 키보드(TouchScreenKeyboard)를 감싼다: 열고(Open), 입력 중인 글(Text, 조합 중인 글자 ComposingText),
// 완료(IsDone: 글을 넣고 닫음) / 취소(IsCanceled: 아무것도 넣지 않고 닫음).
public static class CustomKeyboard
{
	private static TouchScreenKeyboard m_Keyboard;

	public static bool IsVisible
	{
		get { return m_Keyboard != null && !m_Keyboard.done; }
	}

	public static bool IsDone
	{
		get { return m_Keyboard != null && m_Keyboard.done && !string.IsNullOrEmpty(m_Keyboard.text); }
	}

	public static bool IsCanceled
	{
		get { return m_Keyboard != null && m_Keyboard.done && string.IsNullOrEmpty(m_Keyboard.text); }
	}

	public static string Text
	{
		get { return (m_Keyboard != null) ? m_Keyboard.text : string.Empty; }
	}

	// 기기 키보드는 조합 중인 글자를 따로 주지 않는다: Text 에 이미 들어 있다.
	public static string ComposingText
	{
		get { return string.Empty; }
	}

	public static void Init()
	{
		m_Keyboard = null;
	}

	public static void Open()
	{
		m_Keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default);
	}
}
