/// <summary>
/// Pauses one missile while the trigger is alive: Start sets its pause flag and OnDestroy clears
/// it, each looking the missile up again and doing nothing if it is gone.
/// </summary>
public class CTriggerThePauseMissile : CTrigger
{
    public CTriggerThePauseMissile(float fStartTime, float fDurationTime, int iIndex)
        : base(fStartTime, fDurationTime, iIndex)
    {
    }

    /** @brief 시작
     */
    public override void Start()
    {
        CMissileManager cMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);

        CMissile cMissile = cMissileManager.GetMissile(iIndex);
        if (cMissile == null)
        {
            return;
        }

        cMissile.bThePause = true;
    }

    /** @brief 파괴
     */
    public override void OnDestroy()
    {
        CMissileManager cMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);

        CMissile cMissile = cMissileManager.GetMissile(iIndex);
        if (cMissile == null)
        {
            return;
        }

        // Clearing the flag is unconditional, so a missile paused by another source is also
        // unpaused when this trigger ends.
        cMissile.bThePause = false;
    }

    /** @brief 갱신
     */
    public override void Update()
    {
    }
};
