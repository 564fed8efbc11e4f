/*
 * Holds an inspector-assigned array of game objects, with no behaviour of its own.
 */
using UnityEngine;

public class LoadStepMng : MonoBehaviour {

	public GameObject[] GOs;
}
