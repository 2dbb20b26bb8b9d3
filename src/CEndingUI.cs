/*
 * Plays the ending credits scene. Awake names the scene and initializes the client and UI, and
 * Start sets the ending text and staff credits to move and the ending text to fade. Update ticks
 * the client and UI every frame, and once the staff label reaches the end position computed in
 * Start it switches the main scene and BGM list and loads it after a delay. Touches toggle between
 * fast and normal time while credits run and go to the title afterwards.
 */
using UnityEngine;

public class CEndingUI : CUI 
{
    private float m_fStaffEndPos;
    bool bRewardNext = false;

    private void OnDestroy()
    {
        baseOnDestroy();
    }

    private void Awake()
	{
		m_strThisScene = CDefine.strSceneEnding;
		CSingleton<CClient>.Instance.Init();
		InitUI();
        Init3DUI();
    }

	// Use this for initialization
	void Start () 
	{
        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        // The skip button is shown only when GetCountClearMap for this map index returns more than
        // 1.
        int iMapCount = pMapControl.GetCountClearMap(10490);

        ActiveUI("Btt_skip", iMapCount > 1);

        UILabel pEillingLabel = (UILabel)GetUI("txt_ending");
        UILabel pStaffLabel = (UILabel)GetUI("txt_staff");

        float fEndingEndPos = pEillingLabel.height + CDefine.v2Resolution.y;
        float fStaffEndPos = pStaffLabel.height + CDefine.v2Resolution.y - (Screen.height / 2)-30.0f;

        AddMovingUI("txt_ending", 0.5f, pEillingLabel.height * 0.04f, CUI.E_MOVING_UI_POSITION.E_TOP_CENTER, fEndingEndPos, false, true);
        AddFadeUI("txt_ending", pEillingLabel.height * 0.04f, 1.0f, false);
        // The staff label's timing starts at the ending label's height-based value plus one,
        // chaining it after the ending text; both scale at 0.04 per unit of height, so a 1000 high
        // label gives 40.
        AddMovingUI("txt_staff", pEillingLabel.height * 0.04f + 1.0f, pStaffLabel.height * 0.04f, CUI.E_MOVING_UI_POSITION.E_TOP_CENTER, fStaffEndPos, false, true);

        // Stored as an absolute local y (start plus travel) so Update can compare the label's
        // current y against it directly.
        m_fStaffEndPos = GetLocalPosition("txt_staff").y + fStaffEndPos;

       
    }
	
	// Update is called once per frame
	void Update()
	{
        CSingleton<CClient>.Instance.Update();
        UpdateUI();

        // 스태프 표시가 끝난 경우 메인으로 이동합니다
        if (GetUI("txt_staff") != null && bRewardNext == false)
        {
            Vector3 v3Staff = GetUI("txt_staff").transform.localPosition;
            if (v3Staff.y >= (m_fStaffEndPos))
            {
                // Set before loading so this block runs only once even though Update keeps polling
                // the label.
                bRewardNext = true;

                // A touch may have left time at 4x, so it is reset before the scene change.
                Time.timeScale = 1.0f;

                // Main scene을 2로 설정하여 프로그램 초기 BGM과 다르게 설정
                CDefine.strSceneMain = "main_ver2";
                // 사운드 컨트롤러의 main bgm 리스트를 연출용 리스트로 변경하면서 마지막곡을 플레이시킴
                CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
                pSoundControl.strCurrentListMainBGM = CDefine.strListMainBGM;
                // The new main BGM is the last entry of the list just assigned.
                pSoundControl.strMainBGM = pSoundControl.strCurrentListMainBGM[pSoundControl.strCurrentListMainBGM.Length - 1];

                 
                StartCoroutine(LoadScene(CDefine.strSceneMain, 4.0f));
            }
        }

        // 터치가 들어온경우 속도 처리
        if (CSingleton<CInput>.Instance.Touch)
        {
            // 엔딩이 끝나지 않았다면 ?
            if (GetUI("txt_staff") != null)
            {
                //여기까지 왔다면 엔딩에 있기때문에 예상대로 동작 되어야한다
                if (GetUI("txt_staff").transform.localPosition.y < m_fStaffEndPos)
                {
                    // Each touch toggles between 4x and normal speed while the staff label is
                    // still below its end.
                    if (Time.timeScale < 4.0f)
                        Time.timeScale = 4.0f;
                    else
                        Time.timeScale = 1f;
                }
                else
                {
                    Time.timeScale = 1f;
                    // After the credits end, a touch resets speed and leaves for the title instead
                    // of waiting for the delayed main scene load.
                    EH_btn_GoTitle();
                }
            }

        }
    }

    void EH_btn_skip()
    {
        // Time scale is reset first so the main scene never starts sped up.
        Time.timeScale = 1f;
        EH_btn_GoMain();
    }
}
