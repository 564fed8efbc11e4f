/*
 * Keeps a list of pending damage and heal numbers. Show rounds the amount and stamps an end time
 * one second ahead, and Update drops entries once that time passes or their target is null.
 */
using UnityEngine;
using System.Collections.Generic;

//// 유닛 위에 뜨는 데미지/치유 숫자 (보여줄 숫자와 사라질 시간만 가지고 있다)
public class UnitDamageHUDManager : Singleton<UnitDamageHUDManager>
{
	const float ShowSeconds = 1f;

	public class DamageHUD
	{
		public Unit Target;
		public int Amount;
		public bool bCritical;
		public bool bHeal;
		public float EndTime;
	}

	public bool bIsShow = true;
	public List<DamageHUD> Shown = new List<DamageHUD>();

	public void Dummy()
	{
		Shown.Clear();
	}

	public void Show(Unit ut, float fAmount, bool bCritical, bool bHeal)
	{
		if (!bIsShow || ut == null)
		{
			return;
		}
		// Mathf.RoundToInt sends halves to the even number, so 12.5 becomes 12.
		Shown.Add(new DamageHUD { Target = ut, Amount = Mathf.RoundToInt(fAmount), bCritical = bCritical, bHeal = bHeal, EndTime = Time.time + ShowSeconds });
	}

	void Update()
	{
		Shown.RemoveAll(h => h.EndTime < Time.time || h.Target == null);
	}
}
