/*
 * Declares UIGiftFriendItem as a MonoBehaviour with no fields or methods.
 */
using UnityEngine;

public class UIGiftFriendItem : MonoBehaviour
{
}
