/*
 * Shows one hero model under a lazily created scene object and turns it while the user holds it.
 * SetModel swaps the model only when the resource ID changes or a change is forced, and places it
 * at the viewer's origin with no rotation. Pressed and Released switch a flag that Update reads to
 * rotate the model about its Y axis.
 */
using UnityEngine;

public class Hero3DViewer : MonoBehaviour
{
	private static Hero3DViewer _instance;
	public static Hero3DViewer instance
	{
		get
		{
			if (_instance == null)
				_instance = new GameObject("Hero3DViewer").AddComponent<Hero3DViewer>();
			return _instance;
		}
	}

	private GameObject Model;
	private int ModelResID = -1;
	private bool bPressed;

	void Awake()
	{
		// Whichever viewer wakes last becomes the instance, including one created by the getter.
		_instance = this;
	}

	public void SetModel(int ResID, HeroInfo hInfo = null, int BoneModel = 0, bool b2ndTranscend = false, bool bForceChange = false)
	{
		// The same resource already on show is kept unless bForceChange is set.
		if (Model != null && ModelResID == ResID && !bForceChange)
			return;
		if (Model != null)
			Destroy(Model);
		ResCreature res = ResouceManager.instance.GetRes(ResID);
		// With no ResCreature entry, the numeric ID itself is used as the Resources path, e.g. 105
		// loads "105".
		string path = res != null ? res.ResModelPath : ResID.ToString();
		Model = Instantiate(Resources.Load(path), Vector3.zero, Quaternion.identity) as GameObject;
		Model.transform.parent = transform;
		Model.transform.localPosition = Vector3.zero;
		Model.transform.localRotation = Quaternion.identity;
		ModelResID = ResID;
		if (BoneModel != 0)
			AttachBoneEffect(BoneModel);
	}

	public GameObject GetModel()
	{
		return Model;
	}

	public void AttachBoneEffect(int EffectID)
	{
		if (Model == null)
			return;
		GameObject effect = Singleton<UIEffectManager>.instance.GetEffect(EffectID);
		if (effect != null)
			effect.transform.parent = Model.transform;
	}

	public void ResetHeroView()
	{
		bPressed = false;
		if (Model != null)
			Model.transform.localRotation = Quaternion.identity;
	}

	public void Pressed()
	{
		bPressed = true;
	}

	public void Released()
	{
		bPressed = false;
	}

	void Update()
	{
		if (bPressed && Model != null)
			Model.transform.localRotation = Model.transform.localRotation * Quaternion.Euler(0f, 90f * Time.deltaTime, 0f);
	}
}
