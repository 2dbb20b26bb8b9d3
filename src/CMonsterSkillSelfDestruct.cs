/*
 * Runs a monster's self-destruct. When btRangeOn is 0 it starts at once; otherwise it waits until
 * a living target is within attack range. The monster then stops, flashes between yellow and red,
 * and shows a 3-2-1 countdown. After 1.5 seconds it dies, launches its missile and damages every
 * attackable unit within each listed missile's hit range. The bSelfDestruct flag on the monster
 * info marks that the blast has happened. A later instance of this skill ends at once in Start,
 * and Update returns early after the flag is set.
 */
using UnityEngine;

public class CMonsterSkillSelfDestruct : CMonsterSkill
{
    public CMonsterSkillSelfDestruct()
    {
    }

    /////////////////////////////////////////////////////////////////////////////////////////

    private float m_fColorTime;
    /// <summary>
    /// Half-period of the color flash in seconds, so a full pulse lasts 0.2 seconds.
    /// </summary>
    private const float m_fTime = 0.1f;
    private float m_fChangeTime = m_fTime;
    /// <summary>
    /// Time the countdown began; the displayed number and the blast time are measured from it.
    /// </summary>
    private float m_fStartTime;
    /// <summary>
    /// Set once the range gate has passed; after that the gate is skipped and the countdown runs
    /// every frame.
    /// </summary>
    private bool m_bAttack;
    /// <summary>
    /// Ensures the die process, missile and area damage run only once.
    /// </summary>
    private bool m_bSelfDestruct;

    /// <summary>
    /// Last countdown number shown; the starting value of -1 makes sure the first number is
    /// displayed.
    /// </summary>
    private int iBoomCount = -1;


    //	외부로부터의 입력을 받기 전	한번 초기화
    public override void Start()
    {
        // Another self-destruct has already fired for this unit, so this instance ends without
        // doing anything.
        if( m_pUnit.pMonsterInfo.bSelfDestruct == true )
        {
            OnDestroy();
            return;
        }
    }

