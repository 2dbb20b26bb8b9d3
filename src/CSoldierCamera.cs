using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 전투 카메라. target(CameraTarget) 이 유닛을 따라가고, 메인 카메라는 target 의 회전 방향 뒤에서 target 을 본다.
/// </summary>
public class CSoldierCamera
{
    public Transform        target;                                     // 카메라 피벗
    public Transform        soldier;                                    // 조종 유닛
    public Camera           mainCamera;

    public float            normalDistance          = 11f;
    public float            normalAimDistance       = 11f;
    public float            fHeight                 = 1.25f;
    /// <summary>
    /// This is the fraction of the gap closed per second while following. At 60 fps and 10, the
    /// pivot closes about 1/6 of the gap each frame, and a frame of 0.1 s or longer snaps onto the
    /// unit.
    /// </summary>
    public float            fFollowSpeed            = 10f;
    public Vector2          v2Point                 = new Vector2(0f, 40f);     // x : 수평각, y : 수직각

    public Vector3          v3AimPoint              = Vector3.zero;

    // 리플레이
    public Vector3          v3LastReplayCamPosition = Vector3.zero;
    public Quaternion       qLastReplayCamRotation  = Quaternion.identity;

    private struct stReplay
    {
        public Vector3      v3Position;
        public Quaternion   qRotation;
    }

    private const int       REPLAY_FRAME_MAX        = 300;              // 마지막 300 프레임만 기록
    private List<stReplay>  m_lstReplay             = new List<stReplay>();
    private int             m_iReplayFrame          = 0;

    private int             m_iTargetUnitIndex      = 0;
    private bool            m_bStart                = false;
    private bool            m_bCameraMovement       = false;

    public void Start()
    {
        m_bStart = true;
        m_bCameraMovement = false;
        m_iTargetUnitIndex = 0;

        // Without a pivot the camera still counts as started, but LateUpdate does nothing until
        // target is set.
        if (target == null)
            return;

        if (soldier != null)
            target.position = soldier.position;

        // Pitch comes from v2Point.y and yaw from v2Point.x, so the default looks down 40 degrees.
        target.rotation = Quaternion.Euler(v2Point.y, v2Point.x, 0f);
    }

    /// <summary>
    /// 따라갈 유닛 지정. 0 이면 조종 유닛.
    /// </summary>
    public void SetTargetUnit(int iIndex)
    {
        m_iTargetUnitIndex = iIndex;
    }

    /// <summary>
    /// 카메라가 처음 자리를 잡은 뒤부터 true.
    /// </summary>
    public bool GetCameraMovement()
    {
        return m_bCameraMovement;
    }

    Transform GetFollow()
    {
        // An index that no longer resolves to a unit falls back to the controlled soldier.
        if (m_iTargetUnitIndex != 0 && CSingletonMono<CGamePlay>.Instance != null)
        {
            CUnitManager pUnitManager = (CUnitManager)CSingletonMono<CGamePlay>.Instance.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            if (pUnitManager != null)
            {
                CUnit pUnit = pUnitManager.GetUnit(m_iTargetUnitIndex);
                if (pUnit != null && pUnit.pVisual != null)
                    return pUnit.pVisual.pTransform;
            }
        }

        return soldier;
    }

    public void LateUpdate()
    {
        if (m_bStart == false || target == null || mainCamera == null)
            return;

        Transform pFollow = GetFollow();
        if (pFollow == null)
            return;

        // 첫 프레임은 바로 붙이고 이후는 부드럽게 따라간다.
        if (m_bCameraMovement == false)
            target.position = pFollow.position;
        else
            target.position = Vector3.Lerp(target.position, pFollow.position, Mathf.Clamp01(Time.deltaTime * fFollowSpeed));

        target.rotation = Quaternion.Euler(v2Point.y, v2Point.x, 0f);

        float fDistance = normalDistance;
        CUnitManager pUnitManager = CSingletonMono<CGamePlay>.Instance != null ? (CUnitManager)CSingletonMono<CGamePlay>.Instance.Manager(CManager.EManagerID.MI_UNIT_MANAGER) : null;
        if (pUnitManager != null)
        {
            CUnit pUserUnit = pUnitManager.GetUserUnit();
            // The aim distance follows the user's own unit state, even while another unit is being
            // followed.
            if (pUserUnit != null && pUserUnit.pAnimatorController != null)
            {
                CAnimatorController.e_State eState = pUserUnit.GetAnimState();
                if (eState == CAnimatorController.e_State.AttackReady || eState == CAnimatorController.e_State.AttackIdle || eState == CAnimatorController.e_State.AttackShoot)
                    fDistance = normalAimDistance;
            }
        }

        Vector3 v3Pivot = target.position + Vector3.up * fHeight;
        Transform pCamera = mainCamera.transform;
        // The camera sits fDistance behind the pivot along target.forward, fHeight above the
        // followed position.
        pCamera.position = v3Pivot - target.forward * fDistance;
        pCamera.rotation = Quaternion.LookRotation(v3Pivot - pCamera.position);

        // 조준점 : 화면 중앙에서 나가는 선이 닿는 곳, 없으면 피벗 앞 지면.
        Ray ray = new Ray(pCamera.position, pCamera.forward);
        RaycastHit sHit;
        // The ray reaches four times the distance, e.g. 44 for 11.
        if (Physics.Raycast(ray, out sHit, fDistance * 4f))
        {
            v3AimPoint = sHit.point;
        }
        else
        {
            Vector3 v3Forward = pCamera.forward;
            v3Forward.y = 0f;
            // Looking straight down flattens forward to zero, so the aim point falls on the
            // followed unit.
            v3AimPoint = pFollow.position + v3Forward.normalized * fDistance;
        }

        m_bCameraMovement = true;

        stReplay sReplay;
        sReplay.v3Position = pCamera.position;
        sReplay.qRotation = pCamera.rotation;
        // A frame is recorded every LateUpdate, and past 300 the oldest is dropped.
        m_lstReplay.Add(sReplay);
        if (m_lstReplay.Count > REPLAY_FRAME_MAX)
            m_lstReplay.RemoveAt(0);
    }

    /// <summary>
    /// 기록된 마지막 프레임들을 처음부터 한 프레임씩 다시 재생한다. 끝나면 마지막 위치에 머문다.
    /// </summary>
    public void Replay()
    {
        if (mainCamera == null || m_lstReplay.Count == 0)
            return;

        // Past the end the index is clamped, so further calls hold the last pose.
        if (m_iReplayFrame >= m_lstReplay.Count)
            m_iReplayFrame = m_lstReplay.Count - 1;

        stReplay sReplay = m_lstReplay[m_iReplayFrame++];
        mainCamera.transform.position = v3LastReplayCamPosition = sReplay.v3Position;
        mainCamera.transform.rotation = qLastReplayCamRotation = sReplay.qRotation;
    }

    /// <summary>
    /// 재생 위치를 처음으로 되돌린다. 기록은 남긴다.
    /// </summary>
    public void ClearReplay()
    {
        // The recorded frames stay, so the next Replay starts again from the oldest kept frame.
        m_iReplayFrame = 0;
        v3LastReplayCamPosition = Vector3.zero;
        qLastReplayCamRotation = Quaternion.identity;
    }
}
