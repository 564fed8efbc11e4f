using UnityEngine;

/// <summary>
/// Empty component; Start and Update do nothing here.
/// </summary>
public class InvitePresentSet : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
