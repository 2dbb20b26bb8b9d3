using UnityEngine;
using UnityEngine.AI;

public class CDropItem : MonoBehaviour
{
    //이동 경로.
    private float fDistance = 0f;

    private float fWaitTime = 0.5f;

    private float fActiveTime = 0f;

    private float fAccel = 0f;

    public bool bTriggerEnter = false;

    public bool bMoveObject = false;

    private bool bActiveVisual = false;

    public Vector3 v3MovePosition = Vector3.zero;

    //드랍 된 시간.
    public float fTime = 0f;

    public float fFeverTime = 0f;

    public float fRecoverTime = 0f;

    public int iRecoverHp = 0;

    public int iDropGold = 0;

    public int iItemIndex = 0;

    public float fTimeDelay = 0f;

    public int iUserIndex = 0;

    public int iRandCount = 0;

    public bool bActive = false;


    private Ray rayPoint = new Ray();

    public stDropItem.e_ItemSection eSection = stDropItem.e_ItemSection.normal;

    public stDropItem.e_ItemType eItemType = stDropItem.e_ItemType.gold;

    private CVisual m_pVisual = null;

    private CVisual m_pObjectShadowVisual = null;

    public CVisual pVisual
    {
        get { return m_pVisual; }
        set { m_pVisual = value; }
    }
    public CVisual pObjectShadowVisual
    {
        get { return m_pObjectShadowVisual; }
        set { m_pObjectShadowVisual = value; }
    }

    public void OnDestroy()
    {
    }
    public void Update()
    {
        this.UpdateActive();
        this.UpdateMovePosition();
    }

