/*
 * Runs the character start screen. Awake initializes the client and UI and shows main03_Panel.
 * Start unlocks characters 0, 1 and 5 if needed, resets the pve team, seeds random shop entries,
 * sets starting stats and time keys, then builds one 3D unit per team slot. Update pumps the
 * client, handles Escape, spins the units from drag, axis and arrow-key input, then runs lobby
 * motions and timed comments. m_lstUnit shares its indices with m_lstXBack, m_lstDragCharacter and
 * m_lstPrevState, which grow lazily, so units must be built before rotation or motion code can
 * reach them.
 */
using System.Collections.Generic;
using UnityEngine;

public class CCharacterStartUI : CUI
{
	// -----------------------------------------------
	private bool m_bLayerUpdate;

	//유닛번호, 애니메이션
	private List<CUnit> m_lstUnit = new List<CUnit>(); 
 	/// <summary>
 	/// Last animation state seen per unit, same index as m_lstUnit; new entries start as None so
 	/// the first real state counts as a change.
 	/// </summary>
 	private List<CAnimatorController.e_State> m_lstPrevState = new List<CAnimatorController.e_State>();
	/// <summary>
	/// Per-unit flag: did the raycast from the last touch start position hit this unit's model.
	/// </summary>
	private List<bool> m_lstDragCharacter = new List<bool>();
	/// <summary>
	/// Per-unit spin in degrees per frame; input adds to it and Update divides it by 1.2 every
	/// frame.
	/// </summary>
	private List<float> m_lstXBack = new List<float>();
	/// <summary>
	/// Only the x component is read, as the multiplier for all spin input.
	/// </summary>
	private Vector2 speed = new Vector2(1, 1); //회전의 기준,클수록 빨리돌아감.
	/// <summary>
	/// Previous touch start position; the raycast is redone only when this changes.
	/// </summary>
	private Vector2 m_v2DragCharacter = Vector2.zero;


	//Comment.
	private List<stRotationComment> m_lstRotationComment = new List<stRotationComment>();
	/// <summary>
	/// Three fixed comment positions; UpdateComment shuffles indices 0..2 to pick which comment
	/// goes where.
	/// </summary>
	private List<Vector3> m_lstRotationCommentPosition = new List<Vector3>();

	// ---------------------------
	// Constructor / Destructor
	// ---------------------------
	public CCharacterStartUI()
	{

	}

	private void OnDestroy()
	{
		// Release Visual Use Offset.
		CVisualManager pVisualManager = CSingleton<CVisualManager>.Instance;
		// Releases the visual use offset before the base UI teardown runs.
		pVisualManager.OffSetUseVisual();

		baseOnDestroy();
	}

