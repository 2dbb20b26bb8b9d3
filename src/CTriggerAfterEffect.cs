/*
 * Drives a trail of afterimages behind a unit, using the unit's list of ghost visuals, each with
 * its own Animator. Start shows every ghost at 0.3 alpha and sizes two parallel per-slot lists to
 * match. While the trigger runs, Update copies the unit's current animator state into the next
 * free ghost every m_fDelay seconds, taking slots round-robin. Once the live animator confirms
 * that state, Update freezes the ghost in place and schedules a renderer-disable trigger to hide
 * it after m_fEraseTime. OnDestroy cancels those pending triggers and hides every ghost.
 */
using System.Collections.Generic;
using UnityEngine;

public class CTriggerAfterEffect : CTrigger
{
    /// <summary>
    /// Pairs a ghost visual with the Animator that plays its pose.
    /// </summary>
    public class cAfterEffect
    {
        public CVisual    pVisual;
        public Animator   pAnim;

        public cAfterEffect(CVisual visual, Animator anim)
        {
            pVisual = visual;
            pAnim   = anim;
        }
    }
    /// <summary>
    /// m_iShadowCount is the ghost count fixed in Start, and m_iShadowNumber is the next slot to
    /// fill, wrapping to 0.
    /// </summary>
    int m_iShadowCount;
    int m_iShadowNumber;
    float m_fTime;
    /// <summary>
    /// Per slot, m_lstUseTime holds the time the ghost was frozen, with 0 meaning free, and
    /// m_lstNameHash holds a state hash awaiting confirmation, with 0 meaning none.
    /// </summary>
    List<float>     m_lstUseTime  = new  List<float>();
    List<int>       m_lstNameHash = new  List<int>();
    float m_fDelay;
    float m_fEraseTime;

