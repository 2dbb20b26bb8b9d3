/*
 * Runs a single-target heal as a per-frame sequence driven by Update. First it keeps requesting
 * the Skill1 animation until the unit reports that state. Next it picks the living member of team
 * 0 with the lowest HP to max HP ratio, queues a heal trigger and a head effect on it, and sets an
 * attack time. After that time it attaches an effect visual, plays a sound and queues a circular
 * damage-area trigger at the target's position. Start must run first because it resets the stage
 * flags and chooses the animation state.
 */
using UnityEngine;

/// <summary>
/// Update's target search starts from float.MaxValue, so the first living member always wins. It
/// uses a strict less-than, so ties keep the earlier member. When no member qualifies, it falls
/// back to the caster's own index.
/// </summary>
public class CPlayerSkill_Dami1_Heal : CPlayerSkill
{
	//-------------------------------------------------------------------------------------------------------
	// Declaration
	//-------------------------------------------------------------------------------------------------------

	// 공격 시간
	private float										m_fAttackTime;

	// 종료 시간
	private float										m_fEndTime;
    
	// 모션
	private bool										m_bMotion;
    
	// 공격
	private bool										m_bAttack;
    /// <summary>
    /// Second-stage flag: set once m_fAttackTime has passed, it keeps the visual, sound and damage
    /// step to a single run and gates the final destroy check.
    /// </summary>
    private bool										m_bAttack2;

	// 상태
	private CAnimatorController.e_State					m_eState;
    
    // 위치
    private Vector3                                     m_v3Position;
    
    // 타격 유닛
    private CUnit                                       m_pTargetUnit;

	//-------------------------------------------------------------------------------------------------------
	// Constructor
	//-------------------------------------------------------------------------------------------------------

	// 생성자
	public CPlayerSkill_Dami1_Heal()
	{
        // Starts false, so the flag turns true only when Update sees the unit in the Skill1 state.
        m_bNoneBuffMotionEnd = false;
	}
 
	//-------------------------------------------------------------------------------------------------------
	// Override From Class
	//-------------------------------------------------------------------------------------------------------

	// 시작
	public override void Start()
	{
		// Resetting the three stage flags makes each Start restart the sequence from the animation
		// stage.
		m_bMotion											= false;
		m_bAttack											= false;
		m_bAttack2											= false;
		// Update compares the unit's current animation with this state, both to finish the first
		// stage and to decide when the motion has ended.
		m_eState											= CAnimatorController.e_State.Skill1;
	}

	// 파괴
	public override void OnDestroy()
	{    
        // 공통 처리
        CommonOnDestroy();    
	}

