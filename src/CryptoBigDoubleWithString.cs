using System.Globalization;

// 큰 double(피해량, 체력 등)을 CryptoFloatWithString 과 같이 문자열로 숨겨 둔다.
public class CryptoBigDoubleWithString : CryptoFloatWithString
{
	public CryptoBigDoubleWithString(string InName) : base(InName)
	{
		value = 0.0;
	}

	public new double value
	{
		get
		{
			double fValue;
			if (!double.TryParse(Decode(), NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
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
}
