/*
 * Wraps a sound control fetched from the client, passes most playback, volume and mute calls
 * through to it, and keeps its own pool of effect AudioSources. Methods that take a key reject a
 * null or empty one before calling the control. Init registers the sound root with the control and
 * records the name of each AudioSource under it, so that OnDestroy can unregister the same names.
 * AddPlay reuses an idle pooled source for a key, or copies the control's source into a new child
 * of the "AudioSource" object, so one effect can overlap itself. Update frees pooled entries once
 * their clip length has elapsed. Init must run before the other methods, because they use the
 * control it stores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CSoundManager : CManager
{
   /// <summary>
   /// Parent for the AudioSource copies that AddPlay creates. It is found by name in Init and must
   /// exist by the time AddPlay needs a second source for the same key.
   /// </summary>
   GameObject m_goAudioSource;

   /// <summary>
   /// Set in Init. Every forwarding method and OnDestroy dereference it, so calling them before
   /// Init throws.
   /// </summary>
   CSoundControl m_pSoundControl;

   /// <summary>
   /// Names of all AudioSources under the sound root, inactive ones included. Init collects them
   /// and OnDestroy hands them back to the control's RemoveFile.
   /// </summary>
   List<string> m_lstSoundName = new List<string>();

   /// <summary>
   /// Pool of effect sources used by AddPlay. Several entries can share a key, one for each
   /// overlapping playback of that key.
   /// </summary>
   List<CAddSound> m_lstAddSound = new List<CAddSound>();

   /************************************************************************
   Function	  : 
   Description : 효과음 AudioSource를 보관하고 있다 필요할때 사용하게 한다.
	                효과음 끝나면 효과음 uding
  ************************************************************************/
   public class CAddSound
   {
      /// <summary>
      /// In the first entry for a key this is the control's own source. In later entries for that
      /// key it is a copy parented under m_goAudioSource.
      /// </summary>
      public AudioSource pAudioSource;
      /// <summary>
      /// Time.time when AddPlay last played this entry. UpdateAddSound adds the clip length to it
      /// to decide when the entry is free again.
      /// </summary>
      public float fStartTime;
      /// <summary>
      /// True from AddPlay until UpdateAddSound sees the clip length elapse. AddPlay reuses an
      /// entry only while this is false.
      /// </summary>
      public bool bUse;
      /// <summary>
      /// Key given to AddPlay, compared by plain string equality when AddPlay looks for a reusable
      /// entry.
      /// </summary>
      public string strKey;
   }

   /******************************************************
   Function : CSoundManager
   Note     : 
  ******************************************************/
   public CSoundManager( EManagerID eManagerID, float fUpdateTime ) :
   base ( eManagerID, fUpdateTime )
   {
   }

   /******************************************************
  Function : OnDestroy
  Note     : 
 ******************************************************/
   public override void OnDestroy()
   {
      // Unregisters the names collected in Init while the list still holds them, then destroys the
      // pooled sources.
      m_pSoundControl.RemoveFile( m_lstSoundName );
      ClearAddSound();

      m_lstSoundName.Clear();
      // With the list nulled, a later Init would throw on Add, so OnDestroy is final for this
      // instance.
      m_lstSoundName = null;
   }

   /************************************************************************
   Function    : Init
   Description : 초기화
  ************************************************************************/
   public override void Init()
   {
      // The cast assumes that the control registered under this ID is a CSoundControl.
      m_pSoundControl = (CSoundControl) CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SOUND_CONTROL );

      m_pSoundControl.AddFile( CSingletonMono<CHierarchy>.Instance.obSoundRoot );

      // Passing true includes inactive children, so disabled sources are recorded for removal as
      // well.
      AudioSource[] asAudioSource = CSingletonMono<CHierarchy>.Instance.obSoundRoot.GetComponentsInChildren<AudioSource>( true );
      for( int i = 0; i < asAudioSource.Length; ++i )
      {
         m_lstSoundName.Add( asAudioSource[i].name );
      }

		// Looked up by name only once, here. If no object has this name, m_goAudioSource stays
		// null and AddPlay throws when it tries to parent a copy.
		m_goAudioSource = GameObject.Find( "AudioSource" );
   }

   /************************************************************************
   Function    : LoadFromFile
   Description : 파일 로드
  ************************************************************************/
   public override IEnumerator LoadFromFile()
   {
      // Waits one frame and then reports completion to the game main manager. No file is read
      // here.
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
      UpdateAddSound();
   }

   /************************************************************************
   Function    : UpdateAddSound
   Description : 
  ************************************************************************/
   void UpdateAddSound()
   {
      // Frees entries whose clip has had time to finish. An entry started at Time.time 10.0 with a
      // 2.5 s clip is marked free on the first update at or after 12.5. Entries with no source or
      // no clip are left unchanged. Nothing is stopped or destroyed; the entry only becomes
      // reusable by AddPlay.
      CAddSound pASound = null;
      for( int i = 0; i < m_lstAddSound.Count; ++i )
      {
         pASound = m_lstAddSound[i];

         // 사용중이고 용량만큼 흐르면 bUse를 끈다.
         if( pASound != null && pASound.pAudioSource != null && pASound.pAudioSource.clip != null &&
             pASound.bUse == true && pASound.fStartTime + pASound.pAudioSource.clip.length <= Time.time &&
             m_lstAddSound[ i ].pAudioSource != null && m_lstAddSound[ i ].pAudioSource.gameObject != null )
         {
            pASound.bUse = false;
         }  
      }
   }

   /************************************************************************
   Function	  : ClearAddSound
   Description : AuioSource 정리하기
	************************************************************************/
   public void ClearAddSound()
   {
      // Destroys the GameObject of every pooled source, then empties the pool. This includes the
      // first entry of each key, whose source came from the control rather than being a copy.
      for( int i = 0; i < m_lstAddSound.Count; ++i )
      {
         if( m_lstAddSound[ i ].pAudioSource != null && m_lstAddSound[ i ].pAudioSource.gameObject != null )
            Object.Destroy( m_lstAddSound[ i ].pAudioSource.gameObject );
      }
      m_lstAddSound.Clear();
   }

   /************************************************************************
   Function    : Clear
   Description : 삭제
  ************************************************************************/
   public void Clear()
   {
      // Clears inside the control only; the AddPlay pool is left as it is.
      m_pSoundControl.Clear();
   }

   /************************************************************************
   Function    : Delete
   Description : 특정 사운드 삭제
  ************************************************************************/
   public void Delete( string strName )
   {
      m_pSoundControl.Delete( strName );
   }

   /************************************************************************
   Function    : IsPlaying
   Description : 플레이 중인가
  ************************************************************************/
   public bool IsPlaying( string strKey )
   {
      // A null or empty key is answered false without asking the control.
      if( strKey == null || strKey == string.Empty )
         return false;

      return m_pSoundControl.IsPlaying( strKey );
   }

   /************************************************************************
   Function    : GetSoundLength
   Description : 재생 시간 가져오기
  ************************************************************************/
   public float GetSoundLength( string strKey )
   {
      // A null or empty key yields 0. Otherwise the result is the length the control reports for
      // the key.
      if( strKey == null || strKey == string.Empty )
         return 0.0f;

      return m_pSoundControl.GetSoundLength( strKey );
   }

   /************************************************************************
      Function    : StopBcast
      Description : 방송 정지
    ************************************************************************/
   public void StopBcast()
   {
      // Forwarded to the control.
      m_pSoundControl.StopBcast();
   }

   /************************************************************************
      Function    : IsBcastPlaying
      Description : 방송 중인가
    ************************************************************************/
   public bool IsBcastPlaying()
   {
      return m_pSoundControl.IsBcastPlaying();
   }

   /************************************************************************
   Function    : AddPlay
   Description : AddPlay 
  ************************************************************************/
	//끼리끼리 겹치지 않게 최대한 돌려서 사운드를 플레이한다.
   public void AddPlay( string strKey )
   {
		// Returns without playing when the key is empty, when effect sound is switched off in the
		// options, or when the control has no source for the key.
		if( strKey == null || strKey == string.Empty )
         return;

		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL );
		if( !pOptionControl.GetFXSoundOn() )
			return;

      AudioSource pAudioSource = m_pSoundControl.GetAudioSource( strKey );
      if( pAudioSource == null )
         return;

      // Counts the pool entries for this key and stops at the first idle one. Afterwards iSameKey
      // shows whether the key already owns at least one source; it only counts entries scanned
      // before the break.
      int iSameKey = 0;
      CAddSound pASound = null; 
      for( int i = 0; i < m_lstAddSound.Count; ++i )
      {
         //겹치는 갯수
         if( m_lstAddSound[ i ].strKey == strKey )
         {
            iSameKey += 1;

            if( m_lstAddSound[ i ].bUse == false ) //사용중인 사운드소스면 패쓰
            {
               pASound = m_lstAddSound[ i ];      
               break;
            }
         }
      }

      // 없으면 생성
      if( pASound == null )         
      {
         // On the first call for a key, no entries exist and iSameKey is 0, so the control's
         // source itself goes into the pool. A second call while that source is busy finds
         // iSameKey 1 and no idle entry, so a copy is made. A third overlapping call makes a
         // second copy. Once UpdateAddSound frees any of them, later calls reuse that entry
         // instead of copying.
         if( iSameKey > 0 )
         {
            // The copy is a new child of m_goAudioSource, named after the key, and takes over the
            // original's clip and playback settings.
            GameObject pGameObject = new GameObject();
            pGameObject.name = strKey;
            pGameObject.transform.parent = m_goAudioSource.transform;
            AudioSource pCopyAudioSource = pGameObject.AddComponent( typeof( AudioSource ) ) as AudioSource;
            pCopyAudioSource.bypassEffects = pAudioSource.bypassEffects;
            pCopyAudioSource.clip = pAudioSource.clip;
            pCopyAudioSource.dopplerLevel = pAudioSource.dopplerLevel;
            pCopyAudioSource.ignoreListenerPause = pAudioSource.ignoreListenerPause;
            pCopyAudioSource.ignoreListenerVolume =  pAudioSource.ignoreListenerVolume;
            pCopyAudioSource.loop = pAudioSource.loop;
            pCopyAudioSource.maxDistance = pAudioSource.maxDistance;
            pCopyAudioSource.minDistance = pAudioSource.minDistance;
            pCopyAudioSource.mute = pAudioSource.mute;
            pCopyAudioSource.panStereo = pAudioSource.panStereo;
            pCopyAudioSource.spatialBlend = pAudioSource.spatialBlend;
            pCopyAudioSource.pitch = pAudioSource.pitch;
            pCopyAudioSource.playOnAwake = pAudioSource.playOnAwake;
            pCopyAudioSource.priority = pAudioSource.priority;
            pCopyAudioSource.rolloffMode = pAudioSource.rolloffMode;
            pCopyAudioSource.spread = pAudioSource.spread;
            // The playback position is not copied, so a copy taken while the original is
            // playing starts from the clip start.
            pCopyAudioSource.time = 0.0f;
            pCopyAudioSource.timeSamples = 0;
            // Copying ends with velocity mode and volume, so the copy plays at the original's
            // level.
            pCopyAudioSource.velocityUpdateMode = pAudioSource.velocityUpdateMode;
            pCopyAudioSource.volume = pAudioSource.volume;
            // From here on, the new entry refers to the copy and not to the control's source.
            pAudioSource = pCopyAudioSource;
         }
         
         // The new entry is appended, so later searches for this key reach older entries first.
         pASound = new CAddSound();
         pASound.strKey = strKey;
         pASound.pAudioSource = pAudioSource;
         m_lstAddSound.Add( pASound );
      }

      // 플레이
      pASound.pAudioSource.gameObject.SetActive( true );
      // The object is activated before Play because Unity does not play a source on an inactive
      // object. Start time and bUse are then set for UpdateAddSound.
      pASound.pAudioSource.Play();
      pASound.fStartTime = Time.time;
      pASound.bUse = true;
   }

   /************************************************************************
   Function    : Play
   Description : 1-2-3. Play !!!
  ************************************************************************/
   public void Play(string strKey, bool bContinue = false)
   {
      if( strKey == null || strKey == string.Empty )
         return;

      // bContinue is passed to the control unchanged.
      m_pSoundControl.Play( strKey, bContinue );      
   }

   /// <summary>
   /// Resolves a sound name through the control from the index and motion, then plays it. A nonzero
   /// fDelay selects the delayed Play overload, and in that case bContinue is not passed.
   /// </summary>
   public void PlayMotionSound( int iIndex, string strMotion, bool bContinue = false, float fDelay = 0.0f )
   {
      if( strMotion == null || strMotion == string.Empty )
      {
         return;
      }

      string strSoundName = m_pSoundControl.GetMotionSound( iIndex, strMotion );

      if( strSoundName == null || strSoundName == string.Empty )
      {
         return;
      }

      if( fDelay != 0.0f )
      {
         // Delayed play; the control handles the waiting.
         m_pSoundControl.Play(strSoundName, fDelay);
      }
      else
      {
         m_pSoundControl.Play( strSoundName, bContinue );
      }      
   }

	/// <summary>
	/// Maps an animator state to a motion name, then plays the sound the control resolves for that
	/// index and name. Indexes 1 and 2 use one shared table and any other index uses a second table
	/// with different states. A state missing from the chosen table leaves the name empty and it is
	/// still looked up, so the outcome then depends on what the control returns for an empty name.
	/// </summary>
	public void PlayMotionSoundAtState(int iIndex, CAnimatorController.e_State eState, bool bContinue = false)
	{
      // 상태가 없으면 PASS
      if( eState == CAnimatorController.e_State.None )
      {
         return;
      }

		string strStateName = string.Empty;
		switch( iIndex )
		{
		case 1:
			{
				switch( eState )
				{
				case CAnimatorController.e_State.AttackReady:
					strStateName = "조준";
					break;
				case CAnimatorController.e_State.AttackShoot:
					strStateName = "발사";
					break;
				case CAnimatorController.e_State.Attack:
					strStateName = "공격";
					break;
				case CAnimatorController.e_State.Walk:
					strStateName = "걷기";
					break;
				case CAnimatorController.e_State.Run:
					strStateName = "달리기";
					break;
				case CAnimatorController.e_State.Roll:
					strStateName = "회피";
					break;
				case CAnimatorController.e_State.Hit:
					strStateName = "피격";
					break;
				case CAnimatorController.e_State.Die:
					strStateName = "사망";
					break;
				}
            break;
         }
      case 2:
         {
				switch( eState )
				{
				case CAnimatorController.e_State.AttackReady:
					strStateName = "조준";
					break;
				case CAnimatorController.e_State.AttackShoot:
					strStateName = "발사";
					break;
				case CAnimatorController.e_State.Attack:
					strStateName = "공격";
					break;
				case CAnimatorController.e_State.Walk:
					strStateName = "걷기";
					break;
				case CAnimatorController.e_State.Run:
					strStateName = "달리기";
					break;
				case CAnimatorController.e_State.Roll:
					strStateName = "회피";
					break;
				case CAnimatorController.e_State.Hit:
					strStateName = "피격";
					break;
				case CAnimatorController.e_State.Die:
					strStateName = "사망";
					break;
				}
            break;
         }
      // Every index other than 1 or 2 reaches this table, including 0 and negative values. Attack
      // maps to a different name here than in the first two tables.
      default:
         {
				switch( eState )
				{
         case CAnimatorController.e_State.mon_standing_108:
            strStateName = "기상";
            break;
         case CAnimatorController.e_State.mon_crying:
            strStateName = "소환";
            break;
         case CAnimatorController.e_State.mon_bounce_108:
            strStateName = "충돌";
            break;
         case CAnimatorController.e_State.mon_jump_start:
            strStateName = "점프시작";
            break;
         case CAnimatorController.e_State.mon_jump_end:
            strStateName = "점프시작";
            break;
         case CAnimatorController.e_State.Attack:
            strStateName = "공격1";
            break;
         case CAnimatorController.e_State.Hit:
            strStateName = "피격";
            break;
         case CAnimatorController.e_State.Die:
            strStateName = "사망";
            break;
         case CAnimatorController.e_State.Walk:
            strStateName = "걷기";
            break;
         }            
				break;
			}
		}

      // The lookup is keyed by both iIndex and the chosen name, just as in PlayMotionSound.
      string strSoundName = m_pSoundControl.GetMotionSound( iIndex, strStateName );

      if( strSoundName == null || strSoundName == string.Empty )
      {
         return;
      }

      m_pSoundControl.Play( strSoundName, bContinue );              
	}  

   /************************************************************************
   Function    : PlayBGM
   Description : 배경음 플레이
  ************************************************************************/
   public void PlayBGM( string strKey )
   {
      if( strKey == null || strKey == string.Empty )
         return;

      // Rejects an empty key, then leaves BGM handling to the control.
      m_pSoundControl.PlayBGM( strKey );
   }

   /************************************************************************
   Function    : Play
   Description : fDelay 시간 후에 실행 
  ************************************************************************/
	public void Play( string strKey, float fDelay )
	{
      if( strKey == null || strKey == string.Empty )
         return;

      // Overload chosen when the second argument is a float rather than a bool.
      m_pSoundControl.Play( strKey, fDelay );
	}

   /************************************************************************
   Function    : Pause
   Description : 일시정지
  ************************************************************************/
   public void Pause( string strKey )
   {
      if( strKey == null || strKey == string.Empty )
         return;

      // Pauses the key in the control; the AddPlay pool does not take part.
      m_pSoundControl.Pause( strKey );
   }

   /************************************************************************
   Function    : Stop
   Description : 정지
  ************************************************************************/
   public void Stop( string strKey )
   {
      if( strKey == null || strKey == string.Empty )
         return;

      // Stops only what the control plays for this key. Pooled copies made by AddPlay are separate
      // sources and are not reached here.
      m_pSoundControl.Stop( strKey );
   }

   /************************************************************************
   Function    : StopMotionSound
   Description : 동작 중인 사운드 정지
  ************************************************************************/
   public void StopMotionSound( int iIndex, string strMotion )
   {
      // Resolves the name the same way PlayMotionSound does, so it stops what that method started
      // for the same index and motion.
      if( strMotion == null || strMotion == string.Empty )
      {
         return;
      }

      string strSoundName = m_pSoundControl.GetMotionSound( iIndex, strMotion );

      if( strSoundName == null || strSoundName == string.Empty )
      {
         return;
      }

      m_pSoundControl.Stop( strSoundName );
   }

   /************************************************************************
   Function    : StopLastBGM
   Description : 마지막 BGM 정지
  ************************************************************************/
   public void StopLastBGM()
   {
      // Forwarded to the control.
      m_pSoundControl.StopLastBGM();
   }

   /************************************************************************
   Function    : StopLastFan
   Description : 마지막 응원가 정지
  ************************************************************************/
   public void StopLastFan()
   {
      m_pSoundControl.StopLastFan();
   }

   /************************************************************************
   Function    : PlayOneShot
   Description : 
  ************************************************************************/
   public void PlayOneShot( string strKey )
   {
      if( strKey == null || strKey == string.Empty )
         return;

      // Forwarded after the empty-key check.
      m_pSoundControl.PlayOneShot( strKey );
   }

   /************************************************************************
   Function    : PlayClipAtPoint
   Description : 
  ************************************************************************/
   public void PlayClipAtPoint( string strKey, Vector3 position )
   {
      if( strKey == null || strKey == string.Empty )
         return;

      // Plays the key's sound at a world position through the control.
      m_pSoundControl.PlayClipAtPoint( strKey, position );
   }

   /************************************************************************
   Function    : PlayClipAtPoint
   Description : 
  ************************************************************************/
   public void PlayClipAtPoint( string strKey, Vector3 position, float volume )
   {
      if( strKey == null || strKey == string.Empty )
         return;

      // Same as the overload above, but also passes an explicit volume.
      m_pSoundControl.PlayClipAtPoint( strKey, position, volume );
   }

   /************************************************************************
   Function    : SoundMute
   Description : 
  ************************************************************************/
   public void SoundMute( bool bValue )
   {
      // Global settings are forwarded as they are; none of them takes a key, so there is no empty
      // check.
      m_pSoundControl.SoundMute( bValue );
   }

   /************************************************************************
   Function    : BGMVolume
   Description : 
  ************************************************************************/
   public void BGMVolume( float fValue )
   {
      m_pSoundControl.BGMVolume( fValue );
   }

   /************************************************************************
   Function    : FXVolume
   Description : 
  ************************************************************************/
   public void FXVolume( float fValue )
   {
      m_pSoundControl.FXVolume( fValue );
   }

	/************************************************************************
	Function    : BroadCastMute
	Description : 
	************************************************************************/
	public void BroadCastMute( bool bValue )
	{
		// Forwarded to the control.
		m_pSoundControl.BroadCastMute( bValue );
	}

   /************************************************************************
   Function    : StopCheerAll
   Description : 모든 응원가 정지
  ************************************************************************/
   public void StopCheerAll()
   {
      // Forwarded to the control.
      m_pSoundControl.StopCheerAll();
   }
}
