/*
 * Runs player skills through one shared lifecycle. SetData and lstManager must be set first, since
 * almost every method dereferences the unit, the equip skill or a manager. StartEffect attaches
 * the start and arrow visuals and may play the one-time fury cinematic. The subclass Shoot
 * launches missiles or places a trap. ShootAfterProcess, or ShootFailProcess when the shot is
 * cancelled, restores UI colours, releases the arrow visual and updates gauge and charges.
 * OnDestroy goes through the guarded CommonOnDestroy, and every subclass here calls it from Update
 * as soon as its unit rolls.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

public abstract class CPlayerSkill
{
	public float fBustDamage = 0f; // 파문탄 데미지 (맞은사람 주변으로 퍼지는 데미지)

	/// <summary>
	/// Charges spent by this shot. ShootAfterProcess subtracts it from the equip skill's charge
	/// count only when bChargeUseAll is set, then zeroes it.
	/// </summary>
	protected byte m_btChargeUsed;

	protected stSkillInfo m_sSkillInfo;
	protected stSkillLevel m_sSkillLevel = new stSkillLevel();
	/// <summary>
	/// Indexed by the integer value of CManager.EManagerID. Manager casts the enum and reads the
	/// slot directly.
	/// </summary>
	protected List<CManager> m_lstManager = null;
	protected CUnit m_pUnit = null;
	/// <summary>
	/// Zero means no arrow visual is held. StartEffect sets it, and ShootAfterProcess,
	/// ShootFailProcess and CommonOnDestroy release the visual and zero it.
	/// </summary>
	protected short m_sArrowVisualIndex = 0;
	protected bool m_bNoneBuffMotionEnd = true;
	protected CPlayerInfo.cEquipSkill m_pEquipSkill = null;
	/// <summary>
	/// Makes CommonOnDestroy run its body once, so repeated OnDestroy calls from Update on later
	/// frames do nothing.
	/// </summary>
	protected bool m_bDestroyed = false;
	/// <summary>
	/// Set by ShootAfterProcess and read in CommonOnDestroy, so the gauge reset and UI revert are
	/// not applied a second time for a skill that already fired.
	/// </summary>
	protected bool m_bShot = false;
	/// <summary>
	/// Set through SetOtherUnit. Most damage and hit hooks below return early while it is null.
	/// </summary>
	protected CUnit m_pOtherUnit = null; // 나와 충돌이 일어난 unit
	
	public abstract void Start();
	public abstract void OnDestroy();
	public abstract void Update();
	/// <summary>
	/// Subclasses return false when the missile info lookup yields index 0 or when no target point
	/// is found; otherwise they return true.
	/// </summary>
	public abstract bool Shoot(Ray ray);
	public abstract void DamageAfterProcess();
	public abstract void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f);

	/// <summary>
	/// The order matters: the arrow visual is released and zeroed before ShootAfterProcess runs, so
	/// that method sees index 0 for the arrow. The weapon collision is turned off last.
	/// </summary>
	public void CommonOnDestroy()
	{
		if(m_bDestroyed)
			return;
		m_bDestroyed = true;

		if(m_sArrowVisualIndex != 0)
		{
			CVisualManager pVisual = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
			pVisual.SetUseVisual(m_sArrowVisualIndex, false);
			m_sArrowVisualIndex = 0;
		}

		// Runs the shared post-shot reset, so a skill destroyed before firing still returns its
		// arrow visual and resets its gauge and UI highlights; a shot already spent them once.
		if(m_bShot == false)
			ShootAfterProcess();

		// Disables weapon-part collision and clears the skill index set on that part, detaching
		// this skill from the weapon.
		m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);
		m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, 0);
	}

	public void Init() {}

	public List<CManager> lstManager
	{
		get { return m_lstManager; }
		set { m_lstManager = value; }
	}

	/// <summary>
	/// Returns null when the list is unset or the id is past its end; with Count 3, an id whose
	/// value is 3 gives null. Callers cast and use the result at once, so every manager they need
	/// must be in the list.
	/// </summary>
	public CManager Manager(CManager.EManagerID eManagerID)
	{
		if(m_lstManager == null)
			return null;
		if((int)eManagerID < m_lstManager.Count)
		{
			return m_lstManager[(int)eManagerID];
		}
		return null;
	}

	/// <summary>
	/// Stores references only. It does no validation, so a null unit or equip skill fails later, in
	/// whichever method touches it first.
	/// </summary>
	public void SetData(CUnit _pUnit, stSkillInfo _sSkillInfo, stSkillLevel _sSkillLevel, CPlayerInfo.cEquipSkill _pEquipSkill)
	{
		m_pUnit = _pUnit;
		m_sSkillInfo = _sSkillInfo;
		m_sSkillLevel = _sSkillLevel;
		m_pEquipSkill = _pEquipSkill;
	}

	/// <summary>
	/// Spawns the start effect and schedules its removal, plays the start sound, and attaches the
	/// arrow effect to the unit's ArrowSocket. It ends by trying the fury dark mode.
	/// </summary>
	public void StartEffect()
	{
		CVisualManager pVisual = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

		CVisual pCVisual = pVisual.AddNotUseVisual(m_sSkillInfo.strStartEffect);
		if(pCVisual != null)
		{
			if(!string.IsNullOrEmpty(m_sSkillInfo.strStartEffectPosition))
			{
				// A configured bip position wins. Otherwise the effect is attached under the name
				// of the unit's own visual object.
				pVisual.Attach(m_pUnit.sVisualIndex, pCVisual.sVisualIndex, m_sSkillInfo.strStartEffectPosition);
			}
			else
			{
				pVisual.Attach(m_pUnit.sVisualIndex, pCVisual.sVisualIndex, m_pUnit.pVisual.pGameObject.name);
			}

			//# 충전 이펙트 삭제
			CTriggerManager pTriggerManger = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

			// Duration fallback chain: the configured value, then the particle's own length, then
			// 2 seconds. With both at 0 the effect is hidden at Time.time + 2.
			float fStartEffectDuration = m_sSkillInfo.fStartEffectDuration;
			if(fStartEffectDuration == 0f)
				fStartEffectDuration = pVisual.GetParticleDurationTime(pCVisual.sVisualIndex);
			if(fStartEffectDuration == 0f)
				fStartEffectDuration = 2f;

			pTriggerManger.CreateTrigger(new CTriggerSetUseVisual(Time.time + fStartEffectDuration, 0f, pCVisual.sVisualIndex, false));
		}


		CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
		// sSkillInfo is the property over m_sSkillInfo, so this delay comes from the same skill
		// data.
		pSoundManager.Play(m_sSkillInfo.strStartSound, sSkillInfo.fStartSoundDelay);

		pCVisual = pVisual.AddNotUseVisual(m_sSkillInfo.strArrowEffect);
		if(pCVisual != null)
		{
			// The arrow visual's collider is switched off because the visual only rides on the
			// socket and should not take part in collisions.
			if(pCVisual.pGameObject.GetComponent<Collider>() != null)
			{
				pCVisual.pGameObject.GetComponent<Collider>().enabled = false;
			}

			pVisual.Attach(m_pUnit.sVisualIndex, pCVisual.sVisualIndex, "ArrowSocket");
			// Remembered so the arrow can be repositioned by ArrowEffectPosition and released
			// after the shot, the fail path or destruction.
			m_sArrowVisualIndex = pCVisual.sVisualIndex;
		}

		DarkChange();
	}

	/// <summary>
	/// Set before any of the checks, so DarkChange is attempted at most once per skill instance
	/// even when a check returns early.
	/// </summary>
	bool m_bDarkChange = false;
	/// <summary>
	/// Plays the fury cinematic only for card index 0, a non-illusion user, a non-PVP map, and only
	/// when this equip skill is the unit's fury skill.
	/// </summary>
	private void DarkChange()
	{
		// 한번만 발동되도록 한다. 이거 보통 한번만 발동될거같지만 6개의 card들중에 6명다 같은 방식으로 스킬을 사용할수 있으니 데미지 이펙트도 6배가 되서 나온다.
		if(m_bDarkChange)
			return;
		m_bDarkChange = true;

		if(m_pUnit.sCardInfo.iIndex != 0)
			return;

		if(m_pUnit.pUser.eFriendType == CUser.e_FriendType.illusion)
			return;

		CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
		if(pMapManager.sMapInfo.IsPVP())
			return;

		//# 다크모드 처리
		CPlayerInfo.cEquipSkill pFuryEquipSkill = m_pUnit.pPlayerInfo.GetInvokeTypeEquipSkill(stSkillInfo.e_InvokeType.fury);
		if(pFuryEquipSkill != null && pFuryEquipSkill.iIndex == m_pEquipSkill.iIndex)
		{
			{
				// Start of the rhythm-fury click window that ClickRhythmFury checks.
				m_fFuryStartTime = Time.time;

				// With delay 1: the background goes black now and reverts at +1 s. Missiles and
				// units within 99 of the unit pause for 0.5 s. The fury visual fades after 1 s and
				// the rotating visual after 2 s.
				float delay = 1f;

				CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
				pTriggerManager.CreateTrigger(new CTriggerBackGroundShaderBlack(Time.time, 0f, "Mobile/BlackScale"));
				pTriggerManager.CreateTrigger(new CTriggerBackGroundShaderRevert(Time.time + delay, 0f));
				pTriggerManager.CreateTrigger(new CTriggerTargetSoldierCamera(Time.time, delay * 1f, m_pUnit.iIndex, 4f, delay));

				CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
				pMissileManager.ThePause(true, m_pUnit, m_pUnit.pMove.vPosition, 99f, delay - 0.5f, true);
				CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
				pUnitManager.ThePause(true, m_pUnit, m_pUnit.pMove.vPosition, 99f, delay - 0.5f, true);

				CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
				// Both fury visuals are first made fully opaque with their tweeners enabled. The
				// coroutines then fade them to alpha 0 at different times.
				pUIManager.pGamePlayUI.SetUISpriteAlpha(string.Empty, 1f, m_pUnit.pObjectFuryVisual.pGameObject);
				pUIManager.pGamePlayUI.SetTweenerEnable(string.Empty, true, m_pUnit.pObjectFuryVisual.pGameObject);
				pUIManager.pGamePlayUI.StartCoroutine(pUIManager.pGamePlayUI.SetUISpriteAlpha(delay * 1f, string.Empty, 0f, m_pUnit.pObjectFuryVisual.pGameObject));
				pUIManager.pGamePlayUI.SetUISpriteAlpha(string.Empty, 1f, m_pUnit.pObjectFuryRotationVisual.pGameObject);
				pUIManager.pGamePlayUI.SetTweenerEnable(string.Empty, true, m_pUnit.pObjectFuryRotationVisual.pGameObject);
				pUIManager.pGamePlayUI.StartCoroutine(pUIManager.pGamePlayUI.SetUISpriteAlpha(delay * 2f, string.Empty, 0f, m_pUnit.pObjectFuryRotationVisual.pGameObject));
			}
		}
	}


	/// <summary>
	/// 리듬 퓨리 클릭에 대한 지연조건 시작 타이밍 저장.
	/// </summary>
	private float m_fFuryStartTime = 0f;
	/// <summary>
	/// Accepts only card index 0 and the fury equip skill. The time window is open at its start and
	/// closed at its end: with a start of 10, a click at exactly 10 is outside and a click at 12 is
	/// inside.
	/// </summary>
	public void ClickRhythmFury()
	{
		if(m_pUnit.sCardInfo.iIndex != 0)
			return;

		CPlayerInfo.cEquipSkill pFuryEquipSkill = m_pUnit.pPlayerInfo.GetInvokeTypeEquipSkill(stSkillInfo.e_InvokeType.fury);
		if(pFuryEquipSkill != null && pFuryEquipSkill.iIndex == m_pEquipSkill.iIndex)
		{
			// 리듬 퓨리 상태를 확인한다
			if(m_fFuryStartTime < Time.time && Time.time <= m_fFuryStartTime + 2f)
			{
				CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);

				// 해당 클릭을 확인한다
				// #13373. 리듬 퓨리 스킬&버튼 불가
				if(CSingleton<CInput>.Instance.GetTouchClick(CInput.e_Touch.screen) && !pUIManager.pGamePlayUI.AllButtonPressed())
				{

				}
			}
		}
	}

	/// <summary>
	/// Snaps the held arrow visual back to its socket origin. It does nothing when no arrow visual
	/// is held.
	/// </summary>
	public void ArrowEffectPosition()
	{
		if(m_sArrowVisualIndex != 0)
		{
			CVisualManager pVisual = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
			pVisual.SetLocalPosition(m_sArrowVisualIndex, Vector3.zero);
		}
	}

	/// <summary>
	/// Fires one missile at the point fMissileDistance along the ray, launched from ArrowSocket
	/// with the ray origin as its start. It returns silently when the missile index has no info.
	/// </summary>
	protected void ShootNormalMissile(Ray ray)
	{
		// 일반 화살을 쏜다.
		CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
		int iMissileIndex = m_sSkillLevel.iMissileIndex;

		//# 특수화살 변경
		if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma && m_pUnit.pCharacter.iSkin == 1060)
		{
			iMissileIndex = m_sSkillLevel.iMissileIndex2;
		}

		stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(iMissileIndex);
		if(sMissileInfo.iIndex == 0)
			return ;

		pMissileManager.CreateMissile(m_pUnit, null,
								ray.origin + ray.direction * m_sSkillLevel.fMissileDistance,
		                        sMissileInfo.iIndex,
		                        sMissileInfo.strLaunchSound, m_sSkillInfo.iIndex, Time.time,
								"ArrowSocket", Vector3.zero, ray.origin, CUnit.e_UnitType.user);
	}

	/// <summary>
	/// Creates btCount missiles at a target and returns their ids, or null when the index is 0 or
	/// unknown. Missile i is delayed by fFirstDelayTime + i * fDiffDelayTime.
	/// </summary>
	protected List<int> BaseLaunchMissile(Vector3 v3Target, int iMissileIndex)
	{
		if(iMissileIndex == 0)
			return null;

		CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
		stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(iMissileIndex);
		if(sMissileInfo.iIndex == 0)
			return null;

		List<int> lstMissile = new List<int>();

		string strStartBipPosition = sMissileInfo.strStartBipPosition;
		float fFirstDelayTime = sMissileInfo.fFirstDelayTime;
		Vector3 v3StartPosition = sMissileInfo.v3StartPosition;
		string strLunchSound = sMissileInfo.strLaunchSound;
		for(byte i = 0; i < sMissileInfo.btCount; i++)
		{
			float fDelay = fFirstDelayTime + i * sMissileInfo.fDiffDelayTime;

			int iTemp = i;
			// Spreads missiles alternately around the centre. For i = 0, 1, 2, 3, 4 the
			// multipliers are 0, +1, -1, +2, -2, each applied to v3Interval.
			if(i % 2 == 0)
				iTemp = (iTemp / 2) * -1;
			else
				iTemp = iTemp / 2 + 1;

			Vector3 v3Interval = sMissileInfo.v3Interval;
			v3Interval *= iTemp;
			int iIndex = pMissileManager.CreateMissile(m_pUnit, null, v3Target, sMissileInfo.iIndex, strLunchSound, m_sSkillInfo.iIndex, Time.time + fDelay,
											strStartBipPosition, v3StartPosition, Vector3.zero, CUnit.e_UnitType.user, v3Interval);
			lstMissile.Add(iIndex);
			// Clearing the sound after the first launch means a volley plays its launch sound
			// once.
			strLunchSound = string.Empty;
		}

		return lstMissile;
	}

	/// <summary>
	/// Finalises a successful shot. It marks the skill as shot, reverts highlighted UI bars,
	/// releases the arrow visual, then updates the charges or clears the gauge.
	/// </summary>
	public void ShootAfterProcess()
	{
		m_bShot = true;
		CPlayerInfo.cEquipSkill pAttackEquipSkill = m_pUnit.pPlayerInfo.GetEquipSkillInfoByIndex(m_pUnit.sCharacterInfo.iButtonSkill);
		if(pAttackEquipSkill != null && pAttackEquipSkill.iIndex == m_pEquipSkill.iIndex)
		{
			// 해당 캐릭터 좌표 찾기
			cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
			// Finds the slot key of this unit's character in team 0. The key builds the element
			// names, so key 2 gives round_ring2_0, round_ring2_1 and skill_bar_fill2. No revert
			// happens when there is no match.
			foreach(byte key in pTeamInfo.dicTeamCharacter.Keys)
			{
				if(pTeamInfo.dicTeamCharacter[key].iCharacterIndex == m_pUnit.sCharacterInfo.iIndex)
				{
					CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);

					pUIManager.pGamePlayUI.RevertOriginalColor("round_ring" + key + "_0");
					pUIManager.pGamePlayUI.RevertOriginalColor("round_ring" + key + "_1");
					pUIManager.pGamePlayUI.RevertOriginalColor("skill_bar_fill" + key);

					break;
				}
			}
		}


		// Checked separately from the button skill, so a skill that is both gets both sets of bars
		// reverted.
		CPlayerInfo.cEquipSkill pFuryEquipSkill = m_pUnit.pPlayerInfo.GetInvokeTypeEquipSkill(stSkillInfo.e_InvokeType.fury);
		if(pFuryEquipSkill != null && pFuryEquipSkill.iIndex == m_pEquipSkill.iIndex)
		{
			// 해당 캐릭터 좌표 찾기
			cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
			foreach(byte key in pTeamInfo.dicTeamCharacter.Keys)
			{
				if(pTeamInfo.dicTeamCharacter[key].iCharacterIndex == m_pUnit.sCharacterInfo.iIndex)
				{
					CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);

					pUIManager.pGamePlayUI.RevertOriginalColor("team_super_bar_fill" + key);
					pUIManager.pGamePlayUI.RevertOriginalColor("skill_super_bar_fill" + key);

					break;
				}
			}
		}



		CVisualManager pVisual = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

		pVisual.SetUseVisual(m_sArrowVisualIndex, false);
		m_sArrowVisualIndex = 0;

		// 충전스킬 개별처리(콜로니 전용)
		if(m_pEquipSkill.btChargeMax > 0 && m_pEquipSkill.btChargeCount > 0)
		{
			//# 사용한 충전개수 차감
			if(m_pEquipSkill.bChargeUseAll)
			{
				m_pEquipSkill.btChargeCount -= m_btChargeUsed;

				m_btChargeUsed = 0;
			}
			else
			{
				m_pEquipSkill.btChargeCount--;
			}

			//# 충전개수 충전
			m_pEquipSkill.btChargeCount += m_pEquipSkill.btChargeAdd;
			m_pEquipSkill.btChargeAdd = 0;

			//# 게이지는 최대이면 항상 초기화(예외처리)
			if(m_pEquipSkill.fMaxSkillGage <= m_pEquipSkill.fSkillGage)
			{
				m_pEquipSkill.fSkillGage = 0f;
				m_pEquipSkill.fRhythm = 0f;
				m_pEquipSkill.bPerfect = false;
				m_pEquipSkill.bReserve = false;
			}

		}
		else
		{
			m_pEquipSkill.fSkillGage = 0f;
			m_pEquipSkill.fRhythm = 0f;
			m_pEquipSkill.bPerfect = false;
			m_pEquipSkill.bReserve = false;
		}

		//# 조건부:매뉴얼화살(4조각)
		m_pUnit.pPlayerInfo.btUseSkillSlot = 255;
	}

	/// <summary>
	/// Cancels a shot without spending it. It reverts the same UI bars and releases the arrow but
	/// leaves gauge and charges untouched and does not set m_bShot, so a later CommonOnDestroy
	/// still runs ShootAfterProcess. Skills marked bImmediateFire skip all of this.
	/// </summary>
	public void ShootFailProcess()
	{
		if(m_sSkillInfo.bImmediateFire)
			return;

		CPlayerInfo.cEquipSkill pAttackEquipSkill = m_pUnit.pPlayerInfo.GetEquipSkillInfoByIndex(m_pUnit.sCharacterInfo.iButtonSkill);
		if(pAttackEquipSkill != null && pAttackEquipSkill.iIndex == m_pEquipSkill.iIndex)
		{
			// 해당 캐릭터 좌표 찾기
			cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
			foreach(byte key in pTeamInfo.dicTeamCharacter.Keys)
			{
				if(pTeamInfo.dicTeamCharacter[key].iCharacterIndex == m_pUnit.sCharacterInfo.iIndex)
				{
					CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);

					pUIManager.pGamePlayUI.RevertOriginalColor("round_ring" + key + "_0");
					pUIManager.pGamePlayUI.RevertOriginalColor("round_ring" + key + "_1");
					pUIManager.pGamePlayUI.RevertOriginalColor("skill_bar_fill" + key);

					break;
				}
			}
		}


		CPlayerInfo.cEquipSkill pFuryEquipSkill = m_pUnit.pPlayerInfo.GetInvokeTypeEquipSkill(stSkillInfo.e_InvokeType.fury);
		if(pFuryEquipSkill != null && pFuryEquipSkill.iIndex == m_pEquipSkill.iIndex)
		{
			// 해당 캐릭터 좌표 찾기
			cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
			foreach(byte key in pTeamInfo.dicTeamCharacter.Keys)
			{
				if(pTeamInfo.dicTeamCharacter[key].iCharacterIndex == m_pUnit.sCharacterInfo.iIndex)
				{
					CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);

					pUIManager.pGamePlayUI.RevertOriginalColor("team_super_bar_fill" + key);
					pUIManager.pGamePlayUI.RevertOriginalColor("skill_super_bar_fill" + key);

					break;
				}
			}
		}



		CVisualManager pVisual = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

		pVisual.SetUseVisual(m_sArrowVisualIndex, false);
		m_sArrowVisualIndex = 0;

		//# 조건부:매뉴얼화살(4조각)
		m_pUnit.pPlayerInfo.btUseSkillSlot = 255;

		// Only the crow character has its animation sub-state returned to 0 on a cancelled shot.
		if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.crow)
			m_pUnit.SetAnimSubState(0f);
	}

	public void SetOtherUnit(CUnit _pUnit)
	{
		m_pOtherUnit = _pUnit;
	}

	public bool GetNoneBuffMotionEnd() { return m_bNoneBuffMotionEnd; }

	public CPlayerInfo.cEquipSkill pEquipSkill { get { return m_pEquipSkill; } }
	public stSkillInfo sSkillInfo { get { return m_sSkillInfo; } }
	public stSkillLevel sSkillLevel { get { return m_sSkillLevel; } }
	public bool bDestroyed { get { return m_bDestroyed; } }
}

// 강타
public class CPlayerSkillHeavyBlow : CPlayerSkill
{
	public CPlayerSkillHeavyBlow() {}

	public override void Start() {}
	public override void OnDestroy()
	{
		CommonOnDestroy();
	}

	/// <summary>
	/// Rolling ends the skill. The guard in CommonOnDestroy keeps repeated calls on later frames
	/// harmless.
	/// </summary>
	public override void Update()
	{
		if(m_pUnit.pUnitInfo.bRoll)
		{
			OnDestroy();
			return ;
		}
	}

	public override bool Shoot(Ray ray)
	{
		ShootNormalMissile(ray);
		return true;
	}

	public override void DamageAfterProcess()
	{
	}

	/// <summary>
	/// Knocks the hit unit back from the caster's position, using 0.1 and fValue1 as the option
	/// values.
	/// </summary>
	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
	{
		if(m_pOtherUnit == null)
			return;

		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		pUnitManager.SkillHitAfterOption(m_pOtherUnit, m_pUnit.iIndex, stMonsterSkill.e_Option.knockBack, 0.1f, m_pUnit.pMove.vPosition, m_sSkillInfo.fValue1, m_sSkillInfo.iIndex, SLOW_PERCENT);
	}
}

// 불화살
public class CPlayerSkillFireArrow : CPlayerSkill
{
	public CPlayerSkillFireArrow() {}

	public override void Start() {}
	public override void OnDestroy()
	{
		CommonOnDestroy();
	}

	public override void Update()
	{
		if(m_pUnit.pUnitInfo.bRoll)
		{
			OnDestroy();
			return ;
		}
	}

	public override bool Shoot(Ray ray)
	{
		ShootNormalMissile(ray);
		return true;
	}

	/// <summary>
	/// Splash around the hit unit. Every attackable unit other than the one hit, within a 2D
	/// distance strictly below fValue2 of it, takes damage. With fValue2 3, a unit 2.5 away is
	/// included and one exactly 3 away is not.
	/// </summary>
	public override void DamageAfterProcess()
	{
		if(m_pOtherUnit == null)
			return;

		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pOtherUnit;
		List<CUnit> lstBust = new List<CUnit>();
		int i;
		// Targets are collected first and damaged in a second pass, so damage is not applied while
		// the unit list is being scanned.
		for(i = 0; i < pUnitManager.lstUnit.Count; i++)
		{
			pOtherUnit = pUnitManager.lstUnit[i];
			if(m_pOtherUnit.iIndex != pOtherUnit.iIndex && pUnitManager.AttackAble(m_pUnit, pOtherUnit))
			{
				float fDistance = CDefine.GetDistance2D(m_pOtherUnit.pMove.vPosition, pOtherUnit.pMove.vPosition);
				if(fDistance < m_sSkillInfo.fValue2)
					lstBust.Add(pOtherUnit);
			}
		}

		CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);

		for(i = 0; i < lstBust.Count; i++)
		{
			CUnitManager.e_DamageResult eDamageResult = pUnitManager.DamageProcess(m_pUnit, lstBust[i], lstBust[i].GetHitPos(), 0f, false, CCollisionProcess.e_CollisionPart.BODY, 0f, 0f,
				m_sSkillInfo.iMissileIndex, m_sSkillInfo.iIndex, 1f, CSingleton<CInput>.Instance.eAutoFire, stMissileInfo.e_damageType.NONE, false);

			// Explosion FX and sound play only when the damage result is ok or autoRoll.
			if(eDamageResult == CUnitManager.e_DamageResult.ok || eDamageResult == CUnitManager.e_DamageResult.autoRoll)
			{
				CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
				stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillInfo.iMissileIndex);
				if(sMissileInfo.iIndex != 0)
				{
					pUIManager.AddDamageFX(sMissileInfo.strExplosionFile, lstBust[i].GetHitPos(), sMissileInfo.fExplosionScale, 0f, false, false);
					pSoundManager.AddPlay(sMissileInfo.strExplosionSound);
				}
			}
		}
	}

	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
	{
	}
}

// 관통화살
public class CPlayerSkillPenetrateArrow : CPlayerSkill
{
	public CPlayerSkillPenetrateArrow() {}

	public override void Start() {}
	public override void OnDestroy()
	{
		CommonOnDestroy();
	}

	public override void Update()
	{
		if(m_pUnit.pUnitInfo.bRoll)
		{
			OnDestroy();
			return ;
		}
	}

	public override bool Shoot(Ray ray)
	{
		// 관통화살을 쏜다
		CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
		stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillInfo.iMissileIndex);
		if(sMissileInfo.iIndex == 0)
			return false;

		// Fires one missile per whole step below fValue1: a value of 2.5 runs i = 0, 1, 2 for
		// three missiles. Each is aimed 100 units along the ray and staggered by fDiffDelayTime.
		for(byte i = 0; i < m_sSkillInfo.fValue1; i++)
		{
			pMissileManager.CreateMissile(m_pUnit, null, ray.origin + ray.direction * 100f, m_sSkillInfo.iMissileIndex,
				sMissileInfo.strLaunchSound, m_sSkillInfo.iIndex, Time.time + i * sMissileInfo.fDiffDelayTime, "ArrowSocket", Vector3.zero, ray.origin, CUnit.e_UnitType.user);
		}
		return true;
	}

	public override void DamageAfterProcess() {}

	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f) { }
}

// 독 장판
public class CPlayerSkillPoisonTrap : CPlayerSkill
{
	public CPlayerSkillPoisonTrap() {}

	public override void Start() {}
	public override void OnDestroy()
	{
		CommonOnDestroy();
	}
	
	public override void Update()
	{
		if(m_pUnit.pUnitInfo.bRoll)
		{
			OnDestroy();
			return ;
		}
	}

	/// <summary>
	/// Places a poison area where the aim ray meets the ground. It returns false when the missile
	/// info or a ground point is missing.
	/// </summary>
	public override bool Shoot(Ray ray)
	{
		CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
		stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillInfo.iMissileIndex);
		if(sMissileInfo.iIndex == 0)
			return false;

		CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
		pSoundManager.AddPlay(sMissileInfo.strLaunchSound);

		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		Vector3 v3HitPoint = pUnitManager.GetHitPoint();
		// Vector3.zero means no hit point from the unit manager. The ray is then walked in 1-unit
		// steps up to 100, taking the first sampled navmesh position that lies above the ray
		// point, meaning the ray has passed below the surface.
		if(v3HitPoint == Vector3.zero)
		{
			for(int i = 1; i <= 100; i++)
			{
				CDefine.v3Temp = ray.GetPoint(i);
				if(NavMesh.SamplePosition(CDefine.v3Temp, out CDefine.pNavMeshHit, 100f, -1))
				{
					if(CDefine.v3Temp.y < CDefine.pNavMeshHit.position.y)
					{
						v3HitPoint = CDefine.pNavMeshHit.position;
						break;
					}
				}
			}
		}
		if(v3HitPoint == Vector3.zero)
			return false;

		// Snaps the chosen point onto the navmesh so the trap and its damage area sit on walkable
		// ground.
		if(NavMesh.SamplePosition(v3HitPoint, out CDefine.pNavMeshHit, 100f, -1))
			v3HitPoint = CDefine.pNavMeshHit.position;

		CVisualManager pVisual = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		CVisual pCVisual = pVisual.AddNotUseVisual("Prefabs/Missile/Fx_poison_trap");
		// The visual scale is a tenth of fValue2, so an fValue2 of 5 gives a uniform scale of 0.5.
		pCVisual.pTransform.localScale = new Vector3(m_sSkillInfo.fValue2 * 0.1f, m_sSkillInfo.fValue2 * 0.1f, m_sSkillInfo.fValue2 * 0.1f);
		pCVisual.pTransform.position = v3HitPoint;

		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		// The visual is hidden after fValue1 seconds. The damage-area trigger at the same point
		// receives fValue1, fValue2 and 0.5 as its arguments.
		pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + m_sSkillInfo.fValue1, 0f, pCVisual.sVisualIndex, false));
		pTriggerManager.CreateTrigger(new CTriggerDamageAreaCircle(Time.time, m_sSkillInfo.fValue1, m_pUnit.iIndex, v3HitPoint, m_sSkillInfo.iIndex, m_sSkillInfo.fValue2, 0.5f, false));

		return true;
	}

	public override void DamageAfterProcess() {}

	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f) { }
}

// 혼돈화살
public class CPlayerSkillChaosArrow : CPlayerSkill
{
	public CPlayerSkillChaosArrow() {}
	
	public override void Start() {}
	public override void OnDestroy()
	{
		CommonOnDestroy();
	}
	
	public override void Update()
	{
		if(m_pUnit.pUnitInfo.bRoll)
		{
			OnDestroy();
			return ;
		}
	}
	
	public override bool Shoot(Ray ray)
	{
		ShootNormalMissile(ray);
		return true;
	}
	
	/// <summary>
	/// Same splash rule as the fire arrow: strict distance below fValue2 from the hit unit, with FX
	/// only on ok or autoRoll.
	/// </summary>
	public override void DamageAfterProcess()
	{
		if(m_pOtherUnit == null)
			return;

		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pOtherUnit;
		List<CUnit> lstBust = new List<CUnit>();
		int i;
		for(i = 0; i < pUnitManager.lstUnit.Count; i++)
		{
			pOtherUnit = pUnitManager.lstUnit[i];
			if(m_pOtherUnit.iIndex != pOtherUnit.iIndex && pUnitManager.AttackAble(m_pUnit, pOtherUnit))
			{
				float fDistance = CDefine.GetDistance2D(m_pOtherUnit.pMove.vPosition, pOtherUnit.pMove.vPosition);
				if(fDistance < m_sSkillInfo.fValue2)
					lstBust.Add(pOtherUnit);
			}
		}
		
		CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
		
		for(i = 0; i < lstBust.Count; i++)
		{
			CUnitManager.e_DamageResult eDamageResult = pUnitManager.DamageProcess(m_pUnit, lstBust[i], lstBust[i].GetHitPos(), 0f, false, CCollisionProcess.e_CollisionPart.BODY, 0f, 0f,
				m_sSkillInfo.iMissileIndex, m_sSkillInfo.iIndex, 1f, CSingleton<CInput>.Instance.eAutoFire, stMissileInfo.e_damageType.NONE, false);
			
			if(eDamageResult == CUnitManager.e_DamageResult.ok || eDamageResult == CUnitManager.e_DamageResult.autoRoll)
			{
				CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
				stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillInfo.iMissileIndex);
				if(sMissileInfo.iIndex != 0)
				{
					pUIManager.AddDamageFX(sMissileInfo.strExplosionFile, lstBust[i].GetHitPos(), sMissileInfo.fExplosionScale, 0f, false, false);
					pSoundManager.AddPlay(sMissileInfo.strExplosionSound);
				}
			}
		}
	}
	
	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
	{
		if(m_pOtherUnit == null)
			return;

		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		// Applies the chaos option at the hit point with attacker index 0 and fValue1 in both
		// value slots.
		pUnitManager.SkillHitAfterOption(m_pOtherUnit, 0, stMonsterSkill.e_Option.chaos, m_sSkillInfo.fValue1, v3Point, m_sSkillInfo.fValue1, m_sSkillInfo.iIndex, SLOW_PERCENT);
	}
}

// 구속화살
public class CPlayerSkillRestrictArrow : CPlayerSkill
{
	public CPlayerSkillRestrictArrow() {}
	
	public override void Start() {}
	public override void OnDestroy()
	{
		CommonOnDestroy();
	}
	
	public override void Update()
	{
		if(m_pUnit.pUnitInfo.bRoll)
		{
			OnDestroy();
			return ;
		}
	}
	
	public override bool Shoot(Ray ray)
	{
		ShootNormalMissile(ray);
		return true;
	}
	
	public override void DamageAfterProcess()
	{
		if(m_pOtherUnit == null)
			return;
	}
	
	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		// Applies restraint at the hit point with fValue1 and a zero second value. Unlike the
		// other hit hooks, it makes no null check first.
		pUnitManager.SkillHitAfterOption(m_pOtherUnit, m_pUnit.iIndex, stMonsterSkill.e_Option.restraint, m_sSkillInfo.fValue1, v3Point, 0f, m_sSkillInfo.iIndex, SLOW_PERCENT);
	}
}
