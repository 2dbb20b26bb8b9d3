using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attack speed buff for the whole team or only the caster, depending on bTeamValue. It adds
/// fAttackAddDamage percent as a fraction, so 20 becomes +0.2. The same branch must run in
/// OnDestroy so the bonus is removed from the same units.
/// </summary>
public class CPlayerSkill_Engi7_Attribute : CPlayerSkill
{
	//-------------------------------------------------------------------------------------------------------
	// Declaration
	//-------------------------------------------------------------------------------------------------------

	// 종료 시간
	private float										m_fEndTime;

	// 버프를 받은 유닛
	private List<CUnit>									m_listBuffUnit = new List<CUnit>();

	//-------------------------------------------------------------------------------------------------------
	// Constructor
	//-------------------------------------------------------------------------------------------------------

	// 생성자
	public CPlayerSkill_Engi7_Attribute()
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
        
        // 유닛 관리자
        CUnitManager pUnitManager								= (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        // 대상이 팀 버프인 경우
        if(m_sSkillInfo.bTeamValue)
        {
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
                    // 스킬 이펙트 출력
                    pUIManager.AddHeadFx(pUnit, m_sSkillLevel.strEffect1, "", 1.0f, true, false, m_sSkillLevel.fAttackDelay);

				    // 공격 속도 변경
                    pUnit.pPlayerInfo.fAttackSpeed += m_sSkillLevel.fAttackAddDamage * 0.01f;
                    m_listBuffUnit.Add(pUnit);
                    
                    // 버프 매니져에 추가
                    pUIManager.AddBuffUnit(pUnit, 6, Time.time + m_sSkillLevel.fAttackDelay);
		        }
	        }
        }
        // 개인 버프인 경우
        else
        {
            // 스킬 이펙트 출력
            pUIManager.AddHeadFx(m_pUnit, m_sSkillLevel.strEffect1, "", 1.0f, true, false, m_sSkillLevel.fAttackDelay);

	        // 공격 속도 변경
            m_pUnit.pPlayerInfo.fAttackSpeed += m_sSkillLevel.fAttackAddDamage * 0.01f;
            
            // 버프 매니져에 추가
            pUIManager.AddBuffUnit(m_pUnit, 6, Time.time + m_sSkillLevel.fAttackDelay);
        }

        // 종료 시간
        m_fEndTime = Time.time + m_sSkillLevel.fAttackDelay;
	}

	// 파괴, 스킬이 삭제되어졌을때
	public override void OnDestroy()
	{        
        // 유닛 관리자
        CUnitManager pUnitManager								= (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        // 대상이 팀버프인경우
        if(m_sSkillInfo.bTeamValue)
        {
	        // 팀 정보
	        cTeamInfo pTeamInfo										= m_pUnit.pUser.pUserInfo.GetTeam(0);
	        
	        // 팀 유닛 확인
	        foreach(byte i in pTeamInfo.dicTeamCharacter.Keys)
	        {
	        	// 유닛 정보
	        	CUnit pUnit											= pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(i));
	        	
	        	// 유닛이 존재하는 경우
		        if(pUnit != null && m_listBuffUnit.Contains(pUnit))
		        {
		            // 공격 속도 원위치
		            pUnit.pPlayerInfo.fAttackSpeed                  -= m_sSkillLevel.fAttackAddDamage * 0.01f;
		        }
	        }
        }
        // 개인 버프인 경우
        else
        {
            // 공격 속도 원위치
            m_pUnit.pPlayerInfo.fAttackSpeed                       -= m_sSkillLevel.fAttackAddDamage * 0.01f;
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
        // This skill never fires a ray, so it always reports that no shot happened.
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
