/*
 * Shows a pooled HP bar, level label and up to eight buff icons above units. Active binds an entry
 * to a unit, first reusing the one already tracking it, then a free one, and otherwise growing the
 * pool. A coroutine ticks every entry each 0.2 seconds to refresh HP, buffs and fade, and Update
 * repositions active panels every frame. Init sets InitCount before Start prebuilds the pool, and
 * Active does nothing until Start has run.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;

public class UnitInfoHUDManager : Singleton<UnitInfoHUDManager>
{
	public bool bIsAlwaysShowHPBar;
	public bool bIsShowBuffIcon;
	bool bIsStarted;
	/// <summary>
	/// UIRoot manual height over screen height, used to convert screen pixels into UI units.
	/// </summary>
	float HeightScale;
	int InitCount;
	List<UnitInfoHUD> Pool = new List<UnitInfoHUD>();

	void Start()
	{
		UIRoot uiRoot = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRoot>();
		HeightScale = ((float)uiRoot.manualHeight / (float)Screen.height);
		// InitCount is 10 only if Init ran before Start. Otherwise no entries are prebuilt and
		// Active grows the pool on demand.
		for (int _i = 0; _i < InitCount; ++_i)
		{
			this.Pool.Add(new UnitInfoHUD(this.HeightScale));
		}
		StartCoroutine(StartManager());

		this.bIsStarted = true;

	}

	IEnumerator StartManager()
	{
		while (true)
		{
			this.Tick();

			yield return new WaitForSeconds(0.2f);
		}
	}

	public void Dummy()
	{
	}

	public override void Init()
	{
		InitCount = 10;
	}

	public void SetAlwaysShowHPBar(bool b)
	{
		this.bIsAlwaysShowHPBar = b;
	}

	public void SetShowBuffIcon(bool b)
	{
		this.bIsShowBuffIcon = b;

		if (!this.bIsShowBuffIcon)
		{
			for (int i = 0; i < Pool.Count; ++i)
			{
				Pool[i].HideBuffIcon();
			}
		}
		else
		{
			for (int i = 0; i < Pool.Count; ++i)
			{
				Pool[i].ShowBuffIcon();
			}
		}
	}

	public void Active(Unit ut)
	{
		// Units with IsFriend 1 get no HUD.
		if (ut.IsFriend == 1)
		{
			return;
		}

		if (!this.bIsStarted)
		{
			return;
		}


		// The first pass rebinds an entry already tracking this unit, so a unit never gets two
		// entries.
		for (int _i = 0; _i < this.Pool.Count; ++_i)
		{
			if (Pool[_i].Owner == ut)
			{
				this.Pool[_i].Set(ut, this.bIsShowBuffIcon);

				return;
			}
		}


		for (int _i = 0; _i < this.Pool.Count; ++_i)
		{
			if (Pool[_i].bIsActive == false)
			{
				this.Pool[_i].Set(ut, this.bIsShowBuffIcon);

				return;
			}
		}

		// The pool only grows here, and only Clear empties it.
		this.Pool.Add(new UnitInfoHUD(this.HeightScale));
		this.Pool[this.Pool.Count - 1].Set(ut, this.bIsShowBuffIcon);
	}

	void Tick()
	{
		for (int _i = 0; _i < this.Pool.Count; ++_i)
		{
			// With the always-show option, every active entry's end time is pushed forward on each
			// tick, so bars never fade.
			if (this.bIsAlwaysShowHPBar == true)
			{
				this.Pool[_i].ExtendTime();
			}

			this.Pool[_i].Tick();
		}
	}
	void Update()
	{
		for (int _i = 0; _i < this.Pool.Count; ++_i)
		{
			this.Pool[_i].UpdatePosition();
		}
	}

	public void Clear()
	{
		for (int _i = 0; _i < this.Pool.Count; ++_i)
		{
			this.Pool[_i].Dispose();
		}

		this.Pool.Clear();
	}

	class UnitInfoHUD : IDisposable
	{
		public Unit Owner;
		public float EndTime;
		public bool bIsActive;

		Transform cachedTransfrom;
		GameObject Panel_Object;
		UIPanel Panel;
		UISprite HPBar;
		UISprite[] Buffer;
		UILabel[] BufferOverlap;
		UILabel LbLevel;
		float HeightScale;


		public UnitInfoHUD(float fHeightScale)
		{
			this.HeightScale = fHeightScale;

			this.Panel_Object = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Panel_UnitInfo")) as GameObject;

			this.cachedTransfrom = this.Panel_Object.transform;
			this.cachedTransfrom.parent = GameObject.Find("UnitInfoPanel").transform;
			this.cachedTransfrom.localPosition = Vector3.zero;
			this.cachedTransfrom.localRotation = Quaternion.identity;
			this.cachedTransfrom.localScale = Vector3.one;

			this.Panel = this.Panel_Object.GetComponent<UIPanel>();

			this.HPBar = this.cachedTransfrom.FindChild("HPBar").gameObject.GetComponent<UISprite>();
			this.LbLevel = this.cachedTransfrom.FindChild("LB_Level").gameObject.GetComponent<UILabel>();

			// Eight fixed slots, found as children Buff1 to Buff8, each with the first child label
			// as its stack count.
			this.Buffer = new UISprite[8];
			this.BufferOverlap = new UILabel[8];
			for (int _i = 0; _i < 8; ++_i)
			{
				GameObject _buffer = this.cachedTransfrom.FindChild("Buff" + (_i + 1)).gameObject;
				this.Buffer[_i] = _buffer.GetComponent<UISprite>();
				this.BufferOverlap[_i] = _buffer.GetComponentInChildren<UILabel>();
			}

			this.Panel_Object.SetActive(false);
		}

		public void ExtendTime()
		{
			if (Owner == null || Owner.bIsDied == true)
			{
				return;
			}

			this.EndTime = Time.time + this.Owner.DisableSecond;
		}

		public void Set(Unit ut, bool bShowBuffIcon = true)
		{
			this.Owner = ut;
			this.bIsActive = true;
			this.Panel_Object.SetActive(true);
			// The visible time equals the unit's DisableSecond. An Illusion's 0 sets alpha 0 on
			// the first Tick, and the entry returns on the next one.
			this.EndTime = Time.time + this.Owner.DisableSecond;
			//// 팀에 따라 체력바 색갈 다르게 하기 위하여 스프라이트도 바꾼다.
			if (ut.TeamIndex == 0)
			{
				this.HPBar.spriteName = "HP-2-G";
			}
			else
			{
				this.HPBar.spriteName = "HP-2-R";
			}

			this.LbLevel.text = Owner.Level.ToString();

			if (bShowBuffIcon == false)
			{
				this.HideBuffIcon();
			}


			this.Tick();
			this.UpdatePosition();
		}

		public void UpdatePosition()
		{
			if (this.bIsActive == false)
			{
				return;
			}

			Vector3 vFoot = Owner.GetFeetPosition();
			Vector3 vHead = vFoot;
			vHead.y += Owner.GetHeight();

			vFoot = Camera.main.WorldToScreenPoint(vFoot);
			vFoot.z = 0;

			vHead = Camera.main.WorldToScreenPoint(vHead);

			// x is the screen midpoint of foot and head, and y is the head's. Both are taken
			// relative to screen center and scaled. For example, a 1080-pixel screen with
			// manualHeight 720 gives a scale of 0.667, and a head at y 700 lands at (700 − 540) ×
			// 0.667 ≈ 107.
			vFoot.x += vHead.x;
			vFoot.x *= 0.5f;
			vFoot.y = vHead.y;

			vFoot.x -= (Screen.width * 0.5f);
			vFoot.y -= (Screen.height * 0.5f);

			vFoot.x *= this.HeightScale;
			vFoot.y *= this.HeightScale;

			this.cachedTransfrom.localPosition = vFoot;
		}

		public void HideBuffIcon()
		{
			for (int i = 0; i < 8; ++i)
			{
				Buffer[i].gameObject.SetActive(false);
			}
		}

		public void ShowBuffIcon()
		{
			//// 현재 버프 표시 개수파악
			if (Owner == null)
			{
				return;
			}

			// Fills slots in order with the owner's buffs that want an icon, stopping at eight,
			// and hides the unused slots afterwards. A stack count above 1 shows in the slot's
			// label.
			int _buffCount = 0;
			for (int _i = 0; _i < Owner.Buffer.Count; ++_i)
			{
				if (Owner.Buffer[_i].IsShowBuffIcon(Owner) == true)
				{
					// 현재 버프 보여주기
					if (Buffer[_buffCount].gameObject.activeSelf == false)
					{
						Buffer[_buffCount].gameObject.SetActive(true);
					}

					int _iOverlap = Owner.Buffer[_i].GetOverlapCount(Owner);
					GameObject _goBufferOverlap = BufferOverlap[_buffCount].gameObject;
					if (_iOverlap > 1)
					{
						if (_goBufferOverlap.activeSelf == false)
						{
							_goBufferOverlap.SetActive(true);
						}

						BufferOverlap[_buffCount].text = _iOverlap.ToString();
					}
					else
					{
						if (_goBufferOverlap.activeSelf == true)
						{
							_goBufferOverlap.SetActive(false);
						}
					}

					//// Sprite 교체
					Buffer[_buffCount].spriteName = Owner.Buffer[_i].Res_Skill.IconName;

					++_buffCount;

					if (_buffCount >= 8)
					{
						break;
					}
				}
			}

			// 나머지 비활성화
			for (int _i = _buffCount; _i < 8; ++_i)
			{
				if (Buffer[_i].gameObject.activeSelf == true)
				{
					Buffer[_i].gameObject.SetActive(false);
				}
			}
		}

		public void Tick()
		{
			if (bIsActive == false)
			{
				return;
			}

			// The bar fill is the owner's HP rate, read on every tick.
			this.HPBar.fillAmount = this.Owner.GetHPRate();

			if (Singleton<UnitInfoHUDManager>.instance.bIsShowBuffIcon == true)
			{
				ShowBuffIcon();
			}

			if (Time.time > this.EndTime)
				Return();
			else
			{
				// The panel is fully opaque until less than one second remains, then fades
				// linearly. For example, 0.5 s left gives alpha 0.5.
				float _value = Mathf.Min(1f, this.EndTime - Time.time);

				this.Panel.alpha = _value;
			}
		}

		/// <summary>
		/// Frees the entry for reuse: it is unbound from its unit, hidden and marked inactive.
		/// </summary>
		public void Return()
		{
			this.bIsActive = false;
			this.EndTime = 0;
			this.Owner = null;
			this.Panel_Object.SetActive(false);

			this.HideBuffIcon();
		}

		#region IDisposable 멤버

		public void Dispose()
		{
			this.Owner = null;

			GC.SuppressFinalize(this);
		}


		#endregion
	}
}
