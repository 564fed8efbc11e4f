// 메모리에 float 를 그대로 두지 않는다: 인스턴스마다 무작위 키로 XOR 해 두고, 읽을 때 검증 값과 맞지 않으면 변조로 본다.
public class CryptoFloat
{
	private static System.Random s_Random = new System.Random();

	private string m_strName;
	private int m_iKey;
	private int m_iEncrypted;
	private int m_iCheck;

	public CryptoFloat(string InName)
	{
		m_strName = InName;
		value = 0.0f;
	}

	public float value
	{
		get
		{
			int iBits = m_iEncrypted ^ m_iKey;
			if ((iBits ^ ~m_iKey) != m_iCheck)
			{
				throw new HackException(m_strName);
			}
			return System.BitConverter.Int32BitsToSingle(iBits);
		}
		set
		{
			int iBits = System.BitConverter.SingleToInt32Bits(value);
			m_iKey = s_Random.Next(int.MinValue, int.MaxValue);
			m_iEncrypted = iBits ^ m_iKey;
			m_iCheck = iBits ^ ~m_iKey;
		}
	}

	// 같은 값을 새 키로 다시 숨긴다.
	public void ReassignValue()
	{
		value = value;
	}
}
