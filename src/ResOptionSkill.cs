/*
 * Pairs an item status and option grade with a skill index that is kept encrypted, then decrypted
 * and parsed on every read.
 */
using UnityEngine;

[System.Serializable]
public class ResOptionSkill
{
	public enum eOptionGrade
	{
		Normal = 0,
		Rare
	}

	public Utility.Game.EItemStatus	itemStatus;
	public eOptionGrade			 	opType;
	public string					encryptedSkillIndex;
    public int SkillIndex { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedSkillIndex)); } }
}