	// ---------------------------
	// Initialize.
	// ---------------------------
	private void Awake()
	{
		//comment position
		m_lstRotationCommentPosition.Add(new Vector3(-57, -110, 0));
		m_lstRotationCommentPosition.Add(new Vector3(-200, -99, 0));
		m_lstRotationCommentPosition.Add(new Vector3(94, -99, 0));

		m_strThisScene = CDefine.strSceneCharacterStart;

		// Client is initialized before the UI setup and before pUser's name is read below.
		CSingleton<CClient>.Instance.Init();

		// UI앨범 불러오기.
		InitUI();

		// 3D 이펙트 불러오기.
		Init3DUI();

		// While main03_Panel is active UpdateComment does nothing; Btt_ok hides it through
		// EH_btn_Black.
		ActiveUI("main03_Panel", true, false);

		EditUILabelText("team_name_text01", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
	}

	private void Start()
	{
        // ----------------------------
        // 초기화후 쓸수있어서 Start로 따로 뻄.
        // ----------------------------
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// Each check-then-unlock pair calls NewCharacter only for characters not already owned.
		if( !pUserInfo.CheckCharacter(0 ) ) // 0: 프레이야.
		{
			pUserInfo.NewCharacter(0); // 캐릭터 잠금 해제.
		}

		if( !pUserInfo.CheckCharacter(1 ) ) // 1: 마이크.
		{
			pUserInfo.NewCharacter(1); // 캐릭터 잠금 해제.
		}

		if( !pUserInfo.CheckCharacter(5 ) ) // 5: 메그레즈.
		{
			pUserInfo.NewCharacter(5); // 캐릭터 잠금 해제.
		}

		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		pUserInfo.ResetTeam(e_TeamType.pve);

		// 랜덤 샵.
		pUserInfo.pShopSaveInfo.MakeRandom(1);
		pUserInfo.pShopSaveInfo.MakeRandom(2);
		pUserInfo.pShopSaveInfo.MakeRandom(703);//캐스팅 회수 강화 몽타쥬
		pUserInfo.pShopSaveInfo.MakeRandom(704);//캐스팅 회수 강화 몽타쥬
		pUserInfo.pShopSaveInfo.MakeRandom(801);//시간 무한 몽타쥬
		pUserInfo.pShopSaveInfo.MakeRandom(802);//시간 무한 몽타쥬
		pUserInfo.pShopSaveInfo.MakeRandom(1101);//시간 무한 몽타쥬
		pUserInfo.pShopSaveInfo.MakeRandom(1102);//시간 무한 몽타쥬
		pUserInfo.pShopSaveInfo.MakeRandom(1103);//시간 무한 몽타쥬
		// Covers indices 400017 through 400054, 38 calls in all.
		for( int i = 400017; i < 400055; ++i )
		{
			pUserInfo.pShopSaveInfo.MakeRandom(i);
		}
		pUserInfo.pShopSaveInfo.MakeRandom(400059);//스킬강화젬 10개들이세트일반 
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		// Every map index in dicMapInfo is also seeded as a shop entry.
		foreach( int ItemIndex in pMapControl.dicMapInfo.Keys )
		{
			pUserInfo.pShopSaveInfo.MakeRandom(ItemIndex);
		}

		// One entry per character; with three characters this seeds 600030, 600031 and 600032.
		for(int i = 0; i < pCharacterControl.GetCharacterCount(); ++i)
		{
			pUserInfo.pShopSaveInfo.MakeRandom(600030+i);
		}
		
		CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);

		pUserInfo.SetHunterRankExp(0);
		// Life count comes from sHunterRank and is read after the rank experience is reset to 0.
		pUserInfo.iLife = pUnitControl.GetLifeCount(pUserInfo.sHunterRank);
		pUserInfo.btInvenMax = 28;
		pUserInfo.iSkillPoint = 20;

		// ------------------------------------
		// 생명활동력 / 스킬포인트 시간 저장.
		// ------------------------------------
		System.DateTime pServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
		// Formatting as yyyyMMddHHmmss gives a 14-digit number, so two keys compare
		// chronologically as plain longs.
		pUserInfo.lLifeDateKey = long.Parse(pServerTime.ToString("yyyyMMddHHmmss"));
		pUserInfo.lSkillPointDateKey = long.Parse(pServerTime.ToString("yyyyMMddHHmmss"));

		Vector3 v3Unit = Vector3.zero;
		m_lstUnit.Clear();

		// Counts team entries; after the loop it equals the number of shown slots.
		int iSlotIndex = 0;
		cTeamInfo pCTeamInfo = pUserInfo.GetTeam (e_TeamType.pve);
		// Slot key bSlot picks the UI objects main_char_set_, cha_name_label_ and Level_label_ for
		// that slot.
		foreach (byte bSlot in pCTeamInfo.dicTeamCharacter.Keys) {
			++iSlotIndex;

			int ChaIndex = pCTeamInfo.dicTeamCharacter [bSlot].iCharacterIndex;
			CCharacter pCharacter = pUserInfo.GetCharacter (ChaIndex);
			stCharacterInfo ChaInfo = pCharacterControl.GetCharacterInfo (ChaIndex);

			CUnit pUnit = CGlobalUI.MakeUserUnit (	this, 
				CSingleton<CClient>.Instance.pUser, 			
				new Vector3 (0.0f, -0.15f, 0.0f),
				ChaInfo.dicSkin [pCharacter.iSkin].strModel,
				ChaInfo.iIndex,
			    150.0f);

			m_lstUnit.Add (pUnit);

			// Renderer Character.
			SetLayer( pUnit.pVisual.pGameObject.name, 8, true, pUnit.pVisual.pGameObject );
			RendererEnableUI( pUnit.pVisual.pGameObject.name, true, pUnit.pVisual.pGameObject );
			CGlobalUI.RenderPart( this, pUnit );

			// ---------------
			// Create & Setup.
			// ---------------
			ActiveUI ("main_char_set_" + bSlot, true, false);
			// The slot object is activated first, then the model is parented under it.
			pUnit.pVisual.pTransform.parent = GetUI ("main_char_set_" + bSlot).transform;
			// Final scale is 150 times the character's own fScale.
			SetLocalScale (pUnit.pVisual.pGameObject.name, 150.0f * pUnit.sCharacterInfo.fScale, pUnit.pVisual.pGameObject);
			
			// v3Temp is a shared scratch vector; it is zeroed and then given z = 100, so the model
			// sits at local (0, 0, 100).
			CDefine.v3Temp.x = CDefine.v3Temp.y = CDefine.v3Temp.z = 0.0f;
			CDefine.v3Temp.z = 100.0f;
			pUnit.pVisual.pTransform.localPosition = CDefine.v3Temp;

			// Collision.
			pUnit.EnableOnOneHitCollision(CCollisionProcess.e_CollisionPart.BODY);

			//쉐이더 리스토어
			RestoreShader(pUnit.pVisual);

			// Text.
			EditUILabelText ("cha_name_label_" + bSlot, ChaInfo.iCodeName);
			EditUILabelText ("Level_label_" + bSlot, "Lv." + pCharacter.sLevel);
		}

		// Deactive.
		for (int iCount = iSlotIndex; iCount < 5; ++iCount) {
			ActiveUI ("main_char_set_" + iCount, false, false);
		}
		
		// ------------
		// Language Data.
		// ------------
		EditLanguageText();

		// ScriptLink.
		EditButtonLinkScript("Btt_screenshot",this, UIButtonMessage.Trigger.OnClick);
		// Screenshot button calls EH_btn_ScreenShot; Btt_ok calls EH_btn_Black.
		EditButtonLinkFunction("Btt_screenshot", "EH_btn_ScreenShot", UIButtonMessage.Trigger.OnClick);

		EditButtonLinkScript("Btt_ok",this, UIButtonMessage.Trigger.OnClick);
		EditButtonLinkFunction("Btt_ok","EH_btn_Black",UIButtonMessage.Trigger.OnClick);
	}

