global using ResultDelegate = Window.ResultDelegate;
using UnityEngine;

// 팝업/창의 기반: 열고 닫고, 결과 델리게이트를 돌려주며, 열려 있는 동안 Singleton_PrefabUI_Count 에 등록된다.
public abstract class Window : MonoBehaviour
{
	public delegate void ResultDelegate(bool bResult);

	protected ResultDelegate delegateFunc;
	protected GameObject target;	// 결과를 알릴 대상 (창마다 지정)

	public virtual void Init()
	{
	}

	protected virtual void Awake()
	{
	}

	public virtual void OnEnable()
	{
		Singleton_PrefabUI_Count.Register(this);
	}

	public virtual void OnDisable()
	{
		Singleton_PrefabUI_Count.Unregister(this);
	}

	protected virtual void OnDestroy()
	{
		Singleton_PrefabUI_Count.Unregister(this);
	}

	public virtual void OpenWindow(ResultDelegate resultDele = null)
	{
		delegateFunc = resultDele;

		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
	}

	public virtual void CloseWindow(bool bConfirm = true)
	{
		gameObject.SetActive(false);

		if (null != delegateFunc)
		{
			delegateFunc(bConfirm);
		}
	}

	// 하드웨어 백 버튼: 기본은 취소로 닫는다.
	public virtual void PressBackKey()
	{
		CloseWindow(false);
	}
}