	// 갱신
	public override void Update()
	{
        // 모션을 사용하지 않은 경우
        if(!m_bMotion)
		{
            // 현재 애니메이션 구하기
            CAnimatorController.e_State eAnimState          = m_pUnit.GetAnimState();
            
			// 모션 실행 완료된 경우
			if(eAnimState == m_eState)
			{
				// 모션 완료
                m_bNoneBuffMotionEnd 							= true;
                // From the next frame on, Update stops requesting the animation and runs the
                // target-selection stage once.
                m_bMotion 										= true;
			}
            // 모션 실행되지 않은 경우
			else
			{
                // 스킬1 애니메이션
                m_pUnit.SetAnimState((int)m_eState, false);
			}
		}
		// 모션을 사용한 경우
        else
        {
        	// 공격하지 않은 경우
        	if(!m_bAttack)
            {
                // 공격
                m_bAttack                                   = true;

                // UI 관리자
                CUIManager pUIManager						= (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
                
                // 트리거 관리자
                CTriggerManager pTriggerManager				= (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

                // MaxHp값에 대한 Hp의 비율
                float fMaxHpValue                           = float.MaxValue;

                // 대상 유닛 인덱스
                int iUnitIndex                          = m_pUnit.iIndex;

                // 유닛 관리자
                CUnitManager pUnitManager					= (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                
                // 팀 정보
                cTeamInfo pTeamInfo							= m_pUnit.pUser.pUserInfo.GetTeam(0);
                
                // 팀 유닛 확인
                foreach(byte i in pTeamInfo.dicTeamCharacter.Keys)
                {
                	// 유닛
                	CUnit pUnit								= pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(i));
                	
                	// 유닛이 존재하는 경우
	                if(pUnit != null && !pUnit.pUnitInfo.bDied)
	                {
	                    // MaxHp값에 대한 Hp의 비율
                        float fHpRate                       = pUnit.pUnitInfo.fHP / pUnit.pUnitInfo.fMaxHP;

                        // 보다 적은 경우
                        if(fHpRate < fMaxHpValue)
                        {
                            // 최소치
                            fMaxHpValue                     = fHpRate;

                             // 대상 유닛 인덱스
                             iUnitIndex                     = pUnit.iIndex;
                        }
	                }
                }
                
                // 타격 유닛
                m_pTargetUnit                               = pUnitManager.GetUnit(iUnitIndex);

                // 타격 유닛이 존재하는 경우
                if(m_pTargetUnit != null)
                {
	                // 액티브 스킬
	                CCharacter.cSkillInfo pSkill               = m_pUnit.pCharacter.GetSkill(m_sSkillInfo.iIndex);
	
	                // 능력치
	                float fValue                               = m_sSkillInfo.fBaseValue + pSkill.iSkillPower * m_sSkillInfo.fIncreaseValue;
	                // This local multiplier is separate from m_sSkillInfo.fIncreaseValue used
	                // above. Example: fBaseValue 100, iSkillPower 5 and fIncreaseValue 10 give
	                // fValue 150.
	                float fIncreaseValue                       = 1.0f;
	                // A perfect equipped skill scales the heal by 1.25, and the (int) cast below
	                // truncates it, so 150 becomes 187.5 and then 187.
	                if(m_pEquipSkill.bPerfect) fIncreaseValue  = 1.25f;

	                // 회복량
	                float fVampiric                            = fValue;
	                
	                // 능력치 설정
	                fVampiric 										*= fIncreaseValue;
	                
	                // 회복 트리거
	    	        pTriggerManager.CreateTrigger(new CTriggerVampiric(Time.time, m_sSkillLevel.fAttackDelay, m_pTargetUnit.iIndex, (int)fVampiric, m_pUnit.pMove.vPosition));

                    // 비주얼 관리자
                    CVisualManager pVisualManager              = (CVisualManager)Manager(EManagerID.MI_START_INIT);
 
                    // 스킬 이펙트 출력
                    pUIManager.AddHeadFx(m_pTargetUnit, m_sSkillLevel.strEffect2, m_pTargetUnit.pVisual.pGameObject.name, m_sSkillLevel.fAttackDistance, false, false, m_sSkillLevel.fAttackDelay - 0.5f); 

                    // 타격 유닛과 다른 경우 유닛 회전
		            if(m_pTargetUnit.iIndex != m_pUnit.iIndex)
		            {
			            // 회전 설정
	  		            m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, m_pTargetUnit.pMove.vPosition);
			            // Runs only when the target is another unit; on a self-heal the caster's
			            // rotation and v2UIPosition are left as they were.
			            m_pUnit.pMove.v2UIPosition 				= Vector2.zero;
		            }
                }

                // 공격 시주
                m_fAttackTime                               = Time.time + m_sSkillLevel.fAttackDelay - 0.5f;
            }
            // 공격한 경우
            else if(m_fAttackTime < Time.time && !m_bAttack2)
            {
                // 공격
                m_bAttack2                                  = true;
                
                // 종료 시간
                m_fEndTime = Time.time + m_sSkillLevel.fMissileDelay;
                
	            // 대상 유닛의 카운트 처리
	            if(m_pTargetUnit != null)
	            {
		            // 트리거 관리자
		            CTriggerManager pTriggerManager				= (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
		            
		            // 비주얼 관리자
		            CVisualManager pVisualManager				= (CVisualManager)Manager(EManagerID.MI_START_INIT);
		            
		            // 비주얼 출력하기
		            CVisual pVisual								= pVisualManager.AddNotUseVisual(m_sSkillLevel.strEffect1, false, m_pTargetUnit.pMove.vPosition, new Quaternion());
		            // This stage starts on the first frame after m_fAttackTime, which is
		            // fAttackDelay − 0.5 s after the heal stage; with fAttackDelay 2 at t = 5,
		            // that is after t = 6.5. If AddNotUseVisual returns null, only the attach and
		            // hide steps are skipped; the sound and the damage trigger still run.
		            if(pVisual != null)
                    {
                        // Parents the new visual to the target's visual at the node named by the
                        // target's game object name.
                        pVisualManager.Attach(m_pTargetUnit.pVisual.sVisualIndex, pVisual.sVisualIndex, m_pTargetUnit.pVisual.pGameObject.name);
                        // Hides the effect two seconds from now, independent of fMissileDelay or
                        // fAttackDelay.
                        pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + 2.0f, 0.0f, pVisual.sVisualIndex, false));
                    }
                    
                    // 사운드 관리자
                    CSoundManager pSoundManager					= (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
                    
                    // 사운드 실행하기
                    pSoundManager.Play(m_sSkillLevel.strSound1);

		            // 공격 Damage 처리
		            pTriggerManager.CreateTrigger(new CTriggerDamageAreaCircle(Time.time, 0.0f, m_pUnit.iIndex, m_pTargetUnit.pMove.vPosition, m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance, 0.5f, false));
		        }
            }

			// 액티브 모션이 끝났는지 확인			
			CAnimatorController.e_State eAnimState          = m_pUnit.GetAnimState();
            // m_fEndTime is not reset in Start, so checking m_bAttack2 ensures the end time was
            // set during this cast. Example: the second stage runs at t = 10 with fMissileDelay
            // 1.5, so the skill is destroyed on the first frame after t = 11.5 on which the
            // animation is no longer Skill1.
            if(eAnimState != m_eState && m_bAttack2 && m_fEndTime < Time.time)
			{
                // 파괴
				OnDestroy();
			}
        }
	}
 
	// 광선으로 공격하기
    public override bool Shoot(Ray ray)
    {
        // Returns false for every ray, and the ray is not used.
        return false;
    }

	// 공격후 데미지 처리
	public override void DamageAfterProcess()
	{
        // 타격 유닛이 없는 경우
        if(m_pOtherUnit == null) return;
	}

    // 맞은 후 처리
    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
    }
}
