/*
 * Keeps a list of timed triggers and drives them from Update. Each trigger is started once its
 * start time has passed, is updated every frame, and is destroyed and removed once its end time
 * has passed. CreateTrigger stamps each trigger with the manager list and a running serial number,
 * which other methods use to spare or remove one specific trigger. The remaining methods query,
 * retime or remove triggers by exact runtime type, by iIndex or sVisualIndex, or by that serial.
 * Removing loops advance their index only when nothing was removed, so consecutive matches are not
 * skipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CTriggerManager : CManager
{
	/******************************************************
	Attribute 
	******************************************************/
	private List<CTrigger> m_lstTrigger;

	/// <summary>
	/// Serial counter for iTriggerIndex. It is never reset, so ClearTrigger does not cause numbers
	/// to repeat.
	/// </summary>
	private int m_iTriggerCount;

	/******************************************************
	Function : CTriggerManager
	Note     : 
	******************************************************/
	public CTriggerManager( EManagerID eManagerID, float fUpdateTime ) :
	base( eManagerID, fUpdateTime )
	{
		m_lstTrigger = new List<CTrigger>();
	}

	/******************************************************
	Function : OnDestroy
	Note     : 
	******************************************************/
	public override void OnDestroy()
	{
		// Clears first, then drops the list itself.
		ClearTrigger();
		m_lstTrigger = null;
	}

	/************************************************************************
	Function    : ClearTrigger
	Description : 트리거 리스트 정리
	************************************************************************/
	public void ClearTrigger()
	{
		// Drops every entry without calling OnDestroy on it, unlike the Remove methods.
		for( int i = 0; i < m_lstTrigger.Count; ++i )
		{
			m_lstTrigger[i] = null;
		}            
		m_lstTrigger.Clear();
	}

	/************************************************************************
	Function    : Init
	Description : 초기화
	************************************************************************/
	public override void Init()
	{
	}

	/************************************************************************
	Function    : LoadFromFile
	Description : 파일 로드
	************************************************************************/
	public override IEnumerator LoadFromFile()
	{
		yield return null;

		// 이벤트메시지 호출
		CGameMain pGameMain = (CGameMain) Manager( EManagerID.MI_GAME_MAIN );
		pGameMain.AddManagerLoadComplete();
	}

	/************************************************************************
	Function    : Update
	Description : 
	************************************************************************/
	public override void Update()
	{
		CTrigger pTrigger = null;
		// The index advances only when the current trigger stays in the list, because a removal
		// shifts the next trigger into slot i.
		for( int i = 0; i < m_lstTrigger.Count; /**/ )
		{
			pTrigger = m_lstTrigger[i];

			//해당 트리거가 가동시간이 되었으면 업데이트
			if( pTrigger.fStartTime < Time.time )
			{
				// 처음이면 Start() 호출
                if (pTrigger.bStart == false)
				{
					// Start runs once, on the first frame after fStartTime, guarded by bStart.
					// Retiming methods that move fStartTime later do not make it run again for a
					// trigger that has already started.
					pTrigger.Start();
				    pTrigger.bStart = true;
				}

				// 업데이트
				pTrigger.Update();

				// 삭제되었으면 제거
                if (pTrigger.fEndTime < Time.time)
				{
					// The end check comes after Update, so a trigger whose whole window passed
					// between frames still gets Start and one Update. For example, with start 5,
					// end 6 and the next frame at Time.time 7, the trigger starts, updates once
					// and is removed in that same frame. It leaves the list before its OnDestroy
					// runs.
					m_lstTrigger.Remove(pTrigger);
					pTrigger.OnDestroy();
					pTrigger = null;
				}
				else
					++i;
			}
			else
				++i;
		}
	}

	/************************************************************************
	Function    : CreateTrigger
	Description : 트리거를 생성한다.
	************************************************************************/
	public void CreateTrigger( CTrigger pTrigger )
	{
		// Incrementing first means the first trigger gets iTriggerIndex 1. The trigger also
		// receives this manager's lstManager.
		m_iTriggerCount += 1;
		pTrigger.lstManager = lstManager;
		pTrigger.iTriggerIndex = m_iTriggerCount;
		m_lstTrigger.Add( pTrigger );
	}

	/************************************************************************
	Function    : IsExistTrigger
	Description : 해당 트리거 존재 여부
	************************************************************************/
	public bool IsExistTrigger( System.Type type )
	{
		// The type must match exactly; an instance of a subclass does not count as the given type.
		bool bExist = false;
		for( int i = 0; i < m_lstTrigger.Count; ++i )
		{
			if( m_lstTrigger[ i ].GetType() == type )
			{
				bExist = true;
				break;
			}
		}

		return bExist;
	}

	/************************************************************************
	Function    : IsExistTrigger
	Description : 해당 트리거 존재 여부
	************************************************************************/
	public bool IsExistTrigger( int iIndex, System.Type type )
	{
		// The int and short overloads differ only in the field they compare. A short argument
		// binds to the sVisualIndex version and an int argument to this iIndex one.
		bool bExist = false;
		for( int i = 0; i < m_lstTrigger.Count; ++i )
		{
			if( m_lstTrigger[ i ].GetType() == type && m_lstTrigger[ i ].iIndex == iIndex )
			{
				bExist = true;
				break;
			}
		}

		return bExist;
	}

	/************************************************************************
	Function    : IsExistTrigger
	Description : 해당 트리거 존재 여부
	************************************************************************/
	public bool IsExistTrigger( short sVisualIndex, System.Type type )
	{
		bool bExist = false;
		for( int i = 0; i < m_lstTrigger.Count; ++i )
		{
			if( m_lstTrigger[ i ].GetType() == type && m_lstTrigger[ i ].sVisualIndex == sVisualIndex )
			{
				bExist = true;
				break;
			}
		}

		return bExist;
	}

	/************************************************************************
	Function    : IsExistTriggerStopMove
	Description : 멈추었는지
	************************************************************************/
	public bool IsExistTriggerStopMove( int iIndex )
	{
		// True only if some CTriggerMove with this iIndex reports IsStop; a moving one does not
		// count.
		bool bExist = false;
		for( int i = 0; i < m_lstTrigger.Count; ++i )
		{
			if( m_lstTrigger[ i ].GetType() == typeof( CTriggerMove ) && m_lstTrigger[ i ].iIndex == iIndex )
			{
				CTriggerMove pMove = (CTriggerMove) m_lstTrigger[ i ];
				if( pMove.IsStop() == true )
				{	
					bExist = true;
					break;
				}
			}
		}

		return bExist;
	}

	/************************************************************************
	Function    : IsExistTriggerStopMove
	Description : 멈추었는지
	************************************************************************/
	public bool IsExistTriggerStopMove( short sVisualIndex )
	{
		// Same test, matched by sVisualIndex instead of iIndex.
		bool bExist = false;
		for( int i = 0; i < m_lstTrigger.Count; ++i )
		{
			if( m_lstTrigger[ i ].GetType() == typeof( CTriggerMove ) && m_lstTrigger[ i ].sVisualIndex == sVisualIndex )
			{
				CTriggerMove pMove = (CTriggerMove) m_lstTrigger[ i ];
				if( pMove.IsStop() == true )
				{	
					bExist = true;
					break;
				}
			}
		}

		return bExist;
	}

	/************************************************************************
	Function    : GetTypeCount
	Description : 해당 트리거에 갯수를 찾아온다.
	************************************************************************/
	public int GetTypeCount(System.Type type)
	{
		// Counts only exact type matches, started or not.
		int iCount = 0;
		for(int i=0; i<m_lstTrigger.Count; ++i)
		{
			if( m_lstTrigger[i].GetType() == type )
				++iCount;
		}

		return iCount;
	}

	/************************************************************************
	Function    : UpdateExistTriggerStopMove
	Description : 지속적으로 들어오는 음직임 패킷 인덱스 값을 비교해서 키고 끄기 위한 작업
	************************************************************************/
	public void UpdateExistTriggerStopMove( int iIndex, Vector3 v3Position )
	{
		// Passes the position to the first stopped move trigger for this index only. If none of
		// them is stopped, nothing happens.
		for( int i = 0; i < m_lstTrigger.Count; ++i )
		{
			if( m_lstTrigger[ i ].GetType() == typeof( CTriggerMove ) && m_lstTrigger[ i ].iIndex == iIndex )
			{
				CTriggerMove pMove = (CTriggerMove) m_lstTrigger[ i ];
				if( pMove.IsStop() == true )
				{
					pMove.UpdateStopPosition( v3Position );
					break;
				}
			}
		}
	}

	/************************************************************************
	Function    : ResetTimeTrigger
	Description : 개별적인 거 트리거 찾아서 시간을 새로 부여해준다.
	************************************************************************/
	public void ResetTimeTrigger(int iIndex, System.Type type)
	{
		for ( int i = 0; i < m_lstTrigger.Count; ++ i)
		{
			if( m_lstTrigger[i].GetType() == type && m_lstTrigger[i].iIndex == iIndex )
			{
				// Restarts the first match at the current time and keeps its duration: start 3 and
				// end 5 at Time.time 10 become start 10 and end 12. bStart is left as it is, so
				// Start is not called again.
				float fTimeDifferent = m_lstTrigger[i].fEndTime - m_lstTrigger[i].fStartTime;
				m_lstTrigger[i].fStartTime = Time.time;
				m_lstTrigger[i].fEndTime = Time.time + fTimeDifferent;

				break;
			}
		}
	}

	/************************************************************************
	Function    : RunByCTriggerImmediateRotation
	Description : SkillStart 호출 시 캐릭터 회전에 대한 패킷후 256/400/768 좌표에 예약패킷(회전즉시값) 실행을 위한 함수
	************************************************************************/
	public void RunByCTriggerImmediateRotation( int iIndex, string strAnimation )
	{
		// 실행
		CTrigger pTrigger = null;
		// Fires at once every CTriggerImmediateRotation for this index whose animation equals
		// strAnimation. Each one gets one Update, then OnDestroy and removal, without Start and
		// regardless of its start time.
		for( int i = 0; i < m_lstTrigger.Count; /**/ )
		{
			pTrigger = m_lstTrigger[ i ];
			if( pTrigger.GetType() == typeof( CTriggerImmediateRotation ) )
			{
				if( pTrigger.iIndex == iIndex )
				{
					// Uses the shared CDefine.strTemp as scratch space, overwriting whatever it
					// held before.
					CDefine.strTemp = (pTrigger as CTriggerImmediateRotation).strAnimation;

					if( CDefine.strTemp == strAnimation )
					{
						pTrigger.Update();
						pTrigger.OnDestroy();

						m_lstTrigger.RemoveAt( i );
						pTrigger = null;                            
					}
					else
						++i;
				}
				else
					++i;                        
			}
			else
				++i;           
		}
	}

	/************************************************************************
	Function    : RemoveTrigger
	Description : 해당하는 트리거를 지운다.
	************************************************************************/
	public void RemoveTrigger( System.Type type )
	{
		// Removes all triggers of exactly this type, calling OnDestroy before each one is taken
		// out of the list.
		CTrigger pTrigger = null;
		for( int i = 0; i < m_lstTrigger.Count; /**/ )
		{
			pTrigger = m_lstTrigger[ i ];
			if( pTrigger.GetType() == type )
			{
				pTrigger.OnDestroy();

				m_lstTrigger.RemoveAt( i );
				pTrigger = null;
			}
			else
				++i;
		}
	}

	/************************************************************************
	Function    : RemoveTrigger
	Description : 해당하는 트리거를 지운다.
	************************************************************************/
	public void RemoveTrigger( int iIndex )
	{
		// Matches on iIndex alone, across all trigger types.
		CTrigger pTrigger = null;
		for( int i = 0; i < m_lstTrigger.Count; /**/ )
		{
			pTrigger = m_lstTrigger[ i ];
			if( pTrigger.iIndex == iIndex )
			{
				pTrigger.OnDestroy();

				m_lstTrigger.RemoveAt( i );
				pTrigger = null;
			}
			else
				++i;
		}
	}

	/************************************************************************
	Function    : RemoveTrigger
	Description : 해당하는 트리거를 지운다.
	************************************************************************/
	public void RemoveTrigger( short sVisualIndex )
	{
		// A short argument selects this overload. It matches sVisualIndex across all types.
		CTrigger pTrigger = null;
		for( int i = 0; i < m_lstTrigger.Count; /**/ )
		{
			pTrigger = m_lstTrigger[ i ];
			if( pTrigger.sVisualIndex == sVisualIndex )
			{
				pTrigger.OnDestroy();

				m_lstTrigger.RemoveAt( i );
				pTrigger = null;
			}
			else
				++i;
		}
	}

	/************************************************************************
	Function    : RemoveTrigger
	Description : 해당하는 트리거를 지운다.
	                Type 까지 해당하는 것 (미니맵 스킬용)
	************************************************************************/
	public void RemoveTrigger( int iIndex, System.Type type )
	{
		// Both type and iIndex must match, so other types for the same index stay.
		CTrigger pTrigger = null;
		for( int i = 0; i < m_lstTrigger.Count; /**/ )
		{
			pTrigger = m_lstTrigger[ i ];
			if( pTrigger.GetType() == type && pTrigger.iIndex == iIndex )
			{
				pTrigger.OnDestroy();

				m_lstTrigger.RemoveAt( i );
				pTrigger = null;
			}
			else
				++i;
		}
	}

	/************************************************************************
	Function    : RemoveTrigger
	Description : 해당하는 트리거를 지운다.
	************************************************************************/
	public void RemoveTrigger( short sVisualIndex, System.Type type )
	{
		// Same as the overload above, but matched by sVisualIndex.
		CTrigger pTrigger = null;
		for( int i = 0; i < m_lstTrigger.Count; /**/ )
		{
			pTrigger = m_lstTrigger[ i ];
			if( pTrigger.GetType() == type && pTrigger.sVisualIndex == sVisualIndex )
			{
				pTrigger.OnDestroy();

				m_lstTrigger.RemoveAt( i );
				pTrigger = null;
			}
			else
				++i;
		}
	}

	/************************************************************************
	Function    : RemoveTriggerIndex
	Description : TriggerIndex 값 으로. 해당하는 트리거를 지운다.
	************************************************************************/		
	public void RemoveTriggerIndex( int iTriggerIndex )
	{
		// Removes by the serial from CreateTrigger. Each call there assigns a new number, so this
		// targets one created trigger.
		CTrigger pTrigger = null;
		for( int i = 0; i < m_lstTrigger.Count; /**/ )            
		{
			pTrigger = m_lstTrigger[ i ];
			if( pTrigger.iTriggerIndex == iTriggerIndex )
			{
				pTrigger.OnDestroy();

				m_lstTrigger.RemoveAt( i );
				pTrigger = null;
			}
			else
				++i;
		}
	}

	/************************************************************************
	Function    : RemoveTriggerAllNotMe
	Description : 자신만 않는 해당하는 트리거 제거
	************************************************************************/
	public void RemoveTriggerAllNotMe( int iIndex, System.Type type, int iTriggerIndex )
	{
		// Removes every trigger of this type and index except the one whose serial is
		// iTriggerIndex.
		CTrigger pTrigger = null;
		for( int i = 0; i < m_lstTrigger.Count; /**/ )
		{
			pTrigger = m_lstTrigger[ i ];
			if( pTrigger.GetType() == type && pTrigger.iIndex == iIndex && pTrigger.iTriggerIndex != iTriggerIndex )
			{
				pTrigger.OnDestroy();

				m_lstTrigger.RemoveAt( i );
				pTrigger = null;
			}
			else
				++i;
		}
	}

	/************************************************************************
	Function    : RemoveTriggerAllNotMe
	Description : 자신만 않는 해당하는 트리거 제거
	************************************************************************/
	public void RemoveTriggerAllNotMe( short sVisualIndex, System.Type type, int iTriggerIndex )
	{
		// Same rule as the overload above, keyed by sVisualIndex.
		CTrigger pTrigger = null;
		for( int i = 0; i < m_lstTrigger.Count; /**/ )
		{
			pTrigger = m_lstTrigger[ i ];
			if( pTrigger.GetType() == type && pTrigger.sVisualIndex == sVisualIndex && pTrigger.iTriggerIndex != iTriggerIndex )
			{
				pTrigger.OnDestroy();

				m_lstTrigger.RemoveAt( i );
				pTrigger = null;
			}
			else
				++i;
		}
	}

	/************************************************************************
	Function    : DelayTriggerBeforeStartDelay
	Description : 동작이 시작하기 전에 지연 시간을 더해준다.
	************************************************************************/
	public void DelayTriggerBeforeStartDelay( int iIndex, System.Type type, float fDelayTime )
	{
		// Shifts only the first matching trigger that has not yet started. Start and end move by
		// the same amount, so the duration is kept. Null entries are skipped.
		CTrigger pTrigger = null;

		for( int i = 0; i < m_lstTrigger.Count; ++i )
		{
			pTrigger = m_lstTrigger[ i ];
			if( pTrigger == null )
				continue;

			if( pTrigger.GetType() == type && pTrigger.iIndex == iIndex && pTrigger.bStart == false )
			{
				pTrigger.fStartTime += fDelayTime;
				pTrigger.fEndTime += fDelayTime;
				break;
			}
		}
	}

	/************************************************************************
	Function    : DelayTrigger
	Description : 해당하는 트리거의 시간을 지연 시킨다.
	************************************************************************/
	public void DelayTrigger( int iIndex, System.Type type, float fDelayTime )
	{
		// Shifts the first match even if it has already started. Start is not repeated, but the
		// end time moves later.
		CTrigger pTrigger = null;

		for( int i = 0; i < m_lstTrigger.Count; ++i )
		{
			pTrigger = m_lstTrigger[ i ];
			if( pTrigger.GetType() == type && pTrigger.iIndex == iIndex )
			{
				pTrigger.fStartTime += fDelayTime;
				pTrigger.fEndTime += fDelayTime;
				break;
			}
		}
	}

	/************************************************************************
	Function    : DelayTrigger
	Description : 해당하는 트리거의 시간을 지연 시킨다.
	************************************************************************/
	public void DelayTrigger( short sVisualIndex, System.Type type, float fDelayTime )
	{
		// Same as the overload above, keyed by sVisualIndex.
		CTrigger pTrigger = null;

		for( int i = 0; i < m_lstTrigger.Count; ++i )
		{
			pTrigger = m_lstTrigger[ i ];
			if( pTrigger.GetType() == type && pTrigger.sVisualIndex == sVisualIndex )
			{
				pTrigger.fStartTime += fDelayTime;
				pTrigger.fEndTime += fDelayTime;
				break;
			}
		}
	}

	/************************************************************************
	Function    : DelayTriggerAll
	Description : 모든 트리거의 시간을 지연시킨다.
	************************************************************************/
	public void DelayTriggerAll( float fDelayTime, List<System.Type> lstTypeCancel = null )
	{
		// Shifts every trigger except those whose exact type is in lstTypeCancel. For example,
		// start 4 and end 7 with a delay of 2 become 6 and 9. A null list delays all triggers, and
		// a negative delay moves them earlier.
		CTrigger pTrigger = null;

		for( int i = 0; i < m_lstTrigger.Count; ++i )
		{
			pTrigger = m_lstTrigger[ i ];

			bool bAdd = true;
			if( lstTypeCancel != null )
			{
				foreach( System.Type type in lstTypeCancel )
				{
					if( pTrigger.GetType() == type )
					{
						bAdd = false;
						break;
					}
				}
			}

			if( bAdd == true )
			{
				pTrigger.fStartTime += fDelayTime;
				pTrigger.fEndTime += fDelayTime;
			}
		}
	}
}
