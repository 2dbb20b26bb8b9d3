/*
 * Part of the CUI MonoBehaviour: a routine that moves the player down one tournament league, plus
 * private holders for UI effect settings, two enums and a popup record. TournamentLeagueDown gets
 * the tournament map list from the map control and stops early if there is none. Otherwise it
 * lowers the tournament index, resets the per-league counters, sets the two gacha fields, starts
 * the gacha effect, refreshes or opens the challenge-ready screen, and saves. The effect holder
 * classes only carry a component, a start and end time, and per-effect targets and flags.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class CUI :  MonoBehaviour{

    public void TournamentLeagueDown()
    {
        // The control registered under CI_START_INIT is cast to CMapControl, so the cast throws if
        // that id returns another control type.
        CMapControl p_control = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        List<stMapInfo> p_list = p_control.GetSortTypeMapInfo(stMapInfo.e_Type.tournament);
        // A null or empty tournament list returns before any user state is changed, so nothing is
        // lowered or saved.
        if (p_list == null || p_list.Count == 0)
            return;
        CUserInfo p_info = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // Example: an index of 3 becomes 2, while an index of 1 becomes 0 and is then raised back
        // to 1, so 1 is the floor.
        p_info.sPvpInfo.iTournamentIndex -= 1;
        if (p_info.sPvpInfo.iTournamentIndex < 1)
            p_info.sPvpInfo.iTournamentIndex = 1;

        // The win, lose and refresh records restart at zero for the new league, while the
        // league-down count below keeps growing.
        p_info.sPvpInfo.iTournamentSaveWinCount = 0;
        p_info.sPvpInfo.iTournamentWinCount = 0;
        p_info.sPvpInfo.iTournamentLoseCount = 0;
        p_info.sPvpInfo.iTournamentRefreshCount = 0;
        p_info.sPvpInfo.iTournamentLeagueDown += 1;

        // Both gacha fields are assigned before GachaEffectStart is called, so they already hold
        // these values when the effect starts.
        this.m_btGachaType = 5;
        this.m_btGachaCount = 2;

        this.GachaEffectStart();

        // An existing challenge-ready instance is refreshed by running its Start again; without
        // one, the button handler is used instead.
        if (CSingletonMono<CChildChallengeReadyUI>.Instance != null)
            CSingletonMono<CChildChallengeReadyUI>.Instance.Start();
        else
            this.EH_btn_GoChallengeReady();
        // Saving comes last, after all pvp fields have been changed.
        CSingleton<CFileControl>.Instance.SaveFile(false, false);
    }

	// 원래 UI 위치/사이즈/색 보관용 클래스
	private class COriginalUIInfo {
		public Vector3 v3Position;
		public Vector3 v3Scale;
		public Color color;
		
		// 생성자
		public COriginalUIInfo (Vector3 position, Vector3 scale, Color col) {
			this.v3Position = position;
			this.v3Scale = scale;
			this.color = col;
		}
	}

	// UI 애니메이션 관리용 클래스
	private class CAnimationUI {
        public string strUIName;
        public string strAnimationName;

		// 생성자
		public CAnimationUI (string strUI, string strAnimation) {
			this.strUIName = strUI;
			this.strAnimationName = strAnimation;
		}
	}

	// UI FadeOut FadeIn 관리용 클래스
	private class CFadeUI {
        public Component        pComponent;
        public float            fStartTime;
		public float            fEndTime;
		public bool             bFadeIn;
		public bool             bStart;
        /// <summary>
        /// Each fade record gets its own Color value to work with.
        /// </summary>
        public Color            color = new Color();

    }
    
    // UI 확대 축소 FadeOut FadeIn 관리용 클래스
    private class CImpactUI {
        public Component        pComponent;
        /// <summary>
        /// Scale starts at Vector3.zero until a target scale is assigned.
        /// </summary>
        public Vector3          v3Scale = Vector3.zero;
        public float            fStartTime;
        public float            fEndTime;
        public byte             btImpactMode;
        public bool             bStartWithActive;
        public bool             bStart;
        public float            fScaleDifference;
    }

    // UI 이동 FadeOut FadeIn 관리용 클래스
    private class CMovingUI {
        public Component pComponent;
        public CUI.E_MOVING_UI_POSITION    eMovingDirection = E_MOVING_UI_POSITION.E_MID_CENTER;
        public Vector3    v3Position = Vector3.zero;
        public Vector3    v3Target = Vector3.zero;
        public float      fStartTime;
        public float      fEndTime;
        public float      fMovingDistance;
        public bool       bIsMovingFrom;
        public bool       bStartWithActive;
        public bool       bStart;
    }

    // UI 회전 관리용 클래스
    private class CRotatingUI {
        public Component pComponent;
        public Vector3 v3Rotation = Vector3.zero;
        public float fStartTime;
        public float fEndTime;
        /// <summary>
        /// The per-axis counts are bytes, so each is limited to 0 through 255.
        /// </summary>
        public byte btRotatingCount_X;
        public byte btRotatingCount_Y;
        public byte btRotatingCount_Z;
        public bool bRotatingClockwise_X;
        public bool bRotatingClockwise_Y;
        public bool bRotatingClockwise_Z;
        public bool bFlip;
        public bool bStartWithActive;
    }

    // UISprite fillAmount 관리용 클래스
    private class CUISpriteFillAmount {
        public Component pComponent;
        public float fStartTime;
        public float fEndTime;
        /// <summary>
        /// fStartValue and fEndValue go with fStartTime and fEndTime, giving the start and end of
        /// the fill range over that time window.
        /// </summary>
        public float fStartValue;
        public float fEndValue;
    }

    // Edit UILabel이 가진 text의 어떤 부분을 숫자로 가정하고?
    // 시작 숫자 ~ 끝 숫자 범위 역동적으로 움직이게 하는 클래스
    private class CEditUILabelTextNumber {
        public Component pComponent;
        /// <summary>
        /// Both strings default to empty, so they add nothing around the number unless they are
        /// set.
        /// </summary>
        public string strAddHead = string.Empty;
        public string strAddTail = string.Empty;
        public float fStartTime;
        public float fEndTime;
        public double dStartValue;
        public double dEndValue;
        // Point 뒷 자리가 얼마나 자동으로 붙느냐?
        public double dPointDigits;
    }
    
    // 지연시간 이후에 모든 UI SetActive 바꿀 관리용 클래스
    private class CActiveUI {
        public float fStartTime;
        public bool bChild;
        public bool bActive;
    }
    
    /// <summary>
    /// The first nine values cover a 3x3 grid in row order (top, middle, bottom; left to right) and
    /// have underlying values 0 through 8. E_TARGET is 9.
    /// </summary>
    public enum E_MOVING_UI_POSITION
    {
        E_TOP_LEFT,
        E_TOP_CENTER,
        E_TOP_RIGHT,
        E_MID_LEFT,
        E_MID_CENTER,
        E_MID_RIGHT,
        E_BOT_LEFT,
        E_BOT_CENTER,
        E_BOT_RIGHT,
        E_TARGET,
    };
    
    /// <summary>
    /// Underlying values run from 0 for none to 3 for ad.
    /// </summary>
    public enum e_Review
    {
        none,
        review,
        cancel,
        ad
    }

    public class cPopupUI
    {
        public string strName = string.Empty;
        /// <summary>
        /// Each popup gets its own depth map, keyed by string.
        /// </summary>
        public Dictionary<string, int> dicDepth = new Dictionary<string, int>();
        public CChildUI.EChildID eChildID;
        public int iCount;

        /// <summary>
        /// The constructor sets name, child id and count but leaves dicDepth empty.
        /// </summary>
        public cPopupUI(string name, CChildUI.EChildID id, int _iCount)
        {
            this.strName = name;
            this.eChildID = id;
            this.iCount = _iCount;
        }
    }
}
