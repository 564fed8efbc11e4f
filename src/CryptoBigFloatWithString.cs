// 큰 float(점수 등)를 CryptoFloatWithString 과 같이 문자열로 숨겨 둔다.
public class CryptoBigFloatWithString : CryptoFloatWithString
{
	public CryptoBigFloatWithString(string InName) : base(InName)
	{
	}
}
