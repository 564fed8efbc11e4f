/*
 * Pairs a hero index with a skill index, both decrypted with the default key and parsed to int on
 * every read.
 */
using UnityEngine;

[System.Serializable]
public class ResSoulMasterHeroSkillList
{
	public string encryptedHeroIndex;
	public int HeroIndex { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedHeroIndex)); } }

	public string encryptedSkillIndex;
    public int SkillIndex { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedSkillIndex)); } }
}
