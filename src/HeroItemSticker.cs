/*
 * Moves a single badge GameObject between hero slots, reparenting it under whichever slot it
 * marks. Init fixes a default owner, and Clear hides the badge and returns it there. SetSticker
 * shows a party badge, a shared-hero badge or both, while SetSticker_Material shows only the
 * shared badge with the material text; both hide the whole badge when there is nothing to show.
 */
using UnityEngine;

public class HeroItemSticker : MonoBehaviour {

    GameObject DefaultOwner;
    GameObject Owner;
    public GameObject owner { get { return Owner; } }

    GameObject SharedSticker;
    GameObject PartySticker;

    UILabel LabelParty;
    UISprite BackgroundParty;
    UILabel LabelCenter;

    public int DefaultHeight = 27;
    public int ExpandedHeight = 40;

    /// <summary>
    /// The Shared and Party children are required; their Label and Background widgets are cached
    /// once.
    /// </summary>
    void Awake() {
        SharedSticker = gameObject.transform.FindChild("Shared").gameObject;
        PartySticker = gameObject.transform.FindChild("Party").gameObject;
        BackgroundParty = PartySticker.transform.FindChild("Background").gameObject.GetComponent<UISprite>();
        LabelParty = PartySticker.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
        LabelCenter = SharedSticker.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
    }

    public void Init(GameObject InOwner) {
        Owner = DefaultOwner = InOwner;
        gameObject.transform.parent = Owner.transform;
    }

    /// <summary>
    /// Needs Init first, since DefaultOwner is null until then.
    /// </summary>
    public void Clear() {
        if (gameObject.activeSelf)
            gameObject.SetActive(false);

        Owner = DefaultOwner;
        gameObject.transform.parent = Owner.transform;
    }

    public void SetSticker_Material(GameObject InOwner, bool bIsMaterial) {
        if(bIsMaterial == false) {
            if(gameObject.activeSelf)
                gameObject.SetActive(false);
            return;
        }

        Owner = InOwner;
        gameObject.transform.parent = Owner.transform;
        // Local position, rotation and scale are reset so the badge sits at the new owner's origin
        // whatever its previous parent was.
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.localScale = Vector3.one;

        if(gameObject.activeSelf == false)
            gameObject.SetActive(true);

        if (PartySticker.activeSelf == true)
            PartySticker.SetActive(false);
        if (SharedSticker.activeSelf == false)
            SharedSticker.SetActive(true);

        LabelCenter.text = Localization.Get("SelectedMaterial");
    }

    public void SetSticker(GameObject InOwner, byte bJoiningParty, bool bSharedHero) {

        // The early return leaves Owner and the parent unchanged; only the badge is hidden.
        if(bJoiningParty == 0 && bSharedHero == false) {
            if(gameObject.activeSelf)
                gameObject.SetActive(false);
            return;
        }

        Owner = InOwner;
        gameObject.transform.parent = Owner.transform;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.localScale = Vector3.one;

        if(gameObject.activeSelf == false)
            gameObject.SetActive(true);

        string tempString;
        int height = DefaultHeight;
        // bJoiningParty 2 selects the JoiningArena text and any other non-zero value JoiningParty;
        // 0 hides the party badge and empties its label.
        if(bJoiningParty > 0) {

            if (PartySticker.activeSelf == false)
                PartySticker.SetActive(true);

            if(bJoiningParty == 2) {//Dominion
                tempString = Localization.Get("JoiningArena");
            }
            else {
                tempString = Localization.Get("JoiningParty");
            }
            

        }
        else {
            if(PartySticker.activeSelf == true)
                PartySticker.SetActive(false);
            tempString = string.Empty;
        }
        LabelParty.text = tempString;
        // The party background always gets DefaultHeight here.
        BackgroundParty.height = height;

        // The shared badge follows bSharedHero; its label is only rewritten when the badge is
        // shown.
        if (SharedSticker.activeSelf != bSharedHero)
            SharedSticker.SetActive(bSharedHero);
        if(bSharedHero == true) {
            LabelCenter.text = Localization.Get("HeroShare");
        }

    }
}
