/*
 * Keeps a float as its round-trip text, XORed character by character with a per-instance key that
 * is redrawn on every set. Reading reverses the XOR and throws HackException when the text no
 * longer parses as a float.
 */
using System.Globalization;

// float 를 문자열로 바꿔 인스턴스마다 무작위 키로 글자마다 XOR 해 둔다.
public class CryptoFloatWithString
{
	private static System.Random s_Random = new System.Random();

	protected string m_strName;
	private char m_Key;
	private char[] m_Encrypted;

	public CryptoFloatWithString(string InName)
	{
		m_strName = InName;
		value = 0.0f;
	}

	public float value
	{
		get
		{
			float fValue;
			if (!float.TryParse(Decode(), NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
			{
				throw new HackException(m_strName);
			}
			return fValue;
		}
		set
		{
			Encode(value.ToString("R", CultureInfo.InvariantCulture));
		}
	}

	protected void Encode(string str)
	{
		// Keys are drawn from 1 up to 0xFFFE, so each stored character stays within char range.
		m_Key = (char)s_Random.Next(1, 0xFFFF);
		m_Encrypted = new char[str.Length];
		for (int i = 0; i < str.Length; ++i)
		{
			m_Encrypted[i] = (char)(str[i] ^ m_Key);
		}
	}

	protected string Decode()
	{
		char[] chars = new char[m_Encrypted.Length];
		for (int i = 0; i < chars.Length; ++i)
		{
			chars[i] = (char)(m_Encrypted[i] ^ m_Key);
		}
		return new string(chars);
	}
}
