using UnityEngine;

//// 이펙트가 사라지는 시간 (Effect 가 읽는다)
public class DestroyDTime : MonoBehaviour
{
	public float DTime = 2f;
}
