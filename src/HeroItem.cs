/*
 * Represents one hero slot in a list: it renders a HeroInfo through a HeroItemElement bound to its
 * own children and toggles the selection, SP_Forground and arrow markers. Clicks, unless
 * UIButton.DisableAll is set, send FunctionName to Target with this slot's GameObject.
 */
using UnityEngine;

public class HeroItem : MonoBehaviour {
    public GameObject target {
        get {
            return Target;
        }
        set {
            Target = value;
        }

    }

    //Member Variable
    public bool bSetNewSticker;

    HeroItemElement hInfoElement = new HeroItemElement();

    public GameObject Target;
    GameObject SelectedSpriteObject;
    GameObject SPForground;
    GameObject ArrowObject;
    public string FunctionName;

    //Private UnityEngine.GameObject Function
    void Awake() {
        // The element looks up LB_HeroLevel and the other widgets directly under this slot;
        // SP_HeroItemSelect and Arrow are required, SP_Forground is optional.
        hInfoElement.Init(this.gameObject);
        SelectedSpriteObject = this.gameObject.transform.FindChild("SP_HeroItemSelect").gameObject;
        SelectedSpriteObject.SetActive(false);

        Transform tempTransformSPForground = this.gameObject.transform.FindChild("SP_Forground");
        if(null != tempTransformSPForground) {
            SPForground = this.gameObject.transform.FindChild("SP_Forground").gameObject;
            SPForground.SetActive(false);
        }
        
        ArrowObject = this.gameObject.transform.FindChild("Arrow").gameObject;
        ArrowObject.SetActive(false);
    }

    void Start() {


    }
   
    //Public Function
    public void SelectItem(bool bSelected) {
        if (SelectedSpriteObject.activeSelf == bSelected)
            return;

        SelectedSpriteObject.SetActive(bSelected);
    }

    public void ActiveDied(bool bSelected) {
        if(null != SPForground) {
            if(SPForground.activeSelf == bSelected)
                return;

            SPForground.SetActive(bSelected);
        }
    }

    public void ActiveArrow(bool b) {
        if (ArrowObject.activeSelf != b)
            ArrowObject.SetActive(b);

        if (b == true) {
            // Each call with true restarts the arrow's tween from its beginning, even when the
            // arrow was already showing.
            TweenPosition tweenPosition = ArrowObject.GetComponent<TweenPosition>();
            tweenPosition.enabled = true;
            tweenPosition.ResetToBeginning();
            tweenPosition.Play();
        }
    }

    public void SetHeroInfo(HeroInfo hi) {
        // Assigning a hero resets the sticker flag and hides the SP_Forground overlay.
        bSetNewSticker = false;
        hInfoElement.SetHeroInfo(hi);
        ActiveDied(false);
    }

    public void Refresh() {
        // Re-renders the stored hero, e.g. after its level or enchant changed on the same
        // HeroInfo.
        if (hInfoElement != null)
            hInfoElement.UpdateData();
    }

    

    public HeroInfo GetHeroInfo() {
        return hInfoElement.heroInfo;
    }

    public void OnClick() {
        if (UIButton.DisableAll)
            return;

        if (Target != null && FunctionName != null) {
            Target.SendMessage(FunctionName, this.gameObject);
        }
    }

    public void SetNewSticker() {
    }

    public void SetTranscendSticker() {
    }
}
