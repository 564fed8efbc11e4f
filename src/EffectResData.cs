//// 이펙트 리소스 정보 (ResouceManager.GetResEffect)
[System.Serializable]
public class EffectResData
{
	/// <summary>
	/// The class is Serializable and the fields are public, so Unity saves and loads them with
	/// assets.
	/// </summary>
	public int Index;
	public string ResEffectPath;
	public string AttachBoneName;
}
