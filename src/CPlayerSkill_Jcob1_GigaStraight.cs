/*
 * A player skill that runs a dash-and-strike attack as a per-frame state machine. Start resets the
 * state, and each Update then moves through three one-shot phases, guarded by m_bMotion, m_bAttack
 * and m_bDamage. First it waits for the Skill1 animation. Then it picks a target, faces it and
 * dashes toward it. Near the end of m_fDuration it spawns the damage areas, the camera shakes and
 * a missile. HitAfterProcess is gated by m_fDelayTime, which the damage phase sets, so hits only
 * count once the delayed main strike is due.
 */
using UnityEngine;


public class CPlayerSkill_Jcob1_GigaStraight : CPlayerSkill
{
    /// <summary>
    /// Set on the first counted hit so the vibration trigger fires at most once per use; Start
    /// clears it.
    /// </summary>
    private bool m_bVibrate;
    
    #region private member variable
        
    // 해당 스킬을 쓰고 사라질 때까지의 시간
    private float   m_fUpdateTime;
    
    // 총알이 날라가는 시간
    private float m_fDuration         = 0;
    // 총알 시작 시간
    private float m_fStartTime         = 0;

    // 총알 시작 딜레이 시간
    private float m_fDelayTime = 0;
    
    /// <summary>
    /// Stays 0 when no enemy is inside fSearchDistance; passed to both damage area triggers.
    /// </summary>
    private int iTargetIndex = 0;
    private Vector3 m_v3TargetPos = Vector3.zero;
    
    /// <summary>
    /// Phase flags, set in this order and each only once per use.
    /// </summary>
    private bool m_bMotion = false;
    private bool m_bAttack = false;
    private bool m_bDamage = false;
    #endregion
    
    #region constructor, destructor method

    //! 생성자
    public CPlayerSkill_Jcob1_GigaStraight()
    {

    }

    #endregion

	#region public override method

	//! 시작 함수
    public override void Start()
	{
        m_bVibrate = false;
        m_fUpdateTime = 0;
        // Example: fAnimSpeed 0.5 is below 1, so fAttackSpeed is used; with 2 the base duration is
        // 0.2 / 2 = 0.1 s.
        float fSpeed = m_sSkillLevel.fAnimSpeed;
        if( fSpeed < 1.0f)
        {
            fSpeed = m_pUnit.pPlayerInfo.fAttackSpeed;
        }
        m_fDuration = 0.2f / fSpeed;

        m_fDelayTime = 0;

        m_bMotion = false;
        m_bAttack = false;
        m_bDamage = false;
        
        

        m_v3TargetPos = Vector3.zero;
        
        // Damage timing is measured from here, not from when the Skill1 animation actually begins.
        m_fStartTime = Time.time;

        iTargetIndex = 0;

        SetUnBeatableTime(0.4f);
    }
    //! 파괴 함수
    public override void OnDestroy()
    {
        // Move and damage-area triggers are removed by this unit's index, while shake and vibrate
        // triggers are removed by type alone.
        CTriggerManager pTriggerManager = Manager(CManager.EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;
        pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerMove));

        pTriggerManager.RemoveTrigger(typeof(CTriggerShakeCamera));
        pTriggerManager.RemoveTrigger(typeof(CTriggerVibrate));

        pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerDamageAreaAngle));

        pTriggerManager.RemoveTrigger(m_pUnit.sVisualIndex, typeof(CTriggerUpdateChangeShaderColor));
        

        CommonOnDestroy();
    }
    //! 업데이트 함수
    public override void Update()
    {
        // A roll cancels the skill and tears down its triggers at once.
        if (m_pUnit.pUnitInfo.bRoll)
        {
            OnDestroy();
            return;
        }        
        
        
        // 시간 체크
        m_fUpdateTime += Time.deltaTime;

        CAnimatorController.e_State eState = m_pUnit.GetAnimState();
        if (m_bMotion == false)
        {
            // Until the animator reports Skill1, keep requesting Skill1_Ready and skip the frame.
            if (eState != CAnimatorController.e_State.Skill1)
            {
                m_pUnit.SetAnimState((int)CAnimatorController.e_State.Skill1_Ready);
                
                return;
            }

            CTriggerManager pTriggerManager = Manager(CManager.EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;
            pTriggerManager.CreateTrigger(new CTriggerUpdateChangeShaderColor(Time.time, 5.0f, m_pUnit.sVisualIndex, "Transparent/Cutout/VertexLit", "_Color", Color.yellow));

            m_bMotion = true;
        }
        else
        {
            

            if (m_bAttack == false)
            {
                m_bAttack = true;

                CUnitManager pUnitManger = Manager(CManager.EManagerID.MI_UNIT_MANAGER) as CUnitManager;
                CUnit pTemp = pUnitManger.SearchToNearestEnemy(m_pUnit, false, true);
                // Default aim is fSearchDistance straight ahead of the current facing.
                Vector3 v3TempPos = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance;
                float fDist = 0f;
                if( pTemp != null )
                {
                    fDist = Vector3.Distance(m_pUnit.pMove.vPosition, pTemp.pMove.vPosition);
                    // An enemy is only taken as the target when it is nearer than fSearchDistance.
                    if( fDist < m_sSkillLevel.fSearchDistance )
                    {
                        iTargetIndex = pTemp.iIndex;
                        v3TempPos = pTemp.pMove.vPosition;
                    }
                }

                m_pUnit.SetTargetRotation( m_pUnit.pMove.vPosition, v3TempPos );

                
                m_pUnit.pMove.v2UIPosition = Vector2.zero;

                m_v3TargetPos = v3TempPos;

                // The dash stops 1 unit short of the target and moves at 20 units per second
                // scaled by fAnimSpeed. Example: distance 11 with fAnimSpeed 1 gives 10 / 20 = 0.5
                // s, which is added to m_fDuration.
                fDist = Vector3.Distance(m_pUnit.pMove.vPosition, v3TempPos) - 1f;

                float fMoveTime = fDist / 20f / m_sSkillLevel.fAnimSpeed;
                m_fDuration += fMoveTime;
                 

                // Rebuilds the dash end point from the angle CalDegree returns, placing it fDist
                // from the current position; y is left at 0.
                CDefine.fTemp = 360f - CDefine.CalDegree( m_pUnit.pMove.vPosition.x , m_pUnit.pMove.vPosition.z ,  v3TempPos.x , v3TempPos.z );
                CDefine.v3Temp = Vector3.zero;
                CDefine.v3Temp.x = (-fDist * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad)) + m_pUnit.pMove.vPosition.x;
                CDefine.v3Temp.z = (fDist * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad)) + m_pUnit.pMove.vPosition.z;

                CTriggerManager pTriggerManager = Manager(CManager.EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;
                pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fMoveTime, m_pUnit.iIndex, m_pUnit.pMove.vPosition, CDefine.v3Temp, true));

                // Only levels above 0 switch to Skill1 and extend invulnerability again for the
                // dash.
                if( 0 < m_sSkillLevel.btLevel )
                {
                    m_pUnit.SetAnimState((int)CAnimatorController.e_State.Skill1);

                    SetUnBeatableTime(0.4f);
                }
            }

            // Fires 0.1 s early. Example: start 10 and duration 0.6 means it fires once Time.time
            // reaches 10.5.
            if( m_bDamage == false && m_fStartTime + m_fDuration <= Time.time + 0.1f )
            {
                m_bDamage = true;

                float fDelayTime = 0;
                CTriggerManager pTriggerManager = Manager(CManager.EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;
                // At level above 0 this adds an immediate shake and an extra damage area using
                // fAttackAddDamage. The main strike is then delayed by 0.2 / fAnimSpeed.
                if( 0 < m_sSkillLevel.btLevel )
                {
                    fDelayTime = 0.2f / m_sSkillLevel.fAnimSpeed;

                    pTriggerManager.CreateTrigger(new CTriggerShakeCamera(Time.time, 0, 0.2f, 20f, 0.2f, CTriggerShakeCamera.e_ShakeDirection.leftRight));

                    pTriggerManager.CreateTrigger(new CTriggerDamageAreaAngle(Time.time, 0.0f, m_pUnit.iIndex, m_pUnit.pMove.vPosition, m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance, m_sSkillLevel.fAttackAngle, iTargetIndex, 1f, false, m_sSkillLevel.fAttackAddDamage, 0.5f));
                }

                // HitAfterProcess ignores hits until this time.
                m_fDelayTime = Time.time + fDelayTime;

                CMissileManager pMissileManager = Manager(CManager.EManagerID.MI_MISSILE_MANAGER) as CMissileManager;
                stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);

                // m_bDamage is already set, so with no missile info the missile, the second shake
                // and the main damage area are skipped for this use.
                if (sMissileInfo.iIndex == 0)
                    return;

                pMissileManager.CreateMissile(m_pUnit, null, m_v3TargetPos, sMissileInfo.iIndex, sMissileInfo.strLaunchSound, m_sSkillInfo.iIndex, Time.time + fDelayTime, string.Empty, Vector3.zero, Vector3.zero, CUnit.e_UnitType.user, Vector3.zero, false);

                pTriggerManager.CreateTrigger(new CTriggerShakeCamera(Time.time + fDelayTime, 0, 0.3f, 20f, 0.2f, CTriggerShakeCamera.e_ShakeDirection.leftRight));


                pTriggerManager.CreateTrigger(new CTriggerDamageAreaAngle(Time.time + fDelayTime, 0.0f, m_pUnit.iIndex, m_pUnit.pMove.vPosition, m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance, m_sSkillLevel.fAttackAngle, iTargetIndex, 1f, true, 0f, 0.5f));
            }
            
            // The skill ends when damage is done or the unit rolled, and the animation is in
            // neither S_Second1 nor Skill1. CommonOnDestroy is called here rather than OnDestroy,
            // so the triggers are not removed.
            if (m_bDamage || eState == CAnimatorController.e_State.Roll)
            {
                if (eState != CAnimatorController.e_State.S_Second1 && eState != CAnimatorController.e_State.Skill1 )
                {
                    CommonOnDestroy();
                }
            }
        }
    }
    //! 슈팅 함수
    public override bool Shoot(Ray ray)
    {
        // This skill never shoots by ray.
        return false;
    }
    //! 히트 후에 처리하는 함수
    public override void DamageAfterProcess()
    {
        if (m_pOtherUnit == null)
        {
            return;
        }
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
        // Hits before the delayed main strike are ignored, including those from the level bonus
        // damage area.
        if (m_fDelayTime > Time.time )
        {
            return;
        }

        CTriggerManager pTriggerManager = Manager(CManager.EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;
        // Reads m_pOtherUnit.iIndex, so m_pOtherUnit must be set by the time a hit arrives.
        pTriggerManager.CreateTrigger(new CTriggerSkillAfterProcess(Time.time, 0f, m_pUnit.iIndex, m_pOtherUnit.iIndex, v3Point, m_sSkillInfo, m_sSkillLevel));
        

        if (m_bVibrate == false)
        {
            m_bVibrate = true;

            // Vibrates only when the caster is the local client's own user.
            if (m_pUnit.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
            {
                pTriggerManager.CreateTrigger(new CTriggerVibrate(Time.time, 0f, 20));
            }
        }
    }

    private void SetUnBeatableTime(float fTime)
    {
        // Example: fTime 0.4 with fAnimSpeed 2 gives 0.2 s from now. The invulnerability end time
        // is only ever pushed later, never shortened.
        float fUnBeatableTime = Time.time + fTime / m_sSkillLevel.fAnimSpeed;
        if (m_pUnit.pPlayerInfo.fUnBeatableFinalShot < fUnBeatableTime)
        {
            m_pUnit.pPlayerInfo.fUnBeatableFinalShot = fUnBeatableTime;
        }
    }
    #endregion
}
