using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 유닛, 미사일의 이동 정보. 위치와 방향은 필드로 두어 x, y, z 를 따로 고칠 수 있다.
/// </summary>
public class CMove
{
    public enum e_formation
    {
        formation1 = 0,
        formation2,
    }

    public Vector3                      vPosition               = Vector3.zero;     // 현재 위치
    public Vector3                      vPrePosition            = Vector3.zero;     // 이전 위치
    public Vector3                      vRotation               = Vector3.zero;     // 회전(오일러)

    public Vector2                      v2Direction             = Vector2.zero;     // 이동 방향
    public Vector2                      v2UIPosition            = Vector2.zero;     // 스틱 위치
    public Vector2                      v2SaveDirection         = Vector2.zero;
    public float                        fSpeed                  = 0f;

    // 목표 지점 이동 (fStartTime ~ fEndTime 동안 v3StartPosition 에서 v3TargetPosition 으로)
    public Vector3                      v3StartPosition         = Vector3.zero;
    public Vector3                      v3TargetPosition        = Vector3.zero;
    public Vector3                      v3PreTargetPoition      = Vector3.zero;
    public float                        fDirection              = 0f;
    public float                        fStartTime              = 0f;
    public float                        fEndTime                = 0f;
    public bool                         bArrival                = false;
    public bool                         bReturn                 = false;
    public bool                         bRunAdvance             = false;

    public float                        fFollowTime             = 0f;
    public float                        fRandomMoveTime         = 0f;
    public float                        fRoamingMoveTime        = 0f;
    public float                        fSaveDirection          = 0f;
    public float                        fSaveRunPosTime         = 0f;
    public Vector3                      v3RandomTargetPosition  = Vector3.zero;
    public Vector3                      v3SavePosition          = Vector3.zero;
    public Vector3                      v3IntroPosition         = Vector3.zero;
    public Vector3                      v3PreAnimationPosition  = Vector3.zero;
    public e_formation                  eFormation              = e_formation.formation1;

    // 뛰는 중 위치 기록 (시간, 위치)
    public Dictionary<float, Vector3>   dicSaveRunPosition      = new Dictionary<float, Vector3>();

    // 회전 보간
    private float                       m_fRotationStartTime    = 0f;
    private float                       m_fRotationEndTime      = 0f;
    private Vector3                     m_v3RotationStart       = Vector3.zero;
    private Vector3                     m_v3RotationTarget      = Vector3.zero;

    public CMove()
    {
    }

    /// <summary>
    /// 기본 이동 속도로 되돌린다.
    /// </summary>
    public void InitSpeed()
    {
        fSpeed = 1.0f;
    }

    /// <summary>
    /// 입력, 목표 이동, 회전 보간을 모두 지운다. 위치는 그대로 둔다.
    /// </summary>
    public void Reset()
    {
        Stop();

        v3StartPosition     = Vector3.zero;
        v3PreTargetPoition  = Vector3.zero;
        fDirection          = 0f;
        fStartTime          = 0f;
        bArrival            = false;
        bReturn             = false;
        bRunAdvance         = false;
        v2SaveDirection     = Vector2.zero;
        fSaveDirection      = 0f;
        fFollowTime         = 0f;
        fRandomMoveTime     = 0f;
        fRoamingMoveTime    = 0f;
        m_fRotationEndTime  = 0f;
        dicSaveRunPosition.Clear();
    }

    /// <summary>
    /// 그 자리에 멈춘다.
    /// </summary>
    public void Stop()
    {
        fSpeed              = 0f;
        v2Direction         = Vector2.zero;
        v2UIPosition        = Vector2.zero;
        v3TargetPosition    = Vector3.zero;
        fEndTime            = 0f;
    }

    /// <summary>
    /// fSTime 부터 fETime 까지 v3Rotation 으로 돌도록 예약한다. 같은 목표면 진행중인 보간을 유지한다.
    /// </summary>
    public void TargetRotation(float fSTime, float fETime, Vector3 v3Rotation)
    {
        if (m_fRotationEndTime != 0f && m_v3RotationTarget == v3Rotation)
        {
            TargetRotation();
            return;
        }

        m_fRotationStartTime    = fSTime;
        m_fRotationEndTime      = fETime;
        m_v3RotationStart       = vRotation;
        m_v3RotationTarget      = v3Rotation;

        TargetRotation();
    }

    /// <summary>
    /// 예약된 회전을 시간에 맞춰 진행한다. 끝 시간이 지나면 목표 회전으로 맞추고 예약을 지운다.
    /// </summary>
    public void TargetRotation()
    {
        if (m_fRotationEndTime == 0f)
            return;

        if (m_fRotationEndTime <= Time.time || m_fRotationEndTime <= m_fRotationStartTime)
        {
            vRotation           = m_v3RotationTarget;
            m_fRotationEndTime  = 0f;
            return;
        }

        float fRate = Mathf.Clamp01((Time.time - m_fRotationStartTime) / (m_fRotationEndTime - m_fRotationStartTime));
        vRotation = Quaternion.Slerp(Quaternion.Euler(m_v3RotationStart), Quaternion.Euler(m_v3RotationTarget), fRate).eulerAngles;
    }
}
