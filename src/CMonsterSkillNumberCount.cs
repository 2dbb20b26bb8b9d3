/*
 * Shows a countdown above a monster. Start parses strValue as the starting number and records the
 * time. Each Update subtracts the whole seconds elapsed, shows a new 3D number only when that
 * value changes, and ends the skill at zero.
 */
using UnityEngine;

public class CMonsterSkillNumberCount : CMonsterSkill
{
    float m_fStartTime;

    int m_iTotalBoomCount = -1;
    int m_iBoomCount = -1;
    public CMonsterSkillNumberCount()
    {
        
    }
    

    public override void Start()
    {
        m_fStartTime = Time.time;

        m_iTotalBoomCount = int.Parse(sMonsterSkill.strValue);
    }

    public override void Update()
    {
        Vector3 vPosition = m_pUnit.pMove.vPosition;
        vPosition.y = vPosition.y + 1.0f;

        // For example, a start of 3 shows 3, then 2 after one second, 1 after two, and 0 after
        // three, when OnDestroy runs.
        int iBoomCount = m_iTotalBoomCount - Mathf.FloorToInt(Time.time - m_fStartTime);
        if (m_iBoomCount != iBoomCount)
        {
            m_iBoomCount = iBoomCount;
            // 숫자 뿌리기
            CUIManager kUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
            kUIManager.Count3DText("Prefabs/UI/UISprite_txt_set_number", m_pUnit, iBoomCount.ToString());
        }

        // 0이 되면 끝.
        if (iBoomCount == 0)
        {
            OnDestroy();
        }
    }
}
