/*
 * Turns a model around its Y axis while the pointer is held, using the horizontal drag since the
 * press. Pressed and Released bracket each drag, and Reset restores the starting rotation.
 */
using UnityEngine;

public class HeroViewModel : MonoBehaviour
{
    private Vector3 SavedRot;
    private Vector3 InitRot;

    private Vector3 TouchStarted;
    private bool bIsTouch = false;

    void Awake()
    {
        InitRot = SavedRot = gameObject.transform.localEulerAngles;
    }

    public void Reset()
    {
        if (!Application.isPlaying)
            return;

        gameObject.transform.localEulerAngles = SavedRot = InitRot;

        if (gameObject.transform.childCount > 0)
        {
            // Children are destroyed from the last index down, so each removal does not shift the
            // indices still to be visited.
            for (int i = gameObject.transform.childCount - 1; i >= 0; --i )
                DestroyImmediate(gameObject.transform.GetChild(i).gameObject);
        }
    }

    public void Pressed()
    {
        TouchStarted = Input.mousePosition;
        bIsTouch = true;
    }

    public void Released()
    {
        bIsTouch = false;
        SavedRot = gameObject.transform.localEulerAngles;  
    }

    void Start()
    {

    }

    void Update()
    {
        if (bIsTouch == false)
            return;

        Vector3 dir = Input.mousePosition - TouchStarted;

        // Drag is scaled by screen width: dragging half the screen to the right gives 0.5 × 800 =
        // 400 degrees taken off the saved yaw.
        dir.x /= Screen.width;
        dir.x *= 800;

        Vector3 newRot = InitRot;
        newRot.y = SavedRot.y - dir.x;
        gameObject.transform.localEulerAngles = newRot;
    }
}
