/*
 * Fills one guild medal ranking row with guild name, rank, guild mark and six medal counts. InitUI
 * must run before SetData, which formats each value through a localized template with
 * string.Format rather than the shared builder.
 */
using UnityEngine;

public class HeroModeRankItem_GuildMedal : MonoBehaviour 
{
    private UILabel LbGuildName = null;
    private UILabel LbRank = null;
    private UISprite SpGuildMark = null;

    private UILabel[] Medals = new UILabel[6];
    public void InitUI()
    {
        LbGuildName = this.transform.FindChild("LbGuildName").GetComponent<UILabel>();
        LbRank = this.transform.FindChild("LbRank").GetComponent<UILabel>();

        for (int i = 0; i < Medals.Length; ++i)
        {
            // For i from 0 to 5 this looks up MedalSet/LbMedal01 through MedalSet/LbMedal06, so
            // the child names must match the array size of six.
            Medals[i] = this.transform.FindChild(string.Format("MedalSet/LbMedal0{0}", i+1) ).GetComponent<UILabel>();
        }
        SpGuildMark = this.transform.FindChild("SpGuildMark").GetComponent<UISprite>();
    }

    public void SetData(string InUID, string InName, string InIconName, int InRank, int trophy1, int trophy2, int trophy3, int trophy4, int trophy5, int trophy6)
    {
        LbGuildName.text = string.Format(Localization.Get("GuildNameItem"), InName);
        LbRank.text = string.Format(Localization.Get("HeroModeItemRank"), InRank);
        // trophy1 to trophy6 map in order to the gold, silver, bronze, copper, wood and leather
        // labels.
        Medals[0].text = string.Format(Localization.Get("GuildInfoMedalGold"), trophy1);
        Medals[1].text = string.Format(Localization.Get("GuildInfoMedalSilver"), trophy2);
        Medals[2].text = string.Format(Localization.Get("GuildInfoMedalBronz"), trophy3);
        Medals[3].text = string.Format(Localization.Get("GuildInfoMedalCopper"), trophy4);
        Medals[4].text = string.Format(Localization.Get("GuildInfoMedalWood"), trophy5);
        Medals[5].text = string.Format(Localization.Get("GuildInfoMedalLeather"), trophy6);
        SpGuildMark.spriteName = InIconName;
    }
}
