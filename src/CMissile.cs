/*
 * Moves a missile whose position lives in a CMove and whose look is a CVisual, reached through
 * managers in an indexed list. A caller fills the timing fields and end point first. CalcTime then
 * places the missile at its start, derives speed as distance over duration and turns the visual
 * toward the target. Each frame a subclass's Update writes m_pMove.vPosition. Several variants use
 * the normalized progress m_fScaledTime, sometimes eased through GetVelocity, while others step by
 * Time.deltaTime. Shared helpers snap height to the nav mesh, run a bounce, pulse shader colors
 * and orient the visual along the motion.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 미사일
/// </summary>
public abstract class CMissile
{
	/// <summary>
	/// 이펙트 시작 시간
	/// </summary>
	protected float m_fStartTime;
	public float fStartTime
	{
		set { m_fStartTime = value; }
		get { return m_fStartTime; }
	}

	/// <summary>
	/// 이펙트 종료 시간
	/// </summary>
	protected float m_fEndTime;
	/// <summary>
	/// CMissileTrajectory adds 5 seconds to this and to m_fMoveEndTime once, when a guided missile
	/// first comes near the ground.
	/// </summary>
	public float fEndTime
	{
		set { m_fEndTime = value; }
		get { return m_fEndTime; }
	}

    /// <summary>
    /// 미사일 이동 종료 시간
    /// </summary>
    protected float m_fMoveEndTime;
    public float fMoveEndTime
    {
        set { m_fMoveEndTime = value; }
        get { return m_fMoveEndTime; }
    }

    /// <summary>
    /// 지속 시간 m_fEndTime - m_fStartTime
    /// </summary>
    protected float m_fDurationTime;
	/// <summary>
	/// CalcTime divides the distance by this value, so it must be set before that call; zero yields
	/// an infinite or NaN speed.
	/// </summary>
	public float fDurationTime
	{
		set { m_fDurationTime = value; }
		get { return m_fDurationTime; }
	}

	/// <summary>
	/// 지속 시간 비유 : (m_fUpdateTime - m_fStartTime) / m_fDurationTime
	/// </summary>
	protected float m_fScaledTime;
	/// <summary>
	/// The XZ and Bezier updates, GetVelocity and UpdateRotation read this as 0 to 1 progress. No
	/// method here assigns it, so movement advances only as the owner updates it through the
	/// setter.
	/// </summary>
	public float fScaledTime
	{
		set { m_fScaledTime = value; }
		get { return m_fScaledTime; }
	}

	/// <summary>
	/// Update에서 사용하는 시간
	/// </summary>
	protected float m_fUpdateTime;
	public float fUpdateTime
	{
		set { m_fUpdateTime = value; }
		get { return m_fUpdateTime; }
	}

    /// <summary>
    /// Elapsed time in the current color pulse, running from 0 up to twice m_fChangeTime before
    /// wrapping back to 0.
    /// </summary>
    float m_fColorTime;
    /// <summary>
    /// Half a pulse: with 0.5 the fade out and back together take about one second.
    /// </summary>
    float m_fChangeTime = 0.5f;
	/// <summary>
	/// 미사일 인덱스, 생성 인덱스
	/// </summary>
	protected int m_iIndex;
	public int iIndex
	{
		set { m_iIndex = value; }
		get { return m_iIndex; }
	}

    /// <summary>
    /// 비쥬얼 인덱스
    /// </summary>
    protected short m_sVisualIndex;
    public short sVisualIndex
    {
        set { m_sVisualIndex = value; }
        get { return m_sVisualIndex; }
    }

    /// <summary>
    /// 미사일 데이타 테이블상의 인덱스
    /// </summary>
    protected int m_iMissileIndex;
	public int iMissileIndex
	{
		set { m_iMissileIndex = value; }
		get { return m_iMissileIndex; }
	}

    /// <summary>
    /// 발사 사운드
    /// </summary>
    protected string m_strLaunchSound = string.Empty;
    public string strLaunchSound
    {
        set { m_strLaunchSound = value; }
        get { return m_strLaunchSound; }
    }

    /// <summary>
    /// 시작 위치 문자열
    /// </summary>
    protected string m_strStartPosition = string.Empty;
    public string strStartPosition
    {
        set { m_strStartPosition = value; }
        get { return m_strStartPosition; }
    }

	/// <summary>
	/// 시작 위치
	/// </summary>
	protected Vector3 m_v3RelativePosition;
	public Vector3 v3RelativePosition
	{
		set { m_v3RelativePosition = value; }
		get { return m_v3RelativePosition; }
	}

    /// <summary>
    /// 시작 위치2 : 미사일을 발사한 유닛의 위치에서 파티클 옵셋 위칫값
    /// </summary>
    protected Vector3 m_v3AbsolutePosition;
    public Vector3 v3AbsolutePosition
    {
        set { m_v3AbsolutePosition = value; }
        get { return m_v3AbsolutePosition; }
    }

    /// <summary>
    /// 움직이는 속도
    /// </summary>
    protected float m_fPower;
    public float fPower
    {
        set { m_fPower = value; }
        get { return m_fPower; }
    }

    /// <summary>
    /// 미사일 설치한 스킬 인덱스
    /// </summary>
    protected int m_iSkillIndex;
    public int iSkillIndex
    {
        set { m_iSkillIndex = value; }
        get { return m_iSkillIndex; }
    }

	/// <summary>
	/// 이동
	/// </summary>
	protected CMove m_pMove;
	public CMove pMove
	{
		set { m_pMove = value; }
		get { return m_pMove; }
	}

    /// <summary>
    /// 비쥬얼
    /// </summary>
    protected CVisual m_pVisual;
    public CVisual pVisual
    {
        set { m_pVisual = value; }
        get { return m_pVisual; }
    }

    /// <summary>
    /// 미사일 그림자 비쥬얼
    /// </summary>
    protected CVisual m_pObjectShadowVisual;
    public CVisual pObjectShadowVisual
    {
        set { m_pObjectShadowVisual = value; }
        get { return m_pObjectShadowVisual; }
    }

	/// <summary>
	/// 미사일 정보
	/// </summary>
	protected stMissileInfo m_sMissileInfo;
	public stMissileInfo sMissileInfo
	{
		set { m_sMissileInfo = value; }
		get { return m_sMissileInfo; }
	}

	/// <summary>
	/// 시작 위치
	/// </summary>
	protected Vector3 m_v3StartPos;
	public Vector3 v3StartPos
	{
		set { m_v3StartPos = value; }
		get { return m_v3StartPos; }
	}

	/// <summary>
	/// 목표 위치
	/// </summary>
	protected Vector3 m_v3EndPos;
	public Vector3 v3EndPos
	{
		set { m_v3EndPos = value; }
		get { return m_v3EndPos; }
	}

	/// <summary>
	/// 목표까지의 거리
	/// </summary>
	protected float m_fDistance;
	public float fDistance
	{
		set { m_fDistance = value; }
		get { return m_fDistance; }
	}

    /// <summary>
    /// 유닛
    /// </summary>
    protected CUnit m_pUnit;
    public CUnit pUnit
    {
        set { m_pUnit = value; }
        get { return m_pUnit; }
    }

    /// <summary>
    /// 미사일 바운드
    /// </summary>
    bool m_bBounding;
    /// <summary>
    /// UpdateBound latches this true once the missile drops below the surface under it, and never
    /// clears it.
    /// </summary>
    public bool bBounding
    {
        set { m_bBounding = value; }
        get { return m_bBounding; }
    }

    /// <summary>
    /// 미사일 타격 시간
    /// </summary>
    protected float m_fHitTime;
    public float fHitTime
    {
        set { m_fHitTime = value; }
        get { return m_fHitTime; }
    }

    /// <summary>
    /// 경고 효과 시간
    /// </summary>
    protected float m_fWarningTime;
    public float fWarningTime
    {
        set { m_fWarningTime = value; }
        get { return m_fWarningTime; }
    }

    /// <summary>
    /// 위험 비쥬얼
    /// </summary>
    CVisual m_pDangerMark;
    public CVisual pDangerMark
    {
        set { m_pDangerMark = value; }
        get { return m_pDangerMark; }
    }

    /// <summary>
    /// 발사 여부
    /// </summary>
    bool m_bLaunchSound;
    public bool bLaunchSound
    {
        set { m_bLaunchSound = value; }
        get { return m_bLaunchSound; }
    }

    /// <summary>
    /// 이동 여부
    /// </summary>
    bool m_bLaunchEnable;
    public bool bLaunchEnable
    {
        set { m_bLaunchEnable = value; }
        get { return m_bLaunchEnable; }
    }

    /// <summary>
    /// 미사일을 설치한 위치에서 폭팔
    /// </summary>
    bool m_bSelfPosition;
    public bool bSelfPosition
    {
        set { m_bSelfPosition = value; }
        get { return m_bSelfPosition; }
    }

    /// <summary>
    /// 경고 효과
    /// </summary>
    bool m_bWarning;
    public bool bWaring
    {
        set { m_bWarning = value; }
        get { return m_bWarning; }
    }

    /// <summary>
    /// 웨이브 몬스터 발동 활성화
    /// </summary>
    bool m_bSummonWaveMonster;
    public bool bSummonWaveMonster
    {
        set { m_bSummonWaveMonster = value; }
        get { return m_bSummonWaveMonster; }
    }

    /// <summary>
    /// 부모 미사일 여부
    /// </summary>
    bool m_bParentMissile;
    public bool bParentMissile
    {
        set { m_bParentMissile = value; }
        get { return m_bParentMissile; }
    }

    /// <summary>
    /// 아이템 발사 체크
    /// </summary>
    List<bool> m_lstLaunchExplosion;
    public List<bool> lstLaunchExplosion
    {
        set { m_lstLaunchExplosion = value; }
        get { return m_lstLaunchExplosion; }
    }

    bool m_bThePause;
    public bool bThePause
    {
        set { m_bThePause = value; }
        get { return m_bThePause; }
    }

	/// <summary>
	/// 매니저 리스트
	/// </summary>
	List<CManager> m_lstManager;
	/// <summary>
	/// Indexed by the integer value of CManager.EManagerID, so the list order must match the enum.
	/// </summary>
	public List<CManager> lstManager
	{
		get { return m_lstManager; }
		set { m_lstManager = value; }
	}

    //============================================
    //Manager 얻기
    //============================================
    public CManager Manager(CManager.EManagerID eManagerID)
	{
		// A missing list or an ID past its end yields null instead of throwing. UpdateColor,
		// CalcTime and CMissileTrajectory cast and dereference the result, so they depend on the
		// list being set.
		if (m_lstManager == null) { return null; }
		if ((int)eManagerID < m_lstManager.Count)
		{
			return m_lstManager[(int)eManagerID];
		}
		return null;
	}

	/// <summary>
	/// 유닛 충돌 체크 리스트
	/// </summary>
	protected List<CCollisionProcess> m_lstCollisionProcess = new List<CCollisionProcess>();

    /// <summary>
    /// 캡슐 높이 얻기
    /// </summary>
    float GetHeight()
    {
        // Collider types are tried box, sphere, then capsule, and the first one found wins. The
        // sphere returns its radius while the others return a full height; an object with none
        // gives 0. m_pVisual and its game object must exist.
        BoxCollider pBoxCollider = (BoxCollider)m_pVisual.pGameObject.GetComponent(typeof(BoxCollider));
        if (pBoxCollider != null)
        {
            return pBoxCollider.size.y;
        }

        SphereCollider pSphereCollider = (SphereCollider)m_pVisual.pGameObject.GetComponent(typeof(SphereCollider));
        if (pSphereCollider != null)
        {
            return pSphereCollider.radius;
        }

        CapsuleCollider pCapsuleCollider = (CapsuleCollider)m_pVisual.pGameObject.GetComponent(typeof(CapsuleCollider));
        if (pCapsuleCollider != null)
        {
            return pCapsuleCollider.height;
        }

        return 0.0f;
    }

    /// <summary>
    /// 정보에 따른 그라운드 면에 업데이트
    /// </summary>
    public void UpdateGround()
    {
        // Only ground-kept missiles are adjusted; other keep types leave the height untouched.
        if (sMissileInfo.eKeepType == stMissileInfo.e_KeepType.ground)
        {
            //자연적으로 그라운드에서 옵셋만큼 이동하는 방법으로 처리
            Vector3 v3Position = Vector3.zero;
            // Finds the closest nav mesh point within 100 units of the current position across all
            // areas (mask -1), writing the hit into the shared CDefine.pNavMeshHit.
            if (UnityEngine.AI.NavMesh.SamplePosition(m_pMove.vPosition, out CDefine.pNavMeshHit, 100.0f, -1))
            {
                v3Position = CDefine.pNavMeshHit.position;
            }

            // A failed sample leaves v3Position at zero, so a surface point exactly at the origin
            // is treated the same as no hit.
            if (v3Position != Vector3.zero)
            {
                // Height becomes ground height plus the target offset's y, e.g. ground 2.0 and
                // offset 0.5 give 2.5; x and z are kept.
                m_pMove.vPosition.y = v3Position.y + m_sMissileInfo.v3Target.y;
            }
        }
    }

    public bool UpdateBound()
    {
        // Casts straight down from a point GetHeight() below the missile's position, reaching as
        // far as its height plus 100 units.
        Ray tLay = new Ray(m_pMove.vPosition + new Vector3(0.0f, -GetHeight(), 0.0f), Vector3.down);
        RaycastHit sHit;
        Physics.Raycast(tLay, out sHit, m_pMove.vPosition.y + 100.0f);

        // A miss leaves sHit at its default, whose transform is null, so the method returns false
        // with no movement.
        if (sHit.transform == null)
        {
            return false;
        }

        CDefine.DebugLog(m_pMove.vPosition.y.ToString() + "  :  " + sHit.point.y + " : " + sHit.transform.name);
        if (sHit.collider == null)
        {
            return false;
        }

        // Bouncing starts on the first frame the position is below the hit point and then stays
        // on, so later frames skip this comparison.
        if (m_bBounding == false)
        {
            if (m_pMove.vPosition.y < sHit.point.y)
            {
                m_bBounding = true;
            }
        }

        if (m_bBounding == false)
        {
            return false;
        }

        // While bouncing, each axis moves by a fixed amount times Time.deltaTime. The y axis also
        // loses half of CDefine.GT times deltaTime squared, e.g. a 0.02 s frame drops it by 0.0002
        // × GT.
        m_pMove.vPosition.x = 30.0f * Mathf.Cos(30.0f) * Time.deltaTime + m_pMove.vPosition.x;
        m_pMove.vPosition.y = 30.0f * Mathf.Sin(30.0f) * Time.deltaTime - 0.5f * CDefine.GT * Time.deltaTime * Time.deltaTime + m_pMove.vPosition.y;
        m_pMove.vPosition.z = 30.0f * Mathf.Sin(30.0f) * Time.deltaTime + m_pMove.vPosition.z;

        return true;
    }

    /// <summary>
    /// 컬러 값 업데이트
    /// </summary>
    public void UpdateColor()
    {
        // With no color name there is no pulse and no shader change.
        if (string.IsNullOrEmpty(m_sMissileInfo.strColor) == true)
        {
            return;
        }

        // The visual manager is read from the MI_START_INIT slot and is dereferenced right away,
        // so it must be present.
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

        //광원 쉐이더에 대한 예외 처리
        if(pVisualManager.GetShaderName(m_pVisual.sVisualIndex) == "Outlined/Toon2")
        {
            return;
        }

        // These defaults stand when the name matches no case: white main and rim colors with rim
        // power 5, which are still written to the shader at the end.
        Color tMainColor = Color.white;       
        Color tRimColor = Color.white;       
        float fRimPower = 5.0f;

        // Picks the base main and rim colors from the name; most names set both to the same Unity
        // color.
        switch (m_sMissileInfo.strColor)
        {
            case "black":
                tMainColor = Color.black;
                tRimColor = Color.black;
                break;
            case "blue":
                tMainColor = Color.blue;
                tRimColor = Color.blue;
                break;
            case "clear":
                tMainColor = Color.clear;
                tRimColor = Color.clear;
                break;
            case "cyan":
                tMainColor = Color.cyan;
                tRimColor = Color.cyan;
                break;
            case "gray":
                tMainColor = Color.gray;
                tRimColor = Color.cyan;
                break;
            case "green":
                tMainColor = Color.green;
                tRimColor = Color.green;
                break;
            case "grey":
                tMainColor = Color.grey;
                tRimColor = Color.grey;
                break;
            case "magenta":
                tMainColor = Color.magenta;
                tRimColor = Color.magenta;
                break;
            case "red":
                tMainColor = Color.red;
                tRimColor = Color.red;
                break;
            case "white":
                tMainColor = Color.white;
                tRimColor = Color.white;
                break;
            case "yellow":
                tMainColor = Color.yellow;
                tRimColor = Color.yellow;
                break;
        }

        //m_fColorTime 0 ~ 1, 1 ~ 0
        m_fColorTime += Time.deltaTime;
        // Wraps after two half-periods: with m_fChangeTime 0.5 the timer runs from 0 to 1.0 and
        // restarts at 0, dropping any overshoot from that frame.
        if (m_fColorTime > m_fChangeTime * 2.0f)
        {
            m_fColorTime = 0.0f;
        }

        // In the first half, t / m_fChangeTime rises from 0 to 1, so most rim alphas fall from 1
        // to 0. Red raises green and blue toward white, yellow raises blue, and white raises rim
        // power from 1 to 5.
        if (m_fColorTime < m_fChangeTime)
        {
            switch (m_sMissileInfo.strColor)
            {
                case "black":
                    tRimColor.a = m_fColorTime / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
                case "blue":
                    tRimColor.a = m_fColorTime / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
                case "clear":
                    tRimColor.a = m_fColorTime / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
                case "cyan":
                    tRimColor.a = m_fColorTime / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
                case "gray":
                    tRimColor.a = m_fColorTime / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
                case "green":
                    tRimColor.a = m_fColorTime / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
                case "grey":
                    tRimColor.a = m_fColorTime / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
                case "magenta":
                    tRimColor.a = m_fColorTime / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
                case "red":
                    tMainColor.g = tMainColor.b = m_fColorTime / m_fChangeTime;
                    tRimColor.a = m_fColorTime / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
                case "white":
                    fRimPower = 1.0f;
                    fRimPower += m_fColorTime / m_fChangeTime * 4.0f;
                    break;
                case "yellow":
                    tMainColor.b = m_fColorTime / m_fChangeTime;
                    tRimColor.a = m_fColorTime / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
            }
        }
        else
        {
            // The second half mirrors the first: (m_fChangeTime - (t - m_fChangeTime)) /
            // m_fChangeTime falls from 1 to 0. With t 0.75 and 0.5 it gives 0.5, so rim alpha
            // climbs back toward 1 and the other channels return.
            switch (m_sMissileInfo.strColor)
            {
                case "black":
                    tRimColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
                case "blue":
                    tRimColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
                case "clear":
                    tRimColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
                case "cyan":
                    tRimColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
                case "gray":
                    tRimColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
                case "green":
                    tRimColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
                case "grey":
                    tRimColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
                case "magenta":
                    tRimColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
                case "red":
                    tMainColor.g = tMainColor.b = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    tRimColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
                case "white":
                    fRimPower = 1.0f;
                    fRimPower += (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime * 4.0f;
                    break;
                case "yellow":
                    tMainColor.b = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    tRimColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    tRimColor.a = 1.0f - tRimColor.a;
                    break;
            }
        }

        // Writes main color, rim color and rim power for the named rim-light shader on this
        // visual. The timer only advances when this method runs, so the pulse animates only while
        // it is called each frame.
        pVisualManager.ChangeShaderColor(m_pVisual.sVisualIndex, "Toony Gooch/Toony Gooch RimLight", "_Color", tMainColor, "_RimColor", tRimColor, "_RimPower", fRimPower);
    }

    /// <summary>
    /// 미사일 업데이트 로테이션 
    /// </summary>
    public void UpdateRotation()
    {
        //지정 좌표로 진행
        if (m_bSelfPosition == false && m_pMove.vPrePosition != Vector3.zero && m_pMove.vPosition != Vector3.zero && m_pMove.vPosition - m_pMove.vPrePosition != Vector3.zero)
        {
            // Faces the direction travelled since the previous position. This is skipped for
            // self-placed missiles, zero vectors or no movement, where there is no direction to
            // look along.
            m_pMove.vRotation = Quaternion.LookRotation(m_pMove.vPosition - m_pMove.vPrePosition).eulerAngles;
        }

        // Adds spin in proportion to progress, e.g. v3AddRotation.y 1 at scaledTime 0.5 adds 180
        // degrees. When the line above is skipped, this stacks on the previous call's rotation.
        m_pMove.vRotation = m_pMove.vRotation + m_sMissileInfo.v3AddRotation * 360.0f * m_fScaledTime;
    }

	/// <summary>
	/// 위치 스트레이트
	/// </summary>
	/// <param name="v3Start"> 시작 위치 </param>
	public void CalcTime(Vector3 v3Start)
	{
		// Start point, live position and visual transform all begin at the same point; m_pVisual
		// must already exist.
		m_pVisual.pTransform.position = m_pMove.vPosition = m_v3StartPos = v3Start;

		//목표까지의 거리 구하기
		m_fDistance = Vector3.Distance(m_v3StartPos, m_v3EndPos);

        //시간당 위치
        m_fPower = m_fDistance / m_fDurationTime;

        //지금 자신의 위치에 미사일 설치에 대한 예외처리
        if (m_bSelfPosition == true)
        {
            // A self-placed missile barely moves: its end sits 0.001 above the start and its speed
            // is cut to 0.001. This replaces the distance over duration value, e.g. 10 units over
            // 2 s gives 5.
            m_v3EndPos = m_v3StartPos;
            m_v3EndPos.y += 0.001f;
            m_fPower = 0.001f;
        }

        //고정이미사일일 경우 높이 z축 상이 문제 예외 처리
        if (m_sMissileInfo.eType == stMissileInfo.e_Type.straight)
        {
            // This runs after the distance is taken, so m_fPower still includes any height
            // difference while the end point itself is flattened.
            m_v3EndPos.y = m_v3StartPos.y;
        }

        // Orients only when there is a real direction: the missile is not self-placed, neither
        // point is at the origin, and the two points differ.
        if (m_bSelfPosition == false && m_v3StartPos != Vector3.zero && m_v3EndPos != Vector3.zero && m_v3EndPos - m_v3StartPos != Vector3.zero)
        {
            m_pMove.vRotation = Quaternion.LookRotation(m_v3EndPos - m_v3StartPos).eulerAngles;

            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
            // The rotation is reset before the new euler angles are applied for m_sVisualIndex.
            pVisualManager.ResetRotation(m_sVisualIndex);
            pVisualManager.SetRotation(m_sVisualIndex, m_pMove.vRotation);
        }
    }

	/// <summary>
	/// 움직이는 시간값
	/// </summary>
	protected float GetVelocity()
	{
		float fVelocity = 0;

		// Eases progress; each listed curve maps 0 to 0 and 1 to 1. At scaledTime 0.5 the results
		// are NORMAL 0.5, ADD 0.25, SUB 0.625, ADD2 0.125 and SUB2 0.75. Any other level type
		// gives 0.
		switch (m_sMissileInfo.eMissileLevelType)
		{
			case stMissileInfo.MISSILEVELTYPE.NORMAL:
				fVelocity = m_fScaledTime;
				break;
			case stMissileInfo.MISSILEVELTYPE.ADD:
				fVelocity = m_fScaledTime * m_fScaledTime;
				break;
			case stMissileInfo.MISSILEVELTYPE.SUB:
				fVelocity = m_fScaledTime * (1.5f - m_fScaledTime * 0.5f);
				break;
			case stMissileInfo.MISSILEVELTYPE.ADD2:
				fVelocity = m_fScaledTime * m_fScaledTime * m_fScaledTime;
				break;
			case stMissileInfo.MISSILEVELTYPE.SUB2:
				fVelocity = m_fScaledTime * (2.0f - m_fScaledTime);
				break;
		}

		return fVelocity;
	}

	/// <summary>
	/// 방향
	/// </summary>
	public Vector3 GetDirection(Vector3 _dir)
	{
		Vector3 dir = _dir;

		// Takes the vector from the given point to m_v3EndPos and normalizes it. If the point
		// already is the end, the point itself comes back rather than a direction.
		dir.x = m_v3EndPos.x - _dir.x;
		dir.z = m_v3EndPos.z - _dir.z;
		dir.y = m_v3EndPos.y - _dir.y;

		if (dir.x == 0 && dir.y == 0 && dir.z == 0)
            return _dir;

		dir.Normalize();

		return dir;
	}

	/// <summary>
	/// 현재 위치
	/// </summary>
	protected Vector3 GetCurPos(Vector3 _pos, float fVelocity)
	{
		// Direction is always taken from the start point, not from _pos. The path is therefore a
		// fixed straight ray, and nothing here stops the missile at the end.
		Vector3 _dir = GetDirection(m_v3StartPos);

		Vector3 v3Position = Vector3.zero;
		// Each axis advances by power times fVelocity along that ray, e.g. power 5 and a 0.02 s
		// step move 0.1 units.
		v3Position.x = _pos.x + _dir.x * m_fPower * fVelocity;
		v3Position.y = _pos.y + _dir.y * m_fPower * fVelocity;
		v3Position.z = _pos.z + _dir.z * m_fPower * fVelocity;
		return v3Position;
	}

	/// <summary>
	/// 충돌 체크
	/// </summary>
	public void AddCollisionProcess(CCollisionProcess pCollisionProcess)
	{
		m_lstCollisionProcess.Add(pCollisionProcess);
	}

	/// <summary>
	/// 충돌 체크 전부 허용
	/// </summary>
	public void EnableAllCollision(bool bValue)
	{
		int iCount = m_lstCollisionProcess.Count;
		for (int i = 0; i < iCount; i++)
		{
			// Every registered process receives the same flag, with 0 as the second argument.
			m_lstCollisionProcess[i].EnableCollider(bValue, 0);
		}
	}

	//============================================
	//업데이트
	//============================================
	public abstract void Update();
}

/// <summary>
/// 미사일 - XZ 평면 직선 이동
/// </summary>
public class CMissileStraightXZ : CMissile
{
    public CMissileStraightXZ()
    {

    }

    public override void Update()
    {
        //이동 불가능
        if (m_v3StartPos == m_v3EndPos)
        {
            // When start and end are identical, the position is left untouched.
            return;
        }

        // Blends x and z linearly by progress, e.g. start x 0, end x 10 and scaledTime 0.3 give 3;
        // y is never written here.
        m_pMove.vPosition.x = m_v3StartPos.x + (m_v3EndPos.x - m_v3StartPos.x) * m_fScaledTime;
        m_pMove.vPosition.z = m_v3StartPos.z + (m_v3EndPos.z - m_v3StartPos.z) * m_fScaledTime;
    }
}

/// <summary>
/// 미사일 - XZ 평면 곡선 이동
/// </summary>
public class CMissileBezierXZ : CMissile
{
    Vector3 m_v3OffSet;

    public CMissileBezierXZ(Vector3 v3OffSet)
    {
        m_v3OffSet = v3OffSet;
    }

    public override void Update()
    {
        // Progress is halved, so f only spans 0 to 0.5 as scaledTime goes from 0 to 1.
        float f = m_fScaledTime * 0.5f;
        // Blends start, end and m_v3OffSet with weights 1-2f³, 2f-2f² and f². At f 0 the point is
        // exactly the start, and the offset's pull grows with f squared; only x and z change.
        m_pMove.vPosition.x = m_v3StartPos.x * (1.0f - 2.0f * f * f * f) + m_v3EndPos.x * (2.0f * f - 2.0f * f * f) + m_v3OffSet.x * (f * f);
        m_pMove.vPosition.z = m_v3StartPos.z * (1.0f - 2.0f * f * f * f) + m_v3EndPos.z * (2.0f * f - 2.0f * f * f) + m_v3OffSet.z * (f * f);
    }
}

/// <summary>
/// 미사일 - 랜덤 곡선 포물선 이동
/// </summary>
public class CMissileBezierTrajectoryXZ : CMissile
{
    float m_fOffSet;
    /// <summary>
    /// Nine jitter values are fixed at construction, so this missile's curve keeps one shape for
    /// its whole flight.
    /// </summary>
    float[] m_fRand = new float[9];

    public CMissileBezierTrajectoryXZ(float fOffSet)
    {
        m_fOffSet = fOffSet;

        for (int i = 0; i < 9; ++i)
        {
            // Each value comes from the shared random table under its own key, within half the
            // offset on either side, e.g. offset 4 gives -2 to 2.
            m_fRand[i] = CSingleton<CRandomTable>.Instance.GetRandom(20 + i, -m_fOffSet / 2.0f, m_fOffSet / 2.0f);
        }
    }

    public override void Update()
    {
        // The curve parameter u is the eased progress squared and w = 1 - u is its complement, so
        // travel along the curve follows v².
        float fVelocity = GetVelocity();
        float fVelocity2 = fVelocity * fVelocity;
        float fVelocity3 = 1.0f - fVelocity2;

        // Quartic Bernstein blend: the weights w⁴, 4uw³, 6u²w², 4u³w and u⁴ sum to 1, so u 0 gives
        // the start and u 1 the end. The three inner control points sit at 25, 50 and 75 percent
        // of the way, shifted by jitter entries 0 to 2.
        m_pMove.vPosition.x = m_v3StartPos.x * fVelocity3 * fVelocity3 * fVelocity3 * fVelocity3 + (m_v3StartPos.x + (m_v3EndPos.x - m_v3StartPos.x) * 0.25f + m_fRand[0]) * 4.0f * fVelocity2 * fVelocity3 * fVelocity3 * fVelocity3 + (m_v3StartPos.x + (m_v3EndPos.x - m_v3StartPos.x) * 0.5f + m_fRand[1]) * 6.0f * fVelocity2 * fVelocity2 * fVelocity3 * fVelocity3 + (m_v3StartPos.x + (m_v3EndPos.x - m_v3StartPos.x) * 0.75f + m_fRand[2]) * 4.0f * fVelocity2 * fVelocity2 * fVelocity2 * fVelocity3 + m_v3EndPos.x * fVelocity2 * fVelocity2 * fVelocity2 * fVelocity2;
        // The same curve on z, using jitter entries 6 to 8.
        m_pMove.vPosition.z = m_v3StartPos.z * fVelocity3 * fVelocity3 * fVelocity3 * fVelocity3 + (m_v3StartPos.z + (m_v3EndPos.z - m_v3StartPos.z) * 0.25f + m_fRand[6]) * 4.0f * fVelocity2 * fVelocity3 * fVelocity3 * fVelocity3 + (m_v3StartPos.z + (m_v3EndPos.z - m_v3StartPos.z) * 0.5f + m_fRand[7]) * 6.0f * fVelocity2 * fVelocity2 * fVelocity3 * fVelocity3 + (m_v3StartPos.z + (m_v3EndPos.z - m_v3StartPos.z) * 0.75f + m_fRand[8]) * 4.0f * fVelocity2 * fVelocity2 * fVelocity2 * fVelocity3 + m_v3EndPos.z * fVelocity2 * fVelocity2 * fVelocity2 * fVelocity2;

        // Height is a straight blend plus an arch, -4(v-0.5)²+1, which is 0 at both ends and 1 at
        // v 0.5. The arch is scaled by a tenth of the offset, e.g. offset 10 lifts the midpoint 1
        // unit.
        m_pMove.vPosition.y = m_v3StartPos.y + (m_v3EndPos.y - m_v3StartPos.y) * fVelocity + (-4.0f * (fVelocity - 0.5f) * (fVelocity - 0.5f) + 1.0f) * m_fOffSet * 0.1f;
    }
}

/// <summary>
/// 미사일 - 직선 이동
/// </summary>
public class CMissileStraight : CMissile
{
	public CMissileStraight()
	{
		
	}

	public override void Update()
	{
		// Moves by power times the frame time along the start-to-end ray, independent of
		// m_fScaledTime.
		m_pMove.vPosition = GetCurPos(m_pMove.vPosition, Time.deltaTime);
	}
}

/// <summary>
/// 미사일 - 포물선 이동, 유도
/// </summary>
public class CMissileTrajectory : CMissile
{
	/// <summary>
	/// Launch angle in degrees; it splits speed into a horizontal cosine share and a vertical sine
	/// share.
	/// </summary>
	float m_fDegree;
    float m_fHeight;
    int m_iUnitIndex;
    /// <summary>
    /// Ensures the 5-second time extension is applied only once.
    /// </summary>
    bool m_bAddTime;

	public CMissileTrajectory(float fDegree, float fHeight = 1.0f, int iUnitIndex = 0)
	{
		m_fDegree = fDegree;

        //미사일 등록시 사용
        m_fHeight = fHeight;
        m_iUnitIndex = iUnitIndex;
    }

	public override void Update()
	{
		float fVelocity = GetVelocity();

        //방향 벡터 구하기
        Vector3 tVector = GetDirection(m_v3StartPos);

		// Candidate position for this frame. Its y follows the arch formula below, e.g. height 1
		// and angle 30 peak about 2.5 units above the straight line at eased progress 0.5.
		Vector3 v3Position = m_pMove.vPosition;
        // Horizontal step along the start-to-end ray, scaled by the cosine of the angle (converted
        // with 3.14/180), by speed and by frame time.
        v3Position.x = m_pMove.vPosition.x + tVector.x * (Mathf.Cos(m_fDegree * 3.14f / 180.0f)) * m_fPower * Time.deltaTime;
        v3Position.z = m_pMove.vPosition.z + tVector.z * (Mathf.Cos(m_fDegree * 3.14f / 180.0f)) * m_fPower * Time.deltaTime;

		//이동 쿼리 : 두 점 간에 높이차에 따른 Y 위치 값
		v3Position.y = m_v3StartPos.y + (m_v3EndPos.y - m_v3StartPos.y) * fVelocity + (-4.0f * (fVelocity - 0.5f) * (fVelocity - 0.5f) + 1.0f) * (m_fHeight * 5.0f) * Mathf.Sin(m_fDegree * 3.14f / 180.0f);

        //미사일 높이 처리
        bool bGround = false;
        
        //맵 조사
        if (UnityEngine.AI.NavMesh.SamplePosition(v3Position, out CDefine.pNavMeshHit, 100.0f, -1))
        {
            //높이계산, 지면보다 0.5 이내로 높으면 처리
            if (v3Position.y < CDefine.pNavMeshHit.position.y + 0.5f)
            {
                // Counts as ground when within half a unit above the sampled nav mesh height; a
                // failed sample never counts.
                bGround = true;
            }
        }

        //미사일 오토락은 명령형
        if (m_sMissileInfo.bGuid == true && bGround == true)
        {
            //최대 비상 시간 적용
            if (m_bAddTime == false)
            {
                // A guided missile's first ground contact pushes its end and move-end times 5
                // seconds later.
                m_bAddTime = true;

                m_fEndTime += 5.0f;
                m_fMoveEndTime += 5.0f;
            }

            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
			// The target unit index comes from the constructor; if no unit is returned, the end
			// point stays as it was.
			CUnit _unit = pUnitManager.GetUnit(m_iUnitIndex, false);

			//대상 있을시 갱신
			if ( _unit != null)
			{
				m_v3EndPos = _unit.pMove.vPosition;
			}

			//방향 벡터 구하기
			tVector = GetDirection(m_pMove.vPosition);

			// Guided steering moves only x and z, toward the refreshed end from the current
			// position. The computed y is discarded, so height stays at its last value.
			m_pMove.vPosition.x = m_pMove.vPosition.x + tVector.x * (Mathf.Cos(m_fDegree * 3.14f / 180.0f)) * m_fPower * Time.deltaTime;
			m_pMove.vPosition.z = m_pMove.vPosition.z + tVector.z * (Mathf.Cos(m_fDegree * 3.14f / 180.0f)) * m_fPower * Time.deltaTime;
        }
        else
        {
            // Unguided or airborne missiles take the full arc position.
            m_pMove.vPosition = v3Position;
        }
	}
}
