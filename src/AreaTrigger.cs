/*
 * While bCheckStart is set, each frame counts the living units in the GameController's MyUnits
 * whose feet lie within Radius of this object, and stores the count in UnitCount.
 */
using UnityEngine;

//// 지역의 전투 시작 위치 : 아군이 몇 명 들어왔는지 센다
public class AreaTrigger : MonoBehaviour
{
	public int AreaIndex;
	public float Radius = 30f;
	public bool bCheckStart;
	public int UnitCount;
	GameController GC;

	void Update()
	{
		if (!bCheckStart)
		{
			return;
		}
		if (GC == null)
		{
			// The controller is looked up lazily and the lookup is retried every frame until one
			// exists.
			GC = FindObjectOfType(typeof(GameController)) as GameController;
			if (GC == null)
			{
				return;
			}
		}
		int iCount = 0;
		for (int i = 0; i < GC.MyUnits.Count; ++i)
		{
			Unit ut = GC.MyUnits[i];
			if (!ut.bIsDied && Vector3.Distance(ut.GetFeetPosition(), transform.position) <= Radius)
			{
				++iCount;
			}
		}
		UnitCount = iCount;
	}
}
