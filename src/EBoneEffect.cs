// Hero3DViewer.AttachBoneEffect 의 이펙트 번호 (2차 초월 등 뒤 이펙트, FriendVisitUI 와 같은 번호).
public enum EBoneEffect
{
	/// <summary>
	/// The value is an explicit number that other code uses, so keep it unchanged.
	/// </summary>
	SE_TRI_LAST_DESTROY = 7031,
}
