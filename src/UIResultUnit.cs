using UnityEngine;

//// 전투 결과 화면의 영웅 한 칸 : 이전 레벨/경험치에서 지금 값까지 올라가는 표시
public class UIResultUnit : MonoBehaviour
{
	public HeroItemElement hInfoElement = new HeroItemElement();
	UILabel LbExp;
	UISprite SpExpBar;
	bool bInit;

	void InitUI()
	{
		if (bInit)
		{
			return;
		}
		bInit = true;
		hInfoElement.Init(gameObject);
		LbExp = transform.FindChild("LB_Exp").GetComponent<UILabel>();
		SpExpBar = transform.FindChild("SP_ExpBar").GetComponent<UISprite>();
	}

	public void SetHeroInfo(HeroInfo hInfo)
	{
		InitUI();
		hInfoElement.SetHeroInfo(hInfo);
		gameObject.SetActive(hInfo != null);
	}

	//// bShowExp : 최고 레벨이 아닌 영웅이 있으면 경험치 변화를 보여준다
	public void PlayResult(bool bAnim, bool bShowExp)
	{
		InitUI();
		HeroInfo hInfo = hInfoElement.heroInfo;
		if (hInfo == null)
		{
			return;
		}
		hInfoElement.SetLevel((int)(bAnim ? hInfo.PrevLevel : hInfo.Level));
		if (bShowExp)
		{
			LbExp.text = string.Format("{0} -> {1}", (int)hInfo.PrevExp, (int)hInfo.Exp);
		}
		else
		{
			LbExp.text = string.Empty;
		}
		SpExpBar.fillAmount = 1f;
		hInfoElement.SetLevel((int)hInfo.Level);
	}
}
