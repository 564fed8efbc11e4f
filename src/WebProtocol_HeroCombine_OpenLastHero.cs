/*
 * Sends packet 154 in one of two modes chosen by reqType: opening a hero (type 1) or requesting a
 * chosen hero by index (type 2). The handler for the chosen mode stores the resulting hero
 * resource ID in Reward_HeroResID, which callers read through OpenHeroID, and writes account
 * values back into AccountInfo. The overridden Ack maps server error codes to a FailedReason.
 * Completed shows a localized confirm box for three of those reasons.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_HeroCombine_OpenLastHero : WebProtocol
{
    public enum FailedReason
    {
        None = 0,
        HackCheck,              // ResIndex 애러
        AlreadyProcessed,       // 이미 처리됨(늦게 도착함)
        LowGems,                // 젬이 부족
        Illegality,             // UID가 잘못됨
        COMEBINE_NOT_MATCHING_HERO_GRADE, // 용사 등급 불일치
        NoHero,                 // 용사를 획득 하지 못함.
    };

    public enum ReqType
    {
        ReqType_Open        = 1,
        ReqType_FreeSelect,
    }

    /// <summary>
    /// Must be set before Request. A value outside the two enum members matches no case, so no post
    /// starts, yet Request still returns true.
    /// </summary>
    public ReqType              reqType;
    public int                  FreeSelectHero;

    private FailedReason        Reason;
    private string              Reward_HeroResID;


    public WebProtocol_HeroCombine_OpenLastHero()
    {
        Reason              = FailedReason.None;
        Reward_HeroResID    = string.Empty;
    }

    public string OpenHeroID
    {
        get
        {
            return Reward_HeroResID;
        }
    }

    public override bool Request(OnAckDelegate InOnSucceed, OnAckDelegate InOnFailed)
    {
        if (!base.Request(InOnSucceed, InOnFailed))
            return false;

        List<WebProtocol.Parameter> paramList = new List<WebProtocol.Parameter>();

        paramList.Add(new WebProtocol.Parameter("user_seq", Singleton<AccountInfo>.instance.Account.UID));
        paramList.Add(new WebProtocol.Parameter("packet_type", "154"));

        switch (reqType)
        {
        // The type parameter is the enum's integer value, so Open sends 1 and FreeSelect sends 2.
        case ReqType.ReqType_Open:      paramList.Add(new WebProtocol.Parameter("type", ((int)reqType).ToString()));
                                        StartCoroutine(httpPost (paramList, Ack_OpenLastHero));
                                        break;
        case ReqType.ReqType_FreeSelect:paramList.Add(new WebProtocol.Parameter("hero_index", FreeSelectHero.ToString()));
                                        paramList.Add(new WebProtocol.Parameter("type", ((int)reqType).ToString()));
                                        StartCoroutine(httpPost (paramList, Ack_OpenFreeSelect));
                                        break;
        }

        return true;
    }

    public void Ack_OpenLastHero(bool bError, string result)
    {
        Ack (bError, result);

        // Error replies still end in Succeed with the raw result, and Reward_HeroResID and the
        // account values stay as they were.
        if (ErrorCode != 0)
        {
            Succeed (result);
            return;
        }
        
        Reward_HeroResID = JsonData_Ack["hero_index"].Value;

        // Gem, gold and heart take the reply's string values directly. The two int.Parse calls
        // below throw if their values are not integer strings.
        Singleton<AccountInfo>.instance.Account.Gem      = JsonData_Ack["crystal"].Value;
        Singleton<AccountInfo>.instance.Account.Gold     = JsonData_Ack["gold"].Value;
        Singleton<AccountInfo>.instance.Account.Heart    = JsonData_Ack["heart"].Value;

        Singleton<AccountInfo>.instance.Account.CombinePoint = int.Parse(JsonData_Ack["evloution_point"].Value);
        Singleton<AccountInfo>.instance.Account.CombineCount = int.Parse(JsonData_Ack["evloution_count"].Value);

        Succeed(result);
    }

    public void Ack_OpenFreeSelect(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        Reward_HeroResID = JsonData_Ack["hero_index"].Value;
        // Unlike the open mode, only the combine point total is refreshed here; gems, gold, hearts
        // and the combine count are left untouched.
        Singleton<AccountInfo>.instance.Account.CombinePoint = int.Parse(JsonData_Ack["evloution_point"].Value);
        Succeed(result);
    }

    //
    //  Overrides
    //
    protected override int Ack (bool bError, string result)
    {
        // Reason is cleared first, so a value left by an earlier reply cannot raise a popup in
        // Completed.
        Reason = FailedReason.None;
        base.Ack(bError, result);
       
        switch (ErrorCode) 
        {
        case     0:    Reason    = FailedReason.None;                    break;
        case 1149:        Reason    = FailedReason.AlreadyProcessed;        break;
        case 1150:        Reason    = FailedReason.LowGems;                 break;
        case 1151:        Reason    = FailedReason.NoHero;                  break;
        case 1209:        Reason    = FailedReason.COMEBINE_NOT_MATCHING_HERO_GRADE;  break;
        // An unlisted nonzero code calls Failed and returns that code. Listed codes return 0 even
        // though ErrorCode stays nonzero, so callers must test ErrorCode, as the ack handlers do,
        // not this return value.
        default:                    Failed(ErrorCode.ToString());           return ErrorCode;
        }

        return 0;
	}

    protected override void Completed (bool bError, string result)
    {
        base.Completed (bError, result);
        
        // Only AlreadyProcessed, LowGems and NoHero show a confirm box; a grade mismatch or None
        // shows nothing here.
        switch (Reason)
        {
        case FailedReason.AlreadyProcessed:       Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoticeProcessed"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
                                                  break;

        case FailedReason.LowGems:                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorLowJewel2"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                                                  break;
        case FailedReason.NoHero:                 Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoticeNoHero"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                                                  break;
        }

    }
}
