using UnityEngine;

//// 씬에 놓인 유닛 등장 위치
public class SpawnPoint : MonoBehaviour
{
	public int Index;
	public int AreaIndex;
	public int TeamIndex = 1;
	public int NextMoveIndex = -1;
	public bool bPlayerStart;
}
