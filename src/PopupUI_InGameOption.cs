using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

// 챔피언스 옵션 팝업
public class PopupUI_InGameOption : Singleton_PrefabUI<PopupUI_InGameOption>
{
    UILabel LbAutoStart;
    GameObject EventReceiver;

    public override void Init()
    {
        UIButtonMessage[] btnsMsg = this.gameObject.GetComponentsInChildren<UIButtonMessage>();
        for (int ii = 0; ii < btnsMsg.Length; ii++)
            btnsMsg[ii].target = this.gameObject;


        UIButton btnAutoStart = transform.FindChild("Anchor_Center/Panel_Root/Buttons/Button_AutoStart").GetComponent<UIButton>();
        LbAutoStart  = btnAutoStart.transform.FindChild("Label").GetComponent<UILabel>();
        
        // 평상시 / 영혼의방러시 모드에서는 disable해넣는다
        if( !Singleton<AutoStartBattleController>.instance.CanUseAutoStartInMode() )
        {
            btnAutoStart.isEnabled = false;
        }

    }
    
    public override void PressBackKey()
    {
        OnClick_Continue();
    }
    public void OpenWindow(GameObject InEventReceiver, ResultDelegate InResultDelegate = null)
    {
        base.OpenWindow(InResultDelegate);   // 부모의 open함수

        EventReceiver = InEventReceiver;
        Singleton<InputTimeChecker>.instance.UpdateCheckInputTime();

        // 자동배틀 설정에 따라 버튼 문구 변경
        if( Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle )
        {
            LbAutoStart.text = Localization.Get("DeactiveStartBattle");         // (*:UTF8) "자동배틀 종료"
        }
        else
        {
            LbAutoStart.text = Localization.Get("ActiveAutoStart");             // (*:UTF8) "자동배틀 시작"
        }
        
    }
    public override void CloseWindow(bool bConfirm = true)
    {
        base.CloseWindow(bConfirm);
        Singleton<InputTimeChecker>.instance.DisableCheckInputTime();
    }

    void OnClose_Configuration(bool bResult)
    {
    }
    #region Button Event
    public void OnClick_Configuration()
    {
        Singleton_PrefabUI<PopupUI_Configuration>.instance.OpenWindow(new ResultDelegate( OnClose_Configuration ));
    }
    public void OnClick_Continue()
    {
        CloseWindow(true);

        if (EventReceiver != null) EventReceiver.SendMessage("OnClickContinue");
        
    }
    public void OnClick_Exit()
    {
        RemainCoolTimeManager.UnRegister();
        PopupMessageBox_GuildMemberRank.bCanRunPopup = false;

        CloseWindow(true);

        // 종료하기를 누르면 경기 도중 나간 것과 동일하게 처리한다
        if (EventReceiver != null) EventReceiver.SendMessage("OnClickExit");
    }

    // 마을로 가기
    public void OnClick_ToMainPage()
    {
        RemainCoolTimeManager.UnRegister();
        PopupMessageBox_GuildMemberRank.bCanRunPopup = false;

        CloseWindow(true);

        // 전투중에 나갈 경우 그냥 패배 처리와 동일
        if (EventReceiver != null) EventReceiver.SendMessage("OnClickToMainPage");
    }

    // 자동시작 전투 설정
    public void OnClick_AutoStartBattle()
    {
        /// 자동 시작 모드 체크
        /// 평상시 / 악몽모드 / 영혼의 방러시일때 등에 이 버튼을 verify로 막았어야했는데
        /// 누락한 모양이다
        if( !Singleton<AutoStartBattleController>.instance.CanUseAutoStartInMode() )
            return;

        /// 사용 가능한 상태라면 현재 상태를 체크한다
        if( Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle )
        {
            Singleton<AutoStartBattleController>.instance.DeactiveAutoStartBattle();        // 자동배틀 모드 비활성화 (어차피 끝낼거니까 저장은 필요없다)
            CloseWindow(true);
            if( EventReceiver != null )     // 모드 변경 후 다음 스테이지 출발하기
                EventReceiver.SendMessage("OnClickContinue");


        }
        else
        {
            // 자동재시작 할 수 없음 (동의함 메시지)
            if( !Singleton<AutoStartBattleController>.instance.CheckHasAutoBattle() )
            {
                if ( int.Parse(Singleton<AccountInfo>.instance.Account.Level) < Utility.Game.AutoRestartLevel )
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("AutoBattleLowLevel"), Utility.Game.AutoRestartLevel), null, null, null, null);   // (*:UTF8) "자동 전투를 하려면 플레이어 레벨 30이 필요합니다."
                }
                else
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("HasNotAutoStart"), null, null, null, null );    // (*:UTF8) "아직 자동시작 활성화 조건이 충족되지 않았습니다."
                }
            }

            else          // 자동시작 동의 요청
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("AskAutoStart"),        // (*:UTF8) "자동으로 시작합니다."
                                                        new ResultDelegate(Callback_ActiveAutoStart), null, null, null );
            }
        }
    }

    void Callback_ActiveAutoStart( bool bResult )
    {
        if( bResult )
        {
            Singleton<AutoStartBattleController>.instance.ActiveAutoStartBattle();     // 전투 모드 활성화 (나중에 finish참가 버튼을 누르는 시점에 활성화해도 됨)
            CloseWindow(true);
            if( EventReceiver != null )
                EventReceiver.SendMessage("OnClickContinue");
        }
    }

    #endregion
}
