/*
 * Plain record of one list row: its object, its data index and its creation index.
 */
using UnityEngine;

public class UIListItem
{
	public GameObject Target;
	public int nIndex;
	public int nCreateIndex;
}
