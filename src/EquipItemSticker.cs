/*
 * Sticker that marks an item slot by reparenting itself under the slot's GameObject and showing a
 * label. Init records a home owner, the Set methods move the sticker to another owner or hide it,
 * and Clear hides it and returns it home. Init must be called before Clear, because Clear
 * reparents under DefaultOwner.
 */
using UnityEngine;

public class EquipItemSticker : MonoBehaviour
{
    private GameObject DefaultOwner;

    private GameObject Owner;

    private GameObject SharedSticker;

    private UILabel    LabelParty;
    private UISprite   BackgroundParty;
    private UILabel    LabelCenter;

    public int DefaultHeight = 27;
    public int ExpandedHeight = 40;

    public GameObject owner
    {
        get { return Owner; }
    }

    void Awake()
    {
        // Requires a "Shared" child with a "Label" child. If either is missing, the FindChild
        // result is null and Awake throws.
        SharedSticker = gameObject.transform.FindChild("Shared").gameObject;
        LabelCenter = SharedSticker.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
    }

    public void Init(GameObject InOwner)
    {
        Owner = DefaultOwner = InOwner;
        gameObject.transform.parent = Owner.transform;
    }

    public void Clear()
    {
        if (gameObject.activeSelf)
            gameObject.SetActive(false);

        Owner = DefaultOwner;
        gameObject.transform.parent = Owner.transform;
    }

    public void SetSticker_Material(GameObject InOwner, bool bIsMaterial)
    {
        if (!bIsMaterial)
        {
            if (gameObject.activeSelf)
                gameObject.SetActive(false);
            return;
        }

        // Resets the local transform after reparenting, so the sticker sits at the new owner's
        // origin with unit scale, whatever its previous owner's transform was.
        Owner = InOwner;
        gameObject.transform.parent = Owner.transform;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.localScale = Vector3.one;

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        if (!SharedSticker.activeSelf)
            SharedSticker.SetActive(true);

        LabelCenter.text = Localization.Get("SelectedMaterial");
    }

    public void SetSticker(GameObject InOwner, byte bJoiningParty, bool bSharedHero)
    {
        // Hidden unless the hero is in a party (any nonzero byte) or shared. The sticker keeps its
        // current owner when hidden.
        if (bJoiningParty == 0 && !bSharedHero)
        {
            if (gameObject.activeSelf)
                gameObject.SetActive(false);
            return;
        }

        Owner = InOwner;
        gameObject.transform.parent = Owner.transform;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.localScale = Vector3.one;

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        string text = string.Empty;
        int Height = DefaultHeight;

        // The party label and background are updated only if they have been assigned. The label
        // always gets an empty string and the height is always DefaultHeight.
        if (LabelParty != null)
            LabelParty.text = text;
        if (BackgroundParty != null)
            BackgroundParty.height = Height;
        // The "Shared" child is shown only for shared heroes, so a party-only hero shows the
        // sticker without it.
        if (SharedSticker.activeSelf != bSharedHero)
            SharedSticker.SetActive(bSharedHero);
    }
}
