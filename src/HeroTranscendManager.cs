using System.Collections.Generic;
using UnityEngine;

public class HeroTranscendManager : MainUIParent
{
	private HeroInfo TargetHero;
	private HeroInfo MaterialHero;
	private FormationButton TargetButton;
	private FormationButton MaterialButton;

	public void SetTargetHeroInfo(HeroInfo hInfo)
	{
		TargetHero = hInfo;
		MaterialHero = null;
	}

	public bool IsTranscend2ndState()
	{
		return TargetHero != null && TargetHero.Transcend >= 1.0f;
	}

	public void OpenUI()
	{
		TargetButton = transform.FindChild("Anchor_Center/Panel_Transcend/TargetHero").GetComponent<FormationButton>();
		MaterialButton = transform.FindChild("Anchor_Center/Panel_Transcend/MaterialHero").GetComponent<FormationButton>();
		TargetButton.SetHeroInfo(TargetHero);
		MaterialButton.SetHeroInfo(MaterialHero);
	}

	public void OnClick_HeroItem(GameObject Clicked)
	{
		HeroInfo hInfo = Clicked.GetComponent<HeroItem>().GetHeroInfo();
		if (hInfo == null || TargetHero == null || hInfo.UID == TargetHero.UID)
			return;
		MaterialHero = hInfo;
		MaterialButton.SetHeroInfo(MaterialHero);
	}

	public void OnClick_Transcend()
	{
		if (TargetHero == null || MaterialHero == null)
			return;
		if (IsTranscend2ndState())
		{
			WebProtocol_HeroTranscend2nd protocol = (WebProtocol_HeroTranscend2nd)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroTranscend2nd));
			protocol.heroUID = TargetHero.UID;
			protocol.materialHeroUID = MaterialHero.UID;
			protocol.Request(AckTranscend, AckTranscend);
		}
		else
		{
			WebProtocol_HeroTranscend protocol = (WebProtocol_HeroTranscend)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroTranscend));
			protocol.heroUID = TargetHero.UID;
			protocol.materialHeroUID = MaterialHero.UID;
			protocol.Request(AckTranscend, AckTranscend);
		}
	}

	void AckTranscend(int iErrorCode)
	{
		if (iErrorCode != 0)
			return;
		Singleton<UIEffectManager>.instance.PlayLight();
		MaterialHero = null;
		OpenUI();
	}
}