    //	매 프레임마다 업데이트
    public override void Update()
    {
        if( m_pUnit.pMonsterInfo.bSelfDestruct == true )
            return;

        //	RangeOn
        if( false == m_bAttack )
        {
            // With a nonzero btRangeOn, Update returns every frame until both the follow target
            // and the monster are alive and the target is within fAttackRange.
            if( sMonsterSkill.btRangeOn != 0 )
            {
                CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
                CUnit pUnit = pAIManager.CalcFollowTargetIndex(m_pUnit);
                if( pUnit == null )
                    return; 

                if( pUnit.pUnitInfo == null )
                    return;
                if( pUnit.pUnitInfo.bDied == true )
                    return;


                if( m_pUnit.pUnitInfo.bDied == true )
                    return;

                // For example, with a range of 3 and a target 4.2 away, Update returns and checks
                // again next frame.
                if( m_pUnit.sCardInfo.fAttackRange < Vector3.Distance(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition) )
                {
                    if( sMonsterSkill.btRangeOn != 0 )
                        return;
                }
            }
        }


        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

        if( false == m_bAttack )
        {
            // First pass only: stop the move AI and idle so the monster stays in place during the
            // countdown, then tint it red.
            m_pUnit.pMonsterInfo.eMoveAI = stMapRegen.e_MoveAI.none;
            m_pUnit.Idle(true);
            m_bAttack = true;
            m_fStartTime = Time.time;

            pVisualManager.ChangeShaderColor(m_pUnit.sVisualIndex, "Toony Gooch/Toony Gooch RimLight", "_Color", Color.red, "_RimColor", Color.red, string.Empty, 0);
        }

        if( true == m_bAttack )
        {
            //	공격할꺼야
            m_pUnit.pMonsterInfo.bSelfDestructCount = true;

            // m_fColorTime cycles through 0 to 0.2 seconds and wraps back to 0.
            m_fColorTime += Time.deltaTime;
            if( m_fTime * 2 < m_fColorTime )
            {
                m_fColorTime = 0;
            }

            Color kColor1 = Color.yellow;
            // Triangle wave: the blue of the yellow color and the green of the red color rise from
            // 0 to 1 over the first 0.1 seconds, then fall back over the next. At 0.05 and at 0.15
            // seconds both are 0.5.
            if( m_fColorTime < m_fTime )
                kColor1.b = m_fColorTime / m_fTime;
            else
                kColor1.b = (m_fTime - (m_fColorTime - m_fTime)) / m_fTime;
            Color kColor2 = Color.red;
            if( m_fColorTime < m_fTime )
                kColor2.g = m_fColorTime / m_fTime;
            else
                kColor2.g = (m_fTime - (m_fColorTime - m_fTime)) / m_fTime;

            pVisualManager.ChangeShaderColor(m_pUnit.sVisualIndex, "Toony Gooch/Toony Gooch RimLight", "_Color", kColor1, "_RimColor", kColor2, string.Empty, 0);



            //	폭파 풍선 메시지 표시
            Vector3 vPosition = m_pUnit.pMove.vPosition;
            vPosition.y += 1.0f;

            // Countdown from elapsed time: under 0.5 seconds shows 3, from 0.5 to under 1 second
            // shows 2, and from 1 second on shows 1.
            int iOut = 3;
            if( (Time.time - m_fStartTime) >= 1 )
            {
                iOut = 1;
            }
            else if( (Time.time - m_fStartTime) >= 0.5 )
            {
                iOut = 2;
            }

            //	구분.
            if( iBoomCount != iOut )
            {
                // The text is created only when the number changes, so each digit appears once
                // rather than every frame.
                iBoomCount = iOut;
                pUIManager.Count3DText("Prefabs/UI/UISprite_txt_set_number", m_pUnit, iOut.ToString());
            }



            //	폭파
            if( false == m_bSelfDestruct && (m_fStartTime + 1.5f) < Time.time )
            {
                // The monster-info flag also makes every later Update return at its first check.
                m_bSelfDestruct = true;
                m_pUnit.pMonsterInfo.bSelfDestruct = true;

                CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
                // The monster dies first, then aims the missile at the nearest enemy, or at its
                // own position if no enemy is found.
                pUnitManager.DieProcess(null, m_pUnit, false, 0);
                CUnit pTarget = pUnitManager.SearchToNearestEnemy(m_pUnit);
                if( pTarget != null )
                {
                    LaunchMissile(pTarget.pMove.vPosition);
                }
                else
                {
                    LaunchMissile(m_pUnit.pMove.vPosition);
                }

                // With no missile list, Update returns here, before OnDestroy is reached.
                if( null == sMonsterSkill.lstMissileIndex )
                    return;

                foreach( int iMissileIndex in sMonsterSkill.lstMissileIndex )
                {
                    stMissileInfo sInfo = pMissileManager.GetMissileInfo(iMissileIndex);
                    // An iIndex of 0 means there is no missile info for this index, so it adds no
                    // area damage.
                    if( 0 == sInfo.iIndex )
                        continue;

                    for( int i = 0; i < pUnitManager.lstUnit.Count; i++ )
                    {
                        CUnit pTempUnit = pUnitManager.lstUnit[i];
                        // Every unit in the list is tested by 2D distance against the missile's
                        // fHitRange; AttackAble then decides which of them can be hit.
                        if( CDefine.GetDistance2D(m_pUnit.pMove.vPosition, pTempUnit.pMove.vPosition) <= sInfo.fHitRange )
                        {
                            if( true == pUnitManager.AttackAble( m_pUnit, pTempUnit, false, true))
                            {
                                float fDamageOut = 1f;

                                // An Object-type monster hitting a user passes max HP divided by
                                // its attack as the damage value; for example, 500 HP and attack
                                // 50 gives 10. Every other pair uses CalcDamage with this skill's
                                // index.
                                if( m_pUnit.eUnitType == CUnit.e_UnitType.Object &&
                                    pTempUnit.eUnitType == CUnit.e_UnitType.user )
                                {
                                    fDamageOut = pTempUnit.pPlayerInfo.fMaxHP / m_pUnit.sCardInfo.fAttack;
                                }
                                else
                                {
                                    fDamageOut = pUnitManager.CalcDamage(m_pUnit,
                                                                            pTempUnit, 0, CUnitManager.e_CriticalType.none,
                                                                            0.0f, 0, m_sMonsterSkill.iIndex, 1.0f);
                                }

                                pUnitManager.DamageProcess(m_pUnit,
                                                            pTempUnit,
                                                            pTempUnit.GetHitPos(),
                                                            fDamageOut,
                                                            false,
                                                            CCollisionProcess.e_CollisionPart.BODY,
                                                            0,
                                                            0,
                                                            0,
                                                            0,
                                                            1,
                                                            CInput.e_AutoFire.none,
                                                            stMissileInfo.e_damageType.NONE,
                                                            false);
                            }
                        }
                    }
                }

                OnDestroy();
            }
        }
    }
}
