/*
 * Gives each living member of team 0 a shield in Start by adding fAttackAddDamage percent of its
 * max HP to fShieldHpKayla; for example, 20 on 3000 max HP adds 600. It also attaches a scaled
 * effect visual that a trigger hides after fAttackDelay. Update calls OnDestroy once fAttackDelay
 * has passed. OnDestroy sets fShieldHpKayla to zero on every team unit it finds, dead or alive,
 * and then runs the common cleanup.
 */
using UnityEngine;

/// <summary>
/// Start and OnDestroy both reach units through GetTeam(0) and dicTeamCharacter, so the set of
/// units touched depends on that team's membership at each call.
/// </summary>
public class CPlayerSkill_Kayla7_Attribute : CPlayerSkill
{
	//-------------------------------------------------------------------------------------------------------
	// Declaration
	//-------------------------------------------------------------------------------------------------------

	// 종료 시간
	private float										m_fEndTime;

	//-------------------------------------------------------------------------------------------------------
	// constructor
	//-------------------------------------------------------------------------------------------------------

	// 생성자
	public CPlayerSkill_Kayla7_Attribute()
	{

	}
 
	//-------------------------------------------------------------------------------------------------------
	// Override From Class
	//-------------------------------------------------------------------------------------------------------

	// 시작
	public override void Start()
	{     
        // UI 관리자
        CUIManager pUIManager									= (CUIManager)Manager(EManagerID.MI_UI_MANAGER);

        // 트리거 관리자
        CTriggerManager pTriggerManager							= (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

        // 비주얼 관리자
        CVisualManager pVisualManager							= (CVisualManager)Manager(EManagerID.MI_START_INIT);
 
        // 유닛 관리자
        CUnitManager pUnitManager								= (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        // 팀 정보
        cTeamInfo pTeamInfo										= m_pUnit.pUser.pUserInfo.GetTeam(0);
        
        // 팀 유닛 확인
        foreach(byte i in pTeamInfo.dicTeamCharacter.Keys)
        {
        	// 유닛
        	CUnit pUnit											= pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(i));
        	
        	// 유닛이 존재하는 경우
	        if(pUnit != null && !pUnit.pUnitInfo.bDied)
	        {  		

                // 비주얼 출력하기
                CVisual pVisual                                 = pVisualManager.AddNotUseVisual(m_sSkillLevel.strEffect1, false, pUnit.pMove.vPosition, new Quaternion());
                // When AddNotUseVisual returns null, the index falls back to 0; the hide trigger
                // below is created either way.
                short sVisualIdx                                = pVisual != null ? pVisual.sVisualIndex : (short)0;
                // Attach and scale run only for a created visual.
                if(pVisual != null)
                {
                    // Parents the effect to the member's visual at the node named by its game
                    // object name.
                    pVisualManager.Attach(pUnit.pVisual.sVisualIndex, sVisualIdx, pUnit.pVisual.pGameObject.name);
                    // The effect size comes from fEffectScale of the skill level.
                    pVisualManager.SetScale(sVisualIdx, m_sSkillLevel.fEffectScale);
                }

                // 비주얼 끄기 트리거
                pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + m_sSkillLevel.fAttackDelay, 0.0f, sVisualIdx, false));
                
		        // 보호막
		        pUnit.pPlayerInfo.fShieldHpKayla += pUnit.pUnitInfo.fMaxHP * (m_sSkillLevel.fAttackAddDamage * 0.01f);
	        }
        }

        // 종료 시간
        m_fEndTime = Time.time + m_sSkillLevel.fAttackDelay;
	}

	// 파괴, 스킬이 삭제되어졌을때
	public override void OnDestroy()
	{        
        // 유닛 관리자
        CUnitManager pUnitManager								= (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        
        // 팀 정보
        cTeamInfo pTeamInfo										= m_pUnit.pUser.pUserInfo.GetTeam(0);
        
        // 팀 유닛 확인
        foreach(byte i in pTeamInfo.dicTeamCharacter.Keys)
        {
        	// 유닛 정보
        	CUnit pUnit											= pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(i));
        	
        	// 유닛이 존재하는 경우
	        if(pUnit != null)
	        {
		        
		        // 보호막복귀
                pUnit.pPlayerInfo.fShieldHpKayla                = 0.0f;
	        }
        }

        // 공통 처리
        CommonOnDestroy();    
	}

	// 갱신
	public override void Update()
	{
		// 종료 시간이 된경우
		if(m_fEndTime < Time.time)
		{
			// 파괴
			OnDestroy();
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
