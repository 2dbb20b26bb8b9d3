/*
 * Stops, through the map manager, each wave whose index is listed in the skill data, then ends on
 * the first Update.
 */
using UnityEngine;

public class CMonsterSkillWaveStop : CMonsterSkill
{
    public CMonsterSkillWaveStop()
    {
    }

    /////////////////////////////////////////////////////////////////////////////////////////
    

    //	외부로부터의 입력을 받기 전	한번 초기화
    public override void Start()
    {
        CMapManager pMap = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);

        // An empty wave list stops nothing, and the skill still ends normally.
        foreach (int iOut in m_sMonsterSkill.lstWaveIndex)
        {
            pMap.WaveStop(iOut);
        }
    }

    //	매 프레임마다 업데이트
    public override void Update()
    {
        OnDestroy();
    }
}