	public void EscProcess() 
	{
		// Escape first closes an open screenshot popup and stops there.
		if(IsExistPopUIName("popup_ScreenShot(Clone)"))
		{
			EH_btn_Close_ScreenShotPanel( );	
			return;
		}

		if( ExistProcessEscape() == false )
		{
			// Resetting the shared timer to 0 makes the fRotationComment + 3 check pass at once on
			// the next comment cycle.
			CSingleton<CGlobalUI>.Instance.fRotationComment = 0;
			EH_btn_GoMain( );
		}	
	}



	// ---------------------------
	// Update.
	// ---------------------------
	private void Update()
	{
		// ----------------------------
		// Check And Do Message Event
		// ----------------------------
		CSingleton<CClient>.Instance.Update();

		// ----------------------------
		// UI Update
		// ----------------------------
		UpdateUI();

		if( Input.GetKeyDown(KeyCode.Escape) )
		{
			EscProcess();
		}


		// -------------------
		// Character Rotation.
		// -------------------
		if( m_lstUnit == null )
			return;

		
		if( m_lstUnit.Count == 0 )
			return;

		
		// Rotation, the one-time setup and lobby motion wait until unit 0 exists and its animator
		// is loaded; only unit 0 is checked.
		if( m_lstUnit[0] == null )
			return;
		
		if( m_lstUnit[0].bAnimatorLoaded == false )
			return;
		
		 // 마이크가 아직 애니메이터 초기화가 되지 않았습니다 ㅠㅠ;;
		if(m_lstUnit[0].pAnimatorController == null)
			return;
		
		
		// ------
		// Input.
		// ------

		// pop up은 회전 막기  
		if(!RestPopupUI() && GetUI("popup_talk_set(Clone)talkBox") == null)  

		{
			for(int i = 0; i < m_lstUnit.Count; ++i)
			{
				
				// Grows the per-unit lists to match the unit count before they are indexed.
				if(m_lstXBack.Count <= i)
					m_lstXBack.Add(0);
				
				if(m_lstDragCharacter.Count <= i)
					m_lstDragCharacter.Add(false);
			}
				
			if(CSingleton<CInput>.Instance.IsCanScreen())
			{
				Vector2 v2MousePos = CSingleton<CInput>.Instance.GetStartPosition();
				// A unit is marked dragged when the hit transform's name contains its animator
				// controller object's name.
				if(m_v2DragCharacter != v2MousePos)
				{
					
					RaycastHit hit;
					Physics.Raycast(UICamera.currentCamera.ScreenPointToRay(new Vector3(v2MousePos.x, v2MousePos.y)), out hit);
					for(int i = 0; i < m_lstUnit.Count; ++i)
					{
						m_lstDragCharacter[i] = (i < m_lstUnit.Count && hit.transform != null && hit.transform.name.Contains(m_lstUnit[i].pAnimatorController.gameObject.name));
					}
				}
				
				for(int i = 0; i < m_lstUnit.Count; ++i)
				{
					if(m_lstDragCharacter[i])
					{
						// Horizontal mouse movement spins only the dragged units.
						m_lstXBack[i] += Input.GetAxis("Mouse X") * speed.x;
					}
				}
				
				m_v2DragCharacter = v2MousePos;
			}
			
			for(int i = 0; i < m_lstUnit.Count; ++i)
			{
				// The "3rd axis" input spins every unit together.
				m_lstXBack[i] += Input.GetAxis("3rd axis") * speed.x;
			}
			
			// 방향키.
			if(Input.GetKey(KeyCode.RightArrow))
			{
				for(int i = 0; i < m_lstUnit.Count; ++i)
				{
					m_lstXBack[i] += speed.x*0.1f;
				}
			}
			else if(Input.GetKey(KeyCode.LeftArrow))
			{
				for(int i = 0; i < m_lstUnit.Count; ++i)
				{
					m_lstXBack[i] -= speed.x*0.1f;
				}
			}
		}


		for(int i = 0; i < m_lstUnit.Count; ++i)
		{
			if(m_lstXBack.Count <= i)
				m_lstXBack.Add(0);

			// Decay example: a spin of 1.2 becomes 1.0, then about 0.833; each frame the model
			// turns by minus that amount around the up axis.
			m_lstXBack[i] /= 1.2f;
			
			if(i < m_lstUnit.Count)
			{
				m_lstUnit[i].pAnimatorController.gameObject.transform.Rotate(Vector3.up * -m_lstXBack[i]);
			}
		}
		
		// --------------
		// Layer Update.
		// --------------
		if(!m_bLayerUpdate)
		{
			// Runs once after the guards first pass: hides ArrowSocket and sets every unit to
			// Select, then Store.
			m_bLayerUpdate = true;

			// Character rotation Indicator.
			RendererEnableUI("ArrowSocket", false, GameObject.Find( "ArrowSocket" ));
			
			for( int i = 0; i < m_lstUnit.Count; ++i )
			{
				m_lstUnit[i].SetAnimState((int)CAnimatorController.e_State.Select ,false);
				m_lstUnit[i].SetAnimState((int)CAnimatorController.e_State.Store ,false);
			}
			
			if(!CSingleton<CClient>.Instance.pUser.pUserInfo.bFlagAdmob)
			{

			}
		}
		
		
		UpdateLobbyMotion();
		
		UpdateComment();
	}

