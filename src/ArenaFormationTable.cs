/*
 * Looks up arena formations by type from a table that is loaded on first use. For each formation
 * it gives each slot's grid position, a localized name and a skill index, with fallbacks when a
 * type has no entry.
 */
using System.Collections.Generic;
using UnityEngine;

// 투기장 진형 : 진형마다 자리 배치(열, 행)와 진형 스킬
public class ArenaFormationTable : Singleton<ArenaFormationTable>
{
	public enum EFormationType
	{
		Normal,
		Attack,
		Defence,
		Charge,
		Health,
		Balance
	}

	public class Formation
	{
		public EFormationType Type;
		public string Name;
		public int SkillIndex;
		public Vector2[] Slots;
	}

	List<Formation> m_Formations;

	Formation Get(EFormationType type)
	{
		if (m_Formations == null)
			m_Formations = ResouceManager.LoadTable<Formation>("ArenaFormationTable");
		return m_Formations.Find(f => f.Type == type);
	}

	public Vector2 GetFormationMatrixIndex(int slot, EFormationType type)
	{
		Formation formation = Get(type);
		if (formation == null || formation.Slots == null || formation.Slots.Length == 0)
			return new Vector2(slot, 0);
		return formation.Slots[Mathf.Clamp(slot, 0, formation.Slots.Length - 1)];
	}

	public string GetFormationName(EFormationType type)
	{
		Formation formation = Get(type);
		return Localization.Get(formation != null ? formation.Name : "Class_" + type);
	}

	public int GetFormationSkillIndex(EFormationType type)
	{
		Formation formation = Get(type);
		return formation != null ? formation.SkillIndex : 0;
	}
}
