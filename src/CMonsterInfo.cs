/*
 * Holds a monster's per-unit state on top of CUnitInfo: card data, movement speeds and regen
 * settings, AI timers, hit counters, passive-skill bookkeeping, and the list of live CMonsterSkill
 * objects. Most methods search or prune lstMonsterSkill, and every removal calls OnDestroy on the
 * skill before taking it out of the list. The pruning loops advance the index only when nothing
 * was removed at it, because RemoveAt shifts the next entry into the same slot. Movement checks
 * combine eMoveAI, taken from the first regen entry by SetMoveAI, with the bPathMoveCompleate
 * flag.
 */
using UnityEngine;
using System.Collections.Generic;                   // 리스트

/// <summary>
/// Bundles an animation state, sub-state and speed for a skill motion. Clear resets all four fields
/// to false, None and zero.
/// </summary>
public struct stAddSkillMotionSpeed
{
    public bool                         bProcess;
    public CAnimatorController.e_State  eState;
    public float                        fSubState;
    public float                        fSpeed;

    public void Clear()
    {
        bProcess = false;
        eState = CAnimatorController.e_State.None;
        fSubState = 0f;
        fSpeed = 0f;
    }
}

public class CMonsterInfo : CUnitInfo
{
    public enum e_AttackTarget
    {
        none        = 0,        // 없음.
        player      = 1,        // 플레이어 대상.
        Object      = 2,        // 적의 여러 부품 중에 하나 대상.
        anything    = 3,
    }

    public enum e_DoPathActionSkill
    {
        idle = 0,
        doing,
        end,
    }

    public enum e_SearchRangeType
    {
        none = 0,
        complete,
    }

    public enum e_WalkState
    {
        walk = 0,
        run,
        swim,
        fly,
        max,
    }

    public stCardInfo               sCardInfo;

    public float                    fSpeedMS            = 0f;
    public float                    fRunSpeedMS         = 0f;

    public string                   strRegenIndex       = string.Empty;
    public bool                     bCreatePosition     = false;
    public Vector3                  v3CreatePosition    = Vector3.zero;
    public Vector3                  v3CreateRotation    = Vector3.zero;
    /// <summary>
    /// Set together with lstMapRegen by SetMoveAI, and read by PathTypeMoveComplate and
    /// IsGoTargetUser.
    /// </summary>
    public stMapRegen.e_MoveAI      eMoveAI;
    public List<stMapRegen>         lstMapRegen         = new List<stMapRegen>();

    public List<CMonsterSkill>      lstMonsterSkill         = new List<CMonsterSkill>();        // 몬스터 스킬들 리스트.
    /// <summary>
    /// Filled by ClearDontMoveSkill with the sMonsterSkill.iIndex of each skill it removes.
    /// </summary>
    public List<int>                lstMonsterSkillBackup   = new List<int>();                  // 몬스터 스킬들 리스트 백업( 리저브. )
    public List<int>                lstReserveMonsterSkill  = new List<int>();                  // AI 에 의해 예약된 스킬 값 정보 리스트.

    public int                      iDoSkillPage        = 0;                                // 몬스터 스킬.

    public int                      iDoPathNo           = 0;                                // 현재 움직이는 패스 번호.
    public int                      iPrevDoPathNo       = 0;                                // 이전 움직인 패스 번호.

    public float                    fDoAICheckTime      = 0f;                               // AI 실행을 위해서 체크하는 시간.
    public float                    fDoAttackTime       = 0f;                               // 첫번째 스킬 사용 이후로 다시 스킬을 사용하는 시간 체크.
    public float                    fDoFollowTime       = 0f;                               // 몬스터의 무브포인트 거리 계산후 다시 설저하기 위해.
    public float                    fDoRoamingIdleTime  = 0f;                               // 로밍 타입 몬스터의 무브 시간 체크
    public float                    fDoPathActionTime   = 0f;                               // 몬스터의 액션 시간.
    public e_DoPathActionSkill      eDoPathActionSkill  = e_DoPathActionSkill.idle;         // 몬스터의 패스액션 스킬 사용
    public float                    fDoReTargetTime     = 0f;                               // 리타겟을 위한 갱신시간.
    public float                    fDoPathactionAICheckTime    = 0f;                       // 패스액션을 위한 AI 갱신 시간 체크
    /// <summary>
    /// Counts only in PathTypeMoveComplate, and only when eMoveAI is path.
    /// </summary>
    public bool                     bPathMoveCompleate;

    public bool                     bExistDontMoveSkill         = false;
    public bool                     bExistDontMoveSkill2        = false;
    public List<bool>               lstDoTimeSkill              = new List<bool>();
    public List<float>              lstDoActiveSkillCycle       = new List<float>();
    public List<bool>               lstDoHPSkill                = new List<bool>();

    public int                      iFollowTargetIndex;