	private void EH_btn_Black()
	{
		// Hiding main03_Panel is what lets UpdateComment start scheduling comments.
		ActiveUI("main03_Panel", false, false);
	}

	// ------------
	// Event Handler.
	// ------------
	private void EH_btn_Select_Character()
	{
		// Marks selection, changes character, resets stat points and saves, all before leaving for
		// the main screen.
		CSingleton<CClient>.Instance.pUser.pUserInfo.bFlagSelect = true;
		CSingleton<CClient>.Instance.pUser.pUserInfo.ChangeCharacter(0,0);
		CSingleton<CClient>.Instance.pUser.pUserInfo.ResetStatsPoint(); // 선정작기획 종일 유지.
		CSingleton<CFileControl>.Instance.SaveFile(false, false);

		CSingleton<CGlobalUI>.Instance.fRotationComment = 0;

		EH_btn_GoMain();

		CSingleton<CClient>.Instance.TrackEvent("ETC", "SelectChar", string.Empty, string.Empty, 1);
	}

	// -----
	// 등장모션
	// -----
	private void UpdateLobbyMotion()
	{
		//0번 애니
		if(m_lstUnit.Count == 0)
			return;
		
		CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
		
		int   iAniIndex = -1;
		float  fAniSubValue = 0;
		// The visual control returns a motion index and sub value; -1 means no new motion this
		// frame.
		pVisualControl.UpdateLobbyMotion(ref iAniIndex,ref fAniSubValue);
		if(iAniIndex != -1)
		{
			for(int i = 0;i < m_lstUnit.Count; ++i)
			{
				m_lstUnit[i].SetAnimState(iAniIndex,false);
				m_lstUnit[i].SetAnimSubState(fAniSubValue);
				
				// 적관리 나가면 화살표 출력.
				if((m_lstUnit[i].sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja && iAniIndex == 32 && fAniSubValue == 1.0f) ||
				   (m_lstUnit[i].sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez && iAniIndex == 32 && fAniSubValue == 1.0f))
				{
					RendererEnableUI("arrow", true, GameObject.Find( "arrow" ));
				}
			}
		}
		
		for(int i = 0;i < m_lstUnit.Count; ++i)
		{
			if(m_lstPrevState.Count <= i)
				m_lstPrevState.Add( CAnimatorController.e_State.None );
			
			CAnimatorController.e_State iState = CAnimatorController.e_State.Select;
			iState = m_lstUnit[i].GetAnimState();
			
			// On a state change, entering Select resets the sub state to 0, and freyja or megrez
			// leaving Win hides the arrow.
			if(m_lstPrevState[i] != iState)
			{
				if( iState == CAnimatorController.e_State.Select )
				{
					m_lstUnit[i].SetAnimSubState(0);
				}

				// 적관리 들어가면 화살표 끄기..
				if((m_lstUnit[i].sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja && m_lstPrevState[i] == CAnimatorController.e_State.Win) ||
				   (m_lstUnit[i].sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez && m_lstPrevState[i] == CAnimatorController.e_State.Win))
				{
					RendererEnableUI("arrow", false, GameObject.Find( "arrow" ));
				}
			}
			m_lstPrevState[i] = iState;
		}
	}
	