    /** @brief 생성자
     */
    public CTriggerAfterEffect(float fStartTime, float fDurationTime, int iIndex, float fDelay = 0.1f, float fEraseTime = 0.5f)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_fDelay = fDelay;
        m_fEraseTime = fEraseTime;
    }

    /** @brief 시작
     */
    public override void Start()
    {
        CUnitManager cUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CVisualManager cVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);

        CUnit cUnit = cUnitManager.GetUnit(iIndex);
        if (cUnit != null)
        {
            // If the unit is missing here, the count stays 0 and Update and OnDestroy loop over
            // nothing.
            m_iShadowCount = cUnit.lstAfterEffect.Count;
            for (int i = 0; i < cUnit.lstAfterEffect.Count; i++)
            {
                m_lstUseTime.Add(0);
                m_lstNameHash.Add(0);
                cVisualManager.RendererEnable(cUnit.lstAfterEffect[i].pVisual.sVisualIndex, true);
                cVisualManager.SetSkinnedMeshTextureAlpha(cUnit.lstAfterEffect[i].pVisual.sVisualIndex, "_Color", 0.3f);
            }
        }
    }

    /** @brief 파괴
     */
    public override void OnDestroy()
    {
        CUnitManager cUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CVisualManager cVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        CTriggerManager cTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

        CUnit cUnit = cUnitManager.GetUnit(iIndex);
        if (cUnit != null)
        {
            for (int i = 0; i < m_iShadowCount; i++)
            {
                cTriggerManager.RemoveTrigger(cUnit.lstAfterEffect[i].pVisual.sVisualIndex, typeof(CTriggerRendererEnable));
                cVisualManager.RendererEnable(cUnit.lstAfterEffect[i].pVisual.sVisualIndex, false);
            }
        }
    }

    /** @brief 갱신
     */
    public override void Update()
    {
        CUnitManager cUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CVisualManager cVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);

        CUnit cUnit = cUnitManager.GetUnit(iIndex);
        if (cUnit != null)
        {
            Animator aAnim = cUnit.pAnimatorController.GetAnimator();
            if (aAnim == null)
            {
                return;
            }

            for (int i = 0; i < m_iShadowCount; i++)
            {
                // A frozen slot is released m_fDelay seconds after it froze; for example, frozen
                // at 2.00 with a delay of 0.1, it is freed on the first Update after 2.10.
                if (m_lstUseTime[i] != 0 && m_lstUseTime[i] + m_fDelay < Time.time)
                {
                    m_lstUseTime[i] = 0;
                    m_lstNameHash[i] = 0;
                }

                // A pending slot stays pending until the live animator reports the same state
                // hash, so it freezes no earlier than the Update after the ghost started playing.
                if (m_lstNameHash[i] != 0)
                {
                    Animator aTestAnim = cUnit.lstAfterEffect[i].pAnim;
                    if (aTestAnim == null)
                    {
                        continue;
                    }
                    AnimatorStateInfo aniInfo = aAnim.GetCurrentAnimatorStateInfo(0);

                    if (aniInfo.nameHash == 0)
                    {
                        continue;
                    }

                    if (m_lstNameHash[i] == aniInfo.nameHash)
                    {
                        m_lstNameHash[i] = 0;
                        // Speed 0 holds the ghost on the pose it was given, and it is moved onto
                        // the unit's current transform.
                        aTestAnim.speed = 0.0f;
                        m_lstUseTime[i] = Time.time;
                        aTestAnim.gameObject.transform.position = aAnim.gameObject.transform.position;
                        aTestAnim.gameObject.transform.rotation = aAnim.gameObject.transform.rotation;

                        CTriggerManager cTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
                        cVisualManager.RendererEnable(cUnit.lstAfterEffect[i].pVisual.sVisualIndex, true);

                        // Any earlier hide trigger for this visual is removed first, so only the
                        // newest one, at Time.time + m_fEraseTime, can switch it off; with the
                        // default 0.5 a ghost frozen at 3.0 hides at 3.5.
                        cTriggerManager.RemoveTrigger(cUnit.lstAfterEffect[i].pVisual.sVisualIndex, typeof(CTriggerRendererEnable));
                        cTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + m_fEraseTime, 0, cUnit.lstAfterEffect[i].pVisual.sVisualIndex, false, ""));
                    }
                }
            }

            // The comparison is strict, so ghosts are started slightly more than m_fDelay apart,
            // and m_fTime starting at 0 lets the first one start at once.
            if (m_fTime + m_fDelay < Time.time)
            {
                m_fTime = Time.time;

                AnimatorStateInfo aniInfo = aAnim.GetCurrentAnimatorStateInfo(0);

                // If the current slot is busy or its object is inactive, m_iShadowNumber does not
                // advance, and the same slot is tried again after the next delay.
                if (m_iShadowNumber < m_iShadowCount && m_lstUseTime[m_iShadowNumber] == 0)
                {
                    Animator aTestAnim = cUnit.lstAfterEffect[m_iShadowNumber].pAnim;
                    CVisual pVisual = cUnit.lstAfterEffect[m_iShadowNumber].pVisual;
                    if (aTestAnim != null && pVisual != null && pVisual.pGameObject.activeInHierarchy == true)
                    {
                        aTestAnim.SetInteger("iState", aAnim.GetInteger("iState"));
                        aTestAnim.SetFloat("fSubState", aAnim.GetFloat("fSubState"));
                        aTestAnim.SetFloat("fMotionIndex", aAnim.GetFloat("fMotionIndex"));
                        aTestAnim.SetFloat("fMoveSpeed", aAnim.GetFloat("fMoveSpeed"));
                        aTestAnim.SetFloat("fMoveX", aAnim.GetFloat("fMoveX"));
                        aTestAnim.SetFloat("fMoveY", aAnim.GetFloat("fMoveY"));
                        aTestAnim.SetFloat("fMoveZ", aAnim.GetFloat("fMoveZ"));

                        // Copying the animator parameters and then playing the same state hash at
                        // the same normalized time makes the ghost match the unit's pose at this
                        // moment.
                        aTestAnim.Play(aniInfo.nameHash, 0, aniInfo.normalizedTime);
                        m_lstNameHash[m_iShadowNumber] = aniInfo.nameHash;
                        m_iShadowNumber++;

                        // With 3 ghosts, the slots are filled in the order 0, 1, 2, 0 and so on.
                        if (m_iShadowCount <= m_iShadowNumber)
                        {
                            m_iShadowNumber = 0;
                        }
                    }
                }
            }
        }
    }
};
