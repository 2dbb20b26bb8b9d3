/*
 * Moves the monster to the next skill page, or to the page number given in strValue. If the card
 * control has no skill set for that page, it wraps to page 0. It then recreates passive skills for
 * the new page.
 */
using UnityEngine;

public class CMonsterSkillNextPage : CMonsterSkill
{
    public CMonsterSkillNextPage()
    {
    }

    /////////////////////////////////////////////////////////////////////////////////////////
    

    //	외부로부터의 입력을 받기 전	한번 초기화
    public override void Start()
    {
        // Any value other than "next" goes to int.Parse, which throws on non-numeric text.
        if ( sMonsterSkill.strValue == "next" ) 
            m_pUnit.pMonsterInfo.iDoSkillPage++;
		else
			m_pUnit.pMonsterInfo.iDoSkillPage = int.Parse ( sMonsterSkill.strValue );

        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        // An iIndex of 0 means no skill set for that page. For example, if "next" moves to page 3
        // and page 3 has no entry, the page resets to 0.
        if (pCardControl.GetMonsterSkillSet(m_pUnit.sCardInfo.iSkillSet, m_pUnit.pMonsterInfo.iDoSkillPage).iIndex == 0)
        {
            m_pUnit.pMonsterInfo.iDoSkillPage = 0;
        }

        //	패시비티 스킬도 어르션나니까, 다음 페이지마다 체크
        CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
        pAIManager.CreateMonsterPassiveSkill(m_pUnit);
    }

    //	매 프레임마다 업데이트
    public override void Update()
    {
        OnDestroy();
    }
}
