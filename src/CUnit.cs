/*
 * Holds the client-side state of one combat unit, which may be a player, monster, mercenary, map
 * object, NPC or pet, and turns input requests into animator state changes. InitUnit fills stats
 * from the card table, and on infinity maps it scales them by round. InitCollision then gathers
 * the hit volumes under the visual and registers them. The action methods (Attack, AttackReady,
 * AttackShoot, Roll, DashStart, AttackReload) check the unit's info flags, input state, animator
 * state and timers before they call SetAnimState, and most of them return whether the action
 * started. Almost every animator or navigation call does nothing, or returns a zero value, while
 * no animator controller is set.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Is a plain object rather than a MonoBehaviour: its visual, movement, unit info and animator
/// controller are separate objects that other code assigns through the properties, and the managers
/// are reached through the Manager helper.
/// </summary>
public class CUnit
{
    /// <summary>
    /// Selects which info subclass the unit carries: user units are expected to hold a CPlayerInfo
    /// and all other kinds a CMonsterInfo, which is how pPlayerInfo, pMonsterInfo, sCharacterInfo
    /// and sCardInfo cast m_pUnitInfo.
    /// </summary>
    public enum e_UnitType
    {
        user = 0,
        monster,
        mercenary,
        Object,
        Npc,
        Pet
    }
    // Monster table indexes of the map objects (the boxes are the ones CItemControl keeps drop rows for).
    public enum e_ObjectIndex
    {
        pion_box = 1,
        stone = 2,
        tree = 3,
        boss_box = 8,
    }
    /// <summary>
    /// Unit identifier that other units and managers store and look up, for example as the dash
    /// target index or the attack-source index read in RollRotation.
    /// </summary>
    private int m_iIndex;
    private int m_iParentIndex;
    /// <summary>
    /// Key used by InitUnit to fetch the owning CUser from the user control when the unit is a
    /// user.
    /// </summary>
    private long m_lUserSeq;
    private int m_iCharacterIndex;
    private CUser m_pUser;
    private CUnitInfo m_pUnitInfo;
    private CCharacter m_pCharacter;
    private CAnimatorController m_pAnimatorController;
    private bool m_bIsFocused;
    private bool m_bAnimatorLoaded;
    /// <summary>
    /// Index into the visual manager that RollRotation uses to reset and set the unit's facing.
    /// </summary>
    private short m_sVisualIndex;
    private e_UnitType m_eUnitType;
    public short sText;
    private CVisual m_pVisual;
    private CMove m_pMove;
    private float m_fSpawnTime;
    private float m_fResetPassiveTime;
    /// <summary>
    /// Length of the current motion; Attack compares 40% and 60% of it with the scaled elapsed time
    /// to open the combo windows.
    /// </summary>
    public float fEndMotionTime;
    /// <summary>
    /// Time already played in the current motion; Attack multiplies it by the animator speed before
    /// comparing it with fEndMotionTime.
    /// </summary>
    public float fDoMotionTime;
    /// <summary>
    /// Set first thing in OnDestroy, so code that polls this unit can tell it is being torn down.
    /// </summary>
    public bool bDestroy;
    private bool m_bThePause = false;

    /// <summary>
    /// Per-unit fallback returned by sCharacterInfo for non-user units or while player info is
    /// missing, so callers read default fields instead of reaching through a missing object.
    /// </summary>
    private stCharacterInfo m_sEmptyCharacterInfo = new stCharacterInfo();
    /// <summary>
    /// Per-unit fallback returned by sCardInfo when no unit info or card row exists; its zero
    /// fields are why GetHeight, GetRadius and the weak-point scale check for 0 before using a card
    /// value.
    /// </summary>
    private stCardInfo m_sEmptyCardInfo = new stCardInfo();
    private short m_sNetVisualIndex;
    private bool m_bSpawnMonster;
    private CVisual m_pDangerMark;
    private CVisual m_pObjectShadowVisual;
    private CVisual m_pObjectArrowVisual;
    //3v3
    private CVisual m_pObject3v3MarkVisual;

    private CVisual m_pObjectFuryVisual;
    private CVisual m_pObjectFuryRotationVisual;
    /// <summary>
    /// Pending after-effects attached to this unit; OnDestroy empties the list.
    /// </summary>
    public List<CTriggerAfterEffect.cAfterEffect> lstAfterEffect = new List<CTriggerAfterEffect.cAfterEffect>();
    /// <summary>
    /// Filled only by InitCollision through AddCollisionProcess; every EnableCollision, lookup and
    /// skill-index setter walks this list in order.
    /// </summary>
    protected List<CCollisionProcess> m_lstCollisionProcess = new List<CCollisionProcess>();
    public CUnit()
    {
    }
    /// <summary>
    /// Flags the unit as destroyed, then releases type-specific data: monster skills for monsters
    /// and the info's own teardown for users. Mercenaries, objects and the other kinds only get the
    /// after-effect list cleared.
    /// </summary>
    public void OnDestroy()
    {
        bDestroy = true;
        if (m_eUnitType == e_UnitType.monster)
        {
            pMonsterInfo.ClearMonsterSkill();
        }
        if (m_eUnitType == e_UnitType.user)
        {
            pUnitInfo.OnDestroy();
        }
        lstAfterEffect.Clear();
    }
    public int iIndex
    {
        get { return m_iIndex; }
        set { m_iIndex = value; }
    }
    public int iParentIndex
    {
        get { return m_iParentIndex; }
        set { m_iParentIndex = value; }
    }
    public long lUserSeq
    {
        get { return m_lUserSeq; }
        set { m_lUserSeq = value; }
    }
    public int iCharacterIndex
    {
        get { return m_iCharacterIndex; }
        set { m_iCharacterIndex = value; }
    }
    public short sVisualIndex
    {
        get { return m_sVisualIndex; }
        set { m_sVisualIndex = value; }
    }
    /// <summary>
    /// Creates a fresh CMove and fills stats by unit type. Users only resolve their CUser.
    /// Monsters, mercenaries and objects copy card stats, and on infinity maps these scale with the
    /// round. NPC and pet units get only the new CMove.
    /// </summary>
    public void InitUnit(bool bCreateUser = true)
    {
        m_pMove = new CMove();
        switch (m_eUnitType)
        {
            case e_UnitType.user:
                // The control is cast without a check, so the client must have its user control
                // registered before a user unit is initialised.
                CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
                m_pUser = pUserControl.GetUser(m_lUserSeq);
                break;
            case e_UnitType.monster:
            case e_UnitType.mercenary:
            case e_UnitType.Object:
                CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
                stMapInfo stMapInfoLevel1 = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
                // On normal maps HP and attack come straight from the card. bCreateUser false
                // keeps the current HP and max HP, but attack is always refreshed.
                if (stMapInfoLevel1.eType != stMapInfo.e_Type.infinity)
                {
                    if (bCreateUser)
                        pUnitInfo.fHP = pUnitInfo.fMaxHP = sCardInfo.fHP;

                    pUnitInfo.fAttack = sCardInfo.fAttack;
                }
                else
                {
                    // With no CGamePlay instance the infinity branch leaves HP and attack
                    // untouched, because the map manager cannot be reached. Defence and speeds
                    // below are still copied.
                    if (CSingletonMono<CGamePlay>.Instance != null)
                    {
                        CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
                        // Card indexes 1 and 8 match pion_box and boss_box in e_ObjectIndex, so
                        // these boxes keep their base stats on every round.
                        if (sCardInfo.iIndex == 1 || sCardInfo.iIndex == 8)
                        {
                            if (bCreateUser)
                                pUnitInfo.fHP = pUnitInfo.fMaxHP = sCardInfo.fHP;

                            pUnitInfo.fAttack = sCardInfo.fAttack;
                        }
                        else
                        {
                            // Scales HP linearly with the round: a card with 1000 HP on round 3
                            // with an infinity HP rate of 0.1 gets 1000 + 1000 × 3 × 0.1 = 1300
                            // for both HP and max HP.
                            if (bCreateUser)
                                pUnitInfo.fHP = pUnitInfo.fMaxHP = sCardInfo.fHP + (sCardInfo.fHP * pMapManager.GetRound() * pMapManager.GetInfinityHP());

                            // Attack scales the same way with its own rate: 50 attack on round 3
                            // at a rate of 0.2 gives 50 + 50 × 3 × 0.2 = 80. This happens even
                            // when bCreateUser is false.
                            pUnitInfo.fAttack = sCardInfo.fAttack + (sCardInfo.fAttack * pMapManager.GetRound() * pMapManager.GetInfinityAttack());
                        }
                    }
                }
                // Defence and both move speeds are copied for every monster-type unit whatever the
                // map. pMonsterInfo casts m_pUnitInfo, so the info must be a CMonsterInfo here.
                pUnitInfo.fDeffence = sCardInfo.fDefence;
                pMonsterInfo.fSpeedMS = sCardInfo.fSpeedMS;
                pMonsterInfo.fRunSpeedMS = sCardInfo.fRunSpeedMS;
                break;
        }
    }
    public CUser pUser
    {
        get { return m_pUser; }
        set { m_pUser = value; }
    }
    public CUnitInfo pUnitInfo
    {
        get { return m_pUnitInfo; }
        set { m_pUnitInfo = value; }
    }
    public CCharacter pCharacter
    {
        get { return m_pCharacter; }
        set { m_pCharacter = value; }
    }
    /// <summary>
    /// Direct cast: returns null when no info is set, and throws InvalidCastException if the info
    /// is a monster info. Use it only on user units.
    /// </summary>
    public CPlayerInfo pPlayerInfo
    {
        get { return (CPlayerInfo)m_pUnitInfo; }
    }
    /// <summary>
    /// Direct cast: returns null when no info is set, and throws InvalidCastException if the info
    /// is a player info. Use it only on non-user units.
    /// </summary>
    public CMonsterInfo pMonsterInfo
    {
        get { return (CMonsterInfo)m_pUnitInfo; }
    }
    public CAnimatorController pAnimatorController
    {
        get { return m_pAnimatorController; }
        set { m_pAnimatorController = value; }
    }
    /// <summary>
    /// Returns null when no controller is assigned; otherwise the controller must really be a
    /// CAnimatorUser or the cast throws.
    /// </summary>
    public CAnimatorUser GetAnimatorUser()
    {
        return (CAnimatorUser)m_pAnimatorController;
    }
    public CAnimatorMonster GetAnimatorMonster()
    {
        return (CAnimatorMonster)m_pAnimatorController;
    }
    /// <summary>
    /// Only user units have character data; every other unit, and a user whose player info is still
    /// null, gets the shared empty instance.
    /// </summary>
    public stCharacterInfo sCharacterInfo
    {
        get
        {
            if (eUnitType == e_UnitType.user)
            {
                if (pPlayerInfo != null)
                    return pPlayerInfo.sCharacterInfo;
            }
            return m_sEmptyCharacterInfo;
        }
    }
    /// <summary>
    /// Reads the card from monster info for non-users and from player info for users. It falls back
    /// to m_sEmptyCardInfo whenever the info object or card is null, so callers never receive null.
    /// </summary>
    public stCardInfo sCardInfo
    {
        get
        {
            if (eUnitType != e_UnitType.user)
            {
                if (pMonsterInfo != null)
                    return pMonsterInfo.sCardInfo;
            }
            else
            {
                if (pPlayerInfo != null)
                {
                    if (pPlayerInfo.sCardInfo != null)
                        return pPlayerInfo.sCardInfo;
                }
            }
            return m_sEmptyCardInfo;
        }
    }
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
    public CVisual pObjectArrowVisual
    {
        get { return m_pObjectArrowVisual; }
        set { m_pObjectArrowVisual = value; }
    }
    public CVisual pObject3v3MarkVisual
    {
        get { return m_pObject3v3MarkVisual; }
        set { m_pObject3v3MarkVisual = value; }
    }

    public CVisual pObjectFuryVisual
    {
        get { return m_pObjectFuryVisual;}
        set { m_pObjectFuryVisual = value; }
    }
    public CVisual pObjectFuryRotationVisual
    {
        get { return m_pObjectFuryRotationVisual; }
        set { m_pObjectFuryRotationVisual = value; }
    }
    public CMove pMove
    {
        get { return m_pMove; }
        set { m_pMove = value; }
    }
    public bool bIsFocused
    {
        get { return m_bIsFocused; }
        set { m_bIsFocused = value; }
    }
    public CVisual pDangerMark
    {
        get { return m_pDangerMark; }
        set { m_pDangerMark = value; }
    }
    public e_UnitType eUnitType
    {
        get { return m_eUnitType; }
        set { m_eUnitType = value; }
    }
    public bool bAnimatorLoaded
    {
        get { return m_bAnimatorLoaded; }
        set { m_bAnimatorLoaded = value; }
    }
    public float fSpawnTime
    {
        get { return m_fSpawnTime; }
        set { m_fSpawnTime = value; }
    }
    public float fResetPassiveTime
    {
        get { return m_fResetPassiveTime; }
        set { m_fResetPassiveTime = value; }
    }
    public bool bThePause
    {
        get { return m_bThePause; }
        set { m_bThePause = value; }
    }
    public short sNetVisualIndex
    {
        get { return m_sNetVisualIndex; }
        set { m_sNetVisualIndex = value; }
    }
    public bool bSpawnMonster
    {
        get { return m_bSpawnMonster; }
        set { m_bSpawnMonster = value; }
    }
    /// <summary>
    /// Exposes the live list rather than a copy, so changes a caller makes affect the unit's
    /// collision lookups directly.
    /// </summary>
    public List<CCollisionProcess> lstCollisionProcess
    {
        get { return m_lstCollisionProcess; }
    }
    private void AddCollisionProcess(CCollisionProcess pCollisionProcess)
    {
        m_lstCollisionProcess.Add(pCollisionProcess);
    }
    /// <summary>
    /// Toggles every registered collider that matches both the part and the GameObject name;
    /// duplicates with the same name are all switched. iSwitchCondition is passed through
    /// unchanged.
    /// </summary>
    public void EnableCollision(CCollisionProcess.e_CollisionPart ePart, string strName, bool bValue, int iSwitchCondition = 0)
    {
        for (int a = 0; a < m_lstCollisionProcess.Count; a++)
        {
            if (m_lstCollisionProcess[a].COLLISION_PART == ePart)
            {
                if (m_lstCollisionProcess[a].name == strName)
                {
                    m_lstCollisionProcess[a].EnableCollider(bValue, iSwitchCondition);
                }
            }
        }
    }
    /// <summary>
    /// Same as the named overload, but switches every collider of the given part regardless of
    /// name.
    /// </summary>
    public void EnableCollision(CCollisionProcess.e_CollisionPart ePart, bool bValue, int iSwitchCondition = 0)
    {
        for (int a = 0; a < m_lstCollisionProcess.Count; a++)
        {
            if (m_lstCollisionProcess[a].COLLISION_PART == ePart)
            {
                m_lstCollisionProcess[a].EnableCollider(bValue, iSwitchCondition);
            }
        }
    }
    /// <summary>
    /// Reports the state of the first collider of the part only. If several share the part and
    /// differ, later ones are ignored, and false is returned when none match.
    /// </summary>
    public bool IsEnableCollision(CCollisionProcess.e_CollisionPart ePart)
    {
        for (int a = 0; a < m_lstCollisionProcess.Count; a++)
        {
            if (m_lstCollisionProcess[a].COLLISION_PART == ePart)
            {
                return m_lstCollisionProcess[a].IsEnableCollider();
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the first registered collider of the part in list order, or null.
    /// </summary>
    public CCollisionProcess GetCCollisionProcess(CCollisionProcess.e_CollisionPart ePart)
    {
        for (int a = 0; a < m_lstCollisionProcess.Count; a++)
        {
            if (m_lstCollisionProcess[a].COLLISION_PART == ePart)
            {
                return m_lstCollisionProcess[a];
            }
        }
        return null;
    }
    /// <summary>
    /// Returns the first registered collider whose GameObject has this name, whatever its part, or
    /// null.
    /// </summary>
    public CCollisionProcess GetCCollisionProcess(string strName)
    {
        for (int a = 0; a < m_lstCollisionProcess.Count; a++)
        {
            if (m_lstCollisionProcess[a].name == strName)
            {
                return m_lstCollisionProcess[a];
            }
        }
        return null;
    }
    /// <summary>
    /// Leaves exactly the given part switched on: matching colliders are enabled and all others
    /// disabled, except WEAPON colliders, which keep whatever state they had.
    /// </summary>
    public void EnableOnOneHitCollision(CCollisionProcess.e_CollisionPart ePart)
    {
        for (int a = 0; a < m_lstCollisionProcess.Count; a++)
        {
            if (m_lstCollisionProcess[a].COLLISION_PART == ePart)
            {
                m_lstCollisionProcess[a].EnableCollider(true, 0);
            }
            else
            {
                // Weapon colliders are excluded so that switching body parts never changes whether
                // an attack is currently live.
                if (m_lstCollisionProcess[a].COLLISION_PART != CCollisionProcess.e_CollisionPart.WEAPON)
                {
                    m_lstCollisionProcess[a].EnableCollider(false, 0);
                }
            }
        }
    }
    /// <summary>
    /// Switches every registered collider, weapons included, with switch condition 0.
    /// </summary>
    public void EnableAllCollision(bool bValue)
    {
        for (int a = 0; a < m_lstCollisionProcess.Count; a++)
        {
            m_lstCollisionProcess[a].EnableCollider(bValue, 0);
        }
    }
    /// <summary>
    /// Passes the skill index to every collider of the part, so the hits they report are attributed
    /// to that skill.
    /// </summary>
    public void SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart ePart, int iSkillIndex)
    {
        for (int a = 0; a < m_lstCollisionProcess.Count; a++)
        {
            if (m_lstCollisionProcess[a].COLLISION_PART == ePart)
            {
                m_lstCollisionProcess[a].SetSkillIndex(iSkillIndex);
            }
        }
    }
    /// <summary>
    /// Rebuilds the collider list from the visual's hierarchy. It needs pVisual and its GameObject
    /// to be set first, and must run again whenever the visual is replaced, because old entries are
    /// cleared.
    /// </summary>
    public void InitCollision()
    {
        m_lstCollisionProcess.Clear();
        CCameraManager pCameraManager = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
        List<CCollisionProcess> lstCollisionProcess = new List<CCollisionProcess>();
        // Passing true includes inactive children, so colliders on objects that are currently
        // hidden are registered too.
        CCollisionProcess[] pCPs = pVisual.pGameObject.GetComponentsInChildren<CCollisionProcess>(true);
        lstCollisionProcess.AddRange(pCPs);
        // For player units every non-weapon volume becomes BODY and deals no damage. A player is
        // therefore hit as one body, and only its weapon volumes can carry damage.
        if (eUnitType == e_UnitType.user)
        {
            foreach (CCollisionProcess pCP in lstCollisionProcess)
            {
                if (pCP.COLLISION_PART != CCollisionProcess.e_CollisionPart.WEAPON)
                {
                    pCP.COLLISION_PART = CCollisionProcess.e_CollisionPart.BODY;
                }
                pCP.DAMAGE_PERCENT = 0.0f;

                // Turning isTrigger off and then on leaves every user collider as a trigger,
                // whatever its prefab setting was.
                if (pCP.GetComponent<Collider>() != null)
                {
                    pCP.GetComponent<Collider>().isTrigger = false;
                    pCP.GetComponent<Collider>().isTrigger = true;
                }
            }
        }

        // Every volume, for all unit types, is bound to this unit with no missile and appended to
        // the list in hierarchy order, which is the order the first-match lookups above use.
        foreach (CCollisionProcess pCP in lstCollisionProcess)
        {
            // WEAK_POINT volumes are registered as BODY, so they take part in body enabling and
            // body lookups.
            if (pCP.COLLISION_PART == CCollisionProcess.e_CollisionPart.WEAK_POINT)
            {
                pCP.COLLISION_PART = CCollisionProcess.e_CollisionPart.BODY;
            }
            pCP.SetMissile(null);
            pCP.SetUnit(this);
            AddCollisionProcess(pCP);
            if (pCP.COLLISION_PART == CCollisionProcess.e_CollisionPart.WEAK_POINT)
            {
                UISprite pSprite = (UISprite)pCP.gameObject.GetComponentInChildren(typeof(UISprite));
                if (pSprite == null)
                {
                    GameObject pWeakPointSet = (GameObject)MonoBehaviour.Instantiate(ResourceSwitcher.Load("Prefabs/UI/ring_weak_point_set"));
                    if (pWeakPointSet.GetComponent(typeof(UIPanel)) == null)
                    {
                        pWeakPointSet.AddComponent(typeof(UIPanel));
                    }

                    pWeakPointSet.transform.parent = pCP.transform;
                    pWeakPointSet.transform.localPosition = Vector3.zero;
                    pWeakPointSet.transform.localRotation = Quaternion.identity;
                    if (this.sCardInfo.fWeekUISize != 0.0f)
                    {
                        pWeakPointSet.transform.localScale = Vector3.one * sCardInfo.fWeekUISize;
                    }
                    else
                    {
                        pWeakPointSet.transform.localScale = Vector3.one;
                    }

                    float fShowRect = pCP.WEEK_THICKNESS;
                    if (fShowRect <= 0.0f)
                    {
                        fShowRect = 0.1f;
                    }
                    pWeakPointSet.transform.localScale = new Vector3(pWeakPointSet.transform.localScale.x, pWeakPointSet.transform.localScale.y, fShowRect);
                    {
                        CRotationToCamera pRotationToCamera = (CRotationToCamera)pWeakPointSet.GetComponent(typeof(CRotationToCamera));
                        if (pRotationToCamera == null)
                        {
                            pRotationToCamera = (CRotationToCamera)pWeakPointSet.AddComponent(typeof(CRotationToCamera));
                            pRotationToCamera.lookingCamera = pCameraManager.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN);
                        }
                        pSprite = (UISprite)pWeakPointSet.GetComponentInChildren(typeof(UISprite));
                        pSprite.enabled = false;
                    }
                }
            }
        }
        // Final state after init: body colliders on, other non-weapon parts off, then weapon
        // colliders explicitly off. Attacks must re-enable weapons themselves.
        EnableOnOneHitCollision(CCollisionProcess.e_CollisionPart.BODY);
        EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false, 0);
    }
    /// <summary>
    /// Shows or hides every UISprite under registered colliders whose part is WEAK_POINT, including
    /// inactive sprite components on nested children.
    /// </summary>
    public void EnableWeekPoint(bool bValue)
    {
        for (int a = 0; a < m_lstCollisionProcess.Count; a++)
        {
            if (m_lstCollisionProcess[a].COLLISION_PART == CCollisionProcess.e_CollisionPart.WEAK_POINT)
            {
                CCollisionProcess pCollisionProcess = m_lstCollisionProcess[a];
                if (pCollisionProcess == null)
                {
                    continue;
                }
                Component[] aUISprites = pCollisionProcess.GetComponentsInChildren(typeof(UISprite));
                foreach (UISprite Sprite in aUISprites)
                {
                    Sprite.enabled = bValue;
                }
            }
        }
    }

    /// <summary>
    /// This and the other animator wrappers below quietly skip the call, or return None, 0 or
    /// Vector3.zero, while no controller is assigned, so they are harmless before the animator has
    /// loaded.
    /// </summary>
    public void SetAnimState(int iState, bool bSkillMotion = false)
    {
        if (m_pAnimatorController == null)
        {
            return;
        }
        m_pAnimatorController.SetAnimState(iState, bSkillMotion);
    }
    public void SetAnimSubState(float fState)
    {
        if (m_pAnimatorController == null)
        {
            return;
        }
        m_pAnimatorController.SetAnimSubState(fState);
    }
    public float GetAnimSpeed()
    {
        if (m_pAnimatorController == null)
        {
            return 0.0f;
        }
        return m_pAnimatorController.GetSpeed();
    }
    public void SetMoveSpeed(float fValue)
    {
        if (m_pAnimatorController == null)
        {
            return;
        }
        m_pAnimatorController.SetMoveSpeed(fValue);
    }
    public void SetMoveX(float fValue)
    {
        if (m_pAnimatorController == null)
        {
            return;
        }
        m_pAnimatorController.SetMoveX(fValue);
    }
    public void SetMoveZ(float fValue)
    {
        if (m_pAnimatorController == null)
        {
            return;
        }
        m_pAnimatorController.SetMoveZ(fValue);
    }
    /// <summary>
    /// Null-checks the result of GetAnimatorUser, which itself casts directly. The same holds for
    /// the monster variant below.
    /// </summary>
    public void SetUserCurrentMotionSpeed(CAnimatorController.e_State eNextState = CAnimatorController.e_State.None)
    {
        if (GetAnimatorUser() == null)
        {
            return;
        }
        GetAnimatorUser().SetUserCurrentMotionSpeed(eNextState);
    }

    public void SetMonsterCurrentMotionSpeed(CAnimatorController.e_State eNextState = CAnimatorController.e_State.None)
    {
        if (GetAnimatorMonster() == null)
        {
            return;
        }
        GetAnimatorMonster().SetMonsterCurrentMotionSpeed(eNextState);
    }
    public void SetAnimSpeed(float fSpeed)
    {
        if (m_pAnimatorController == null)
        {
            return;
        }
        m_pAnimatorController.SetSpeed(fSpeed);
    }
    public Vector3 GetDestination()
    {
        if (m_pAnimatorController == null)
        {
            return Vector3.zero;
        }
        return m_pAnimatorController.GetDestination();
    }
    public void SetDestination(Vector3 v3Point)
    {
        if (m_pAnimatorController == null)
        {
            return;
        }
        m_pAnimatorController.SetDestination(v3Point);
    }
    /// <summary>
    /// Turns the visual to face from v3Point toward v3Target around the vertical axis only, and
    /// returns the new rotation, or identity when there is no visual or the two points coincide.
    /// </summary>
    public Quaternion SetTargetRotation(Vector3 v3Point, Vector3 v3Target)
    {
        if (pVisual == null)
        {
            return Quaternion.identity;
        }
        if (pVisual.pGameObject == null)
        {
            return Quaternion.identity;
        }
        // Identical points give a zero vector, which has no direction for LookRotation, so the
        // unit keeps its facing.
        if (v3Target - v3Point == Vector3.zero)
        {
            return Quaternion.identity;
        }
        Vector3 v3Rot = Quaternion.LookRotation(v3Target - v3Point).eulerAngles;
        // Dropping pitch and roll keeps the model upright when the target is higher or lower than
        // the unit.
        v3Rot.x = v3Rot.z = 0.0f;
        pVisual.pTransform.rotation = Quaternion.Euler(v3Rot);
        return pVisual.pTransform.rotation;
    }
    public float GetStoppingDistance()
    {
        if (m_pAnimatorController == null)
        {
            return 0.0f;
        }
        return m_pAnimatorController.GetStoppingDistance();
    }
    public void SetStoppingDistance(float fDist)
    {
        if (m_pAnimatorController == null)
        {
            return;
        }
        m_pAnimatorController.SetStoppingDistance(fDist);
    }
    public float GetAcceleration()
    {
        if (m_pAnimatorController == null)
        {
            return 0.0f;
        }
        return m_pAnimatorController.GetAcceleration();
    }
    public void SetAcceleration(float fAccel)
    {
        if (m_pAnimatorController == null)
        {
            return;
        }
        m_pAnimatorController.SetAcceleration(fAccel);
    }
    public float GetAngularSpeed()
    {
        if (m_pAnimatorController == null)
        {
            return 0.0f;
        }
        return m_pAnimatorController.GetAngularSpeed();
    }
    public void SetAngularSpeed(float fSpeed)
    {
        if (m_pAnimatorController == null)
        {
            return;
        }
        m_pAnimatorController.SetAngularSpeed(fSpeed);
    }
    public float GetNavMeshAgentHeight()
    {
        if (m_pAnimatorController == null)
        {
            return 0.0f;
        }
        return m_pAnimatorController.GetNavMeshAgentHeight();
    }
    public float GetNavMeshAgentRadius()
    {
        if (m_pAnimatorController == null)
        {
            return 0.0f;
        }
        return m_pAnimatorController.GetNavMeshAgentRadius();
    }
    public float GetNavMeshAgentSpeed()
    {
        if (m_pAnimatorController == null)
        {
            return 0.0f;
        }
        return m_pAnimatorController.GetNavMeshAgentSpeed();
    }
    public void SetNavMeshAgentSpeed(float fSpeed)
    {
        if (m_pAnimatorController == null)
        {
            return;
        }
        m_pAnimatorController.SetNavMeshAgentSpeed(fSpeed);
    }
    public bool NavMeshAgentEnable()
    {
        if (m_pAnimatorController == null)
        {
            return false;
        }
        return m_pAnimatorController.NavMeshAgentEnable();
    }
    public void NavMeshAgentEnable(bool bEnable)
    {
        if (m_pAnimatorController == null)
        {
            return;
        }
        m_pAnimatorController.NavMeshAgentEnable(bEnable);
    }
    public void NavMeshAgentAvoidancePriority(int iAvoidancePriority)
    {
        if (m_pAnimatorController == null)
        {
            return;
        }
        m_pAnimatorController.NavMeshAgentAvoidancePriority(iAvoidancePriority);
    }
    public void SetNavStopPosition(Vector3 v3Position)
    {
        if (m_pAnimatorController == null)
        {
            return;
        }
        m_pAnimatorController.SetNavStopPosition(v3Position);
    }
    public void SetNavStopRotation(Quaternion qRotation)
    {
        if (m_pAnimatorController == null)
        {
            return;
        }
        m_pAnimatorController.SetNavStopRotation(qRotation);
    }
    public void SetNavObstacleAvoidanceType(UnityEngine.AI.ObstacleAvoidanceType _ObstacleAvoidanceType)
    {
        if (m_pAnimatorController == null)
        {
            return;
        }
        m_pAnimatorController.SetNavObstacleAvoidanceType(_ObstacleAvoidanceType);
    }
    /// <summary>
    /// Switches a non-user unit to walking unless it is currently being hit or attacking; Idle
    /// below follows the same rules. Both read m_pUnitInfo without a null check, so unit info must
    /// be set.
    /// </summary>
    public void Walk(bool bSkillMotion = false)
    {
        if (eUnitType == e_UnitType.user)
        {
            return;
        }
        if (GetAnimatorMonster() == null)
        {
            return;
        }
        if (m_pUnitInfo.bHitted == true)
        {
            return;
        }
        if (m_pUnitInfo.bAttacked == true)
        {
            return;
        }
        GetAnimatorMonster().Walk(bSkillMotion);
    }
    public void Idle(bool bSkillMotion = false)
    {
        if (eUnitType == e_UnitType.user)
        {
            return;
        }
        if (GetAnimatorMonster() == null)
        {
            return;
        }
        if (m_pUnitInfo.bHitted == true)
        {
            return;
        }
        if (m_pUnitInfo.bAttacked == true)
        {
            return;
        }
        GetAnimatorMonster().Idle(bSkillMotion);
    }
    /// <summary>
    /// Starts the user animator only on user units, and AnimatorMonsterStart below only on non-user
    /// units, so calling the wrong one does nothing.
    /// </summary>
    public void AnimatorUserStart()
    {
        if (eUnitType != e_UnitType.user)
        {
            return;
        }
        if (GetAnimatorUser() == null)
        {
            return;
        }
        GetAnimatorUser().Start();
    }
    public void AnimatorMonsterStart()
    {
        if (eUnitType == e_UnitType.user)
        {
            return;
        }
        if (GetAnimatorMonster() == null)
        {
            return;
        }
        GetAnimatorMonster().Start();
    }
    /// <summary>
    /// Sets one monster stat to the card's base value times fValue, so multipliers replace each
    /// other rather than stack: applying 1.2 twice still gives base × 1.2.
    /// </summary>
    public void ChangeStatsMonster(stMonsterSkill.e_Stats eState, float fValue)
    {
        switch (eState)
        {
            case stMonsterSkill.e_Stats.attack:
                pMonsterInfo.fAttack = sCardInfo.fAttack * fValue;
                break;
            case stMonsterSkill.e_Stats.defence:
                pMonsterInfo.fDeffence = sCardInfo.fDefence * fValue;
                break;
            case stMonsterSkill.e_Stats.maxHP:
                // Keeps HP and max HP in step: with card HP 1000 and HP 600, fValue 1.5 raises max
                // to 1500 and HP by the 500 gained to 1100. A later fValue of 0.8 lowers max to
                // 800 and clamps HP to 800.
                float fBefore = pMonsterInfo.fMaxHP;
                pMonsterInfo.fMaxHP = sCardInfo.fHP * fValue;
                if (fBefore < pMonsterInfo.fMaxHP)
                {
                    pMonsterInfo.fHP += pMonsterInfo.fMaxHP - fBefore;
                }
                if (pMonsterInfo.fHP > pMonsterInfo.fMaxHP)
                {
                    pMonsterInfo.fHP = pMonsterInfo.fMaxHP;
                }
                break;
            // Speed changes also refresh the monster animator's motion speed, so the walk or run
            // animation matches the new movement rate.
            case stMonsterSkill.e_Stats.speedMS:
                pMonsterInfo.fSpeedMS = sCardInfo.fSpeedMS * fValue;
                SetMonsterCurrentMotionSpeed();
                break;
            case stMonsterSkill.e_Stats.runSpeedMS:
                pMonsterInfo.fRunSpeedMS = sCardInfo.fRunSpeedMS * fValue;
                SetMonsterCurrentMotionSpeed();
                break;
        }
    }
    /// <summary>
    /// Uses the nav agent height times the card model size when that size is set. A result of 0,
    /// for example with no animator, becomes 1.5: height 2 at size 1.5 gives 3.
    /// </summary>
    public float GetHeight()
    {
        float fHeight = GetNavMeshAgentHeight();
        if (sCardInfo.fModelSize != 0.0f)
        {
            fHeight *= sCardInfo.fModelSize;
        }
        if (fHeight == 0.0f)
        {
            fHeight = 1.5f;
        }
        return fHeight;
    }
    /// <summary>
    /// Aims at the middle of the unit's height. It writes the shared CDefine.v3Temp, but Vector3 is
    /// a struct, so the caller receives its own copy.
    /// </summary>
    public Vector3 GetHitPos()
    {
        CDefine.v3Temp = pMove.vPosition;
        CDefine.v3Temp.y = CDefine.v3Temp.y + GetHeight() * 0.5f;
        return CDefine.v3Temp;
    }
    /// <summary>
    /// Same scaling as GetHeight applied to the agent radius, with a fallback of 1.0 when the
    /// result is 0.
    /// </summary>
    public float GetRadius()
    {        
        float fHeight = GetNavMeshAgentRadius();
        if (sCardInfo.fModelSize != 0.0f)
        {
            fHeight *= sCardInfo.fModelSize;
        }
        if (fHeight == 0.0f)
        {
            fHeight = 1.0f;
        }
        return fHeight;
    }
    /// <summary>
    /// A unit counts as big when its scaled height, or the 1.5 fallback, is at least 2.
    /// </summary>
    public bool IsBigMonster()
    {
        return 2.0f <= GetHeight();
    }
    /// <summary>
    /// Decides whether a player can dash at the nearest enemy. With bCheck true it only answers.
    /// Otherwise it also records the target and switches to DashStart. A character whose info does
    /// not allow dash attacks always gets false.
    /// </summary>
    public bool DashStart(bool bCheck = false)
    {
        CUnitManager pUnitManager;
        CUnit pUnitEnemy;
        float fDist;
        if (pUnitInfo == null)
        {
            return false;
        }
        if (pUnitInfo.bDied)
        {
            return false;
        }
        if (pUnitInfo.bMotionStop)
        {
            return false;
        }
        if (sCharacterInfo.bDashAttack == false)
        {
            return false;
        }
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.Roll)
        {
            return false;
        }
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackReload)
        {
            return false;
        }
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackPress)
        {
            return false;
        }
        // fAttackAfterDelayTime is an absolute Time.time stamp; no dash or attack starts until the
        // clock passes it.
        if (Time.time < pPlayerInfo.fAttackAfterDelayTime)
        {
            return false;
        }
        CAnimatorController.e_State eAnimState = GetAnimState();
        if (eAnimState == CAnimatorController.e_State.Attack)
        {
            return false;
        }
        // Dashing is only allowed from Idle or Run, so a dash cannot cut into hit, roll or skill
        // motions.
        if ((eAnimState == CAnimatorController.e_State.Idle) || (eAnimState == CAnimatorController.e_State.Run))
        {
            pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            pUnitEnemy = pUnitManager.SearchToNearestEnemy(this, false, true);
            if (pUnitEnemy != null)
            {
                fDist = Vector3.Distance(m_pMove.vPosition, pUnitEnemy.pMove.vPosition);
                // The enemy must be strictly farther than 1.5 and nearer than the dash range: with
                // range 6, an enemy 4 away starts a dash, while enemies 1.2 or 6 away do not.
                if ((1.5f < fDist) && (fDist < sCharacterInfo.fDashRange))
                {
                    if (bCheck != true)
                    {
                        pPlayerInfo.iDashTargetIndex = pUnitEnemy.iIndex;
                        SetAnimState((int)CAnimatorController.e_State.DashStart);
                    }
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Starts a player's basic attack or continues its combo. It returns true only when a new
    /// attack state was set, and false when nothing happened or a combo step was only reserved.
    /// </summary>
    public bool Attack()
    {
        if (pUnitInfo == null)
        {
            return false;
        }

        // Reserved combo steps are cleared on every call for users, before any gate, so a
        // reservation only survives until the next attack input.
        if (eUnitType == e_UnitType.user)
        {
            pPlayerInfo.bReserveCombo1 = false;
            pPlayerInfo.bReserveCombo2 = false;
            pPlayerInfo.bReserveCombo3 = false;
            pPlayerInfo.bReserveCombo4 = false;
        }
        if (pUnitInfo.bDied)
        {
            return false;
        }
        if (pUnitInfo.bMotionStop)
        {
            return false;
        }
        CAnimatorController.e_State eAnimState = GetAnimState();
        // For xiao, an attack pressed while the Roll animation plays becomes Attack3 at once,
        // before any input-state or delay gate is checked.
        if (sCharacterInfo.eCharacter == stCharacterInfo.e_Character.xiao)
        {
            if (eAnimState == CAnimatorController.e_State.Roll)
            {
                pPlayerInfo.bXiaoRollAttack3 = true;
                SetAnimState((int)CAnimatorController.e_State.Attack3);
                return true;
            }
        }
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.Roll)
        {
            return false;
        }
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackReload)
        {
            return false;
        }
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackPress)
        {
            return false;
        }
        if (Time.time < pPlayerInfo.fAttackAfterDelayTime)
        {
            return false;
        }
        // Combo timing works on the motion clock: with fEndMotionTime 1.0 and speed 1, a press
        // after 0.6 s advances to Attack2, a press between 0.4 and 0.6 s reserves it in
        // bReserveCombo1, and an earlier press does nothing.
        if (2 <= sCharacterInfo.btComboCount)
        {
            if ((eAnimState == CAnimatorController.e_State.Attack) || (eAnimState == CAnimatorController.e_State.DashEnd))
            {
                // Elapsed time is scaled by the animator speed before it is compared, so a faster
                // animator reaches the window sooner in real time.
                if ((fEndMotionTime * 0.6f) < (fDoMotionTime * GetAnimatorUser().GetSpeed()))
                {
                    SetAnimState((int)CAnimatorController.e_State.Attack2);
                    return true;
                }
                else
                if ((fEndMotionTime * 0.4f) < (fDoMotionTime * GetAnimatorUser().GetSpeed()))
                {
                    pPlayerInfo.bReserveCombo1 = true;
                    return false;
                }
            }
        }
        // Only one later step can apply per press: from Attack2 to Attack3, from Attack3 to
        // Attack4, or from Attack4 to Attack5, each gated by the combo count and the same 40%/60%
        // windows.
        if ((3 <= sCharacterInfo.btComboCount) && (eAnimState == CAnimatorController.e_State.Attack2))
        {
            if ((fEndMotionTime * 0.6f) < (fDoMotionTime * GetAnimatorUser().GetSpeed()))
            {
                SetAnimState((int)CAnimatorController.e_State.Attack3);
                return true;
            }
            else
            if ((fEndMotionTime * 0.4f) < (fDoMotionTime * GetAnimatorUser().GetSpeed()))
            {
                pPlayerInfo.bReserveCombo2 = true;
                return false;
            }
        }
        else if ((4 <= sCharacterInfo.btComboCount) && (eAnimState == CAnimatorController.e_State.Attack3))
        {
            if ((fEndMotionTime * 0.6f) < (fDoMotionTime * GetAnimatorUser().GetSpeed()))
            {
                SetAnimState((int)CAnimatorController.e_State.Attack4);
                return true;
            }
            else if ((fEndMotionTime * 0.4f) < (fDoMotionTime * GetAnimatorUser().GetSpeed()))
            {
                pPlayerInfo.bReserveCombo3 = true;
                return false;
            }
        }
        else if ((5 <= sCharacterInfo.btComboCount) && (eAnimState == CAnimatorController.e_State.Attack4))
        {
            if ((fEndMotionTime * 0.6f) < (fDoMotionTime * GetAnimatorUser().GetSpeed()))
            {
                SetAnimState((int)CAnimatorController.e_State.Attack5);
                return true;
            }
            else if ((fEndMotionTime * 0.4f) < (fDoMotionTime * GetAnimatorUser().GetSpeed()))
            {
                pPlayerInfo.bReserveCombo4 = true;
                return false;
            }
        }
        // A fresh combo starts only from Idle or Run; any other state, such as an early press
        // during Attack, returns false.
        if ((eAnimState == CAnimatorController.e_State.Idle) || (eAnimState == CAnimatorController.e_State.Run))
        {
            SetAnimState((int)CAnimatorController.e_State.Attack);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Fires the charged shot from AttackReady or AttackIdle. It needs at least one charge, and it
    /// resets the charge gauge to 0 before switching to AttackShoot.
    /// </summary>
    public void AttackMagic()
    {
        if (pUnitInfo == null)
        {
            return;
        }
        if (pUnitInfo.bDied)
        {
            return;
        }
        if (pUnitInfo.bMotionStop)
        {
            return;
        }
        if (pPlayerInfo.btChargeCount <= 0)
        {
            return;
        }
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.Roll)
        {
            return;
        }
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackReload)
        {
            return;
        }
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackPress)
        {
            return;
        }
        CAnimatorController.e_State eAnimState = GetAnimState();
        if ((eAnimState == CAnimatorController.e_State.AttackReady) || (eAnimState == CAnimatorController.e_State.AttackIdle))
        {
            pPlayerInfo.fChargeGage = 0.0f;
            SetAnimState((int)CAnimatorController.e_State.AttackShoot);
        }
    }
    /// <summary>
    /// Stops the unit's movement by zeroing its speed, direction and UI direction.
    /// </summary>
    public void MageReady()
    {
        m_pMove.fSpeed = 0.0f;
        m_pMove.v2Direction = Vector2.zero;
        m_pMove.v2UIPosition = Vector2.zero;
    }

    /// <summary>
    /// Enters the aiming state, or, with bCheckPossibleReady true, only reports whether aiming
    /// could start. The check mode accepts more states, skips the charge and delay gates, and
    /// always says yes for illusion friends.
    /// </summary>
    public bool AttackReady(bool bCheckPossibleReady = false)
    {
        if (pUnitInfo == null)
        {
            return false;
        }

        // pUser is read without a null check in check mode, so the CUser must be resolved by
        // InitUnit before this query is made.
        if (bCheckPossibleReady == true && pUser.eFriendType == CUser.e_FriendType.illusion)
        {
            return true;
        }

        if (pUnitInfo.bDied)
        {
            return false;
        }
        if (pUnitInfo.bMotionStop)
        {
            return false;
        }
        // pica and mari cannot enter aiming with zero charges, but check mode does not apply this
        // limit.
        if (sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica || sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari)
        {
            if (bCheckPossibleReady == false)
            {
                if (pPlayerInfo.btChargeCount == 0)
                {
                    return false;
                }
            }
        }
        // pica and mari may start aiming while a roll is being input; other characters are
        // blocked.
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.Roll &&
            sCharacterInfo.eCharacter != stCharacterInfo.e_Character.pica &&
            sCharacterInfo.eCharacter != stCharacterInfo.e_Character.mari)
        {
            return false;
        }
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackReload)
        {
            return false;
        }
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackPress)
        {
            return false;
        }
        if (bCheckPossibleReady == false)
        {
            if (Time.time < pPlayerInfo.fAttackAfterDelayTime)
            {
                return false;
            }
        }
        CAnimatorController.e_State eAnimState = GetAnimState();
        // A request during AttackShoot reserves the next step in bReserveCombo1, even in check
        // mode. Outside check mode AttackShoot is not a ready state, so the call still returns
        // false.
        if (eAnimState == CAnimatorController.e_State.AttackShoot)
        {
            pPlayerInfo.bReserveCombo1 = true;
        }
        if (
            ((eAnimState == CAnimatorController.e_State.Idle) || (eAnimState == CAnimatorController.e_State.Run)) ||
            ((bCheckPossibleReady == true) && (eAnimState == CAnimatorController.e_State.AttackReady)) ||
            ((bCheckPossibleReady == true) && (eAnimState == CAnimatorController.e_State.AttackIdle)) ||
            ((bCheckPossibleReady == true) && (eAnimState == CAnimatorController.e_State.AttackShoot)) ||
            ((bCheckPossibleReady == true) && (eAnimState == CAnimatorController.e_State.Attack)) ||
            ((bCheckPossibleReady == true) && (eAnimState == CAnimatorController.e_State.Attack2)) ||
            ((bCheckPossibleReady == true) && (eAnimState == CAnimatorController.e_State.Attack3)) ||
            ((bCheckPossibleReady == true) && (eAnimState == CAnimatorController.e_State.Attack4)) ||
            ((bCheckPossibleReady == true) && (eAnimState == CAnimatorController.e_State.Attack5)) ||
            ((bCheckPossibleReady == true) && (eAnimState == CAnimatorController.e_State.DashEnd)) ||
            ((bCheckPossibleReady == true) && CAnimatorController.SkillMotion(eAnimState))
            )
        {
            // In check mode the method returns before any state change, so the query has no side
            // effects apart from the reservation above.
            if (bCheckPossibleReady == true)
            {
                return true;
            }
            SetAnimState((int)CAnimatorController.e_State.AttackReady);
            // pica and mari also get the animator sub-state from the user animator's fire switch
            // value, so the right firing variant plays.
            if (sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica ||
                sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari)
            {
                SetAnimSubState(GetAnimatorUser().GetPicaFireSwitch());
            }
            return true;
        }
        // When the roll animation is still playing, pica and mari refresh the auto-fire UI for
        // this unit and keep shooting through the user animator; the method still returns false.
        if (eAnimState == CAnimatorController.e_State.Roll)
        {
            if (sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica ||
                sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari)
            {
                CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                pUIManager.pGamePlayUI.UpdateAutoFire(m_iIndex);

                GetAnimatorUser().UpdateAttackShoot(eAnimState, true);
            }
        }
        return false;
    }
    /// <summary>
    /// Switches from AttackReady or AttackIdle to AttackShoot under the same gates as AttackMagic,
    /// but without a charge requirement or a gauge reset; pica and mari also get the fire-switch
    /// sub-state.
    /// </summary>
    public void AttackShoot()
    {
        if (pUnitInfo == null)
        {
            return;
        }
        if (pUnitInfo.bDied)
        {
            return;
        }
        if (pUnitInfo.bMotionStop)
        {
            return;
        }
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.Roll)
        {
            return;
        }
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackReload)
        {
            return;
        }
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackPress)
        {
            return;
        }
        CAnimatorController.e_State eAnimState = GetAnimState();
        if ((eAnimState == CAnimatorController.e_State.AttackReady) || (eAnimState == CAnimatorController.e_State.AttackIdle))
        {
            SetAnimState((int)CAnimatorController.e_State.AttackShoot);
            if (sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica ||
                sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari)
            {
                SetAnimSubState(GetAnimatorUser().GetPicaFireSwitch());
            }
        }
    }
    /// <summary>
    /// Starts an evasion roll when the evade gauge has reached its cooldown and the unit is free to
    /// move. With bCheck true it only reports whether a roll could start.
    /// </summary>
    public bool Roll(bool bCheck = false)
    {
        if (pUnitInfo == null)
        {
            return false;
        }
        if (pUnitInfo.bDied)
        {
            return false;
        }
        if (pUnitInfo.bMotionStop)
        {
            return false;
        }
        if (pUnitInfo.bHitted)
        {
            return false;
        }
        // fAvoidGage must have refilled to fAvoidCoolTime: with a cooldown of 3, a gauge of 2.5
        // blocks the roll.
        if (pPlayerInfo.fAvoidGage < pPlayerInfo.fAvoidCoolTime)
        {
            return false;
        }
        CAnimatorController.e_State eAnimState = GetAnimState();
        if (eAnimState == CAnimatorController.e_State.Hit)
        {
            return false;
        }
        if (eAnimState == CAnimatorController.e_State.HitByAttack)
        {
            return false;
        }
        if (eAnimState == CAnimatorController.e_State.Roll)
        {
            return false;
        }
        if (eAnimState == CAnimatorController.e_State.Die)
        {
            return false;
        }
        if (eAnimState == CAnimatorController.e_State.Win)
        {
            return false;
        }
        if (eAnimState == CAnimatorController.e_State.Lose)
        {
            return false;
        }
        // During a skill motion the roll is refused only if the player's equipped skill sets
        // bInactiveEvade; other skills can be cancelled by evading.
        if (CAnimatorController.SkillMotion(eAnimState))
        {
            CPlayerSkill pPlayerSkill = pPlayerInfo.GetHavePlayerSkill();
            if (pPlayerSkill != null)
            {
                if (pPlayerSkill.pEquipSkill.bInactiveEvade)
                {
                    return false;
                }
            }
        }
        if (bCheck == true)
        {
            return true;
        }
        // Emptying the gauge starts the cooldown again, so a second roll waits for a full refill.
        pPlayerInfo.fAvoidGage = 0.0f;
        // The evade count is recorded on the client's own user info, not on this unit's CUser.
        CSingleton<CClient>.Instance.pUser.pUserInfo.AddEvadeCount();
        m_pUnitInfo.bRoll = true;
        // Mage-type and shura characters blink instead of rolling: a 0.5 s fade, a teleport effect
        // at the start position that is hidden and faded after 0.5 s, and invulnerability until
        // Time.time plus 0.5.
        if (sCharacterInfo.eAttackType == stCardInfo.e_AttackType.mage || sCharacterInfo.eCharacter == stCharacterInfo.e_Character.shura)
        {
            CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
            pTriggerManager.CreateTrigger(new CTriggerUserFadeInOut(Time.time, 0.5f, m_iIndex));
            CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
            CVisual pVisual = pUIManager.AddDamageFX("Prefabs/FX/FX_teleport2", pMove.vPosition, 0, 2.0f, false, false);
            pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + 0.5f, 0, pVisual.sVisualIndex, false, string.Empty));
            pTriggerManager.CreateTrigger(new CTriggerParticleEnable(Time.time + 0.5f, 0, pVisual.sVisualIndex, false));
            pTriggerManager.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeOut(Time.time + 0.5f, 0, pVisual.sVisualIndex, "_Color"));
            m_pUnitInfo.fUnBeatableFinalShot = Time.time + 0.5f;
        }
        // The roll state is set before reloading, rotating and recalculating evade-triggered
        // charge skills, so those steps see the unit already rolling.
        SetAnimState((int)CAnimatorController.e_State.Roll);
        pPlayerInfo.PicaReLoad();
        RollRotation();
        pPlayerInfo.CalcPercentChargeSkill(stSkillInfo.e_InvokeType.avoidpercent);
        return true;
    }
    /// <summary>
    /// Chooses the roll direction and turns the visual to match. The local player's input direction
    /// is used only at low HP, and a known attacker or target overrides it.
    /// </summary>
    public void RollRotation()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        // Only the unit controlled on this client reads local input; remote and AI units go
        // straight to the attacker check.
        if (m_iIndex == pUnitManager.GetUserUnit().iIndex)
        {
            //체력 15프로 이하시 회피시 전방으로 회피.
            if ((pUnitInfo.fHP / pUnitInfo.fMaxHP) <= 0.15)
            {
                CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                bool bAxis = false;
                //조이스틱 방향이 이동이랑 일치하지 않을때 조이스틱 방향 기준으로 회피.
                if (pUIManager.pGamePlayUI.GetUIJoystickTabCount("Joystick_move") >= 1)
                {
                    bAxis = true;
                    CDefine.v2Temp = pUIManager.pGamePlayUI.GetUIJoystickPosition("Joystick_move");
                }
                else
                {
                    // Gamepad axes are inverted and floored to one decimal: 0.37 becomes -0.3 and
                    // -0.37 becomes 0.4, so small stick drift below 0.1 reads as zero and does not
                    // count as input.
                    CDefine.v2Temp.x = Mathf.Floor(Input.GetAxis("5th axis") * 10) / 10 * -1;
                    CDefine.v2Temp.y = Mathf.Floor(Input.GetAxis("6th axis") * 10) / 10 * -1;
                    if (CDefine.v2Temp != Vector2.zero)
                    {
                        bAxis = true;
                    }
                }
                if (bAxis)
                {
                    m_pMove.fSpeed = 1.0f;
                    m_pMove.v2Direction = CDefine.v2Temp;
                    m_pMove.v2UIPosition = CDefine.v2Temp;
                }
            }
        }

        // The unit attacking this one is preferred, then the unit this one last attacked. When
        // either exists, its direction replaces any joystick direction for every unit type.
        CUnit pUnit = pUnitManager.GetUnit(pUnitInfo.iAttackUnitIndex, false);
        if (pUnit == null)
        {
            pUnit = pUnitManager.GetUnit(pUnitInfo.iAttackedUnitIndex, false);
        }
        if (pUnit != null)
        {
            // The roll goes 50 degrees to a random side of the line toward the other unit, at the
            // same distance, so the unit sidesteps around it instead of backing away.
            float fAngleRate = (Random.Range(0, 2) == 0) ? -50.0f : 50.0f;
            float fMobDegree = 360.0f - CDefine.CalDegree(m_pMove.vPosition.x, m_pMove.vPosition.z, pUnit.pMove.vPosition.x, pUnit.pMove.vPosition.z) + fAngleRate;
            float fMobRad = fMobDegree * CDefine.DegToRad;
            float fDistance = Vector3.Distance(m_pMove.vPosition, pUnit.pMove.vPosition);
            Vector3 posTarget = m_pMove.vPosition;

            posTarget.x = -fDistance * Mathf.Cos(fMobRad) + m_pMove.vPosition.x;
            posTarget.z = fDistance * Mathf.Sin(fMobRad) + m_pMove.vPosition.z;

            // The target point is snapped to the nearest NavMesh position within 100 units; if
            // none is found the raw point is kept.
            if (UnityEngine.AI.NavMesh.SamplePosition(posTarget, out CDefine.pNavMeshHit, 100.0f, UnityEngine.AI.NavMesh.AllAreas))
            {
                posTarget = CDefine.pNavMeshHit.position;
            }
            Vector3 vecDir = posTarget - m_pMove.vPosition;
            // Copying z into y puts the ground-plane direction into the x and y components; the x
            // and y of the normalized vector become v2UIPosition, and the Vector2 conversion drops
            // z.
            vecDir.y = vecDir.z;
            m_pMove.fSpeed = 1.0f;
            m_pMove.v2UIPosition = vecDir.normalized;
        }

        {
            // Runs for every unit. When a UI direction exists, the yaw is derived from it and
            // applied through the visual manager after a reset, so the model faces the roll
            // direction at once.
            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
            if (m_pMove.v2UIPosition != Vector2.zero)
            {
                CDefine.fTemp3 = 360.0f - CDefine.CalDegree(0, 0, -m_pMove.v2UIPosition.y, m_pMove.v2UIPosition.x);
                pVisualManager.ResetRotation(m_sVisualIndex);
                pVisualManager.SetRotation(m_sVisualIndex, new Vector3(0, CDefine.fTemp3, 0));
            }
        }
    }
    /// <summary>
    /// Starts a reload unless the unit is dead, stopped, hit, already reloading, or in a win or
    /// lose pose.
    /// </summary>
    public bool AttackReload()
    {
        if (pUnitInfo == null)
        {
            return false;
        }
        if (pUnitInfo.bDied)
        {
            return false;
        }
        if (pUnitInfo.bMotionStop)
        {
            return false;
        }
        if (pUnitInfo.bHitted)
        {
            return false;
        }
        CAnimatorController.e_State eAnimState = GetAnimState();
        if (eAnimState == CAnimatorController.e_State.Hit)
        {
            return false;
        }
        if (eAnimState == CAnimatorController.e_State.HitByAttack)
        {
            return false;
        }
        if (eAnimState == CAnimatorController.e_State.AttackReload)
        {
            return false;
        }
        if (eAnimState == CAnimatorController.e_State.Die)
        {
            return false;
        }
        if (eAnimState == CAnimatorController.e_State.Win)
        {
            return false;
        }
        if (eAnimState == CAnimatorController.e_State.Lose)
        {
            return false;
        }
        SetAnimState((int)CAnimatorController.e_State.AttackReload);
        return true;
    }
    /// <summary>
    /// Returns the animator's current state, or None when no controller is set; GetNextAnimState
    /// below does the same for the queued state.
    /// </summary>
    public CAnimatorController.e_State GetAnimState()
    {
        CAnimatorController.e_State eAnimState = CAnimatorController.e_State.None;
        if (m_pAnimatorController != null)
        {
            return m_pAnimatorController.GetAnimState();
        }
        return eAnimState;
    }
    public CAnimatorController.e_State GetNextAnimState()
    {
        CAnimatorController.e_State eAnimState = CAnimatorController.e_State.None;
        if (m_pAnimatorController != null)
        {
            return m_pAnimatorController.GetNextAnimState();
        }
        return eAnimState;
    }
    public float GetAnimSubState()
    {
        if (m_pAnimatorController != null)
        {
            return m_pAnimatorController.GetAnimSubState();
        }
        return 0.0f;
    }
    /// <summary>
    /// Returns null when no CGamePlay scene object exists. Most callers cast and use the result
    /// directly, so those methods must only run in gameplay.
    /// </summary>
    public CManager Manager(CManager.EManagerID eManagerID)
    {
        if (CSingletonMono<CGamePlay>.Instance == null)
        {
            return null;
        }
        return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
    }
    /// <summary>
    /// Shows or hides the effect visuals of a monster's unbeatable-mark and unbeatable-key skills;
    /// user units and units without monster info are skipped.
    /// </summary>
    public void MonsterMarkSkillEnable(bool bValue)
    {
        if (m_eUnitType == e_UnitType.user)
        {
            return;
        }
        if (pMonsterInfo == null)
        {
            return;
        }
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        CMonsterSkill pMonsterSkill = null;
        for (int a = 0; a < pMonsterInfo.lstMonsterSkill.Count; a++)
        {
            pMonsterSkill = pMonsterInfo.lstMonsterSkill[a];
            if (pMonsterSkill != null)
            {
                stMonsterSkill.e_Type eType = pMonsterSkill.sMonsterSkill.eType;
                switch (eType)
                {
                    case stMonsterSkill.e_Type.unbeatableMarkOn:
                        CMonsterSkillUnbeatAbleMarkOn pUnbeatAbleMarkOn = (CMonsterSkillUnbeatAbleMarkOn)pMonsterSkill;
                        if (pUnbeatAbleMarkOn != null)
                        {
                            // A visual index of 0 means the skill has no effect visual, so nothing
                            // is toggled.
                            if (pUnbeatAbleMarkOn.sVisualIndexEffect != 0)
                            {
                                pVisualManager.RendererEnable(pUnbeatAbleMarkOn.sVisualIndexEffect, bValue, false);
                            }
                        }
                        break;
                    case stMonsterSkill.e_Type.unbeatableKey:
                        CMonsterSkillUnbeatAbleKey pUnbeatAbleKey = (CMonsterSkillUnbeatAbleKey)pMonsterSkill;
                        if (pUnbeatAbleKey != null)
                        {
                            if (pUnbeatAbleKey.sVisualIndexEffect != 0)
                            {
                                pVisualManager.RendererEnable(pUnbeatAbleKey.sVisualIndexEffect, bValue, false);
                            }
                        }
                        break;
                }
            }
        }
    }
}
