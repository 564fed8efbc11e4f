/*
 * Gets the identity the server expects as auth_seq (packet 231). Guests send the key saved on the
 * device, or an empty string on first run, and the key the server returns is saved for next time.
 * Other auth types send the current UniqueIdentifier unchanged.
 */
using System.Collections.Generic;

//---------------------------------------------------------------------//
// 통합 인증: 게스트 키(또는 연동 ID)를 서버에 확인받아 AccountInfo.UniqueIdentifier 로 쓴다.
// 게스트 키가 없으면 서버가 새로 만들어 주고, 기기에 저장한다.
//---------------------------------------------------------------------//
public class WebProtocol_AuthGlobal : WebProtocol
{
	const string GuestKey = "LocalGuestUserKey";

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		string authSeq = AccountInfo.UniqueIdentifier;
		if (AccountInfo.AuthType == AccountInfo.EAuthType.Guest)
			authSeq = EncryptedPlayerPrefs.HasKey(GuestKey) ? EncryptedPlayerPrefs.GetString(GuestKey) : string.Empty;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("auth_seq", authSeq ?? string.Empty));
		parameters.Add(new Parameter("auth_type", ((int)AccountInfo.AuthType).ToString()));
		parameters.Add(new Parameter("packet_type", "231"));

		StartCoroutine(httpPost(parameters, Ack_AuthGlobal));
		return true;
	}

	void Ack_AuthGlobal(bool bError, string result)
	{
		Ack(bError, result);
		// Failed has already run inside Ack, so there is nothing more to do here.
		if (ErrorCode != 0)
			return;

		// The server's value replaces whatever was sent and becomes the default auth_seq that
		// httpPost adds to later requests.
		AccountInfo.UniqueIdentifier = JsonData_Ack["auth_seq"].Value;
		if (AccountInfo.AuthType == AccountInfo.EAuthType.Guest)
			EncryptedPlayerPrefs.SetString(GuestKey, AccountInfo.UniqueIdentifier);

		Succeed(result);
	}
}
