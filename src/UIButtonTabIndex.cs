/*
 * Holds one button's tab number; UIButton_Tab and UIChapterInfo write it, and a click reads it
 * back.
 */
using UnityEngine;

public class UIButtonTabIndex : MonoBehaviour
{
	public int TabIndex;
}
