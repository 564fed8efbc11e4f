/*
 * Tags a chat collider with an id, a type number and a user name.
 */
using UnityEngine;

public class ChatColliderID : MonoBehaviour
{
	public string ID;
	public int type;
	public string UserName;
}
