using UnityEngine;

public class UIChapterInfo : MonoBehaviour
{
	private UILabel LbChapter;
	private int Chapter;

	public void InitUI()
	{
		LbChapter = transform.FindChild("LB_ChapterName").GetComponent<UILabel>();
	}

	public void SetMapInfo(int InChapter, float Scale)
	{
		Chapter = InChapter;
		LbChapter.text = Localization.Get(string.Format("Chapter{0:D2}", Chapter + 1));
		for (int i = 0; i < transform.childCount; ++i)
		{
			UIButtonTabIndex bt = transform.GetChild(i).GetComponent<UIButtonTabIndex>();
			if (bt != null && bt.TabIndex > 0)
				transform.GetChild(i).FindChild("SP_Lock").gameObject.SetActive(bt.TabIndex > Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap + 1);
		}
	}

	public void SetMyPos(GameObject MyPos, int MapIndex)
	{
		Transform map = transform.FindChild(string.Format("Map{0:D2}", MapIndex));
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
