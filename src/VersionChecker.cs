using UnityEngine;

// 시작할 때 서버에 버전을 물어 본다(WebProtocol_CheckVersion). 통과하면 로그인 뒤 다시 묻지 않는다(canSkip).
// 끝나면 요청한 오브젝트에 콜백 이름으로 SendMessage 한다.
public class VersionChecker : Singleton<VersionChecker>
{
	public string BundleVersion = "1.0.0";		// 이 클라이언트의 번들 버전.
	public bool canSkip;
	public string introURL = string.Empty;		// 소개 영상 주소: WebProtocol_CheckVersion 의 응답이 채운다.

	private GameObject m_Receiver;
	private string m_strCallback;

	public void StartChecker(GameObject InReceiver, string InCallback)
	{
		m_Receiver = InReceiver;
		m_strCallback = InCallback;
		canSkip = false;

		Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_CheckVersion), AckCheckVersion, AckCheckVersion);
	}

	private void AckCheckVersion(int iErrorCode)
	{
		canSkip = (iErrorCode == 0);

		if (m_Receiver != null)
		{
			m_Receiver.SendMessage(m_strCallback, SendMessageOptions.DontRequireReceiver);
		}
	}
}
