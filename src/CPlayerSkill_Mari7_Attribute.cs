using UnityEngine;

/// <summary>
/// Timed self buff that adds fAttackAddDamage to critical rate and fEffectScale to critical damage.
/// Both are removed in OnDestroy. Critical damage reuses the fEffectScale field as its value. The
/// buff icon slot used here is 3.
/// </summary>
public class CPlayerSkill_Mari7_Attribute : CPlayerSkill
{
	//-------------------------------------------------------------------------------------------------------
	// Declaration
	//-------------------------------------------------------------------------------------------------------

	// 종료 시간
	private float										m_fEndTime;

	//-------------------------------------------------------------------------------------------------------
	// Constructor
	//-------------------------------------------------------------------------------------------------------

	// 생성자
	public CPlayerSkill_Mari7_Attribute()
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

        // 스킬 이펙트 출력
        pUIManager.AddHeadFx(m_pUnit, m_sSkillLevel.strEffect1, "", 1.0f, true, false, m_sSkillLevel.fAttackDelay);

        // 치명타 증가
        m_pUnit.pPlayerInfo.fCritical                           += m_sSkillLevel.fAttackAddDamage;
        // 치명타 Damage 증폭
        m_pUnit.pPlayerInfo.fCriticalDamage                     += m_sSkillLevel.fEffectScale;
        
        // 종료 시간
        m_fEndTime = Time.time + m_sSkillLevel.fAttackDelay;

        // 버프 매니져에 추가
        pUIManager.AddBuffUnit(m_pUnit, 3, m_fEndTime);
	}

	// 파괴, 스킬이 삭제되어졌을때
	public override void OnDestroy()
	{        
        // 유닛 관리자
        CUnitManager pUnitManager								= (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        // 치명타 원위치
        m_pUnit.pPlayerInfo.fCritical -= m_sSkillLevel.fAttackAddDamage;
        // 치명타 Damage 원위치
        m_pUnit.pPlayerInfo.fCriticalDamage -= m_sSkillLevel.fEffectScale;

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
