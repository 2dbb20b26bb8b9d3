/*
 * Decides and spawns item drops when a unit is defeated, and tracks the live drop-item objects.
 * SetDropItem asks the item control for random drops, rewrites them for special maps and cards,
 * then either spawns a pit monster through the unit manager or passes each drop to CreateDropItem.
 * CreateDropItem does not build the item itself but schedules a trigger in the trigger manager.
 * Drop objects join and leave the tracked list through AddDropItem and RemoveDropItem, and
 * OnDestroy destroys whatever is still listed. Init should run before any drop, since the trigger
 * is handed the ModelPlayer object it looked up.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class CItemManager : CManager
{
    private List<CDropItem> m_lstDropItem = null;
    private GameObject m_goModelPlayer = null;

    public CItemManager(EManagerID eManagerID, float fUpdateTime)
        : base(eManagerID, fUpdateTime)
    {
        m_lstDropItem = new List<CDropItem>();
    }

    public override void OnDestroy()
    {
        ClearAllDropItem();

        m_lstDropItem = null;
    }

    void ClearAllDropItem()
    {
        for (int i = 0; i < m_lstDropItem.Count; i++)
        {
            // Each item is destroyed and its slot nulled before the list itself is emptied.
            m_lstDropItem[i].OnDestroy();
            m_lstDropItem[i] = null;
        }

        m_lstDropItem.Clear();
    }

    public override void Init()
    {
        // Stays null if no object named ModelPlayer exists, and that null is then passed into
        // every drop trigger.
        m_goModelPlayer = GameObject.Find("ModelPlayer");
    }

    public override IEnumerator LoadFromFile()
    {
        yield return null;

        // 게임 스타트 것들과 리소스 로드가 되었으면 여기서 모든 매니져의 로드가 끝났음을 알린다.
        CGameMain pGameMain = (CGameMain)Manager(CManager.EManagerID.MI_GAME_MAIN);
        // Waits one frame, then reports to the game main manager that this manager's loading is
        // finished.
        pGameMain.AddManagerLoadComplete();
    }

    public override void Update()
    {
        if (CSingleton<CState>.Instance.EventState == CSingleton<CState>.Instance.NextEventState)
        {
        }
    }

    // 드롭시킨다.
    public void SetDropItem(CUnit pOther, CUnit pAttack, stDropItem.e_DropCondition eCondition, int iGold = 0, bool bRandCount = false)
    {
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        // Drops are rolled from the defeated unit's card index, grade and the drop condition.
        List<stDropItem> lstItem = pItemControl.GetRandDropItems(pOther.sCardInfo.iIndex, (byte)pOther.sCardInfo.eGrade, eCondition);

        CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);

        for (int i = 0; i < lstItem.Count; i++)
        {
            // 드롭 타입이 없으면 드롭시키지 않음
            if (lstItem[i].eType == stDropItem.e_ItemType.none)
                continue;

            // 돌이야?
            if (pMapManager.sMapInfo.iIndex == 100)
            {
                // 돌이면 강화석
                lstItem[i] = pItemControl.GetTypeItem(stDropItem.e_ItemType.upgrade);
            }

            // 보상 상자야?!
            if (pOther.sCardInfo.iIndex == 200002)
            {
                // Card 200002 always yields ruby. Gold is set to 50 on normal maps and 80 on hard
                // maps, and any other map type keeps the iGold passed in.
                lstItem[i] = pItemControl.GetTypeItem(stDropItem.e_ItemType.ruby);

                // 보상 골드를 하드냐 노말이냐에 따라서 값을 설정한다.
                if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.normal)
                {
                    iGold = 50;
                }
                else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.hard)
                {
                    iGold = 80;
                }

                // 상자 골드 증가 버프..
                bool bBoxBuff = pAdvanceControl.CheckTypeBuff(stTeamBuff.e_TypeBuff.boxrubyup, pAttack.pUser.pUserInfo);
                if (bBoxBuff == true)
                {
                    // 추가되는 어드밴스 값만큼 루비가 증가한다.
                    int iAddMoney = (int)CDefine.ToHalfAdjust((double)pAdvanceControl.GetBuffValueTeam(stTeamBuff.e_TypeBuff.boxrubyup, pAttack.iCharacterIndex, pAttack.pUser.pUserInfo), 0);
                    // With the box buff active, the team buff value is rounded to a whole number
                    // and added, for example 80 plus a 12.6 buff gives 93.
                    iGold += iAddMoney;
                }
            }

            // 타입이 피트면 똥구덩이를 생성시킨다. 루비 더미만 따로 처리한다...
            if (lstItem[i].eType == stDropItem.e_ItemType.pit)
            {
                CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                // A pit drop spawns monster 200003 at the defeated unit's world position, reusing
                // its regen index, instead of creating an item.
                pUnitManager.CreateMonster(0, 0, 200003, pOther.pMonsterInfo.strRegenIndex, pOther.pVisual.pTransform.position, 0, string.Empty);
            }
            else
            {
                // 드랍 위치를 설정한다.
                Vector3 v3localPosition = pOther.pVisual.pTransform.localPosition;

                // 루비 더미는 골드를 여러개 처리 한다.
                if (pOther.sCardInfo.iIndex == 1)
                {
                    // The int overload excludes its maximum, so this yields 3 or 4 piles, and four
                    // offsets are prepared, one per side.
                    int iGoldDmag = UnityEngine.Random.Range(3, 5);
                    List<Vector3> v3localPos = new List<Vector3>();
                    v3localPos.Add(new Vector3(UnityEngine.Random.Range(0.1f, 0.3f), 0.0f, 0.0f));
                    v3localPos.Add(new Vector3(0.0f, 0.0f, UnityEngine.Random.Range(0.1f, 0.3f)));
                    v3localPos.Add(new Vector3(-UnityEngine.Random.Range(0.1f, 0.3f), 0.0f, 0.0f));
                    v3localPos.Add(new Vector3(0.0f, 0.0f, -UnityEngine.Random.Range(0.1f, 0.3f)));

                    // Example: stage gold 1200, 4 piles and HP 3.0 give 1200 / 12 = 100, then 400.
                    // A buff value of 2 makes it 800.
                    iGold = pMapManager.sMapInfo.iStageGold / (int)(iGoldDmag * pOther.sCardInfo.fHP);
                    iGold *= 4;

                    // 골드 증가 버프라면 골드를 곱해준다.
                    bool bGoldBuff = pAdvanceControl.CheckTypeBuff(stTeamBuff.e_TypeBuff.goblingoldup, pAttack.pUser.pUserInfo);
                    if (bGoldBuff == true)
                    {
                        int iMagnification = (int)CDefine.ToHalfAdjust((double)pAdvanceControl.GetBuffValue(stTeamBuff.e_TypeBuff.goblingoldup, pAttack.pUser.pUserInfo), 0);
                        iGold *= iMagnification;
                    }

                    for (int j = 0; j < iGoldDmag; j++)
                    {
                        // Each pile's amount is drawn from 3 below to 2 above the previous pile's
                        // amount, so successive piles drift from the base value.
                        iGold = UnityEngine.Random.Range(iGold - 3, iGold + 3);
                        // Piles are staggered 0.1 seconds apart.
                        CreateDropItem(j * 0.1f, pOther.iIndex, v3localPos[j], pAttack.pVisual.pTransform.position, lstItem[i], iGold);
                    }
                }
                else
                {
                    Vector3 v3DropPos = v3localPosition;
                    // The first drop lands on the unit itself, and later drops scatter within one
                    // unit on x and z.
                    if (i > 0)
                    {
                        v3DropPos.x = UnityEngine.Random.Range(v3localPosition.x - 1, v3localPosition.x + 1);
                        v3DropPos.z = UnityEngine.Random.Range(v3localPosition.z - 1, v3localPosition.z + 1);
                    }
                    CreateDropItem(0, 0, v3DropPos, pAttack.pVisual.pTransform.position, lstItem[i], iGold);
                }
            }
        }
    }

    public void CreateDropItem(float fDelay, int iMonsterIndex, Vector3 v3localPosition, Vector3 v3MovePosition, stDropItem sDropItem, int iGold = 0)
    {
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        // The trigger fires at the current time plus fDelay.
        pTriggerManager.CreateTrigger(new CTriggerCreateDropItem(Time.time + fDelay, 0.0f, iMonsterIndex, v3localPosition, v3MovePosition, sDropItem, iGold,
                                                                 m_goModelPlayer));
    }

    public void ClearDropItem()
    {
        for (int i = 0; i < m_lstDropItem.Count; i++)
        {
            // Unlike ClearAllDropItem, items stay in the list and are not destroyed.
            m_lstDropItem[i].Clear();
        }
    }

    public void AddDropItem(CDropItem pDropItem)
    {
        m_lstDropItem.Add(pDropItem);
    }

    public void RemoveDropItem(CDropItem pDropItem)
    {
        m_lstDropItem.Remove(pDropItem);
    }

    public List<CDropItem> GetDropItem()
    {
        // Returns the live list itself, so changes made by callers affect this manager's tracking.
        return m_lstDropItem;
    }
}