    public Vector3                    v3PrevDestination           = Vector3.zero;
    public Vector3                  v3Destination               = Vector3.zero;

    public e_WalkState              eWalkState          = e_WalkState.walk;
    public float                    fSwimHeight         = 0.0f;

    public e_SearchRangeType        eSearchRangeType    = e_SearchRangeType.none;

    public float                    fAddedSpeed         = 0.0f;
    public float                    fAddedRunSpeed      = 0.0f;

    public e_AttackTarget           eAttackTarget           = e_AttackTarget.none;
    public stAddSkillMotionSpeed    sAddSkillMotionSpeed    = new stAddSkillMotionSpeed();
    public bool                     bSelfDestruct           = false;
    public bool                     bSelfDestructCount      = false;

    public Vector3                    v3AttackDirection   = Vector3.zero;
    public bool                     bPullPosition       = false;            // 플레이어에게 이동
    public string                   strGroup;
    
    public int[]                    arriHittedCount = new int[3];
    public bool[]                   arrbHitted      = new bool[3];

    public List<float>              lstRemovedPassiveTime   = new List<float>();
    public List<int>                lstRemovedPassiveIndex  = new List<int>();

    public List<float>              lstAddedPassiveTime     = new List<float>();
    public List<int>                lstAddedPassiveIndex    = new List<int>();

    public                          CMonsterInfo        ( )
    {
    }

    /// <summary>
    /// Destroys every non-null skill. Clear then drops any null entries the loop stepped over, so
    /// the list always ends empty.
    /// </summary>
    public void                     ClearMonsterSkill   ( )
    {
        CMonsterSkill    pMonsterSkill   = null;

        // i advances only past null entries, because after a RemoveAt the next skill has moved
        // into slot i. For [A, null, B]: A is removed, the null is skipped to i = 1, and B is
        // removed, leaving [null] for Clear.
        for ( int i = 0; i < lstMonsterSkill.Count; )
        {
            pMonsterSkill = lstMonsterSkill[i];

            if ( pMonsterSkill != null )
            {
                pMonsterSkill.OnDestroy( );

                lstMonsterSkill.RemoveAt( i );
                pMonsterSkill = null;

                continue;
            }

            ++i;
        }

        lstMonsterSkill.Clear( );
    }

    /// <summary>
    /// Removes only non-null skills whose bActiveSkill is false; unlike ClearMonsterSkill, it
    /// leaves nulls and active skills in place.
    /// </summary>
    public void                     ClearPassiveMonsterSkill    ( )
    {
        CMonsterSkill    pMonsterSkill   = null;

        for ( int i = 0; i < lstMonsterSkill.Count; )
        {
            pMonsterSkill = lstMonsterSkill[i];

            if ( pMonsterSkill != null && pMonsterSkill.bActiveSkill == false )
            {
                pMonsterSkill.OnDestroy( );

                lstMonsterSkill.RemoveAt( i );
                pMonsterSkill = null;

                continue;
            }

            ++i;
        }
    }

    /// <summary>
    /// Removes every skill of the given type, not just the first.
    /// </summary>
    public void                     RemoveMonsterSkill  ( stMonsterSkill.e_Type    eType )
    {
        CMonsterSkill   pMonsterSkill   = null;

        for ( int i = 0; i < lstMonsterSkill.Count; )
        {
            pMonsterSkill = lstMonsterSkill[i];

            if ( pMonsterSkill != null && pMonsterSkill.sMonsterSkill.eType == eType )
            {
                pMonsterSkill.OnDestroy( );

                lstMonsterSkill.RemoveAt( i );
                pMonsterSkill = null;

                continue;
            }

            ++i;
        }
    }

    /// <summary>
    /// Matches on sMonsterSkill.iIndex and removes all matches.
    /// </summary>
    public void                     RemoveMonsterSkill  ( int iIndex )
    {
        CMonsterSkill   pMonsterSkill   = null;

        for ( int i = 0; i < lstMonsterSkill.Count; )
        {
            pMonsterSkill = lstMonsterSkill[i];

            if ( pMonsterSkill != null && pMonsterSkill.sMonsterSkill.iIndex == iIndex )
            {
                pMonsterSkill.OnDestroy( );

                lstMonsterSkill.RemoveAt( i );
                pMonsterSkill = null;

                continue;
            }

            ++i;
        }
    }

    public void                     SetMoveAI           ( List<stMapRegen> _lstMapRegen )
    {
        // A null or empty list leaves both eMoveAI and lstMapRegen unchanged.
        if ( _lstMapRegen == null )
            return;

        if ( _lstMapRegen.Count == 0 )
            return;

        // The move AI comes from the first entry only. The caller's list object itself is stored,
        // so later changes to it show here.
        eMoveAI = _lstMapRegen[0].eMoveAI;
        lstMapRegen = _lstMapRegen;
    }

