/*
 * Base of every server request. A subclass Request first calls base.Request, which refuses while a
 * request is running, clears old results and opens the waiting indicator. It then builds
 * Parameters and starts httpPost with its own ack handler. That handler runs Ack to obtain
 * ErrorCode and JsonData_Ack, then ends the request through Succeed or Failed; bCompleted makes
 * only the first of these count. On a connection failure, Failed offers a retry, and CallbackRetry
 * reissues the virtual Request without Reset. url, url2 and ServerIndex are static, so they are
 * shared by all protocols.
 */
global using OnAckDelegate = WebProtocol.OnAckDelegate;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

// 웹 서버 요청의 기반: 인자를 폼으로 POST 하고, 응답 JSON 의 "result" 코드를 ErrorCode 로, 나머지를 JsonData_Ack 로 넘긴다.
public class WebProtocol : MonoBehaviour
{
	/// <summary>
	/// One form field; httpPost sends a null Value as an empty string.
	/// </summary>
	public class Parameter
	{
		public string Key;
		public string Value;

		public Parameter(string InKey, string InValue)
		{
			Key = InKey;
			Value = InValue;
		}
	}

	/// <summary>
	/// Receives the final ErrorCode: 0 on success, otherwise a server code or one of the negative
	/// local codes.
	/// </summary>
	public delegate void OnAckDelegate(int iErrorCode);
	public delegate void OnResultDelegate(bool bError, string result);

	public enum eErrorCode
	{
		NONE = 0,
	}

	public enum EResult
	{
		Success = 0,
	}

	public const int ErrorNone = 0;
	public const int ErrorCode_NoError = 0;
	public const int ErrorCode_None = 0;
	public const int ErrorCode_Ok = 0;
	public const int ErrorCode_OK = 0;
	public const int ErrorCode_Succeed = 0;
	public const int ErrorCode_Success = 0;
	public const int ErrorCode_CannotConnect = -1000;		// 서버에 닿지 못함
	public const int ErrorCode_HandledException = -1001;	// 실패를 하위 클래스가 처리했음
	public const int ErrorCode_InvalidData = -1002;			// 응답을 읽을 수 없음

	const string DumpPacketType = "249";

	/// <summary>
	/// Parsed lazily by GetSetting; if the asset is missing it stays null, so each later call tries
	/// again.
	/// </summary>
	static JSONNode Setting;

	public static string url = GetSetting("url");		// 로그인 서버
	/// <summary>
	/// When not empty, this replaces url as the post target (see ServerURL).
	/// </summary>
	public static string url2 = string.Empty;			// 선택한 게임 서버 (ExistID 응답)
	public static int ServerIndex;
	public static int DBIndex;
	public static string ServerName = string.Empty;

	/// <summary>
	/// True from Request until Completed or CallbackRetry runs; a connection failure leaves it true
	/// while the retry popup is open.
	/// </summary>
	public bool bIsRequesting;
	/// <summary>
	/// Set only by CallbackRetry so that the repeated Request skips Reset; Completed clears it.
	/// </summary>
	public bool bIsRetry;
	public float fWaitingIndicatorDelayTime = 0.5f;
	public int ErrorCode;
	public JSONNode JsonData_Ack;

	protected OnAckDelegate OnSucceed;
	protected OnAckDelegate OnFailed;
	/// <summary>
	/// Cleared by Request and set by the first Succeed or Failed, so later calls for the same
	/// request do nothing.
	/// </summary>
	bool bCompleted;

	public virtual int errorCode
	{
		get { return ErrorCode; }
	}

	// src/Resources/ServerSetting.json 의 값
	public static string GetSetting(string key)
	{
		if (Setting == null)
		{
			TextAsset asset = Resources.Load<TextAsset>("ServerSetting");
			Setting = (asset != null) ? JSON.Parse(asset.text) : null;
			if (Setting == null)
				return string.Empty;
		}
		return Setting[key].Value;
	}

	/// <summary>
	/// Subclasses extend this to clear their own outputs; it runs only for fresh requests, not
	/// retries.
	/// </summary>
	protected virtual void Reset()
	{
		ErrorCode = ErrorNone;
		JsonData_Ack = null;
	}

	// 요청 중이면 false. 하위 클래스는 true 일 때 인자를 만들어 httpPost 한다.
	public virtual bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (bIsRequesting)
			return false;

		if (!bIsRetry)
			Reset();

		bIsRequesting = true;
		bCompleted = false;
		enabled = true;
		OnSucceed = InOnSucceed;
		OnFailed = InOnFailed;

