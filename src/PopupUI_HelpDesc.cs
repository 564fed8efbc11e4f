/*
 * Popup that shows a title and a help text and, on each open, sizes the text's BoxCollider2D to
 * match the label.
 */
using UnityEngine;

public class PopupUI_HelpDesc : Singleton_PrefabUI<PopupUI_HelpDesc>
{
	private UILabel LbTitleText;
	private UILabel LbTipText;

	public override void Init()
	{
		LbTitleText    = transform.FindChild("Anchor_Center/Panel/SP_UITitleBG/Label").GetComponent<UILabel>();
		LbTipText    = transform.FindChild("Anchor_Center/Panel/PN_TipList/Label").GetComponent<UILabel>();

		gameObject.SetActive(false);
	}

	public void OpenWindow(string InTitle, string InDesc, ResultDelegate InResultDelegate = null)
	{
		base.OpenWindow(InResultDelegate);

		LbTitleText.text= InTitle;
		LbTipText.text = InDesc;

		BoxCollider2D boxCollider2D = LbTipText.gameObject.GetComponent<BoxCollider2D>();
		Vector3 vecSize = Vector3.one;
		vecSize.x = LbTipText.width;
		vecSize.y = LbTipText.height;
		boxCollider2D.size = vecSize;
		vecSize.x = boxCollider2D.center.x;
		// Center y is minus half the height, so the box spans from the label's origin downward.
		// For example, height 300 gives center -150, covering 0 to -300.
		vecSize.y = -(vecSize.y / 2f);
		boxCollider2D.center = vecSize;
	}

	public void OnClose()
	{
		CloseWindow();
	}
}
