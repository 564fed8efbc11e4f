/*
 * Wraps PlayerPrefs so that both key names and values pass through Utility.AES before storage.
 * Callers pass plain keys and get plain values back.
 */
using UnityEngine;

// PlayerPrefs 에 키와 값을 AES 로 암호화해 저장한다.
public static class EncryptedPlayerPrefs
{
	private static string EncryptKey(string InKey)
	{
		return Utility.AES.AESEncrypt128(InKey);
	}

	public static bool HasKey(string InKey)
	{
		return PlayerPrefs.HasKey(EncryptKey(InKey));
	}

	public static void DeleteKey(string InKey)
	{
		PlayerPrefs.DeleteKey(EncryptKey(InKey));
	}

	public static void SetString(string InKey, string InValue)
	{
		PlayerPrefs.SetString(EncryptKey(InKey), Utility.AES.AESEncrypt128(InValue));
		// Each set writes to disk immediately.
		PlayerPrefs.Save();
	}

	public static string GetString(string InKey, string InDefault = "")
	{
		string key = EncryptKey(InKey);
		if (!PlayerPrefs.HasKey(key))
		{
			return InDefault;
		}
		return Utility.AES.AESDecrypt128(PlayerPrefs.GetString(key));
	}

	public static void SetInt(string InKey, int InValue)
	{
		SetString(InKey, InValue.ToString());
	}

	public static int GetInt(string InKey, int InDefault = 0)
	{
		int iValue;
		// Missing and non-numeric entries both return InDefault.
		return int.TryParse(GetString(InKey), out iValue) ? iValue : InDefault;
	}
}
