using UnityEngine;

// 상자 상점 항목: ShopItem 과 같은 구성의 프리팹
public class ShopItemPlus : ShopItem
{
}
