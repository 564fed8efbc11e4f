/*
 * Skill tree row with a hero index and five stone skill indices, decrypted with the default key on
 * every read. SkillType instead uses the encrypted hero index text as its key. Empty fields give
 * 0, except HeroIndex, which always decrypts.
 */
using UnityEngine;

[System.Serializable]
public class ResSkillTree
{
    public string					encryptedHeroIndex;		// 발동 히어로
    public int HeroIndex { get { return int.Parse( Utility.AES.AESDecrypt128( encryptedHeroIndex ) ); } }
    public int						SkillLevel;				// 발동 스킬레벨

    public string					encryptedSkillIndex01;	// stone01 스킬
    /// <summary>
    /// A null or empty field returns 0 without decrypting.
    /// </summary>
    public int SkillIndex01 { get { if( string.IsNullOrEmpty( encryptedSkillIndex01 ) ) return 0; return int.Parse( Utility.AES.AESDecrypt128( encryptedSkillIndex01 ) ); } }
    public string					encryptedSkillIndex02;	// stone02 스킬
	public int SkillIndex02 {  get { if( string.IsNullOrEmpty( encryptedSkillIndex02 ) ) return 0; return int.Parse( Utility.AES.AESDecrypt128( encryptedSkillIndex02 ) ); } }
	public string					encryptedSkillIndex03;	// stone03 스킬
	public int SkillIndex03 {  get { if( string.IsNullOrEmpty( encryptedSkillIndex03 ) ) return 0; return int.Parse( Utility.AES.AESDecrypt128( encryptedSkillIndex03 ) ); } }
	public string					encryptedSkillIndex04;	// stone04 스킬
	public int SkillIndex04 {  get { if( string.IsNullOrEmpty( encryptedSkillIndex04 ) ) return 0; return int.Parse( Utility.AES.AESDecrypt128( encryptedSkillIndex04 ) ); } }
	public string					encryptedSkillIndex05;	// stone05 스킬
	public int SkillIndex05 {  get { if( string.IsNullOrEmpty( encryptedSkillIndex05 ) ) return 0; return int.Parse( Utility.AES.AESDecrypt128( encryptedSkillIndex05 ) ); } }
	public string					encryptedSkillType;		// 스킬트리 종류 ( 0/1/2 : 광전사/사냥꾼/마녀 )
    /// <summary>
    /// The key is this row's encryptedHeroIndex string, so SkillType only decrypts together with
    /// its own hero index field.
    /// </summary>
    public int SkillType {  get { if( string.IsNullOrEmpty( encryptedSkillType ) ) return 0; return int.Parse( Utility.AES.AESDecrypt128( encryptedSkillType, encryptedHeroIndex ) ); } }
}
