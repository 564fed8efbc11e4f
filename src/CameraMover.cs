/*
 * Each LateUpdate moves the camera toward a point plus Offset. The point is a followed transform
 * if there is one, else a fixed look position, else the AreaTrigger whose index is NextIndex. On
 * arrival NextIndex is recorded in ReachedIndex.
 */
using UnityEngine;

//// 전투 카메라 : 다음 지역(AreaTrigger) 또는 대상 유닛을 따라 이동
public class CameraMover : MonoBehaviour
{
	public int NextIndex = 1;
	public float speed = 1f;
	public Vector3 Offset = new Vector3(0f, 60f, -60f);
	int ReachedIndex = -1;
	Transform FollowTarget;
	Vector3 vTargetPos;
	bool bHasTarget;

	public bool IsReachedTarget(int iAreaIndex)
	{
		return ReachedIndex == iAreaIndex;
	}

	public void SetCameraTarget(Transform trTarget, Vector3 vLookPos)
	{
		FollowTarget = trTarget;
		vTargetPos = vLookPos;
		bHasTarget = true;
	}

	bool FindAreaPosition(int iAreaIndex, out Vector3 vPos)
	{
		GameObject[] objs = GameObject.FindGameObjectsWithTag("AreaTrigger");
		for (int i = 0; i < objs.Length; ++i)
		{
			AreaTrigger at = objs[i].GetComponent<AreaTrigger>();
			if (at != null && at.AreaIndex == iAreaIndex)
			{
				vPos = objs[i].transform.position;
				return true;
			}
		}
		vPos = Vector3.zero;
		return false;
	}

	void LateUpdate()
	{
		Vector3 vPos;
		if (FollowTarget != null)
		{
			vPos = FollowTarget.position;
		}
		else if (bHasTarget)
		{
			vPos = vTargetPos;
		}
		else if (!FindAreaPosition(NextIndex, out vPos))
		{
			// With no matching area there is nothing to move toward, so the area counts as reached
			// at once.
			ReachedIndex = NextIndex;
			return;
		}
		Vector3 vDest = vPos + Offset;
		Vector3 vDir = vDest - transform.position;
		// The step scales speed to units per 1/60 s, so speed 1 at 30 fps moves 2 units a frame.
		// Once the gap is no larger than one step, the camera snaps to the destination.
		float fStep = speed * 60f * Time.deltaTime;
		if (vDir.magnitude <= fStep)
		{
			transform.position = vDest;
			ReachedIndex = NextIndex;
		}
		else
		{
			transform.position = transform.position + vDir.normalized * fStep;
		}
	}
}
