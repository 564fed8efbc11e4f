/*
 * Hangs a UIListItem on a row object, so the row's click handlers can read its index.
 */
using UnityEngine;

public class UIScrollListItem : MonoBehaviour
{
	public UIListItem ListItem;
}
