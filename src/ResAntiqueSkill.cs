/*
 * Serializable table row that pairs a class type and tag with six skill indices. Each index is
 * kept as an encrypted string, and every read decrypts it with the default key and parses it as an
 * int; nothing is cached.
 */
using UnityEngine;

[System.Serializable]
public class ResAntiqueSkill
{
	public enum ETag
	{
		/// <summary>
		/// The values are None -1, Normal 0, SoulMaster 1 and Max 2, so Max marks the end of the
		/// real tags.
		/// </summary>
		None = -1, Normal = 0, SoulMaster, Max,
	}

	public ResCreature.eClassType type;
	public ETag tag;

	public string encryptedSkillIndex01;
	/// <summary>
	/// int.Parse throws a FormatException if the decrypted text is not an integer.
	/// </summary>
	public int SkillIndex01 { get { return int.Parse( Utility.AES.AESDecrypt128( encryptedSkillIndex01 ) ); } }

	public string encryptedSkillIndex02;
	public int SkillIndex02 { get { return int.Parse( Utility.AES.AESDecrypt128( encryptedSkillIndex02 ) ); } }

	public string encryptedSkillIndex03;
	public int SkillIndex03 { get { return int.Parse( Utility.AES.AESDecrypt128( encryptedSkillIndex03 ) ); } }

	public string encryptedSkillIndex04;
	public int SkillIndex04 { get { return int.Parse( Utility.AES.AESDecrypt128( encryptedSkillIndex04 ) ); } }

	public string encryptedSkillIndex05;
	public int SkillIndex05 { get { return int.Parse( Utility.AES.AESDecrypt128( encryptedSkillIndex05 ) ); } }

	public string encryptedSkillIndex06;
	public int SkillIndex06 { get { return int.Parse( Utility.AES.AESDecrypt128( encryptedSkillIndex06 ) ); } }
}
