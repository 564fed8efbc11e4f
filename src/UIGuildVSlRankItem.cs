/*
 * Fills one row of a two-guild ranking, giving each side a guild name, a mark sprite, a score and
 * a rank line. Init caches the eight child widgets by exact name and must run before SetData.
 * SetData writes both sides in turn and formats the numbers through the shared
 * Utility.Game.stringBuilder, emptying it before each label.
 */
using UnityEngine;

public class UIGuildVSlRankItem : MonoBehaviour
{
    UILabel     LbGuildName1;
    UISprite    SpGuildMark1;
    UILabel     LbScore1;

    UILabel     LbGuildName2;
    UISprite    SpGuildMark2;
    UILabel     LbScore2;

    UILabel     LbRank1;
    UILabel     LbRank2;

    public void Init()
    {
        // Every FindChild here must succeed, because GetComponent on a missing child throws.
        Transform TrTemp = transform;

        LbGuildName1 = TrTemp.FindChild("LB_GuildName1").GetComponent<UILabel>();
        LbGuildName2 = TrTemp.FindChild("LB_GuildName2").GetComponent<UILabel>();

        SpGuildMark1 = TrTemp.FindChild("SP_GuildIcon1").GetComponent<UISprite>();
        SpGuildMark2 = TrTemp.FindChild("SP_GuildIcon2").GetComponent<UISprite>();

        LbScore1 = TrTemp.FindChild("LB_TowerPoint1").GetComponent<UILabel>();
        LbScore2 = TrTemp.FindChild("LB_TowerPoint2").GetComponent<UILabel>();

        LbRank1 = TrTemp.FindChild("LB_GuildRank1").GetComponent<UILabel>();
        LbRank2 = TrTemp.FindChild("LB_GuildRank2").GetComponent<UILabel>();
    }

    public void SetData(string InGuildUID1,
                        string InGuildName1,
                        string InGuildMark1,
                        int InScore1,
                        int InRank1,
                        int InRankPer1,
                        string InGuildUID2,
                        string InGuildName2,
                        string InGuildMark2,
                        int InScore2,
                        int InRank2,
                        int InRankPer2)
    {
        LbGuildName1.text = InGuildName1;
        LbGuildName2.text = InGuildName2;

        // The mark strings are used directly as sprite names in the sprite's current atlas.
        SpGuildMark1.spriteName = InGuildMark1;
        SpGuildMark2.spriteName = InGuildMark2;

        Utility.Game.stringBuilder.Length = 0;
        // N0 adds group separators and drops decimals, using the current culture; for example,
        // 1234567 becomes 1,234,567 where the separator is a comma.
        Utility.Game.stringBuilder.AppendFormat("{0:N0}", InScore1);
        LbScore1.text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat("{0:N0}", InScore2);
        LbScore2.text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
        // Both sides use the same localized format, with the rank as {0} and the rank percentage
        // as {1}.
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSBeforeArenaRank"), InRank1, InRankPer1);
        LbRank1.text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSBeforeArenaRank"), InRank2, InRankPer2);
        LbRank2.text = Utility.Game.stringBuilder.ToString();

		// Left empty for the next user of the shared builder.
		Utility.Game.stringBuilder.Length = 0;
    }
}
