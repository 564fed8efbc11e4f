// Hero3DViewer.SetModel 의 BoneModel: 모델에 붙이는 이펙트 번호 (FriendVisitUI 와 같은 초월/불사 이펙트).
public enum EBoneModel
{
	SB_NONE = 0,
	SB_TRI_LAST_TRANSCENDING = 7019,
	SB_UNITMODEL_IMMORTAL_TRANSCENDING = 7037,
}
