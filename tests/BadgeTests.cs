using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class BadgeTests
{
	[Fact]
	public void Scratch()
	{
		Session.ToLobby(s =>
		{
			JArray b = (JArray)s["badges"];
			for (int i = 0; i < 6; i++)
				b.Add(new JObject { ["badge_index"] = (300 + i).ToString(), ["item_index"] = 301, ["grade"] = 2, ["is_equip"] = 0, ["badge_type"] = 0, ["stat1"] = "3", ["stat_type1"] = 1, ["stat_grade1"] = 0, ["hero_seq"] = "" });
		});
		System.IO.File.WriteAllText("/tmp/hero3-1.txt", Session.Do("click MainLobbyController OnClickItemMng", "wait 1", "click ItemMngUI OnClickBadgeBox", "wait 1", "dump ItemMngUI"));
		System.IO.File.WriteAllText("/tmp/hero3-2.txt", Session.Do("click ItemMngUI/Item_AnchorCenter/RootItemList/PN_DragItemList/ItemListGrid/ItemPrefab(Clone)/Item2", "wait 1", "dump"));
	}
}
