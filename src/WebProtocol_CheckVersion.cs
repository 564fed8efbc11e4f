/*
 * Sends BundleVersion with os "2" (packet 233). If need_update is nonzero, the request fails as
 * handled: an update notice replaces the generic error popup, the app quits when the notice
 * closes, and OnFailed still runs.
 */
using System.Collections.Generic;
using UnityEngine;

//---------------------------------------------------------------------//
// 클라이언트 버전 확인: 서버가 요구하는 버전보다 낮으면 업데이트를 알리고 끝낸다.
//---------------------------------------------------------------------//
public class WebProtocol_CheckVersion : WebProtocol
{
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("version", VersionChecker.instance.BundleVersion));
		parameters.Add(new Parameter("os", "2"));
		parameters.Add(new Parameter("packet_type", "233"));

		StartCoroutine(httpPost(parameters, Ack_CheckVersion));
		return true;
	}

	void Ack_CheckVersion(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
			return;

		if (JsonData_Ack["need_update"].AsInt != 0)
		{
			// Set before Failed so that Failed shows no generic error popup alongside the update
			// notice.
			ErrorCode = ErrorCode_HandledException;
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NeedUpdate"), MessageBoxCallback_Update);
			Failed(result);
			return;
		}

		Succeed(result);
	}

	void MessageBoxCallback_Update(bool bResult)
	{
		// Quits whichever button was pressed.
		Application.Quit();
	}
}
