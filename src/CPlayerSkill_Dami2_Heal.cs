/*
 * Heals every living member of team 0 through a staged Update. It first keeps requesting the
 * Skill2 animation until the unit reports that state. It then queues a heal trigger and a head
 * effect on each living member and sets an attack time. After that time it attaches an effect
 * visual to each member still alive, hides each one after two seconds and plays the sound once.
 * The skill destroys itself once the animation has left Skill2, the second stage has run and the
 * end time from fMissileDelay has passed. Start resets the stage flags and must run before Update.
 */
using UnityEngine;

public class CPlayerSkill_Dami2_Heal : CPlayerSkill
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
    /// Second-stage flag: set when m_fAttackTime passes, it limits the visual and sound step to one
    /// run and gates the destroy check.
    /// </summary>
    private bool										m_bAttack2;

	// 상태
	private CAnimatorController.e_State					m_eState;
    
    // 위치
    private Vector3                                     m_v3Position;

	//-------------------------------------------------------------------------------------------------------
	// Constructor
	//-------------------------------------------------------------------------------------------------------

	// 생성자
	public CPlayerSkill_Dami2_Heal()
	{
        // Stays false until Update sees the unit in the Skill2 state.
        m_bNoneBuffMotionEnd = false;
	}
 
	//-------------------------------------------------------------------------------------------------------
	// Override From Class
	//-------------------------------------------------------------------------------------------------------

	// 시작
	public override void Start()
	{
		// Clearing the stage flags lets each Start restart the sequence from the animation stage.
		m_bMotion											= false;
		m_bAttack											= false;
		m_bAttack2											= false;
		m_eState											= CAnimatorController.e_State.Skill2;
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
                // Later frames skip the animation request and run the heal stage once.
                m_bMotion 										= true;
			}
            // 모션 실행되지 않은 경우
			else
			{
                // 스킬2 애니메이션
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
                
                // 비주얼 관리자
                CVisualManager pVisualManager				= (CVisualManager)Manager(EManagerID.MI_START_INIT);
            
                // 액티브 스킬
                CCharacter.cSkillInfo pSkill               = m_pUnit.pCharacter.GetSkill(m_sSkillInfo.iIndex);

                // 능력치
                float fValue                               = m_sSkillInfo.fBaseValue + pSkill.iSkillPower * m_sSkillInfo.fIncreaseValue;
                // The grade bonus is fValue × (btGrade × fGradeValue). With fValue 130, grade 3
                // and fGradeValue 0.1 that is 39; grade 0 adds nothing.
                float fAuraValue                           = fValue * (pSkill.btGrade * m_sSkillInfo.fGradeValue);
                // This local multiplier is separate from m_sSkillInfo.fIncreaseValue; it becomes
                // 1.25 for a perfect equipped skill.
                float fIncreaseValue                       = 1.0f;
                if(m_pEquipSkill.bPerfect) fIncreaseValue  = 1.25f;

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
                        // 회복량
                        float fTotalValue                           = fValue + fAuraValue;
                        // Every living member gets the same amount: (130 + 39) × 1.25 = 211.25,
                        // truncated to 211 by the cast below.
                        fTotalValue                                 *= fIncreaseValue;
	                    // The trigger starts now, runs for fAttackDelay and takes the caster's
	                    // position. The head effect below ends 0.5 s earlier, when the second
	                    // stage may begin.
	                    pTriggerManager.CreateTrigger(new CTriggerVampiric(Time.time, m_sSkillLevel.fAttackDelay, pUnit.iIndex, (int)fTotalValue, m_pUnit.pMove.vPosition));

                        // 스킬 이펙트 출력
                        pUIManager.AddHeadFx(pUnit, m_sSkillLevel.strEffect2, pUnit.pVisual.pGameObject.name, m_sSkillLevel.fAttackDistance, false, false, m_sSkillLevel.fAttackDelay - 0.5f);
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
                
	            // 트리거 관리자
	            CTriggerManager pTriggerManager				= (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
	            
	            // 비주얼 관리자
	            CVisualManager pVisualManager				= (CVisualManager)Manager(EManagerID.MI_START_INIT);
                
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
		                // 비주얼 출력하기
		                CVisual pVisual                           = pVisualManager.AddNotUseVisual(m_sSkillLevel.strEffect1, false, pUnit.pMove.vPosition, new Quaternion());
		                // Team membership is read again here, so a member that died between stages
		                // gets no visual. A null visual only skips the attach and hide steps; the
		                // single sound below still plays.
		                if(pVisual != null)
                        {
                            // Parents the visual to the member's own visual at the node named by
                            // its game object name.
                            pVisualManager.Attach(pUnit.pVisual.sVisualIndex, pVisual.sVisualIndex, pUnit.pVisual.pGameObject.name);
                            // Hides the visual two seconds from now, independent of fMissileDelay.
                            pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + 2.0f, 0.0f, pVisual.sVisualIndex, false));
                        }
	                }
                }
                
                // 사운드 관리자
                CSoundManager pSoundManager					= (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
                
                // 사운드 실행하기
                pSoundManager.Play(m_sSkillLevel.strSound1);
            }

			// 액티브 모션이 끝났는지 확인			
            CAnimatorController.e_State eAnimState          = m_pUnit.GetAnimState();
            // m_fEndTime is not reset in Start, so m_bAttack2 ensures it was set in this cast.
            // With the second stage at t = 8 and fMissileDelay 1, destruction happens on the first
            // frame after t = 9 on which the animation is not Skill2.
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
