/*
 * Attack-map button that, when clicked, sends its own GameObject to a method named at runtime on a
 * parent object. It can also show or hide an optional reward box child and master flag child. Init
 * must set the target and method name before clicks have any effect.
 */
using UnityEngine;

public class DroiyanAttackButton : MonoBehaviour
{
    public enum EDAButtonType
    {
        EBT_None = 0,

        EBT_EnterMap,
        EBT_RewardBoxNormal,
        EBT_RewardBoxRare,
    }

    public EDAButtonType eButtonType;
    public int Index;

    private GameObject go_Arrow;
    private GameObject go_SelectedSprite;
    private GameObject go_MasterFlag;
    private GameObject go_RewardBox;
    private GameObject go_RewardBoxIcon1;
    private GameObject go_RewardBoxIcon2;
    private GameObject go_RewardBoxIcon3;
    private TweenScale BoxTweenScale;
    private TweenRotation BoxTweenRotation;
    private UIPlaySound PlaySound;

    public GameObject Target;
    public string FunctionName;

    void Awake()
    {
        PlaySound = transform.GetComponent<UIPlaySound>();

        //상자표시
        Transform RewardBox = gameObject.transform.FindChild("Box");
        if (null != RewardBox)
        {
            go_RewardBox = RewardBox.gameObject;
            go_RewardBox.SetActive(true);
        }

        Transform MasterFlag = gameObject.transform.FindChild("Master");
        if (null != MasterFlag)
        {
            go_MasterFlag = MasterFlag.gameObject;
            go_MasterFlag.SetActive(false);
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void Init(GameObject ParentUI, string sendMessage)
    {
        Target = ParentUI;
        FunctionName = sendMessage;
    }

    public void SetItemInfo()
    {
    }

    public void SetRewardBox(bool bActive)
    {
        if (null != go_RewardBox)
        {
            if (go_RewardBox.activeSelf == bActive)
                return;

            go_RewardBox.SetActive(bActive);
        }
    }

    public void SetMasterFlag(bool bActive)
    {
        if (null != go_MasterFlag)
        {
            if (go_MasterFlag.activeSelf == bActive)
                return;

            go_MasterFlag.SetActive(bActive);
        }
    }

    public void OnClick()
    {
        // A global UIButton switch blocks all clicks. The message is sent only when both a target
        // and a method name were set through Init or the public fields.
        if (UIButton.DisableAll)
            return;

        if (Target != null && !string.IsNullOrEmpty(FunctionName))
        {
            Target.SendMessage(FunctionName, gameObject);
        }
    }
}
