/*
 * Holds the rows of the Spawn table that match the chosen spawn index, reloaded on each
 * SetSpawnData, and answers per-area queries over them. Spawn groups load once into a static list
 * indexed by group number and shared by all instances.
 */
using UnityEngine;
using System.Collections.Generic;

//// 전투에 들어갈 맵의 적 등장 정보 (ResMap.SpawnIndex 로 고른다)
public class SpawnManager : Singleton<SpawnManager>
{
	public override void Init()
	{
		DontDestroyOnLoad(gameObject);
	}

	public int iCurrentIndex = -1;
	List<SpawnData> CurrentData = new List<SpawnData>();
	/// <summary>
	/// Loaded on first request and kept for the life of the process, including after ForceDelete.
	/// </summary>
	static List<int[]> SpawnGroups;

	public static void ForceDelete()
	{
		if (s_Instance != null)
		{
			Destroy(s_Instance.gameObject);
			// The slot is cleared at once rather than when Unity finishes destroying the object.
			s_Instance = null;
		}
	}

	public void SetSpawnData(int iSpawnIndex)
	{
		iCurrentIndex = iSpawnIndex;
		CurrentData.Clear();
		List<SpawnData> all = ResouceManager.LoadTable<SpawnData>("Spawn");
		for (int i = 0; i < all.Count; ++i)
		{
			if (all[i].SpawnIndex == iSpawnIndex)
			{
				CurrentData.Add(all[i]);
			}
		}
	}

	public List<SpawnData> GetAreaSpawnData(int iAreaIndex)
	{
		List<SpawnData> list = new List<SpawnData>();
		for (int i = 0; i < CurrentData.Count; ++i)
		{
			if (CurrentData[i].AreaIndex == iAreaIndex)
			{
				list.Add(CurrentData[i]);
			}
		}
		return list;
	}

	public int GetMaxArea()
	{
		// Starts at 0, so it returns 0 when no rows are loaded or every area index is 0 or lower.
		int iMax = 0;
		for (int i = 0; i < CurrentData.Count; ++i)
		{
			iMax = Mathf.Max(iMax, CurrentData[i].AreaIndex);
		}
		return iMax;
	}

	//// 유닛 그룹 : 그 중 하나가 무작위로 나온다 (Resources/Tables/SpawnGroup.json, 그룹 번호 순서)
	public List<int> GetSpawnGroupList(int iGroupIndex)
	{
		if (SpawnGroups == null)
		{
			SpawnGroups = ResouceManager.LoadTable<int[]>("SpawnGroup");
		}
		List<int> list = new List<int>();
		// Out-of-range or null groups give an empty list instead of throwing.
		if (iGroupIndex >= 0 && iGroupIndex < SpawnGroups.Count && SpawnGroups[iGroupIndex] != null)
		{
			list.AddRange(SpawnGroups[iGroupIndex]);
		}
		return list;
	}
}
