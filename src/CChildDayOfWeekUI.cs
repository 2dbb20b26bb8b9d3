/*
 * Builds the day-of-week dungeon popup. Start creates the popup prefab under "Anchor", or reuses
 * one that already exists, links its close button to RemovePopupUI and then runs InitScroll.
 * InitScroll fills the grid with one element for each dungeon map whose zone number matches the
 * server's current weekday, enables each button only when its unlock stage is cleared, and lights
 * stars from the stored clear grade. It then picks one element, reparents the character marker
 * under it, and refreshes the scroll panel and grid layout. All UI access goes through m_CUI by
 * object name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CChildDayOfWeekUI : CChildUI
{
	private void OnDestroy ()
	{

	}

	private void Awake ()
	{

	}

	private void Start ()
	{
		// Unity adds "(Clone)" to the names of instantiated objects, so this finds a popup created
		// earlier and only resets its child ID instead of creating a second copy.
		if (m_CUI.GetUI ("demong_dungeon_week_set(Clone)") == null) {
			GameObject resultObj = (GameObject)Instantiate (ResourceSwitcher.Load ("Prefabs/demong_ui/demong_dungeon_week_set"));
			m_CUI.AddDynamicUI (resultObj.transform, "Anchor", string.Empty);
			m_CUI.AddPopupUI (resultObj.name, CChildUI.EChildID.dayOfWeek);
		} else {
			m_CUI.SetPopupChildID ("demong_dungeon_week_set(Clone)", CChildUI.EChildID.dayOfWeek);
		}

		m_CUI.EditButtonLinkScript ("Btt_close_dungeon_week_set", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction ("Btt_close_dungeon_week_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		// The grid is filled inside a coroutine after a wait of fDelay seconds, which is zero
		// here.
		StartCoroutine (InitScroll (0.0f));
	}

	public override bool Escape ()
	{
		return false;
	}

	private void Update ()
	{

	}

	IEnumerator InitScroll (float fDelay)
	{
		yield return new WaitForSeconds (fDelay);

		// If the grid object is absent, nothing below runs, including placing the character
		// marker.
		if (m_CUI.GetUI ("select_dungeon_week_grid") != null) {
			CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
			CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_START_INIT);

			GameObject element_dungeon_week = (GameObject)ResourceSwitcher.Load ("Prefabs/UI/element_dungeon_week");
			GameObject copyUI = null;

			int iFirstEnable = 0;
			System.DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime ();
			// Only maps with the dungeon category and the day_of_week type are considered, in the
			// order this call returns them.
			System.Collections.Generic.List<stMapInfo> dayOfWeekMaps = pMapControl.GetSortCategoryTypeMapInfo (stMapInfo.e_Category.dungeon, stMapInfo.e_Type.day_of_week);
			for (int i = 0; i < dayOfWeekMaps.Count; i++) {
				stMapInfo mapInfo = dayOfWeekMaps [i];
				// DayOfWeek counts Sunday as 0 through Saturday as 6, so a map with usZoneNo 3 is
				// listed only when the server date is a Wednesday.
				if (mapInfo.usZoneNo != (ushort)serverTime.DayOfWeek)
					continue;

				int iIndex = mapInfo.iIndex;

				// An element is created only when none exists for this index, so a second run
				// reuses the elements it made before.
				if (m_CUI.GetUI (m_CUI.SbString (new object[2] {
					"element_dungeon_week(Clone)",
					iIndex
				})) == null) {
					copyUI = Instantiate (element_dungeon_week);
					m_CUI.AddDynamicUI (copyUI.transform, "select_dungeon_week_grid", iIndex.ToString ());
				}

				bool bClear = true;
				// A map whose iOpenMap is 0 has no unlock requirement and counts as cleared.
				if (mapInfo.iOpenMap != 0) {
					bClear = pMapControl.CheckStageClear (mapInfo.iOpenMap);
				}
				if (bClear) {
					// Each cleared map overwrites this value. With matching maps 5 (cleared) and 7
					// (locked), it ends as 5.
					iFirstEnable = mapInfo.iIndex;
				}

				// 0이면 그냥 1려준다
				if (iFirstEnable == 0) {
					iFirstEnable = mapInfo.iIndex;
				}

				// The enabled state set here is what the last-selected check below reads back.
				m_CUI.SetUIButtonEnabled (m_CUI.SbString (new object[2] {
					"Btt_dungeon_week",
					iIndex
				}), bClear, false);

				m_CUI.EditButtonLinkScript (m_CUI.SbString (new object[2] {
					"Btt_dungeon_week",
					iIndex
				}), m_CUI, UIButtonMessage.Trigger.OnClick);

				m_CUI.EditButtonLinkFunction (m_CUI.SbString (new object[2] {
					"Btt_dungeon_week",
					iIndex
				}), "EH_btn_PopChallengeReady", UIButtonMessage.Trigger.OnClick);

				// The button carries iIndex as its data, so EH_btn_PopChallengeReady can tell
				// which map was clicked.
				m_CUI.SetUIData (m_CUI.SbString (new object[2] {
					"Btt_dungeon_week",
					iIndex
				}), iIndex, UIButtonMessage.Trigger.OnClick);

				// 타이틀 이름은 무조건 셋팅 해준다!
				m_CUI.EditUILabelText (m_CUI.SbString (new object[2] {
					"Label_tab_week",
					iIndex
				}), mapInfo.iCodeName);

				// This label has no index and is shared, so it keeps the continent code of the
				// last matching map.
				m_CUI.EditUILabelText (m_CUI.SbString (new object[1] {
					"Label_week_day"
				}), mapInfo.iCodeContinent);

				stClearMapInfo rInfo = pMapControl.GetClearMap (mapInfo.iIndex);

				// A map with no clear record is treated as grade F, so all its stars are turned
				// off.
				CUserInfo.e_MapResult eResult = CUserInfo.e_MapResult.F;
				if (rInfo != null) {
					eResult = rInfo.eMapResult;
				}

				// S lights all three stars, A lights star01 and star02, and B lights only star03.
				switch (eResult) {
				case CUserInfo.e_MapResult.S:
					m_CUI.ActiveUI (m_CUI.SbString (new object[2] {
						"image_star01",
						iIndex
					}), true, false);
					m_CUI.ActiveUI (m_CUI.SbString (new object[2] {
						"image_star02",
						iIndex
					}), true, false);
					m_CUI.ActiveUI (m_CUI.SbString (new object[2] {
						"image_star03",
						iIndex
					}), true, false);
					break;
				case CUserInfo.e_MapResult.A:
					m_CUI.ActiveUI (m_CUI.SbString (new object[2] {
						"image_star01",
						iIndex
					}), true, false);
					m_CUI.ActiveUI (m_CUI.SbString (new object[2] {
						"image_star02",
						iIndex
					}), true, false);
					m_CUI.ActiveUI (m_CUI.SbString (new object[2] {
						"image_star03",
						iIndex
					}), false, false);
					break;
				case CUserInfo.e_MapResult.B:
					m_CUI.ActiveUI (m_CUI.SbString (new object[2] {
						"image_star01",
						iIndex
					}), false, false);
					m_CUI.ActiveUI (m_CUI.SbString (new object[2] {
						"image_star02",
						iIndex
					}), false, false);
					m_CUI.ActiveUI (m_CUI.SbString (new object[2] {
						"image_star03",
						iIndex
					}), true, false);
					break;
				default:
					m_CUI.ActiveUI (m_CUI.SbString (new object[2] {
						"image_star01",
						iIndex
					}), false, false);
					m_CUI.ActiveUI (m_CUI.SbString (new object[2] {
						"image_star02",
						iIndex
					}), false, false);
					m_CUI.ActiveUI (m_CUI.SbString (new object[2] {
						"image_star03",
						iIndex
					}), false, false);
					break;
				}

				// 비활성화일 경우 원본 색상으로 돌려준다
				if (!bClear) {
					m_CUI.RevertOriginalColor (m_CUI.SbString (new object[2] {
						"image_back_star01",
						iIndex
					}), false);
					m_CUI.RevertOriginalColor (m_CUI.SbString (new object[2] {
						"image_back_star02",
						iIndex
					}), false);
					m_CUI.RevertOriginalColor (m_CUI.SbString (new object[2] {
						"image_back_star03",
						iIndex
					}), false);
				}
			}

			// 마지막 선택 했던 맵이 있었다면
			int iLastSelectMap = CSingleton<CClient>.Instance.pUser.pUserInfo.GetLastSelectMap (stMapInfo.e_Type.day_of_week);
			// A value of 0 means no map was selected before. A stored map wins only while its
			// button is enabled.
			if (iLastSelectMap != 0) {
				if (m_CUI.GetUIButtonEnabled (m_CUI.SbString (new object[2] {
					"Btt_dungeon_week",
					iLastSelectMap
				}))) {
					iFirstEnable = iLastSelectMap;
				}
			}

			// 캐릭터 이동 시켜준다
			CDefine.v3Temp = Vector3.zero;
			// CDefine.v3Temp is a shared scratch vector. The marker is placed 50 units above the
			// chosen element's origin.
			CDefine.v3Temp.y += 50.0f;
			m_CUI.ActiveUI ("demong_character", true, false);
			m_CUI.GetUI ("demong_character").transform.parent = m_CUI.GetUI (m_CUI.SbString (new object[2] {
				"element_dungeon_week(Clone)",
				iFirstEnable
			})).transform;
			m_CUI.SetLocalPosition("demong_character", CDefine.v3Temp);
			cTeamInfo pTeamInfo = pUserInfo.GetTeam (e_TeamType.day_of_week);
			CCharacterControl pCC = (CCharacterControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_CHARACTER_CONTROL);
			// The marker sprite comes from the leader of the day_of_week team.
			stCharacterInfo rCharInfo = pCC.GetCharacterInfo (pTeamInfo.GetLeaderCharacter ());
			m_CUI.EditUISprite ("character_sprite", rCharInfo.strIMapcon);

			// 페이지 세팅을 해준다
			m_CUI.StartCoroutine (m_CUI.UIScrollViewRestrictWithinBoundsForce ("select_dungeon_week_Panel", 0.0f));
			// The grid is repositioned after all elements are added so that new elements are laid
			// out in order.
			m_CUI.SetUIGridRepositionNow ("select_dungeon_week_grid", true);
		}
	}

}
