/*
 * Drives a two-stage grab skill. In the first stage the skill picks a target point and grips the
 * units near it, lifting them each frame. The second stage fires one missile whose tier depends on
 * how long the first stage ran. Update steps through stage 1 and stage 2 while the animation
 * plays. SturnProcess and Sturn record each gripped unit's start position and time in
 * m_dicSturnUnit, and SturnOff reads that record to put the units back. OnDestroy releases the
 * grips and removes the triggers this skill created, so it runs when the animation ends or the
 * unit rolls.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 용병 스킬1 : 적을 붙잡아 띄운 후 미사일을 발사한다
/// </summary>
public class CPlayerSkill_Shura1 : CPlayerSkill
{
    /// <summary>
    /// Per gripped unit: the position it stood at when first gripped and the Time.time of that
    /// grab, used both to compute the lift height and to restore the unit on release.
    /// </summary>
    private class cGripInfo
    {
        public Vector3 v3Pos = Vector3.zero;
        public float fTime = 0.0f;

        public cGripInfo(Vector3 _v3Pos, float _fTime)
        {
            v3Pos = _v3Pos;
            fTime = _fTime;
        }
    }

    /// <summary>
    /// Seconds accumulated only while in sub-state 1, so it measures how long the grab stage lasted
    /// and selects the missile tier in sub-state 2.
    /// </summary>
    private float m_fUpdateTime;
    private bool m_bMotion;
    private bool m_bAttack;
    /// <summary>
    /// 1 = grab stage (Skill1 animation), 2 = launch stage (S_Second1 animation); Start sets 1.
    /// </summary>
    private byte m_btSubState = 0;
    private bool m_bButtonClick = true;
    private bool m_bPrevButtonClick = true;
    private Vector3 m_v3TargetPosition;
    private CUnit m_pTargetUnit;
    /// <summary>
    /// Keyed by unit iIndex; ContainsKey in Sturn keeps each unit's first position and time from
    /// being overwritten on later frames.
    /// </summary>
    private Dictionary<int, cGripInfo> m_dicSturnUnit = new Dictionary<int, cGripInfo>();
    private List<short> m_lstEffect = new List<short>();
    /// <summary>
    /// Latched request to leave the grab stage; CheckButton acts on it only after m_bAttack is set
    /// and fMotionDelay has elapsed.
    /// </summary>
    private bool m_bCheckButton;
    private bool m_bCreateMissileTime;
    private float m_fCreateMissileTime;
    private float m_fMinimunSturnTime;
    private bool m_bFirstAttack = false;
    private bool m_bSecondAttack = false;
    /// <summary>
    /// Set by Sturn once any unit is gripped; the missile is only created when this is true.
    /// </summary>
    private bool m_bExistGrip;

    /// <summary>
    /// 생성자
    /// </summary>
    public CPlayerSkill_Shura1() : base()
    {
    }

    /// <summary>
    /// 초기화
    /// </summary>
    public override void Start()
    {
        m_fUpdateTime = 0.0f;
        m_bMotion = false;
        m_bAttack = false;
        m_btSubState = 1;
        m_pUnit.SetAnimState((int)CAnimatorController.e_State.Skill1, false);
    }

    /// <summary>
    /// 소멸자
    /// </summary>
    public override void OnDestroy()
    {
        // Release must run before CommonOnDestroy so gripped units get their flags cleared and
        // positions restored.
        SturnOff();

        CTriggerManager pTM = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

        pTM.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerMove));
        pTM.RemoveTrigger(typeof(CTriggerShakeCamera));
        pTM.RemoveTrigger(typeof(CTriggerVibrate));
        pTM.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerCreateMissile));
        pTM.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerDamageAreaCircle));

        CommonOnDestroy();
    }

    /// <summary>
    /// 갱신
    /// </summary>
    public override void Update()
    {
        // Rolling cancels the skill immediately, releasing any gripped units.
        if (m_pUnit.pUnitInfo.bRoll == true)
        {
            OnDestroy();

            return;
        }

        CheckButton();

        CAnimatorController.e_State eState = m_pUnit.GetAnimState();

        if (m_btSubState == 1)
        {
            m_fUpdateTime += Time.deltaTime;

            // Keeps requesting Skill1 until the animator reports it, so target selection waits for
            // the motion to actually start.
            if (m_bMotion == false)
            {
                if (eState == CAnimatorController.e_State.Skill1)
                {
                    m_bMotion = true;
                }
                else
                {
                    m_pUnit.SetAnimState((int)CAnimatorController.e_State.Skill1, false);
                }
            }
            else
            {
                if (m_bAttack == false)
                {
                    // Target selection runs once per cast. The default point is fSearchDistance
                    // ahead of the unit, replaced by the nearest enemy only if it is strictly
                    // closer than fSearchDistance. For example, with a distance of 8 and an enemy
                    // 5 away, the enemy's position is used and it becomes m_pTargetUnit.
                    m_bAttack = true;

                    CUnitManager pUM = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

                    CUnit pNearest = pUM.SearchToNearestEnemy(m_pUnit, false, true);

                    m_v3TargetPosition = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance;

                    if (pNearest != null)
                    {
                        float fDistance = Vector3.Distance(m_pUnit.pMove.vPosition, pNearest.pMove.vPosition);

                        if (fDistance < m_sSkillLevel.fSearchDistance)
                        {
                            m_v3TargetPosition = pNearest.pMove.vPosition;
                            m_pTargetUnit = pNearest;
                        }
                    }

                    m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, m_v3TargetPosition);
                    // Clears the stick input so the unit does not keep steering while facing the
                    // chosen target.
                    m_pUnit.pMove.v2UIPosition = Vector2.zero;
                }

                SturnProcess();

                // When Skill1 ends on its own, the skill moves to the launch stage; CheckButton
                // can also force this earlier.
                if (eState != CAnimatorController.e_State.Skill1)
                {
                    m_btSubState = 2;
                    m_bMotion = false;
                }
            }
        }
        else if (m_btSubState == 2)
        {
            if (m_bMotion == false)
            {
                if (eState == CAnimatorController.e_State.S_Second1)
                {
                    m_bMotion = true;

                    // The missile is delayed 0.1 s scaled by animation speed; at fAnimSpeed 2 it
                    // fires 0.05 s after S_Second1 starts.
                    m_fCreateMissileTime = Time.time + 0.1f / m_sSkillLevel.fAnimSpeed;
                }
                else
                {
                    m_pUnit.SetAnimState((int)CAnimatorController.e_State.S_Second1, false);
                }

                SturnProcess();
            }
            else
            {
                // Grip lifting continues only until the launch moment, after which the units stop
                // rising.
                if (Time.time <= m_fCreateMissileTime) { SturnProcess(); }

                // m_bCreateMissileTime makes the launch happen once, and no missile is created if
                // nothing was gripped.
                if (m_fCreateMissileTime <= Time.time && m_bCreateMissileTime == false && m_bExistGrip)
                {
                    m_bCreateMissileTime = true;

                    // Tier offset from grab duration: over 0.7 s gives +2, over 0.35 s gives +1,
                    // otherwise 0. For example, m_fUpdateTime 0.5 selects iMissileIndex + 1.
                    int iMissileNum = 0;

                    if (0.7f < m_fUpdateTime)
                    {
                        iMissileNum = 2;
                    }
                    else if (0.35f < m_fUpdateTime)
                    {
                        iMissileNum = 1;
                    }

                    CMissileManager pMM = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);

                    stMissileInfo pInfo = pMM.GetMissileInfo(m_sSkillLevel.iMissileIndex + iMissileNum);

                    // An iIndex of 0 means no missile data for that index, so the launch is
                    // abandoned for this frame, but the one-shot flag is already set.
                    if (pInfo.iIndex == 0) { return; }

                    CTriggerManager pTM = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

                    pTM.CreateTrigger(new CTriggerShakeCamera(Time.time + 0.1f, 0.0f, 0.3f, 20.0f, 0.2f, CTriggerShakeCamera.e_ShakeDirection.leftRight));

                    // Vibration is only for the device whose user owns this unit; camera shake is
                    // created for every unit.
                    if (m_pUnit.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
                    {
                        pTM.CreateTrigger(new CTriggerVibrate(Time.time + 0.1f, 0, 100));
                    }

                    pTM.CreateTrigger(new CTriggerCreateMissile(Time.time, 0, m_pUnit.iIndex, 0, m_v3TargetPosition, pInfo.iIndex, pInfo.strLaunchSound, m_sSkillInfo.iIndex));
                }

                // Leaving the current stage's animation ends the skill and releases the grips.
                if ((m_btSubState == 1 && eState != CAnimatorController.e_State.Skill1) ||
                    (m_btSubState == 2 && eState != CAnimatorController.e_State.S_Second1))
                {
                    OnDestroy();
                }
            }
        }
    }

    /// <summary>
    /// 쏘는 처리
    /// </summary>
    /// <param name="ray">시선 레이</param>
    /// <returns></returns>
    public override bool Shoot(Ray ray)
    {
        return false;
    }

    /// <summary>
    /// 맞은 후 처리
    /// </summary>
    public override void DamageAfterProcess()
    {
        if (m_pOtherUnit == null) { return; }
    }

    /// <summary>
    /// 충돌 후 처리
    /// </summary>
    /// <param name="v3Point">충돌 위치</param>
    /// <param name="SLOW_PERCENT">슬로우 퍼센트</param>
    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
        if (m_pOtherUnit == null) { return; }
    }

    /// <summary>
    /// 버튼 메지지
    /// </summary>
    private void CheckButton()
    {
        // Latches m_bCheckButton on a frame where m_bButtonClick turns true after being false the
        // previous frame.
        if (m_bCheckButton == false && m_bPrevButtonClick == false && m_bButtonClick == true)
        {
            m_bCheckButton = true;
        }

        if (m_bCheckButton == true && m_btSubState != 2)
        {
            if (m_bAttack == true)
            {
                if (m_sSkillLevel.fMotionDelay <= m_fUpdateTime)
                {
                    m_btSubState = 2;
                    m_bMotion = false;
                }
            }
        }

        m_bPrevButtonClick = m_bButtonClick;
    }

    /// <summary>
    /// 스턴 대상 처리
    /// </summary>
    private void SturnProcess()
    {
        // Level 0 grips only the single chosen target, which may be null (Sturn ignores it).
        // Higher levels grip every attackable unit within fAttackDistance (2D) of the target
        // point, so units entering the area later are also grabbed.
        if (m_sSkillLevel.btLevel == 0)
        {
            Sturn(m_pTargetUnit);
        }
        else
        {
            CUnitManager pUM = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

            CUnit pTargetUnit = null;

            for (int i = 0; i < pUM.lstUnit.Count; ++i)
            {
                pTargetUnit = pUM.lstUnit[i];

                if (CDefine.GetDistance2D(m_v3TargetPosition, pTargetUnit.pMove.vPosition) <= m_sSkillLevel.fAttackDistance &&
                    pUM.AttackAble(m_pUnit, pTargetUnit))
                {
                    Sturn(pTargetUnit);
                }
            }
        }

        // The damage trigger is created only on the first call, so only units gripped on that
        // first frame are damaged here; key 0 is skipped.
        if (m_bFirstAttack == false)
        {
            m_bFirstAttack = true;
            CTriggerManager pTM = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

            foreach (int iKey in m_dicSturnUnit.Keys)
            {
                if (iKey != 0)
                {
                    pTM.CreateTrigger(new CTriggerSkillDamage(Time.time, 0, m_pUnit.iIndex, iKey, m_sSkillInfo.iIndex, 0.5f));
                }
            }
        } 
        else if (m_bSecondAttack == false)
        {
            // On the second call, if nothing was gripped or every gripped unit is gone or dead,
            // the grab stage is flagged to end early through CheckButton.
            m_bSecondAttack = true;
            
            if (m_dicSturnUnit.Count == 0)
                m_bCheckButton = true;

            CUnitManager pUM = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

            bool isAllDieUnits = true;

            foreach (int iKey in m_dicSturnUnit.Keys)
            {
                CUnit pUnit = pUM.GetUnit(iKey, false);

                if (pUnit != null && pUnit.pUnitInfo != null && pUnit.pUnitInfo.bDied == false)
                {
                    isAllDieUnits = false;
                    break;
                }
            }

            if (isAllDieUnits)
                m_bCheckButton = true;
        }
    }

    /// <summary>
    /// 스턴 애니메이션 처리
    /// </summary>
    /// <param name="pUnit">스턴 유닛</param>
    private void Sturn(CUnit pUnit)
    {
        // Missing or dead units are never gripped or lifted.
        if (pUnit == null) { return; }
        if (pUnit.pUnitInfo == null) { return; }
        if (pUnit.pUnitInfo.bDied == true) { return; }

        // First grab of this unit: records its start, forces it idle, and adds a 5-second shader
        // color change plus a field effect whose visual index is kept so SturnOff can hide it.
        if (m_dicSturnUnit.ContainsKey(pUnit.iIndex) == false)
        {
            m_dicSturnUnit.Add(pUnit.iIndex, new cGripInfo(pUnit.pMove.vPosition, Time.time));

            pUnit.Idle();

            CTriggerManager pTM = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

            // NOTE: 예전 소스를 참고해서 쉐이더 하드 코딩 해놨습니다.
            pTM.CreateTrigger(new CTriggerUpdateChangeShaderColor(Time.time, 5.0f, pUnit.sVisualIndex, "Toony Gooch/Toony Gooch RimLight", "_Color", Color.white, "_RimColor", Color.white, "_RimPower", 5.0f));

            CUIManager pUIM = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);

            CVisual pVisual = pUIM.AddDamageFX("Prefabs/FX/FX_shura_field02", pUnit.pMove.vPosition, 0, 0, false, false);

            m_lstEffect.Add(pVisual.sVisualIndex);
        }

        // These flags are set on every call, so they stay on until SturnOff clears them.
        pUnit.pUnitInfo.bMotionStop = true;
        pUnit.pUnitInfo.bCyonicGrip = true; 

        Vector3 v3Pos = m_dicSturnUnit[pUnit.iIndex].v3Pos;

        // The height rises linearly with time since the grab, at fAttackInterval units per second.
        // For example, 0.5 s after the grab at a rate of 2, the unit is 1 unit above its start.
        v3Pos.y = (v3Pos.y + (Time.time - m_dicSturnUnit[pUnit.iIndex].fTime) * m_sSkillLevel.fAttackInterval);

        // Both the visual transform and the move position are overwritten, so the lifted height is
        // also the unit's logical position.
        pUnit.pVisual.pTransform.position = pUnit.pMove.vPosition = v3Pos;

        m_bExistGrip = true;
    }

    /// <summary>
    /// 스턴 끝나는 메시지
    /// </summary>
    private void SturnOff()
    {
        CUnitManager pUM = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CTriggerManager pTM = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

        // Units no longer returned by the unit manager are skipped, but their effects are still
        // hidden below.
        foreach (int iKey in m_dicSturnUnit.Keys)
        {
            CUnit pUnit = pUM.GetUnit(iKey, false);

            if (pUnit != null && pUnit.pUnitInfo != null)
            {
                pUnit.pUnitInfo.bMotionStop = false;
                pUnit.pUnitInfo.bCyonicGrip = false;

                // Restores the position recorded at first grab, undoing the lift.
                pUnit.pVisual.pTransform.position = pUnit.pMove.vPosition = m_dicSturnUnit[pUnit.iIndex].v3Pos;

                pTM.RemoveTrigger(pUnit.sVisualIndex, typeof(CTriggerUpdateChangeShaderColor));
            }
        }

        for (int i = 0; i < m_lstEffect.Count; ++i)
        {
            CVisualManager pVM = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

            pVM.SetUseVisual(m_lstEffect[i], false);
        }
    }
}