    /// <summary>
    /// True only when eMoveAI is path and bPathMoveCompleate is true; bResult is simply the
    /// constant true.
    /// </summary>
    public bool                     PathTypeMoveComplate()
    {
        bool bResult = true;

        if( eMoveAI == stMapRegen.e_MoveAI.path && bPathMoveCompleate == bResult )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Also true for the moveDown AI, whatever the path state.
    /// </summary>
    public bool                     IsGoTargetUser()
    {
        if ( PathTypeMoveComplate() == true || eMoveAI == stMapRegen.e_MoveAI.moveDown )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the first non-null match, or null. This overload compares CMonsterSkill.iIndex,
    /// whereas RemoveMonsterSkill(int) compares sMonsterSkill.iIndex.
    /// </summary>
    public CMonsterSkill            GetHaveMonsterSkill         ( int iIndex )
    {
        CMonsterSkill    pMonsterSkill   = null;

        for ( int i = 0; i < lstMonsterSkill.Count; ++i )
        {
            pMonsterSkill = lstMonsterSkill[i];

            if ( pMonsterSkill != null && pMonsterSkill.iIndex == iIndex )
            {
                return pMonsterSkill;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first non-null skill of the type, or null.
    /// </summary>
    public CMonsterSkill            GetHaveMonsterSkill         ( stMonsterSkill.e_Type    eType )
    {
        CMonsterSkill    pMonsterSkill   = null;

        for ( int i = 0; i < lstMonsterSkill.Count; ++i )
        {
            pMonsterSkill = lstMonsterSkill[i];

            if ( pMonsterSkill != null && pMonsterSkill.sMonsterSkill.eType == eType )
            {
                return pMonsterSkill;
            }
        }

        return null;
    }

    /// <summary>
    /// True on the first non-null skill whose type and bKeep flag pass
    /// stMonsterSkill.IsDontMoveSkill. ExistsDontMoveSkill2 differs only in using IsDontMoveSkill2.
    /// </summary>
    public bool                     ExistsDontMoveSkill( )
    {
        CMonsterSkill    pMonsterSkill   = null;

        for ( int i = 0; i < lstMonsterSkill.Count; ++i )
        {
            pMonsterSkill = lstMonsterSkill[i];

            if ( pMonsterSkill != null && stMonsterSkill.IsDontMoveSkill( pMonsterSkill.sMonsterSkill.eType, pMonsterSkill.sMonsterSkill.bKeep ) )
            {
                return true;
            }
        }

        return false;
    }

    public bool                     ExistsDontMoveSkill2()
    {
        CMonsterSkill pMonsterSkill = null;

        for ( int i = 0; i < lstMonsterSkill.Count; ++i )
        {
            pMonsterSkill = lstMonsterSkill[i];

            if ( pMonsterSkill != null && stMonsterSkill.IsDontMoveSkill2( pMonsterSkill.sMonsterSkill.eType, pMonsterSkill.sMonsterSkill.bKeep ) )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the same test as ExistsDontMoveSkill, so afterwards that method returns false. Null
    /// entries stay in the list.
    /// </summary>
    public void                     ClearDontMoveSkill( )
    {
        CMonsterSkill    pMonsterSkill   = null;

        for ( int i = 0; i < lstMonsterSkill.Count; )
        {
            pMonsterSkill = lstMonsterSkill[i];

            if ( pMonsterSkill != null && stMonsterSkill.IsDontMoveSkill( pMonsterSkill.sMonsterSkill.eType, pMonsterSkill.sMonsterSkill.bKeep ) )
            {
                // 백업을 한다.
                lstMonsterSkillBackup.Add( pMonsterSkill.sMonsterSkill.iIndex );

                pMonsterSkill.OnDestroy( );

                lstMonsterSkill.RemoveAt( i );
                continue;
            }

            ++i;
        }
    }

    /// <summary>
    /// Decides on the first non-null skill with bActiveSkill true and ignores the rest: false if
    /// its type is move or superArmor, true for any other type. Returns false when there is no
    /// active skill, so [passive, active move, active of another type] gives false.
    /// </summary>
    public bool                     CheckActiveMonsterCornerSkill()
    {
        CMonsterSkill pMonsterSkill = null;

        for ( int i = 0; i < lstMonsterSkill.Count; ++i )
        {
            pMonsterSkill = lstMonsterSkill[i];

            if ( pMonsterSkill != null && pMonsterSkill.bActiveSkill == true )
            {
                bool bCheckOk = true;

                switch ( pMonsterSkill.sMonsterSkill.eType )
                {
                    case stMonsterSkill.e_Type.move:
                    case stMonsterSkill.e_Type.superArmor:
                        {
                            bCheckOk = false;
                        }
                        break;
                }

                return bCheckOk;
            }
        }

        return false;
    }
}
