/*
 * Fills one guild ranking row in one of two modes: a guild entry with name, rank, points and guild
 * mark, or a land entry whose name and sprite come from a land index. InitUI must run first,
 * because both SetData overloads write to the child widgets it looks up.
 */
using UnityEngine;

public class HeroModeRankItem_Guild : MonoBehaviour 
{
	private UILabel LbRank = null;
	private UILabel LbPoint = null;
	private UILabel LbGuildName = null;
	private UISprite SpGuildMark = null;
	private UISprite SpGuildLand = null;
    public void InitUI()
	{
		LbGuildName = this.transform.FindChild("LbGuildName").GetComponent<UILabel>();
		LbRank = this.transform.FindChild("LbRank").GetComponent<UILabel>();
		LbPoint = this.transform.FindChild("LbPoint").GetComponent<UILabel>();
		SpGuildMark = this.transform.FindChild("SP_RankBG/SpGuildMark").GetComponent<UISprite>();
		SpGuildLand = this.transform.FindChild("SP_RankBG/SpGuildLand").GetComponent<UISprite>();
	}
    
    public void SetData(string InUID, string InName, string InIconName, int InRank, long InPoint)
    {
        // Utility.Game.stringBuilder is shared, so its length is cleared before each format;
        // otherwise the earlier text would stay in front of the new text.
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildNameItem"), InName);
        LbGuildName.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("HeroModeItemRank"), InRank);
        LbRank.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("HeroModeItemPoint"), InPoint);
        LbPoint.text = Utility.Game.stringBuilder.ToString();
        // Showing the mark and hiding the land sprite undoes whatever the other overload set when
        // a row is reused.
        SpGuildMark.gameObject.SetActive(true);
        SpGuildMark.spriteName = InIconName;
        SpGuildLand.gameObject.SetActive(false);
    }
	
	
    public void SetData(int InLandIndex, int InRank, long InDefPoint)
    {
        // The land name is looked up from the land index rather than passed in as a string.
        LbGuildName.text = Utility.Game.GetDominionModeLandName(InLandIndex, false, null, null);
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("HeroModeItemRank"), InRank);
        LbRank.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("HeroModeItemPoint"), InDefPoint);
        LbPoint.text = Utility.Game.stringBuilder.ToString();

        // Leaves the shared builder empty for the next caller.
        Utility.Game.stringBuilder.Length = 0;
        SpGuildMark.gameObject.SetActive(false);
        SpGuildLand.gameObject.SetActive(true);
        SpGuildLand.spriteName = Utility.Game.GetLandSpriteName(InLandIndex);
    }
}