	//Comment.
	private void UpdateComment()
	{
		// Comments are suspended while the intro panel is shown.
		if( GetActiveUI("main03_Panel") )
		{
			return;
		}
		
		CEventControl pCEventControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
		
		// Popup이 존재하면 Comment 발생시키지 않음.
		if(PopupUICount() != 0)
		{
			m_lstRotationComment.Clear();
			pCEventControl.ClearMessageProcessCommentList();
			return;
		}
		
		if(GetUI("popup_talk_set(Clone)talkBox") != null)
		{
			m_lstRotationComment.Clear();
			pCEventControl.ClearMessageProcessCommentList();
			return;
		}
		
		UpdateRotationComment();
		
		// A new cycle needs no comment in progress and Time.time at least fRotationComment + 3;
		// setting it to now + 17 puts the next cycle 20 seconds later at the earliest.
		if(pCEventControl.IsProgresComment() == false && (CSingleton<CGlobalUI>.Instance.fRotationComment + 3.0f <= Time.time))
		{
			CSingleton<CGlobalUI>.Instance.fRotationComment = Time.time + 17;
			
			int			iRotateCount = 3;
			int 		iMin3 = pCEventControl.CommentTypeToIndex( stCommentInfo.e_Type.min3 );
			
			List<int> lstTest = new List<int>();
			for(int i = 0;i < iRotateCount; ++i)
			{
				lstTest.Add(i);
			}
			
			List<int> lstRandIndex = new List<int>();
			lstRandIndex.AddRange(lstTest.ToArray());
			lstTest.Clear();
			
			// The --i,++i step leaves i at 0, so the loop runs until lstRandIndex is empty,
			// drawing a random element each time; picks 2, 0, 1 give lstTest [2, 0, 1].
			for(int i = 0; i < lstRandIndex.Count; --i,++i)
			{
				int randIndex =  Random.Range(0,lstRandIndex.Count);
				lstTest.Add(lstRandIndex[randIndex]);
				lstRandIndex.RemoveAt(randIndex);
			}
			
			if(0 < lstTest.Count)
			{
				// Comments go to slots 0, 1 and 2 at now, +3 and +6 seconds, each at a shuffled
				// position.
				AddRotationComment(Time.time, iMin3,0,m_lstRotationCommentPosition[ lstTest[0] ]);
			}
			
			if(1 < lstTest.Count)
			{
				AddRotationComment(Time.time + 3.0f, iMin3,1,m_lstRotationCommentPosition[ lstTest[1] ]);
			}
			
			if(2 < lstTest.Count)
			{
				AddRotationComment(Time.time + 6.0f, iMin3,2,m_lstRotationCommentPosition[ lstTest[2] ]);
			}
		}
	}
	
	private void UpdateRotationComment()
	{
		// Fires at most one due comment per frame; the break after RemoveAt keeps the loop from
		// skipping an element.
		for(int i = 0; i < m_lstRotationComment.Count;++i)
		{
			
			stRotationComment sInfo = m_lstRotationComment[i];
			if(sInfo.fStartTime < Time.time)
			{
				CEventControl pCEventControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
				pCEventControl.AddSelectComment(sInfo.iIndex,0,null,sInfo.iCommentSlot,sInfo.v3Pos);
				
				m_lstRotationComment.RemoveAt(i);
				break;
			}
		}
	}
	
	/// <summary>
	/// Only queues the comment; UpdateRotationComment hands it to the event control once its start
	/// time has passed.
	/// </summary>
	public void AddRotationComment(float fStartTime, int iIndex,int iCommentSlot, Vector3 v3Pos)
	{
		stRotationComment sInfo = new stRotationComment();
		sInfo.fStartTime 	= fStartTime;
		sInfo.iIndex 		= iIndex;		
		sInfo.iCommentSlot 	= iCommentSlot;		
		sInfo.v3Pos 		= v3Pos;		

		m_lstRotationComment.Add(sInfo);
	}
}
