/*
 * Teleports a living monster to the first regen entry found for strRegenPoint. Start keeps the
 * regen list and ends the skill when it is null, empty, or its first entry has an empty index.
 * Update requests mon_teleport_start; when that plays, it fires sound and FX once, hides the HP
 * bar and skill mark, and schedules delayed renderer-hide triggers. When the start animation ends,
 * it hides the unit, after-effect and shadow renderers and starts the timer. After fTime seconds
 * it sets a randomised create position near the regen point and shows the renderers again. Once
 * bCreatePosition reads false, it plays the arrival effects, requests mon_teleport_end, passes the
 * regen list to PathActionMoveRegenPoint and destroys the skill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class CMonsterSkillTeleport : CMonsterSkill
{
    private Vector3 m_v3EndPosition;

    /// <summary>
    /// Set when the arrival sound and FX have played; it gates the end animation and destruction.
    /// </summary>
    private bool m_bEndEffect;

    /// <summary>
    /// Time when the renderers were hidden; zero means the disappearance has not happened yet.
    /// </summary>
    private float m_fStartTime;

    private bool m_bStart;

    private bool m_bEnd;

    /// <summary>
    /// Replaced in Start by the map manager's list; only index 0 sets the destination, but the
    /// whole list goes to PathActionMoveRegenPoint.
    /// </summary>
    private List<stMapRegen> m_lstMapRegen = new List<stMapRegen>();

    public CMonsterSkillTeleport()
    {
    }

    public override void Start()
    {
        CMapManager cMapManager = this.Manager(CManager.EManagerID.MI_MAP_MANAGER) as CMapManager;
        this.m_lstMapRegen = cMapManager.GetlstMapRegen(this.m_sMonsterSkill.strRegenPoint, this.m_pUnit);
        if (this.m_lstMapRegen == null || this.m_lstMapRegen.Count == 0 || string.IsNullOrEmpty(this.m_lstMapRegen[0].strIndex) == true)
        {
            base.OnDestroy();
            return;
        }
    }

    public override void Update()
    {
        if (this.m_pUnit.pUnitInfo.bDied == true)
        {
            return;
        }
        if (this.m_fStartTime == 0f)
        {
            //순간이동 ^^
            if (this.m_bStart == false)
            {
                CAnimatorController.e_State animState = this.m_pUnit.GetAnimState();
                if (animState == CAnimatorController.e_State.mon_teleport_start)
                {
                    this.m_bStart = true;
                    CSoundManager cSoundManager = this.Manager(CManager.EManagerID.MI_SOUND_MANAGER) as CSoundManager;
                    cSoundManager.Play("fx_skill_teleport");
                    CUIManager cUIManager = this.Manager(CManager.EManagerID.MI_UI_MANAGER) as CUIManager;
                    cUIManager.AddDamageFX("Prefabs/FX/FX_teleport", this.m_pUnit.pMove.vPosition, 5f, 0f, false, false);
                    cUIManager.TimeOverHpBar2DUI(this.m_pUnit);
                    this.m_pUnit.MonsterMarkSkillEnable(false);
                    CTriggerManager cTriggerManager = this.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;

                    // strValue is an optional hide delay in seconds; empty or zero uses 70% of
                    // fEndMotionTime, so fEndMotionTime 1.0 hides after 0.7 s, while strValue
                    // "0.4" hides after 0.4 s.
                    float _fTeleportValue = 0f;
                    if (String.IsNullOrEmpty(this.m_sMonsterSkill.strValue) == false)
                    {
                        _fTeleportValue = float.Parse(this.m_sMonsterSkill.strValue);
                    }
                    if (_fTeleportValue == 0f)
                    {
                        cTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + this.m_pUnit.fEndMotionTime * 0.7f, 0f, this.m_pUnit.sVisualIndex, false, string.Empty));
                        // Each after-effect visual gets its own hide trigger with the same delay
                        // as the unit.
                        for (int j = 0; j < this.m_pUnit.lstAfterEffect.Count; j++)
                        {
                            cTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + this.m_pUnit.fEndMotionTime * 0.7f, 0f, this.m_pUnit.lstAfterEffect[j].pVisual.sVisualIndex, false, string.Empty));
                        }
                    }
                    else
                    {
                        cTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + _fTeleportValue, 0f, this.m_pUnit.sVisualIndex, false, string.Empty));
                        for (int j = 0; j < this.m_pUnit.lstAfterEffect.Count; j++)
                        {
                            cTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + _fTeleportValue, 0f, this.m_pUnit.lstAfterEffect[j].pVisual.sVisualIndex, false, string.Empty));
                        }
                    }
                }
                else
                {
                    this.m_pUnit.SetAnimState((int)(CAnimatorController.e_State.mon_teleport_start), true);
                }
            }
            else
            {
                CAnimatorController.e_State animState = this.m_pUnit.GetAnimState();
                // Once the animator leaves the start animation, all renderers are hidden
                // immediately regardless of the pending triggers, and fTime counts from this
                // moment.
                if (animState != CAnimatorController.e_State.mon_teleport_start)
                {
                    ((CVisualManager)Manager(CManager.EManagerID.MI_START_INIT)).RendererEnable(this.m_pUnit.pVisual.sVisualIndex, false, true);
                    for (int i = 0; i < this.m_pUnit.lstAfterEffect.Count; i++)
                    {
                        ((CVisualManager)Manager(CManager.EManagerID.MI_START_INIT)).RendererEnable(this.m_pUnit.lstAfterEffect[i].pVisual.sVisualIndex, false, true);
                    }
                    if (this.m_pUnit.pObjectShadowVisual != null)
                    {
                        ((CVisualManager)Manager(CManager.EManagerID.MI_START_INIT)).RendererEnable(this.m_pUnit.pObjectShadowVisual.sVisualIndex, false, true);
                    }
                    this.m_fStartTime = Time.time;
                }
            }
        }
        if (this.m_bEnd == false && this.m_fStartTime != 0f && this.m_fStartTime + this.m_sMonsterSkill.fTime < Time.time)
        {
            this.m_pUnit.pMonsterInfo.bCreatePosition = true;
            Vector3 position = this.m_lstMapRegen[0].v3Position;
            // Each axis gets its own random offset with -fRange and fRange as bounds; a regen x of
            // 10 with fRange 2 lands between 8 and 12.
            position.x += CSingleton<CRandomTable>.Instance.GetRandom(10, -this.m_lstMapRegen[0].fRange, this.m_lstMapRegen[0].fRange);
            position.z += CSingleton<CRandomTable>.Instance.GetRandom(11, -this.m_lstMapRegen[0].fRange, this.m_lstMapRegen[0].fRange);
            this.m_pUnit.pMonsterInfo.v3CreatePosition = position;
            this.m_pUnit.pMonsterInfo.v3CreateRotation = this.m_lstMapRegen[0].v3CreateRotation;

            CTriggerManager cTriggerManager = this.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER) as CTriggerManager;
            // Pending hide triggers are removed before showing the renderers, so a delayed hide
            // cannot blank the unit after it reappears.
            cTriggerManager.RemoveTrigger(this.m_pUnit.sVisualIndex, typeof(CTriggerRendererEnable));
            ((CVisualManager)Manager(CManager.EManagerID.MI_START_INIT)).RendererEnable(this.m_pUnit.pVisual.sVisualIndex, true, true);
            CVisualManager cVisualManager = this.Manager(CManager.EManagerID.MI_START_INIT) as CVisualManager;
            for (int i = 0; i < this.m_pUnit.lstAfterEffect.Count; i++)
            {
                cVisualManager.SetPosition(this.m_pUnit.lstAfterEffect[i].pVisual.sVisualIndex, this.m_pUnit.pMonsterInfo.v3CreatePosition);
                cVisualManager.SetRotation(this.m_pUnit.lstAfterEffect[i].pVisual.sVisualIndex, this.m_pUnit.pMonsterInfo.v3CreateRotation);
                cTriggerManager.RemoveTrigger(this.m_pUnit.lstAfterEffect[i].pVisual.sVisualIndex, typeof(CTriggerRendererEnable));
                ((CVisualManager)Manager(CManager.EManagerID.MI_START_INIT)).RendererEnable(this.m_pUnit.lstAfterEffect[i].pVisual.sVisualIndex, true, true);
                // After-effects are moved to the new create position and rotation and shown with
                // _Color alpha 0.3.
                cVisualManager.SetSkinnedMeshTextureAlpha(this.m_pUnit.lstAfterEffect[i].pVisual.sVisualIndex, "_Color", 0.3f);
            }
            if (this.m_pUnit.pObjectShadowVisual != null)
            {
                ((CVisualManager)Manager(CManager.EManagerID.MI_START_INIT)).RendererEnable(this.m_pUnit.pObjectShadowVisual.sVisualIndex, true, true);
            }
            this.m_bEnd = true;
            this.m_pUnit.MonsterMarkSkillEnable(true);
        }
        // Arrival effects wait until bCreatePosition, set true above, reads false again.
        if (this.m_bEnd == true)
        {
            //순간이동 마침 ^^
            if (this.m_bEndEffect == false && this.m_pUnit.pMonsterInfo.bCreatePosition == false)
            {
                this.m_bEndEffect = true;
                CSoundManager cSoundManager = this.Manager(CManager.EManagerID.MI_SOUND_MANAGER) as CSoundManager;
                cSoundManager.Play("fx_skill_teleport");
                Vector3 v3Pos = this.m_pUnit.pMove.vPosition;
                // The arrival FX is placed on the nearest navmesh point within 100 units, or at
                // the unit's position if none is found.
                if (NavMesh.SamplePosition(v3Pos, out CDefine.pNavMeshHit, 100f, -1) == true)
                {
                    v3Pos = CDefine.pNavMeshHit.position;
                }
                CUIManager cUIManager = this.Manager(CManager.EManagerID.MI_UI_MANAGER) as CUIManager;
                cUIManager.AddDamageFX("Prefabs/FX/FX_teleport", v3Pos, 5f, 0f, false, false);
            }
            if (this.m_bEndEffect == true)
            {
                CAnimatorController.e_State animState = this.m_pUnit.GetAnimState();
                // The skill ends in the same frame mon_teleport_end is requested, without waiting
                // for it to play; if that state is already current, it keeps running.
                if (animState != CAnimatorController.e_State.mon_teleport_end)
                {
                    this.m_pUnit.SetAnimState((int)(CAnimatorController.e_State.mon_teleport_end), true);

                    CAIManager cAIManager = this.Manager(CManager.EManagerID.MI_AI_MANAGER) as CAIManager;
                    cAIManager.PathActionMoveRegenPoint(m_pUnit, m_lstMapRegen);
                    base.OnDestroy();

                }
            }
        }
    }
}
