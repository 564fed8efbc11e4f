/*
 * Fills one chapter page of map buttons: the title comes from localization, and each existing
 * MapNN child is tagged with its map number and locked past the player's progress. SetMyPos places
 * a marker on a map. InitUI must run before SetMapInfo.
 */
using UnityEngine;

public class UIChapterInfo : MonoBehaviour
{
	public const int MAPS_PER_CHAPTER = 21;		// 7 맵씩 3 페이지

	private UILabel LbChapter;
	private int Chapter;

	public void InitUI()
	{
		LbChapter = transform.FindChild("LB_ChapterName").GetComponent<UILabel>();
	}

	public void SetMapInfo(int InChapter, float Scale)
	{
		Chapter = InChapter;
		// Chapter is 0-based, so chapter 0 uses the key "Chapter01".
		LbChapter.text = Localization.Get(string.Format("Chapter{0:D2}", Chapter + 1));
		// 단계의 맵 버튼 (Map01 ...): 맵 번호가 탭 번호, 아직 열리지 않은 맵은 잠금.
		for (int iMap = Chapter * MAPS_PER_CHAPTER + 1; iMap <= (Chapter + 1) * MAPS_PER_CHAPTER; ++iMap)
		{
			// Chapter 1 covers maps 22 to 42; a map missing from the resource table or from the
			// children is skipped.
			Transform map = ResouceManager.instance.GetResMap(iMap) != null ? transform.FindChild(string.Format("Map{0:D2}", iMap)) : null;
			if (map == null)
				continue;
			map.GetComponent<UIButtonTabIndex>().TabIndex = iMap;
			// With StoryModeCurrentMap at 5, maps up to 6 stay open and map 7 onward shows the
			// lock.
			map.FindChild("SP_Lock").gameObject.SetActive(iMap > Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap + 1);
		}
	}

	public void SetMyPos(GameObject MyPos, int MapIndex)
	{
		Transform map = transform.FindChild(string.Format("Map{0:D2}", MapIndex));
		// The marker hides when the page has no child for that map.
		MyPos.SetActive(map != null);
		if (map != null)
			MyPos.transform.position = map.position;
	}

	public void SetBuffIcon(GameObject[] BuffIcons)
	{
		for (int i = 0; i < BuffIcons.Length; ++i)
			BuffIcons[i].transform.parent = transform;
	}
}
