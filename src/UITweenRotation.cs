/*
 * Derives from TweenRotation and adds nothing, giving that tween its own component type.
 */
using UnityEngine;

public class UITweenRotation : TweenRotation
{
}
