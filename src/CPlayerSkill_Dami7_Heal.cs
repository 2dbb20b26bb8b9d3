/*
 * Heals every living member of team 0 at once in Start. Each member gets an HP-recovery trigger
 * worth a percentage of its own max HP, a floating +N HP text, and two attached effect visuals
 * hidden after two seconds, and the sound is played once per member. Start then sets the end time
 * fAttackDelay ahead and adds buff icon 2 only on the caster. Update calls OnDestroy after that
 * time, and OnDestroy only runs the common cleanup, since no stat was changed.
 */
using UnityEngine;

public class CPlayerSkill_Dami7_Heal : CPlayerSkill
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
	public CPlayerSkill_Dami7_Heal()
	{

	}
 
	//-------------------------------------------------------------------------------------------------------
	// Override From Class
	//-------------------------------------------------------------------------------------------------------

	// 시작
	public override void Start()
	{
        // 비주얼 관리자
        CVisualManager pVisualManager							= (CVisualManager)Manager(EManagerID.MI_START_INIT);
        
        // 사운드 관리자
        CSoundManager pSoundManager								= (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
        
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

				// 회복량
                int iHeal                                       = (int)(pUnit.pUnitInfo.fMaxHP * m_sSkillLevel.fAttackAddDamage * 0.01f);

		        // HP 회복 트리거
				pTriggerManager.CreateTrigger(new CTriggerRecoverHp(Time.time, m_sSkillLevel.fAttackDelay, pUnit.iIndex, iHeal));
				
				// The amount is fAttackAddDamage percent of max HP, truncated: max HP 2000 at 15
				// gives 300, shown as +300 HP; max HP 1234 at 15 gives 185.1, so 185.
				string strDamage = "+" + iHeal + " HP";
				// UI 관리자
				pUIManager.AddText2DUI("Prefabs/UI/txt_object", pUnit, CUIManager.cGameText.e_Type.text, strDamage, false);
				
                // 비주얼 출력하기
                CVisual pVisual                                 = pVisualManager.AddNotUseVisual(m_sSkillLevel.strEffect1, false, pUnit.pMove.vPosition, new Quaternion());
                // A null visual skips only its own attach and hide steps; the second visual, the
                // sound and the other members are still handled.
                if(pVisual != null)
                {
                    // Parents the effect to the member's visual at the node named by its game
                    // object name.
                    pVisualManager.Attach(pUnit.pVisual.sVisualIndex, pVisual.sVisualIndex, pUnit.pVisual.pGameObject.name);
                    // Hides the effect two seconds from now, even when fAttackDelay is longer.
                    pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + 2.0f, 0.0f, pVisual.sVisualIndex, false));
                }
                
                // 비주얼 출력하기
                pVisual                                         = pVisualManager.AddNotUseVisual(m_sSkillLevel.strEffect2, false, pUnit.pMove.vPosition, new Quaternion());
                // The second effect reuses pVisual and gets the same attach and two-second hide.
                if(pVisual != null)
                {
                    pVisualManager.Attach(pUnit.pVisual.sVisualIndex, pVisual.sVisualIndex, pUnit.pVisual.pGameObject.name);
                    pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + 2.0f, 0.0f, pVisual.sVisualIndex, false));
                }
                
                // 사운드 실행하기
                pSoundManager.Play(m_sSkillLevel.strSound1);
	        }
        }

        // 종료 시간
        m_fEndTime = Time.time + m_sSkillLevel.fAttackDelay;

        // 버프 매니져에 추가
        pUIManager.AddBuffUnit(m_pUnit, 2, m_fEndTime);
	}

	// 파괴, 스킬이 삭제되어졌을때
	public override void OnDestroy()
	{    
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
