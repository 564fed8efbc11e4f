/*
 * Keeps one WebProtocol component per request type, each on its own GameObject that survives scene
 * loads. GetProtocol creates these on first use and caches them. RequestProtocol returns null
 * while that type already has a request in flight. ForceDelete tears down every protocol object
 * and the controller itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 요청 종류마다 하나씩, 장면이 바뀌어도 남는 자기 GameObject 위의 WebProtocol 컴포넌트를 나눠 준다.
public class WebClientController : Singleton<WebClientController>
{
	Dictionary<Type, WebProtocol> Protocols = new Dictionary<Type, WebProtocol>();

	// 보낼 서버가 설정되어 있는가
	public bool IsUsable
	{
		get { return !string.IsNullOrEmpty(WebProtocol.url); }
	}

	public override void Init()
	{
		DontDestroyOnLoad(gameObject);
	}

	public WebProtocol GetProtocol(Type type)
	{
		WebProtocol protocol;
		// The null test also catches a cached component whose object has been destroyed, so a
		// fresh one is created in its place.
		if (Protocols.TryGetValue(type, out protocol) && protocol != null)
			return protocol;

		GameObject obj = new GameObject(type.Name);
		DontDestroyOnLoad(obj);
		protocol = obj.AddComponent(type) as WebProtocol;
		// Protocols start disabled; WebProtocol.Request enables them and Completed disables them
		// again.
		protocol.enabled = false;
		Protocols[type] = protocol;
		return protocol;
	}

	// 보냈으면 그 프로토콜, 요청 중이라 못 보냈으면 null
	public WebProtocol RequestProtocol(Type type, OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		WebProtocol protocol = GetProtocol(type);
		// A null result means the protocol was still busy, and neither callback will fire for this
		// call.
		if (protocol == null || !protocol.Request(InOnSucceed, InOnFailed))
			return null;

		return protocol;
	}

	/// <summary>
	/// Destroys every protocol object, together with any request coroutine running on it, and then
	/// the controller itself.
	/// </summary>
	public static void ForceDelete()
	{
		if (s_Instance == null)
			return;

		foreach (WebProtocol protocol in s_Instance.Protocols.Values)
		{
			if (protocol != null)
				Destroy(protocol.gameObject);
		}
		s_Instance.Protocols.Clear();
		Destroy(s_Instance.gameObject);
		s_Instance = null;
	}
}
