using UnityEngine;

//// 파티클 이펙트가 꺼지는 시간 (Effect 가 읽는다)
public class ParticleDisableTime : MonoBehaviour
{
	public float DTime = 2f;
}
