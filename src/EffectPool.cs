using UnityEngine;
using System.Collections.Generic;

public class EffectPool : Singleton<EffectPool>
{
    /// <summary>
    /// Pooled instances per effect index. An entry is free when bExistOwner is false, which
    /// TurnOffEffect and OnDisable both set.
    /// </summary>
    private Dictionary<int, List<Effect>> DicEffect = new Dictionary<int, List<Effect>>();

    /// <summary>
    /// 현재 메몰리 사용량 체크 및 낮춤
    /// 이펙트만 적용 안함
    /// </summary>
    public static bool bIsEffectQuality = true;

    /// <summary>
    /// Cleanup
    /// </summary>
    void OnApplicationQuit()
    {
        Clear();
		// Cleared on quit so the singleton is not reused afterwards.
		EffectPool.s_Instance = null;
    }

    /// <summary>
    /// 이펙트 관리자 클리어
    /// </summary>
    public void Clear()
    {
        DicEffect.Clear();
    }

    /// <summary>
    /// 이펙트 가져옴
    /// </summary>
    /// <param name="mIndex">About Index</param>
    /// <param name="mOwner">About Owner</param>
    /// <param name="bUpdatePos">About Pos</param>
    /// <param name="fUpPos">About UpPos</param>
    public Effect GetEffect(int mIndex, GameObject mOwner = null, bool bUpdatePos = false, float fUpPos = 0.0f, bool bUpdateRot = false, bool bUpdateScale = true)
    {
        if (!DicEffect.ContainsKey(mIndex))
            DicEffect[mIndex] = new List<Effect>();

        //현재 해당 인덱스의 이펙트가 활성화 상태인지 체크
        //아닐경우 이펙트 리턴

        //이펙트를 전체적으로 순회하여 하나씩 리턴
        //전체를 순회하였는데 존재하지 않는다면 생성후 리턴

        int i;
        for (i = 0; i < DicEffect[mIndex].Count; i++)
        {
            if (DicEffect[mIndex][i] == null)
                continue;

            // The first free instance is reused and claimed before it is returned.
            if (!DicEffect[mIndex][i].bExistOwner)
            {
				DicEffect[mIndex][i].SetEffectInfo(mIndex, mOwner, bUpdatePos, fUpPos, bUpdateRot, bUpdateScale);

				// With isActive false, the next PlayEffect calls SetActive(true).
				DicEffect[mIndex][i].isActive = false;

				DicEffect[mIndex][i].bExistOwner = true;
				return DicEffect[mIndex][i];
            }
        }

        // If no instance is free, the loop ends with i equal to Count, so the new instance is
        // appended at index i. For example, three busy instances give i = 3 and the new one
        // becomes [3].
        if( i >= DicEffect[mIndex].Count)
        {
            EffectResData _resEffect = ResouceManager.instance.GetResEffect(mIndex);

			GameObject Obj = Instantiate(Resources.Load(_resEffect.ResEffectPath), Vector3.zero, Quaternion.identity) as GameObject;

            Effect mEffect = Obj.AddComponent<Effect>();

            mEffect.init();
			// A newly created instance always copies the owner scale, whatever bUpdateScale is.
			mEffect.SetEffectInfo(mIndex, mOwner, bUpdatePos, fUpPos, bUpdateRot, true);
            mEffect.transform.parent = transform;

            DicEffect[mIndex].Add(mEffect);
            DicEffect[mIndex][i].bExistOwner = true;

			return DicEffect[mIndex][i];
        }

        //이펙트 못찾음
        return null;
    }

    /// <summary>
    /// 해당 스킬을 몇개 미리 로드했는가
    /// </summary>
    /// <param name="mIndex"></param>
    public int GetPrecachedNum(int mIndex)
    {
        if (DicEffect.ContainsKey(mIndex))
        {
            return DicEffect[mIndex].Count;
        }
        return 0;
    }

    /// <summary>
    /// 강제로 프리캐싱
    /// </summary>
    /// <param name="mIndex"></param>
    /// <param name="Count"></param>
    public void ForcePrecache(int mIndex, int Count = 1)
    {
        // An index of 0 or below, or a non-positive count, is ignored.
        if (mIndex <= 0 || Count <= 0)
            return;

		if (!DicEffect.ContainsKey(mIndex))
			DicEffect[mIndex] =  new List<Effect>();

        // Precaching is capped at 8 instances per index; GetEffect itself has no cap. For example,
        // 6 existing and Count 5 gives 2 new. At 8 or more, Count becomes 0 or less and nothing is
        // created.
        if (DicEffect[mIndex].Count + Count > 8)
            Count = 8 - DicEffect[mIndex].Count;

        for (int i = 0; i < Count; i++)
        {
            EffectResData _resEffect = ResouceManager.instance.GetResEffect(mIndex);

            GameObject Obj = Instantiate(Resources.Load(_resEffect.ResEffectPath), Vector3.zero, Quaternion.identity) as GameObject;
            Effect mEffect = Obj.AddComponent<Effect>();

            // Precached instances have no owner, so GetEffect can hand them out.
            mEffect.init();

            mEffect.transform.parent = transform;

            DicEffect[mIndex].Add(mEffect);
        }
    }

	/// <summary>
	/// 성능 튜닝
	/// 전투 종료시 EffectPool을 날리기 때문에 Pool에 있는 Effect 데이터를 지우기 위한 함수
	/// </summary>
	/// <param name="mIndex"></param>
	public void RemoveEffecetData(int mIndex)
	{
		// Only the list entry is removed; the Effect objects stay as children of the pool.
		DicEffect.Remove(mIndex);
	}
}
