/*
 * Builds the tower-attack result screen. InitUI finds its labels, creates a separate party panel
 * from the current deck and the extra battle heroes, and hides both. The time and floor setters
 * store values that BattleEnd formats later. BattleEnd also reads the shared
 * WebProtocol_TowerAttack for the new-record flag and the rewards, adds one reward entry per hero
 * or medicine, and then shows everything. OK returns to the lobby.
 */
using System.Collections.Generic;
using UnityEngine;

//// 시공의 틈 타워 어택 결과 : 도전한 층, 걸린 시간, 신기록, 얻은 보상, 파티
public class UIBattleMsg_SCModeTowerAttack : MonoBehaviour, IUIBattleResult
{
    private bool bTowerAttackWin;
    private int CampLevel;
    private string strBattleTime = string.Empty;
    private GameObject Parent;
    private GameController GC;
    private UIBattleMsg_UnitResult_SCMode UnitResult;
    private UILabel LBResult;
    private UILabel LBTime;
    private UITable ItemTable;
    private UISprite SpNewRecord;
    private List<RewardItems> ItemsList = new List<RewardItems>();

    public void InitUI(GameController InGC)
    {
        GC = InGC;
        Parent = transform.FindChild("Parent").gameObject;
        LBResult = Parent.transform.FindChild("PN_ItemListBG/LB_Result").GetComponent<UILabel>();
        LBTime = Parent.transform.FindChild("PN_ItemListBG/LB_Time").GetComponent<UILabel>();
        ItemTable = Parent.transform.FindChild("PN_ItemList/ItemTable").GetComponent<UITable>();
        SpNewRecord = Parent.transform.FindChild("PN_ItemListBG/SP_NewScore").GetComponent<UISprite>();
        SpNewRecord.cachedGameObject.SetActive(false);

        var obj = Instantiate(Resources.Load("Prefabs/UI/PnBattleResulUnit_SCMode"), Vector3.zero, Quaternion.identity) as GameObject;
        // The panel goes under this object's parent, beside it, so HideObject has to hide it
        // separately.
        obj.transform.parent = this.transform.parent;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        UnitResult = obj.GetComponent<UIBattleMsg_UnitResult_SCMode>();
        UnitResult.InitUI();
        DeckInfo DeckInfo = Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);
        for (int index = 0; index < DeckInfo.Length; index++)
        {
            UnitResult.SetHero(index, Singleton<AccountInfo>.instance.GetHero(DeckInfo.GetSlot(index)));
        }
        // Extra battle heroes fill slots after the first four, e.g. extra index 0 goes to slot 4;
        // an empty UID passes null.
        for (int index = 0; index < Singleton<AccountInfo>.instance.BattleAddMyHeros.Count; index++)
        {
            string HeroUID = Singleton<AccountInfo>.instance.GetAddBattleMyHeros(index);
            UnitResult.SetHero(4 + index, string.IsNullOrEmpty(HeroUID) ? null : Singleton<AccountInfo>.instance.GetHero(HeroUID));
        }
        UnitResult.gameObject.SetActive(false);
        Parent.SetActive(false);
    }

    //// 서버가 넣어준 영웅과 비약
    void SetRewardItem(WebProtocol_TowerAttack Protocol)
    {
        foreach (string HeroUID in Protocol.gainedHeroes)
        {
            HeroInfo Hero = Singleton<AccountInfo>.instance.GetHero(HeroUID);
            if (null != Hero)
            {
                // Only heroes and medicines get entries; the equipment list is cleared below
                // without being shown.
                CreateRewadItem().SetTakeHero(ResouceManager.instance.GetRes(Hero.ResID), false);
            }
        }
        foreach (string ItemIndex in Protocol.gainedMedicine)
        {
            // Medicine entries hold item indices as strings; int.Parse throws on text that is not
            // a number.
            ItemRes itemInfo = ResouceManager.instance.GetResItem(int.Parse(ItemIndex));
            if (null != itemInfo)
            {
                CreateRewadItem().SetTakeItem(itemInfo, false);
            }
        }
        // Emptying the shared protocol's lists means a later BattleEnd does not add the same
        // rewards again.
        Protocol.gainedHeroes.Clear();
        Protocol.gainedEquipments.Clear();
        Protocol.gainedMedicine.Clear();
        // Lays out the entries just added to the table.
        ItemTable.Reposition();
    }

    RewardItems CreateRewadItem()
    {
        var ui_RewatdItem = Instantiate(Resources.Load("Prefabs/UI/RewardItems"), Vector3.zero, Quaternion.identity) as GameObject;
        var tr = ui_RewatdItem.transform;
        tr.parent = ItemTable.transform;
        tr.localPosition = Vector3.zero;
        tr.localRotation = Quaternion.identity;
        tr.localScale = Vector3.one;

        var rewardItem = ui_RewatdItem.GetComponent<RewardItems>();
        rewardItem.Init(gameObject);
        // Tracked in ItemsList, which OnClickOK clears.
        ItemsList.Add(rewardItem);
        return rewardItem;
    }

    public void SetTowerTimeTitle(string time)
    {
        strBattleTime = time;
    }

    public void SetTowerPointTitle(double point)
    {
        // The cast truncates, so a point value of 12.9 stores floor 12.
        CampLevel = (int)point;
    }

    public void SetTakePoint(long InPoint)
    { }

    public void SetTakeETC(string IconName, int amount)
    { }

    public void BattleEnd(bool bWin, float GetGold = 0.0f, int OrigGold = 0, int BuffGold = 0, int CharGold = 0, int DominionGold = 0)
    {
        bTowerAttackWin = bWin;
        // CampLevel and strBattleTime come from the setters, so those must be called before
        // BattleEnd.
        LBResult.text = string.Format(Localization.Get("SCModeResultEnd"), CampLevel);
        LBTime.text = strBattleTime.Trim();

        WebProtocol_TowerAttack Protocol = (WebProtocol_TowerAttack)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerAttack));
        if (null != Protocol)
        {
            // The new-record badge appears only on a win with IsNewRecode equal to 1.
            SpNewRecord.cachedGameObject.SetActive(bWin && 1 == Protocol.IsNewRecode);
            SetRewardItem(Protocol);
        }

        UnitResult.gameObject.SetActive(true);
        Parent.SetActive(true);
        UnitResult.UpdateResult(bTowerAttackWin, false);
        Singleton<SoundManager>.instance.Active(null, "sound_Ui_combat_result_count");
    }

    public void OnClickOK()
    {
        if (null != GC)
        {
            GC.ReturnLobby();
        }

        ItemsList.Clear();
        // After asking for the lobby, it drops the reward list and resets
        // MainLobbyController.iRetryMapIndex to 0.
        MainLobbyController.iRetryMapIndex = 0;
    }

    public void SetTakeItem(Itemable item)
    { }

    public void SetTakeGold(int InGold)
    { }

    public void SetTakeBattlePoint(int InOldPoint, int InNewPoint, int InAcquiredPoint, int InBonusPoint)
    { }

    public void SetTakeHero(HeroInfo hInfo)
    { }

    public void SetArenaKillCount(int iIndex, int KillCount)
    { }

    public void HideObject()
    {
        UnitResult.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    public bool PressBackKey()
    {
        // The back key is handled only while this object is active.
        if (false == gameObject.activeSelf)
            return false;
        OnClickOK();
        return true;
    }
}
