/*
 * Trigger that, when it starts, sets the soldier camera's stored angle and rotates its target to
 * match; nothing is undone later.
 */
using UnityEngine;

public class CTriggerResetSoldierCameraAngle : CTrigger
{
    private Vector2 m_v2Point;

    /** @brief 생성자
     */
    public CTriggerResetSoldierCameraAngle(float fStartTime, float fDurationTime, Vector2 v2Point)
        : base(fStartTime, fDurationTime, 0)
    {
        m_v2Point = v2Point;
    }

    /** @brief 시작
     */
    public override void Start()
    {
        CCameraManager cCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);

        cCameraManager.pSoldierCamera.v2Point = m_v2Point;
        // x is used as yaw and y as pitch, with no roll; for example, a point of (90, 20) gives
        // Euler(20, 90, 0), which is pitched 20 degrees and turned 90.
        cCameraManager.pSoldierCamera.target.rotation = Quaternion.Euler(m_v2Point.y, m_v2Point.x, 0.0f);
    }

    /** @brief 파괴
     */
    public override void OnDestroy()
    {
    }

    /** @brief 갱신
     */
    public override void Update()
    {
    }
};
