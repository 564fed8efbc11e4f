// 메모리 변조(암호화된 값의 검증 실패)가 발견되면 던진다. 한 번 발견되면 다시 알리지 않는다(bAlready).
public class HackException : System.Exception
{
	public static bool bAlready = false;

	public HackException(string InTag) : base("Hack detected: " + InTag)
	{
		if (!bAlready)
		{
			bAlready = true;
			HackChecker.SendHackInfo(HackChecker.EHackType.Memory, 0.0f, 0.0f, InTag);
		}
	}
}
