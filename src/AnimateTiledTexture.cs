/*
 * Steps CurrentFrame forward once every 1/FramesPerSecond seconds on a coroutine started in Start,
 * wrapping after Columns*Rows frames. The Max guards stop a zero grid or a zero rate from causing
 * a division by zero.
 */
using UnityEngine;
using System.Collections;

//// 타일 텍스쳐 프레임 애니매이션 (프레임 번호만 넘긴다)
public class AnimateTiledTexture : MonoBehaviour
{
	public int Columns = 1;
	public int Rows = 1;
	public float FramesPerSecond = 10f;
	public int CurrentFrame;

	void Start()
	{
		StartCoroutine(UpdateTiling());
	}

	IEnumerator UpdateTiling()
	{
		while (true)
		{
			CurrentFrame = (CurrentFrame + 1) % Mathf.Max(1, Columns * Rows);
			yield return new WaitForSeconds(1f / Mathf.Max(1f, FramesPerSecond));
		}
	}
}
