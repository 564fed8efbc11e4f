/*
 * Shows or hides a key-hint icon and labels it with the name of its bound game key. Awake
 * registers the icon with KeyManager and refreshes it, and setting GameKeyCode refreshes it again.
 */
using UnityEngine;

public class UIKeyboardIcon : MonoBehaviour{

	// 키 아이콘 사용 여부 
	[HideInInspector]
	public static bool bShowKeyboard = false;

	/// <summary>
	/// Max means no key is bound, and the label text is then left unchanged.
	/// </summary>
	public KeyManager.EGameKeyCode gameKeyCode = KeyManager.EGameKeyCode.Max;

	public KeyManager.EGameKeyCode GameKeyCode
	{
		get
		{
			return gameKeyCode;
		}
		set
		{
			gameKeyCode = value;
			UpdateData();
		}
	}
	
	/// <summary>
	/// The icon is visible only while the static bShowKeyboard is true and no tutorial is running.
	/// The "Label" child is looked up again on every call.
	/// </summary>
	public void UpdateData()
	{
		// 용병 버튼의 경우 튜토리얼일 경우 숨긴다(기획 요청).
		if(bShowKeyboard && PopupUI_Tutorial.IsTutorial() == false )
		{
			// 보여준다.
			if( gameObject.activeSelf == false )
			{
				gameObject.SetActive(true);
			}
			
			// 키 네임 가져오기.
			UILabel LB_KeyName = transform.FindChild("Label").GetComponent<UILabel>();
			if( LB_KeyName != null && gameKeyCode != KeyManager.EGameKeyCode.Max )
			{
				LB_KeyName.text = KeyManager.GetGameKeyName(gameKeyCode);
			}
		}
		else
		{
			// 숨겨준다.
			if( gameObject.activeSelf == true )
			{
				gameObject.SetActive(false);
			}
		}

	}

	void Awake()
	{
		KeyManager.AddKeyIcon(this);
		UpdateData();
	}
}
