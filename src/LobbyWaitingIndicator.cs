/*
 * Spins a child indicator continuously, and ten seconds after Start it marks lobby data loading
 * complete and hides itself.
 */
using UnityEngine;

public class LobbyWaitingIndicator : MonoBehaviour {
	const float SnapAngle = 0;
	const float RotSpeed = 360 * 1.5f;
	Transform Indicator;
	Vector3 vRot;
	float fEndTime = 0;

	// Use this for initialization
	void Awake () {
		Indicator = transform.FindChild ("Anchor_Center/Panel/Indicator");
	}

	void Start()
	{
		fEndTime = Time.time + 10.0f;
	}
	// Update is called once per frame
	void Update () {
		if (Indicator == null)
			return;

		// The angle comes from real time, so it keeps spinning when timeScale is zero; at 540
		// degrees per second, 2 s gives 1080 degrees.
		vRot.z = Time.realtimeSinceStartup * RotSpeed;
		Indicator.localEulerAngles = vRot;

		if(fEndTime>0 && fEndTime < Time.time)
		{
			MainLobbyController.GetDataState = MainLobbyController.EGetDataState.Complete;
			gameObject.SetActive(false);
		}
	}
}
