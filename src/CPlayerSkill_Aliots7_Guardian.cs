using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Team buff that gives each living ally either last-hit protection or extra damage reduction for
/// fAttackDelay seconds. An fAttackAddDamage value of exactly 1.0 selects the last-hit mode, and
/// any other value is added to fDamageReduce.
/// </summary>
public class CPlayerSkill_Aliots7_Guardian : CPlayerSkill
{
	//-------------------------------------------------------------------------------------------------------
	// Declaration
	//-------------------------------------------------------------------------------------------------------

	// 종료 시간
	private float										m_fEndTime;

	// 데미지 감소가 적용된 유닛
	private List<CUnit>									m_listReducedUnit = new List<CUnit>();

	//-------------------------------------------------------------------------------------------------------
	// Constructor
	//-------------------------------------------------------------------------------------------------------

	// 생성자
	public CPlayerSkill_Aliots7_Guardian()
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
                pUIManager.AddHeadFx(pUnit, sSkillLevel.strEffect1, "Bip01", m_sSkillLevel.fEffectScale, false, true, m_sSkillLevel.fAttackDelay);

	            // 마지막 데미지 방어 설정
	            if(m_sSkillLevel.fAttackAddDamage == 1.0f)
                {
                    // This is the time at which the protection expires.
                    float fSum                                  = Time.time + m_sSkillLevel.fAttackDelay;
	                // The expiry only moves later, never earlier. If a longer protection is
	                // already running, this cast keeps it instead of shortening it.
	                if(pUnit.pPlayerInfo.fUnBeatableFinalShot < fSum)
	                {
	                    // The expiry is time-based, so OnDestroy has no matching undo for this
	                    // mode.
	                    pUnit.pPlayerInfo.fUnBeatableFinalShot      = fSum;
	                }
	            }
	            // 데미지 방어 설정
                else
                {
		            // 데미지 감소 변경
		            pUnit.pPlayerInfo.fDamageReduce += m_sSkillLevel.fAttackAddDamage;
		            m_listReducedUnit.Add(pUnit);
	            }
	
                // 버프 매니져에 추가
                pUIManager.AddBuffUnit(pUnit, 0, Time.time + m_sSkillLevel.fAttackDelay);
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
	        if(pUnit != null && m_listReducedUnit.Contains(pUnit))
	        {
		        // 데미지 감소 원위치
		        pUnit.pPlayerInfo.fDamageReduce -= m_sSkillLevel.fAttackAddDamage;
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
