/*
 * A unit that never moves. Init runs the base setup and then switches off movement and the
 * character controller. MoveStop does nothing, and MoveToDestination does nothing and always
 * returns true.
 */
using UnityEngine;

//// 움직이지 않는 타워형 보스 유닛
public class Unit_Tower : Unit
{
	public override void Init(int idx, int iResIndex, float InLevel, float InGrade, float InEnchant, float InMedicineUseAtk, float InMedicineUseDef, float InMedicineUseHp,
		int iTeamIndex, int iAreaIndex, int iSpawnPointIndex, Vector3 vPos, Quaternion qRot, GameController InGC, int iWave = 0, float fSpawnTime = 0, HeroInfo InHeroInfo = null)
	{
		base.Init(idx, iResIndex, InLevel, InGrade, InEnchant, InMedicineUseAtk, InMedicineUseDef, InMedicineUseHp, iTeamIndex, iAreaIndex, iSpawnPointIndex, vPos, qRot, InGC, iWave, fSpawnTime, InHeroInfo);
		// This is set after base.Init, so any value the base setup assigned is overwritten.
		canMove = false;
		if (CharacterCtrl)
		{
			CharacterCtrl.enabled = false;
		}
	}

	protected override void InitAIController()
	{
		AICtrl = gameObject.AddComponent<AIController_Tower>();
	}

	public override void MoveStop()
	{
	}

	public override bool MoveToDestination(float fSpeed, float fStopDistance)
	{
		return true;
	}
}
