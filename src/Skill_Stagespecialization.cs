/*
 * Gives the owner a fixed attack level rate, but only when the loaded scene name contains the
 * MapNames entry picked by Param_1. On any other map the owner is never added as a target.
 */
using UnityEngine;

public class Skill_Stagespecialization : Skill
{
    CryptoFloat encrypted_fAttackLevelRate = new CryptoFloat("Skill_Stagespecialization_Level");
    private float fAttackLevelRate
    {
        get { return encrypted_fAttackLevelRate.value; }
        set { encrypted_fAttackLevelRate.value = value; }
    }

    private int MapIndex;
    private string[] MapNames = new string[] { "Alpheim", "Muspelheim", "Jotunnheim", "cemetery", "Jotunnheim" };

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
		base.Init(rs, strAnim, InOwner, InGC);
        
        // Param_1 must be 0 to 4 to index MapNames; any other value throws
        // IndexOutOfRangeException in StartSkill.
        MapIndex = (int)rs.Param_1;
		fAttackLevelRate = rs.Param_2 / 100f;
	}
	
	public override void Action()
	{
	}
	
	protected override void StartSkill()
    {
        string MapName = Application.loadedLevelName;
        // Contains is a case-sensitive substring test on the loaded level name.
        if (MapName.Contains(MapNames[MapIndex]))
            AddTarget(Owner);
    }
	
    public override float GetAttackLevel(Unit ut)
    {
        return fAttackLevelRate;
    }
}
