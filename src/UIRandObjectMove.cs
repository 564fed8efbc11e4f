/*
 * Spawns pooled UI objects at random intervals and slides them horizontally across a vertical band
 * until they pass a bound, then returns them to the pool. Deactive is the pool and Active holds
 * objects in flight. PickObject, started on each enable, activates the front entry of Deactive and
 * adds it to Active, while MoveRightOrLeft removes it from Deactive and puts it back when it
 * exits. ActiveNum counts objects in flight and halves the spawn chance argument once it reaches
 * MaxActiveNum.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIRandObjectMove : MonoBehaviour {

    public enum EDirect { Left, Right, Up, Down, }
    /// <summary>
    /// Soft cap: at or above it spawning still happens, only with half the chance argument.
    /// </summary>
    public int MaxActiveNum;

    /// <summary>
    /// UI 활성화 방향.
    /// </summary>
    public EDirect  direction       = EDirect.Right;

    /// <summary>
    /// active 후 다음 UI가 등장할 때 까지 대기 시간.
    /// </summary>
    public float    WaitSecondAfterActive = 4.0f;

    /// <summary>
    /// Active될 가능성.
    /// </summary>
    public int      ActivePer       = 200;

    /// <summary>
    /// Objects move between these two lists; ActiveNum is raised on each addition to Active and
    /// lowered on each return.
    /// </summary>
    public List<Transform> Deactive = new List<Transform>();
    public List<Transform> Active = new List<Transform>();


    int ActiveNum   = 0;
    /// <summary>
    /// Boundary for UI Position y.
    /// </summary>
    public float    BoundUp         = 250f;
    public float    BoundDown       = -300f;
    public float    BoundLeft       = 0f;
    public float    BoundRight      = 1000f;

    /// <summary>
    /// Clamps MaxActiveNum to the pool size, e.g. 5 with 3 pooled objects becomes 3, and hides
    /// every pooled object.
    /// </summary>
    void Start()
    {
        if(MaxActiveNum > Deactive.Count)
            MaxActiveNum = Deactive.Count;

        ActiveNum = 0;
        for(int iCnt = 0; iCnt < Deactive.Count; ++iCnt)
        {
            if (Deactive[iCnt].gameObject.activeSelf)
                Deactive[iCnt].gameObject.SetActive(false);
        }
        Active.Clear();
    }

    void OnEnable()
    {
        StartCoroutine(PickObject());
    }

    /// <summary>
    /// Returns every object in Active to the pool, hiding it, and resets the count to zero.
    /// </summary>
    public void Clear()
    {
        for(int iCnt = 0; iCnt < Active.Count; ++iCnt)
        {
            if(Active[iCnt].gameObject.activeSelf == true)
                Active[iCnt].gameObject.SetActive(false);

            Deactive.Add(Active[iCnt]);
        }
        Active.Clear();
        ActiveNum = 0;
    }

    IEnumerator PickObject()
    {
        while (true)
        {
            if (Deactive.Count > 0)
            {
                bool bActive = false;
                // At the cap the chance argument is halved, e.g. ActivePer 200 becomes 100 against
                // the same 1000.
                if (ActiveNum < MaxActiveNum)
                {
                    bActive = Utility.Math.IsInRandom(ActivePer, 1000);
                }
                else
                {
                    bActive = Utility.Math.IsInRandom(ActivePer / 2, 1000);
                }

                if (bActive)
                {
                    // The front entry is reset to the local origin before a random height between
                    // BoundDown and BoundUp is applied.
                    Deactive[0].gameObject.SetActive(true);
                    Deactive[0].transform.localPosition = Vector3.zero;
                    Active.Add(Deactive[0]);
                    ActiveNum += 1;

                    switch (direction)
                    {
                        case EDirect.Right:
                            {
                                Vector3 vPos = Deactive[0].localPosition;
                                vPos.y = UnityEngine.Random.Range(BoundDown, BoundUp);
                                Deactive[0].localPosition = vPos;

                                // StartCoroutine runs MoveRightOrLeft up to its first yield at
                                // once, removing the object from Deactive, so its position must be
                                // set before this call. Speed is a random 30 to 150 units per
                                // second.
                                StartCoroutine(
                                    MoveRightOrLeft(Deactive[0], UnityEngine.Random.Range(30f, 150f))
                                    );
                            }
                            break;
                        case EDirect.Left:
                            break;
                        case EDirect.Up:
                            break;
                        case EDirect.Down:
                            break;
                    }

                    // After a spawn the loop waits a random time within five seconds either side
                    // of WaitSecondAfterActive, then the one-second wait below.
                    yield return new WaitForSeconds(UnityEngine.Random.Range(WaitSecondAfterActive - 5f, WaitSecondAfterActive + 5));
                }
            }

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Each step moves the object by Speed times deltaTime, then waits 0.03 s. A positive Speed
    /// exits at BoundRight, otherwise at BoundLeft. On exit the object is hidden and moved from
    /// Active back to Deactive.
    /// </summary>
    IEnumerator MoveRightOrLeft(Transform TrObj, float Speed)
    {
        Deactive.Remove(TrObj);
        while (true)
        {
            Vector3 vPos = TrObj.localPosition;

            vPos.x += Speed * Time.deltaTime;
            TrObj.localPosition = vPos;

            if (Speed > 0f)
            {
                if (vPos.x >= BoundRight)
                {
                    TrObj.gameObject.SetActive(false);
                    Active.Remove(TrObj);
                    Deactive.Add(TrObj);
                    ActiveNum -= 1;
                    yield break;
                }
            }
            else
            {
                if (vPos.x <= BoundLeft)
                {
                    TrObj.gameObject.SetActive(false);
                    Active.Remove(TrObj);
                    Deactive.Add(TrObj);
                    ActiveNum -= 1;
                    yield break;
                }
            }

            yield return new WaitForSeconds(0.03f);
        }
    }
}