		Singleton_PrefabUI<WaitingIndicator>.instance.Open(fWaitingIndicatorDelayTime);
		return true;
	}

	/// <summary>
	/// Ends a request without calling any callback. Subclasses add cleanup here, such as clearing
	/// inputs.
	/// </summary>
	protected virtual void Completed(bool bError, string result)
	{
		bIsRequesting = false;
		bIsRetry = false;
		enabled = false;
		Singleton_PrefabUI<WaitingIndicator>.instance.Close();
	}

	/// <summary>
	/// On success Ack only parses; the caller still has to call Succeed. Any failure has already
	/// gone through Failed.
	/// </summary>
	protected virtual int Ack(bool bError, string result)
	{
		if (bError)
		{
			ErrorCode = GetLocalErrorCode(result);
			Failed(result);
			return ErrorCode;
		}

		ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
		if (ErrorCode != ErrorNone)
			Failed(result);

		return ErrorCode;
	}

	// 한 요청에 한 번만 끝난다: 실패 뒤에 부르는 Succeed 는 무시된다.
	protected void Succeed(string result)
	{
		if (bCompleted)
			return;

		bCompleted = true;
		Completed(false, result);

		if (OnSucceed != null)
			OnSucceed(ErrorCode);
	}

	/// <summary>
	/// A failure that still holds 0 becomes InvalidData, so OnFailed never sees the success code.
	/// </summary>
	protected void Failed(string result)
	{
		if (bCompleted)
			return;

		bCompleted = true;
		if (ErrorCode == ErrorNone)
			ErrorCode = ErrorCode_InvalidData;

		Debug.LogWarning(GetType().Name + " failed " + ErrorCode + ": " + result);

		// This branch skips Completed: the request stays busy and no callback fires until the user
		// answers the retry popup.
		if (ErrorCode == ErrorCode_CannotConnect)
		{
			Singleton_PrefabUI<WaitingIndicator>.instance.Close();
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("NetworkRetry"), CallbackRetry);
			return;
		}

		Completed(true, result);

		// HandledException suppresses only the generic error popup; OnFailed still runs.
		if (ErrorCode != ErrorCode_HandledException)
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("NetworkErrorCode"), ErrorCode), null);

		if (OnFailed != null)
			OnFailed(ErrorCode);
	}

	// 연결 실패 때 다시 보내기: bIsRetry 인 동안 Reset 없이 같은 요청을 만든다.
	void CallbackRetry(bool bResult)
	{
		bIsRequesting = false;
		if (bResult)
		{
			bIsRetry = true;
			if (Request(OnSucceed, OnFailed))
				return;
		}

		Completed(true, string.Empty);
		if (OnFailed != null)
			OnFailed(ErrorCode);
	}

	// 연결 오류의 코드: HTTP 상태(숫자로 시작)면 서버가 받았으나 실패한 것.
	protected int GetLocalErrorCode(string error)
	{
		// For example, "500 Internal Server Error" gives InvalidData, while an empty or
		// non-numeric error text gives CannotConnect.
		if (!string.IsNullOrEmpty(error) && char.IsDigit(error[0]))
			return ErrorCode_InvalidData;

		return ErrorCode_CannotConnect;
	}

	/// <summary>
	/// When the body cannot be parsed or has no "result", json becomes an empty object rather than
	/// null, and the code is InvalidData. bQuiet only suppresses the log line.
	/// </summary>
	public static int GetResultToJsonData(string result, out JSONNode json, bool bQuiet = false)
	{
		json = JSON.Parse(result);
		if (json == null || json["result"] == null)
		{
			json = new JSONClass();
			return ErrorCode_InvalidData;
		}

		int code = json["result"].AsInt;
		if (code != ErrorNone && !bQuiet)
			Debug.Log("result " + code + ": " + result);

		return code;
	}

	static string ServerURL
	{
		get { return string.IsNullOrEmpty(url2) ? url : url2; }
	}

	protected IEnumerator httpPost(List<Parameter> parameters, OnResultDelegate result)
	{
		WWWForm form = new WWWForm();
		// Records the caller's field names so the session defaults below are added only when the
		// caller has not supplied them.
		HashSet<string> keys = new HashSet<string>();
		for (int i = 0; i < parameters.Count; ++i)
		{
			form.AddField(parameters[i].Key, parameters[i].Value ?? string.Empty);
			keys.Add(parameters[i].Key);
		}

		// 세션: 서버는 이 값들로 계정을 찾는다.
		if (!keys.Contains("auth_seq"))
			form.AddField("auth_seq", AccountInfo.UniqueIdentifier ?? string.Empty);
		if (!keys.Contains("user_seq"))
			form.AddField("user_seq", Singleton<AccountInfo>.instance.Account.UID ?? string.Empty);
		form.AddField("server_index", ServerIndex.ToString());

		WWW www = new WWW(ServerURL, form);
		// Resumes when the transfer ends; the callback receives either the error text or the
		// response body.
		yield return www;

		bool bError = !string.IsNullOrEmpty(www.error);
		if (result != null)
			result(bError, bError ? www.error : www.text);
	}

	/// <summary>
	/// Returns httpPost's enumerator without running it, so the caller must start it. The default
	/// AckDump reports success even on a transport error.
	/// </summary>
	protected IEnumerator httpPostDump(string dump, OnResultDelegate result)
	{
		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("dump", dump));
		parameters.Add(new Parameter("packet_type", DumpPacketType));
		return httpPost(parameters, result ?? AckDump);
	}

	void AckDump(bool bError, string result)
	{
		Succeed(result);
	}
}
