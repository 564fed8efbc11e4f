/*
 * Shows one party slot: icons, HP bar and level for its linked unit, plus a timed automatic revive
 * for friend slots. While a friend unit is dead, Update calls SetReviveTime each frame; it starts
 * a countdown on the first dead frame and revives the unit when the countdown runs out.
 * InitReviveTime and ClearFriendReviveInfo cancel a pending countdown. Non-friend slots are
 * instead greyed out through SetDisble.
 */
using UnityEngine;

public class UIPartyElement_Antique : UIPartyElement
{
    /// <summary>
    /// Base revive delay in seconds. IncReviveTime adds 5 after each revive, so the waits run 10,
    /// 15, 20 s and so on until ClearFriendReviveInfo resets it.
    /// </summary>
    private const float StartReviveTime = 10.0f;

    private float IncReviveTime = 0.0f;
    private bool bFriend;
    /// <summary>
    /// True while no countdown is running.
    /// </summary>
    private bool bFirstDied = true;
    GameObject ReviveMark;
    UILabel LbReviveCount;
    float fReviveTime = 0.0f;

    public UIPartyElement_Antique(GameController InGC, GameObject InParent, UIButton InButton, bool bInFriend) : base(InGC, InParent, InButton)
    {
        bFriend = bInFriend;
    }

    public override void Init()
    {
        Icon_Unit = Parent.transform.Find("Icon_Unit").GetComponent<UISprite>();
        Icon_Key = Parent.transform.Find("SpKey");
        UnitIconLoc = Icon_Unit.transform.localPosition;
        KeyIconLoc = Icon_Key.transform.localPosition;

        Icon_Class = Parent.transform.Find("Icon_Class").GetComponent<UISprite>();
        Label_Level = Parent.transform.Find("Label_Level").GetComponent<UILabel>();
        Label_Enchant = Parent.transform.Find("Label_Enchant").GetComponent<UILabel>();
        HPBar = Parent.transform.Find("HPBar").GetComponent<UISprite>();
        Icon_Grade = Parent.transform.Find("Icon_Grade").GetComponent<UISprite>();

        ButtonBG[0] = MainButton.transform.FindChild("NormalBG");
        ButtonBG[1] = MainButton.transform.FindChild("SelectBG");

        SpDeathIcon = Parent.transform.Find("SpDeathIcon").gameObject;
        SpGradation = SpDeathIcon.transform.FindChild("SpGradation").GetComponent<UISprite>();
        SpDeathIcon.SetActive(false);

        // Each slot instantiates its own revive mark from Resources and parents it under the slot
        // at a fixed offset, hidden at first.
        ReviveMark = Object.Instantiate(Resources.Load("Prefabs/UI/ReviveMark"), Vector3.zero, Quaternion.identity) as GameObject;
        ReviveMark.transform.parent = Parent.transform;
        ReviveMark.transform.localPosition = new Vector3(35.0f, -42.0f, 0.0f);
        ReviveMark.transform.localScale = Vector3.one;

        LbReviveCount = ReviveMark.transform.FindChild("LbReviveCount").GetComponent<UILabel>();
        fReviveTime = 0.0f;
        ReviveMark.SetActive(false);
    }

    private void SetReviveTime()
    {
        // The label shows whole seconds, cut down rather than rounded: 9.7 s left reads "9".
        if(fReviveTime - Time.time > 0.0f)
        {
            LbReviveCount.text = ((int)(fReviveTime - Time.time)).ToString();
        }
        else
        {
            // The countdown has finished or never started. The first branch starts it; the second
            // revives LinkUnit, passing GC.MyUnits[0] as the second argument, and lengthens the
            // next wait.
            if(bFirstDied)
            {
                ReviveMark.SetActive(true);
                fReviveTime = Time.time + StartReviveTime + IncReviveTime;
                bFirstDied = false;
            }
            else
            {
                LinkUnit.Revive(0.0f, GC.MyUnits[0], false);
                IncReviveTime += 5;
                ReviveMark.SetActive(false);
                bFirstDied = true;
            }
        }
    }

    public override void ClearFriendReviveInfo()
    {
        IncReviveTime = 0.0f;
        fReviveTime = Time.time;
        ReviveMark.SetActive(false);
        bFirstDied = true;
    }

    private void InitReviveTime()
    {
        // Called while the unit is alive; any running countdown is cancelled, so the next death
        // starts a fresh one.
        if(bFirstDied)
        {
            return;
        }

        fReviveTime = Time.time;
        ReviveMark.SetActive(false);
        bFirstDied = true;
    }

    public override void Update()
    {
        // Nothing updates after battle exit, or for hidden or unlinked slots.
        if(GC.battleState == GameController.BattleState.BattleExit)
        {
            return;
        }

        if(bHidden || LinkUnit == null)
            return;

        if (LinkUnit.fHP > 0.0f)
        {
            HPBar.fillAmount = LinkUnit.GetHPRate();
        }
        else
        {
            HPBar.fillAmount = 0.0f;
        }

        // The level label is rewritten only when the level changes.
        if (iCurrentLevel != LinkUnit.Level)
        {
            iCurrentLevel = (int)LinkUnit.Level;
            Label_Level.text = "LV" + (int)LinkUnit.Level;
        }

        if (LinkUnit.bIsDied)
        {
            if (bFriend)
            {
                SetReviveTime();
            }
            else
            {
                SetDisble(true);
            }
        }
        else
        {
            if (bFriend)
            {
                InitReviveTime();
            }
            else
            {
                SetDisble(false);
            }
        }
    }
}