    void UpdateActive()
    {
        if (false == this.bActive)
        {
            return;
        }

        if (true == this.bTriggerEnter)
        {
            // After pickup, fTime holds the pickup moment, so this is false in that same frame
            // (difference 0) and true from the next frame on; the visuals are released one frame
            // after collection.
            if ((Time.time - this.fTime) > (0f))
            {
                this.bActive = false;

                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                pVisualManager.SetUseVisual(pVisual.sVisualIndex, false);
                pVisualManager.SetUseVisual(pObjectShadowVisual.sVisualIndex, false);
            }
        }
        else
        {
            // Uncollected pickups live 11 s from fTime. On map index 100 both this and the blink
            // branch return early, so there the pickup never blinks or expires by time.
            if((Time.time - this.fTime) > (11f))
            {
                //예외 처리 : 소탕에서는 이하 로직을 작동시키지 않음.
                CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
                if (pMapManager.sMapInfo.iIndex == 100)
                {
                    return;
                }
                //11초가 넘었을 경우...

                this.bActive = false;
                
                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                pVisualManager.SetUseVisual(pVisual.sVisualIndex, false);
                pVisualManager.SetUseVisual(pObjectShadowVisual.sVisualIndex, false);
            }
            else if ((Time.time - this.fTime) > (6f - 3f))
            {
                //예외 처리 : 소탕에서는 이하 로직을 작동시키지 않음.
                CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
                if (pMapManager.sMapInfo.iIndex == 100)
                {
                    return;
                }
                this.fActiveTime += Time.deltaTime;
                // fAccel grows per frame, not per second, so blink speed depends on frame rate. At
                // 60 fps the 0.1 s hidden wait reaches 0 after about 34 frames (0.57 s), and the
                // 0.5 s shown wait after about 167 frames (2.8 s); from then on the renderer flips
                // every frame.
                this.fAccel += (0.003f);

                float fTemp = (0.1f - this.fAccel);
                float fTemp2 = (0.5f - this.fAccel);

                // Clamped at 0 so a large fAccel never gives a negative wait; a zero wait means a
                // toggle every frame.
                if (fTemp < 0f)
                {
                    fTemp = 0f;
                }
                if (fTemp2 < 0f)
                {
                    fTemp2 = 0f;
                }

                // The wait length depends on the current state: the shorter fTemp while
                // bActiveVisual is false, the longer fTemp2 while it is true.
                if ((this.fActiveTime < fTemp) && (false == this.bActiveVisual))
                {
                    return;
                }
                if ((this.fActiveTime < fTemp2) && (true == this.bActiveVisual))
                {
                    return;
                }

                // The timer restarts on each toggle, so each wait is measured from the last flip.
                this.fActiveTime = 0f;

                this.bActiveVisual = ((false == this.bActiveVisual) ? true : false);

                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                // Only the main visual blinks; the shadow visual stays as it is until it is
                // released.
                pVisualManager.RendererEnable(pVisual.sVisualIndex, this.bActiveVisual, false);
            }
        }
    }
    void UpdateMovePosition()
    {
        // The shadow follows the main visual every frame, even once bActive or bMoveObject is
        // false.
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        if ((null != pObjectShadowVisual) && (null != pVisual))
        {
            pUIManager.UpdatePositionToShadow(pObjectShadowVisual, pVisual);
        }

        if (false == this.bActive)
        {
            return;
        }
        
        if (false == this.bMoveObject)
        {
            return;
        }

        // Moves 5 units per second along the launch ray; at 60 fps that is about 0.083 per frame,
        // about 2 units over the 0.4 s flight.
        this.fDistance += ((5f) * Time.deltaTime);
        Vector3 pPoint = this.rayPoint.GetPoint(this.fDistance);
        // For the first 0.2 s the pickup rises 6 units per second (0.1 per frame at 60 fps); after
        // that it sinks at the same rate but never below the sampled NavMesh height, which gives
        // the arc.
        if ((Time.time - this.fTime) > (0.2))
        {
            //조금 지나면 떨어지기 시작.
            Vector3 v3Temp = this.transform.position;
            pPoint.y = v3Temp.y - ((6f) * Time.deltaTime);
            // The sample result goes into the shared CDefine.pNavMeshHit, so it has to be read
            // right after each SamplePosition call, before anything else samples.
            if (NavMesh.SamplePosition(pPoint, out CDefine.pNavMeshHit, 100f, NavMesh.AllAreas) == true)
            {
                if (pPoint.y < CDefine.pNavMeshHit.position.y)
                {
                    Vector3 v3Hit = CDefine.pNavMeshHit.position;
                    pPoint.y = v3Hit.y;
                }
            }
        }
        else
        {
            Vector3 v3Temp = this.transform.position;
            pPoint.y = v3Temp.y + ((6f) * Time.deltaTime);
        }

        // Horizontal position snaps to the nearest NavMesh point within 100 units, which keeps the
        // pickup on walkable ground. If nothing is found, movement stops where it is.
        if (NavMesh.SamplePosition(pPoint, out CDefine.pNavMeshHit, 100f, NavMesh.AllAreas) == true)
        {
            Vector3 v3Hit = CDefine.pNavMeshHit.position;
            pPoint.x = v3Hit.x;
            pPoint.z = CDefine.pNavMeshHit.position.z;
            this.transform.position = pPoint;
        }
        else
        {
            this.bMoveObject = false;
        }

        // Flight ends 0.4 s after launch whatever the distance covered.
        if ((Time.time - this.fTime) > (0.4))
        {
            //지정 드랍 +0.2초.
            this.bMoveObject = false;
        }
    }
    
    void OnTriggerEnter(Collider other)
    {
        if (null == other)
        {
            return;
        }
        
        // fTime is reset by SetTargetRay and Reset, so the pickup delay is counted from the
        // launch, not from spawning; touches in the first fWaitTime (0.5 s) are ignored and are
        // not retried until a new trigger enter.
        if ((Time.time - fTime) < (fWaitTime))
        {
            //드랍되고 0.5초간은 획득 X.
            return;
        }
        // bTriggerEnter blocks a second grant when several colliders of the same unit enter.
        if (true == this.bTriggerEnter)
        {
            return;
        }

        // Pickup requires the basic collision part of a USER unit whose lUserSeq matches the local
        // user; missile hits and other players' units are ignored, so only the local character
        // collects.
        CCollisionProcess pCollisionProcess = (CCollisionProcess)other.GetComponent(typeof(CCollisionProcess));
        if(null == pCollisionProcess)
        {
            return;
        }

        if(CUnit.eCollision_Part.BASIC != pCollisionProcess.COLLISION_PART)
        {
            //피격 파트가 기본이 아니면 return.
            return;
        }

        if(null != pCollisionProcess.GetMissile())
        {
            //미사일이 충돌한 경우 return.
            return;
        }

        CUnit pUnit = pCollisionProcess.GetUnit();
        if(null == pUnit)
        {
            return;
        }

        if(CUnit.e_UnitType.user != pUnit.eUnitType)
        {
            //유저가 아니면 return.
            return;
        }
        
        if(pUnit.lUserSeq != CSingleton<CClient>.Instance.pUser.lUserSeq)
        {
            //유저 시퀀스가 다르면 return.
            return;
        }
        //지금 던전에 들어온 애가 나이고 나의 충돌체에 충돌했다면 픽업 처리.

        //트리거를 탈 경우의 액션.
        GetTriggerItem(pUnit);
    }

    /// <summary>
    /// Grants the reward for eItemType, shows effects and text, plays a sound, then marks the
    /// pickup collected and removes it from the item manager. Early returns for an unknown item
    /// index skip all of that, including bTriggerEnter, so later contacts retry the grant.
    /// </summary>
    public void GetTriggerItem(CUnit pUnit)
    {
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        if (null == pUIManager)
        {
            return;
        }

        
        string strText = string.Empty;

        stDropItem.e_ItemType eItemType = this.eItemType;
        switch (eItemType)
        {
            case stDropItem.e_ItemType.upgrade:
                {
                    //강화 설계.
                    CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                    CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
                    // On map index 100 an upgrade pickup only adds to the gather count and shows
                    // text. The HUD labels are switched off and then on again in the same call.
                    if (pMapManager.sMapInfo.iIndex == 100)
                    {
                        //소탕일때.
                        pMapManager.AddGatherCount(1, 1);
                        //강화석 획득시 노출.
                        strText = pLangControl.GetText(10000542);
                        pUIManager.pGamePlayUI.ActiveUI("txt_gold", false, false);
                        pUIManager.pGamePlayUI.ActiveUI("uilabel_hp", false, false);
                        pUIManager.pGamePlayUI.ActiveUI("txt_round_now", false, false);
                        pUIManager.pGamePlayUI.ActiveUI("txt_round_num", false, false);
                        pUIManager.pGamePlayUI.ActiveUI("time_limit1", false, false);
                        pUIManager.pGamePlayUI.ActiveUI("txt_time_limit1", false, false);
                        pUIManager.pGamePlayUI.ActiveUI("txt_gold", true, false);
                        pUIManager.pGamePlayUI.ActiveUI("uilabel_hp", true, false);
                        pUIManager.pGamePlayUI.ActiveUI("txt_round_now", true, false);
                        pUIManager.pGamePlayUI.ActiveUI("txt_round_num", true, false);
                        pUIManager.pGamePlayUI.ActiveUI("time_limit1", true, false);
                        pUIManager.pGamePlayUI.ActiveUI("txt_time_limit1", true, false);
                    }
                    else
                    {
                        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
                        stEquipInfo pEquipInfo = pItemControl.GetEquipInfo(this.iItemIndex);
                        if (pEquipInfo.iIndex == 0)
                        {
                            return;
                        }

                        // Keeps the slot part of the equip index and rebases it to the current
                        // character: character index 2 and equip index 315 give 3 * 100 + 15 =
                        // 315, and character 0 gives 115.
                        int iTemp = pEquipInfo.iIndex % 100;
                        int iEquipItemIndex = ((CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex + 1) * 100) + iTemp;
                        // The text id is offset from iItemIndex: item 101 reads text 10000046.
                        strText = "+1 " + pLangControl.GetText(this.iItemIndex - 100 + 10000045);

                        CCharacter.cItemUpgrade pItemUpgrade = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemUpgrade(CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex, iEquipItemIndex);
                        this.ResponseUpgradeEquip(iEquipItemIndex);
                    }

                    break;
                }
            case stDropItem.e_ItemType.gold:
                {
                    //골드 설계.
                    pUIManager.AddDamageFX("Prefabs/FX/obj_Coin_02", this.gameObject.transform.localPosition, 1f, 2f, false, false);
                    // With iDropGold 0 the coin effect still plays, but no gold is added and no
                    // text is shown.
                    if (0 != this.iDropGold)
                    {
                        pUnit.pUser.pUserInfo.AddHunterGold(this.iDropGold);
                        // The label counts from the previous gold to the new total, so
                        // AddHunterGold has to run first.
                        pUIManager.pGamePlayUI.AddEditUILabelTextNumber("txt_gold", 0f, 1f, (double)(pUnit.pUser.pUserInfo.GetPrevHunterGold()), (double)(pUnit.pUser.pUserInfo.GetHunterGold()), 0, "x", string.Empty);
                        strText = "+" + this.iDropGold + " GOLD";
                    }
                    break;
                }
            case stDropItem.e_ItemType.fever:
                {
                    //피버 버프 설계.
                    CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                    pTriggerManager.CreateTrigger(new CTriggerFever(Time.time, this.fFeverTime, pUnit.iIndex, 0));
                    strText = "FEVER TIME";
                    break;
                }

            case stDropItem.e_ItemType.recoverHp:
                {
                    //피힐 설계.
                    CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                    pTriggerManager.CreateTrigger(new CTriggerRecoverHp(Time.time, this.fRecoverTime, pUnit.iIndex, this.iRecoverHp));
                    strText = "+" + this.iRecoverHp + " HP";
                    break;
                }
            // Ruby reuses iDropGold as its amount.
            case stDropItem.e_ItemType.ruby:
                {
                    //루비 설계.
                    strText = "+" + this.iDropGold + " Ruby";

                    CSingleton<CClient>.Instance.pUser.pUserInfo.iCash += this.iDropGold;

                    //획득시 시간 갱신.
                    CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
                    System.DateTime sToday = CSingletonMono<CWebManager>.newInstance.GetServerTime();
                    // The server time as a 14-digit yyyyMMddHHmmss number, which fits in a long.
                    // It is stored per map type; other map types record nothing, but the save
                    // still runs.
                    long lSeconds = long.Parse(sToday.ToString("yyyyMMddHHmmss"));
                    CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);

                    if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.normal)
                    {
                        pUserInfo.lMapNormalRubyDateKey = lSeconds;
                    }
                    else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.hard)
                    {
                        pUserInfo.lMapHardRubyDateKey = lSeconds;
                    }
                    // Saved right away so the ruby grant and its date key persist.
                    CSingleton<CFileControl>.Instance.SaveFile(false, false);
                    break;
                }
            case stDropItem.e_ItemType.etc:
                {
                    CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                    CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
                    CItem.e_Type eType = pItemControl.GetItemType(this.iItemIndex);

                    switch (eType)
                    {
                        case CItem.e_Type.rune:
                            {
                                stRuneInfo pRuneInfo = pItemControl.GetRuneInfo(this.iItemIndex);
                                if (pRuneInfo.iIndex == 0)
                                {
                                    return;
                                }
                                pUnit.pUser.pUserInfo.AddGetItem(pRuneInfo.iIndex, 1);
                                if (pRuneInfo.iCodeName != 0)
                                {
                                    strText = "+1 " + pLangControl.GetText(pRuneInfo.iCodeName);
                                }
                                else
                                {
                                    strText = "+1 " + pRuneInfo.strName;
                                }
                                break;
                            }
                        case CItem.e_Type.material:
                            {
                                //재료 설계.
                                stMaterialInfo pMaterialInfo = pItemControl.GetMaterialInfo(this.iItemIndex);
                                if (pMaterialInfo.iIndex == 0)
                                {
                                    return;
                                }
                                pUnit.pUser.pUserInfo.AddGetItem(pMaterialInfo.iIndex, 1);
                                if (pMaterialInfo.iCodeName != 0)
                                {
                                    strText = "+1 " + pLangControl.GetText(pMaterialInfo.iCodeName);
                                }
                                else
                                {
                                    strText = "+1 " + pMaterialInfo.strName;
                                }
                                break;
                            }
                        case CItem.e_Type.etc:
                            {
                                //기타(etc타입의 잡템) 설계.
                                if (0 != iDropGold)
                                {
                                    stEtcInfo pEtcInfo = pItemControl.GetEtcInfo(this.iItemIndex);
                                    if (pEtcInfo.iIndex == 0)
                                    {
                                        return;
                                    }
                                    pUnit.pUser.pUserInfo.AddGetItem(pEtcInfo.iIndex, 1);
                                    if (pEtcInfo.iCodeName != 0)
                                    {
                                        strText = "+1 " + pLangControl.GetText(pEtcInfo.iCodeName);
                                    }
                                    else
                                    {
                                        strText = "+1 " + pEtcInfo.strName;
                                    }
                                }
                                break;
                            }
                    }
                    break;
                }
        }

        // The pickup effect is placed at the collecting unit, not at the pickup.
        pUIManager.AddGetItemFx("Prefabs/FX/Get_item", pUnit.pVisual.pTransform.position, 1f);
        if (false == string.IsNullOrEmpty(strText))
        {
            // Fades any text already over the unit before adding the new one, so texts do not
            // stack.
            pUIManager.FadeOutDamageUI("Prefabs/UI/txt_object", pUnit, CUIManager.cGameText.e_Type.text, 0f, 1f);
            pUIManager.AddText2DUI("Prefabs/UI/txt_object", pUnit, CUIManager.cGameText.e_Type.text, strText, false, 0f, 0f);
        }
        
        CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
        pSoundManager.Play("fx_Get_item", false);

        // Set after the grant; fTime is reused from here as the pickup time, which UpdateActive
        // uses to release the visuals on the next frame.
        this.bTriggerEnter = true;
        this.fTime = Time.time;

        CItemManager pItemManager = (CItemManager)Manager(CManager.EManagerID.MI_ITEM_MANAGER);
        pItemManager.RemoveDropItem(this);
    }

    /// <summary>
    /// Applies the upgrade to the user data, resets stat points, refreshes the local user's HP
    /// label, then saves to file.
    /// </summary>
    void ResponseUpgradeEquip(int iItemIndex)
    {
        CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemUpgrade(iItemIndex, false);
        CSingleton<CClient>.Instance.pUser.pUserInfo.ResetStatsPoint();

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);

        CUnit pUnit = pUnitManager.GetUserUnit();
        pUIManager.UpdateHPBarLabel(pUnit, 0f);

        int iUpgradeTotal = 0;
        CCharacter pCharacter = null;
        CCharacter.cItemUpgrade pItemUpgrade = null;
        for(int i = 0; i < CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter.Count; i++)
        {
            pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter[i];
            if (null == pCharacter)
            {
                continue;
            }
            for (int j = 0; j < pCharacter.lstItemUpgrade.Count; j++)
            {
                pItemUpgrade = pCharacter.lstItemUpgrade[j];
                if (null == pItemUpgrade)
                {
                    continue;
                }
                iUpgradeTotal += pItemUpgrade.sUpgrade;
            }
        }

        CSingleton<CFileControl>.Instance.SaveFile(false, false);
    }


    /// <summary>
    /// Returns null when there is no CGamePlay instance; callers cast and use the result without
    /// checking, except GetTriggerItem for the UI manager.
    /// </summary>
    CManager Manager(CManager.EManagerID eManagerID)
    {
        if (null == CSingletonMono<CGamePlay>.Instance)
        {
            return null;
        }

        return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
    }

    /// <summary>
    /// Releases both visuals, so pVisual and pObjectShadowVisual must be set before calling.
    /// </summary>
    public void Clear()
    {
        this.bActive = false;
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        pVisualManager.SetUseVisual(pVisual.sVisualIndex, false);
        pVisualManager.SetUseVisual(pObjectShadowVisual.sVisualIndex, false);
    }

    /// <summary>
    /// Clears all timing and state for reuse; bActive stays false until the caller sets it.
    /// </summary>
    public void Reset()
    {
        this.fTime = Time.time;
        this.fActiveTime = 0f;
        this.fDistance = 0f;
        this.fAccel = 0f;
        this.fTimeDelay = 0f;
        this.iUserIndex = 0;
        this.iRandCount = 0;
        this.bActive = false;
        this.bTriggerEnter = false;
        this.bMoveObject = false;
        this.bActiveVisual = false;
    }

    public void SetTargetRay()
    {
        // The ray starts at the current position and points from v3MovePosition toward it. If the
        // two positions are equal, normalized gives a zero vector and the pickup moves only
        // vertically.
        Vector3 v3Normal = (this.transform.position - this.v3MovePosition).normalized;
        rayPoint = new Ray(this.transform.position, v3Normal);
        this.bMoveObject = true;
        // Restarting fTime here restarts the flight, blink, expiry and pickup-delay clocks
        // together.
        this.fTime = Time.time;
    }
}
