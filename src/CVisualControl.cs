/*
 * Loads an encrypted animation table into lookups for motion names, per-group animation indices
 * and speeds, and lobby idle sequences, and it also takes screenshots. LoadFromFile reads and
 * decrypts anim_table.lkt, and LoadAnimTable then fills the dictionaries that GetAnimInfo,
 * CheckAnimState and GetDicAnimMotion serve. UpdateLobbyMotion is called each frame: it walks a
 * randomly chosen lobby motion through a range of table rows and writes each row's motion and
 * sub-state to its ref arguments, and ResetLobbyMotion restarts its clock. Screenshots are taken
 * by coroutines started on pUI and saved as PNG files whose paths accumulate in m_lstScreenshot,
 * while m_texCapture holds the latest image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Linq;

public class CVisualControl : CControl
{
    /// <summary>
    /// One lobby idle sequence. It plays the table rows iStartTable through iEndTable inclusive, so
    /// every key in that range must exist in m_dicLobbyMotionTable. UpdateLobbyMotion picks
    /// sequences by a random key from 1 to the sequence count, so only keys 1..N are ever chosen.
    /// </summary>
    public struct stLobbyMotion
    {
        public int				iIndex;				// 인덱스.

        public string			strName;			// 설명.

        public float			fDelayTime;			// 딜레이되어야 하는 시간.

        public int				iStartTable;		// 시작 테이블 인덱스. 2014.09.29

        public int				iEndTable;			// 끝 테이블 인덱스. 2014.09.29
    }

    /// <summary>
    /// One step of a lobby sequence. Once fDuration seconds of accumulated frame time pass, the
    /// next row's iUserMotion and fSubState are handed to the caller of UpdateLobbyMotion.
    /// </summary>
    public struct stLobbyMotionTable
    {
        public int				iIndex;				// 인덱스.

        public float			fDuration;			// 모션 지나는 시간.

        public int				iUserMotion;		// 모션.

        public float			fSubState;
    }

    /// <summary>
    /// File paths of the screenshots taken so far, newest last. GetScreenshotPath and
    /// GoPopupScreenShot both read the last entry.
    /// </summary>
    private					List<string>						m_lstScreenshot						= new List<string>();		// 스크린샷.

    /// <summary>
    /// The latest captured image, owned by this control. It is destroyed and replaced on each
    /// capture and in OnDestroy, so callers of GetScreenshot should not keep it.
    /// </summary>
    private					Texture2D							m_texCapture;															// 캡처텍스쳐.
    /// <summary>
    /// When nonzero and earlier than Time.time, Update turns m_bCapture on and resets this value to
    /// zero.
    /// </summary>
    private					float								m_fCaptureTime;															// 캡처 시작시간.
    private					bool								m_bCapture;																// 캡처 중 상황.


    /// <summary>
    /// Animation groups keyed by their index attribute. A01anim and A02speed rows with the same
    /// index fill one shared CAnimInfo.
    /// </summary>
    private					Dictionary<int, CAnimInfo>			m_dicAnimInfo						= new Dictionary<int, CAnimInfo>();

    /// <summary>
    /// Motion-name lists per animator state, filled from A00table. The A01anim and A02speed
    /// sections read their attribute names from these lists.
    /// </summary>
    private					Dictionary<CAnimatorController.e_State, CAnimInfo.stAnimMotion>	m_dicAnimMotion		= new Dictionary<CAnimatorController.e_State, CAnimInfo.stAnimMotion>();
    
    /// <summary>
    /// Lobby sequences from A03lobbyMotion, keyed by index. For a duplicate index, the first row is
    /// kept.
    /// </summary>
    private					Dictionary<int, stLobbyMotion>			m_dicLobbyMotion			= new Dictionary<int, stLobbyMotion>();

    /// <summary>
    /// Lobby steps from A04lobbyMotionTable, keyed by index. The ranges in stLobbyMotion refer to
    /// these keys.
    /// </summary>
    private					Dictionary<int, stLobbyMotionTable>		m_dicLobbyMotionTable		= new Dictionary<int, stLobbyMotionTable>();
    
    /// <summary>
    /// Key of the current row in m_dicLobbyMotionTable. Zero means no sequence has started, and the
    /// next UpdateLobbyMotion call picks one.
    /// </summary>
    private					int										m_iProgressLobbyMotion		= 0;						// 로비모션 진행상황.

    /// <summary>
    /// Value of m_fTotalLobbyMotionTime when the current row began. It is measured on that
    /// accumulated clock, not on Time.time.
    /// </summary>
    private					float									m_fStartTimeLobbyMotion		= 0f;						// 시작 시간.

    /// <summary>
    /// The sequence now playing. Before the first pick it is the default struct, with iEndTable
    /// zero.
    /// </summary>
    private					stLobbyMotion							m_sLobbyMotion;													// 로비모션 구조체.

    /// <summary>
    /// Sum of Time.deltaTime over all UpdateLobbyMotion calls since the last ResetLobbyMotion.
    /// </summary>
    private					float									m_fTotalLobbyMotionTime		= 0f;						// 로비모션 시간.

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="eControlID"></param>
    /// <param name="fUpdateTime"></param>
    public CVisualControl( EControlID eControlID, float fUpdateTime ) : base( eControlID, fUpdateTime )
    {

    }

    /// <summary>
    /// OnDestroy
    /// </summary>
    public override void OnDestroy()
    {
        // Releases the capture texture and deletes the saved PNG files. The list is then set to
        // null, so EmptyScreenshot, GetScreenshotPath and the capture coroutines would throw if
        // called after this.
        UnityEngine.Object.Destroy( m_texCapture );

        m_texCapture = null;

        ClearScreenshot();

        m_lstScreenshot = null;
    }

    /// <summary>
    /// ClearScreenshot
    /// </summary>
    void ClearScreenshot()
    {
        // Deletes every file whose extension contains ".png" in the folder from
        // GetAndroidFilePath. It returns quietly if the folder does not exist. Paths already in
        // m_lstScreenshot are not removed from the list.
        string strPath = string.Empty;

        strPath = CSingleton<CFileControl>.Instance.GetAndroidFilePath();

        DirectoryInfo directoryInfo = new DirectoryInfo( strPath );

        if ( !directoryInfo.Exists ) return;										// 없으면 나가자.

        FileInfo[] files = directoryInfo.GetFiles();

        foreach ( FileInfo file in files )
        {
            if ( file.Extension.Contains( ".png" ) )
            {
                file.Delete();
            }
        }

        directoryInfo = null;
    }

    /// <summary>
    /// Init
    /// </summary>
    public override void Init()
    {
        // Clears PNG files left from earlier runs before any new capture, then preloads shaders.
        ClearScreenshot();

        // Without this, ReadPixels could read an unfinished frame.
        LoadGameShader();
    }

    /// <summary>
    /// LoadFromFile
    /// </summary>
    /// <returns></returns>
    public override IEnumerator LoadFromFile()
    {
        // Returns at once if the table is already loaded, which makes repeat calls cheap.
        if( GetLoadFromFileComplete() )	yield break;

        TryLoadFromFile();

        // The decryption key is a fixed prefix joined to the base name "anim_table".
        // Path.GetFileName on an extension-less name leaves it unchanged.
        string						strFilePath				= ResourceSwitcher.STREAMING_ASSETS_PATH + "anim_table.lkt";

        string						strFile					= Path.GetFileNameWithoutExtension( strFilePath );

        XElement					Xmldoc					= null;


        // On Android with asset bundles and on the Metro players, the file is fetched through WWW
        // and decrypted from memory. Every other platform decrypts straight from the file path.
        if ( Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.ASSETBUNDLE ||
            Application.platform == RuntimePlatform.MetroPlayerX86 || Application.platform == RuntimePlatform.MetroPlayerX64 || Application.platform == RuntimePlatform.MetroPlayerARM )
        {
            // 암호화된 XML 파일 복호화.

            using ( WWW wwwUrl = new WWW( strFilePath ) )
            {
                yield return wwwUrl;

                if ( wwwUrl.error != null )
                {
                    // A download error is only logged. The code still goes on to decrypt
                    // wwwUrl.bytes.
                    CDefine.DebugLog( "error : " + wwwUrl.error );
                }

                Stream							strStream				= new MemoryStream( CEncryptor.DecryptByteToByte( wwwUrl.bytes, "KEY_PREFIX_PLACEHOLDER" + Path.GetFileName( strFile ) ) );

                XmlReader						reader					= XmlReader.Create( strStream );

                Xmldoc					= XElement.Load( reader );
            }
        }
        else
        {
            // 읽어들일 파일이 있는 폴더
            Stream							strStream				= new MemoryStream( CEncryptor.DecryptFileToByte( strFilePath, "KEY_PREFIX_PLACEHOLDER" + Path.GetFileName( strFile ) ) );

            XmlReader						reader					= XmlReader.Create( strStream );

            Xmldoc					= XElement.Load( reader );

            
        }

        // Loading is marked complete even when no document was parsed, so later calls to
        // LoadFromFile will not retry.
        if ( Xmldoc != null )
        {
            LoadAnimTable( Xmldoc );
        }

        LoadFromFileComplete();
    }

    /// <summary>
    /// LoadAnimTable
    /// </summary>
    /// <param name="Xmldoc"></param>
    void LoadAnimTable( XElement Xmldoc )
    {
        // Reads the sections in document order. A00table must come before A01anim and A02speed,
        // because those two sections look up their attribute names in m_dicAnimMotion. If it came
        // later, every index and speed map would stay empty.
        string				strIndex;

        CAnimInfo			sAnimInfo						= null;

        foreach ( XElement Elements in Xmldoc.Elements() )
        {
            switch ( Elements.Name.ToString() )					// 태그를 구분.
            {
                // Each row maps one state, given by its index attribute, to its motion names. For
                // example, index="2" motion1="a" motion2="b" yields the list ["a","b"] for state
                // 2. A row without an index gets state (e_State)0, and a repeated state makes Add
                // throw.
                case "A00table":																// 모션 그룹 목록.
                    {
                        foreach ( XElement Ele in Elements.Elements() )
                        {
                            CAnimInfo.stAnimMotion		sAnimMotion					= new CAnimInfo.stAnimMotion();

                            sAnimMotion.lstMotion			= new List<string>();  

                            foreach ( XAttribute Att in Ele.Attributes() )
                            {
                                if ( string.IsNullOrEmpty( Att.Value ) ) continue;

                                switch ( Att.Name.ToString() )
                                {
                                    case "index":																// 인덱스.
                                        // byte.Parse accepts only 0 to 255, so larger indices
                                        // throw before the cast.
                                        sAnimMotion.eState			= ( CAnimatorController.e_State ) byte.Parse( Att.Value );

                                        break;
                                }
                            }

                            // Reads motion1, motion2 and so on, and stops at the first missing
                            // number. If a row has motion1 and motion3 but no motion2, only
                            // motion1 is read.
                            byte						bIndex						= 1;

                            strIndex										= "motion" + bIndex.ToString();

                            // 애니메이션 모션 관련 태그 검색.
                            while ( Ele.Attribute( strIndex ) != null )										
                            {
                                sAnimMotion.lstMotion.Add( Ele.Attribute( strIndex ).Value );

                                strIndex									= "motion" + ( ++bIndex ).ToString();
                            }

                            m_dicAnimMotion.Add( sAnimMotion.eState, sAnimMotion );
                        }
                    }
                    break;

                // For each state, each of that state's motion names is looked up as an attribute
                // of the row and stored as an int. For example, if state 2 lists ["a","b"] and a
                // row has index="7" a="12", then group 7 gets dicAnimIndex[2]["a"] = 12 and no
                // entry for "b".
                case "A01anim":
                    {
                        foreach ( XElement Ele in Elements.Elements() )
                        {
                            // Rows without a usable index are skipped. That keeps the key looked
                            // up below equal to the iIndex that the row later stores.
                            if ( Ele.Attribute( "index" ) == null ) continue;

                            if ( string.IsNullOrEmpty( Ele.Attribute( "index" ).Value ) ) continue;

                            if ( m_dicAnimInfo.ContainsKey( int.Parse( Ele.Attribute( "index" ).Value ) ) )
                            {
                                sAnimInfo				= m_dicAnimInfo[ int.Parse( Ele.Attribute( "index" ).Value ) ];
                            }

                            else
                            {
                                sAnimInfo				= new CAnimInfo();
                            }

                            // Adds an empty index map for every state that has none yet. If the
                            // same index appears twice in A01anim, the reused entry keeps its
                            // existing maps.
                            for ( int i = 0; i < ( int ) CAnimatorController.e_State.Count; i++ )
                            {
                                if ( !sAnimInfo.dicAnimIndex.ContainsKey( ( CAnimatorController.e_State ) i ) )
                                    sAnimInfo.dicAnimIndex.Add( ( CAnimatorController.e_State ) i, new Dictionary<string, int>() );
                            }

                            foreach ( XAttribute Att in Ele.Attributes() )
                            {
                                if ( string.IsNullOrEmpty( Att.Value ) ) continue;

                                switch ( Att.Name.ToString() )
                                {
                                    case "index":																// 인덱스.
                                        sAnimInfo.iIndex		= int.Parse( Att.Value );

                                        break;

                                    case "name":																// 그룹 설명.
                                        sAnimInfo.strName		= Att.Value.ToString();

                                        break;
                                }
                            }

                            for ( int i = 0; i < ( int ) CAnimatorController.e_State.Count; i++ )
                            {
                                if ( m_dicAnimMotion.ContainsKey( ( CAnimatorController.e_State ) i ) )
                                {
                                    for ( int j = 0; j < m_dicAnimMotion[ ( CAnimatorController.e_State )i ].lstMotion.Count; j++ )
                                    {
                                        strIndex		= m_dicAnimMotion[ ( CAnimatorController.e_State )i ].lstMotion[ j ];
                                        
                                        if ( Ele.Attribute( strIndex ) != null &&
                                            !string.IsNullOrEmpty( Ele.Attribute( strIndex ).Value ) )
                                        {
                                            // The first value for a name wins. A later duplicate
                                            // row for the same group cannot overwrite it.
                                            if (!sAnimInfo.dicAnimIndex[(CAnimatorController.e_State)i].ContainsKey(strIndex))
                                            {
                                                sAnimInfo.dicAnimIndex[(CAnimatorController.e_State)i].Add(strIndex, int.Parse(Ele.Attribute(strIndex).Value));
                                            }
                                        }
                                    }
                                }
                            }

                            // Remove followed by Add replaces the entry. When the group was reused
                            // from the dictionary, this puts the same object back.
                            if ( m_dicAnimInfo.ContainsKey( sAnimInfo.iIndex ) )
                            {
                                m_dicAnimInfo.Remove( sAnimInfo.iIndex );
                            }

                            m_dicAnimInfo.Add( sAnimInfo.iIndex, sAnimInfo );
                        }
                    }
                    break;

                // Same shape as A01anim, but the values are float speeds. Every name in a state's
                // motion list gets an entry, so lookups on a loaded state do not miss.
                case "A02speed":
                    {
                        foreach ( XElement Ele in Elements.Elements() )
                        {
                            if ( Ele.Attribute( "index" ) == null ) continue;

                            if ( string.IsNullOrEmpty( Ele.Attribute( "index" ).Value ) ) continue;

                            if ( m_dicAnimInfo.ContainsKey( int.Parse( Ele.Attribute( "index" ).Value ) ) )
                            {
                                sAnimInfo				= m_dicAnimInfo[ int.Parse( Ele.Attribute( "index" ).Value ) ];
                            }

                            else
                            {
                                sAnimInfo				= new CAnimInfo();
                            }

                            // Same rule for speeds: a repeated index in A02speed keeps its existing
                            // maps. An A02speed row whose index is already in A01anim reuses that
                            // object, and its speed maps are still empty.
                            for ( int i = 0; i < ( int ) CAnimatorController.e_State.Count; i++ )
                            {
                                if ( !sAnimInfo.dicAnimSpeed.ContainsKey( ( CAnimatorController.e_State ) i ) )
                                    sAnimInfo.dicAnimSpeed.Add( ( CAnimatorController.e_State ) i, new Dictionary<string, float>() );
                            }

                            foreach ( XAttribute Att in Ele.Attributes() )
                            {
                                if ( string.IsNullOrEmpty( Att.Value ) ) continue;

                                switch ( Att.Name.ToString() )
                                {
                                    case "index":																// 인덱스.
                                        sAnimInfo.iIndex		= int.Parse( Att.Value );

                                        break;

                                    case "name":																// 그룹 설명.
                                        sAnimInfo.strName		= Att.Value.ToString();

                                        break;
                                }
                            }

                            for ( int i = 0; i < ( int ) CAnimatorController.e_State.Count; i++ )
                            {
                                if ( m_dicAnimMotion.ContainsKey( ( CAnimatorController.e_State ) i ) )
                                {
                                    for ( int j = 0; j < m_dicAnimMotion[ ( CAnimatorController.e_State ) i ].lstMotion.Count; j++ )
                                    {
                                        strIndex		= m_dicAnimMotion[ ( CAnimatorController.e_State ) i ].lstMotion[ j ];

                                        if ( Ele.Attribute( strIndex ) != null &&
                                            !string.IsNullOrEmpty( Ele.Attribute( strIndex ).Value ) )
                                        {
                                            if ( !sAnimInfo.dicAnimSpeed[ ( CAnimatorController.e_State ) i ].ContainsKey( strIndex ) )
                                            {
                                                // float.Parse uses the current culture, so the
                                                // decimal separator in the table must match it.
                                                float			fSpeed					= float.Parse( Ele.Attribute( strIndex ).Value );

                                                sAnimInfo.dicAnimSpeed[ ( CAnimatorController.e_State ) i ].Add( strIndex, fSpeed );
                                            }
                                        }

                                        else if ( !sAnimInfo.dicAnimSpeed[ ( CAnimatorController.e_State ) i ].ContainsKey( strIndex ) )
                                        {
                                            sAnimInfo.dicAnimSpeed[ ( CAnimatorController.e_State ) i ].Add( strIndex, 1f );
                                        }
                                    }
                                }
                            }
                            
                            if ( m_dicAnimInfo.ContainsKey( sAnimInfo.iIndex ) )
                            {
                                m_dicAnimInfo.Remove( sAnimInfo.iIndex );
                            }

                            m_dicAnimInfo.Add( sAnimInfo.iIndex, sAnimInfo );
                        }
                    }
                    break;

                // Attributes that are absent or empty keep their struct defaults, so a row with no
                // index is stored under key 0.
                case "A03lobbyMotion":
                    {
                        foreach ( XElement Ele in Elements.Elements() )
                        {
                            stLobbyMotion				sLobbyMotion				= new stLobbyMotion();

                            foreach ( XAttribute Att in Ele.Attributes() )
                            {
                                if ( string.IsNullOrEmpty( Att.Value ) ) continue;

                                switch ( Att.Name.ToString() )
                                {
                                    case "index":																// 인덱스.
                                        sLobbyMotion.iIndex			= int.Parse( Att.Value );

                                        break;

                                    case "name":																// 그룹 설명.
                                        sLobbyMotion.strName		= Att.Value.ToString();

                                        break;

                                    case "delayTime":															// 딜레이 시간.
                                        sLobbyMotion.fDelayTime		= float.Parse( Att.Value );

                                        break;

                                    case "startTable":															// 시작 테이블.
                                        sLobbyMotion.iStartTable	= int.Parse( Att.Value );

                                        break;

                                    case "endTable":															// 끝 테이블.
                                        sLobbyMotion.iEndTable		= int.Parse( Att.Value );

                                        break;
                                }
                            }

                            if ( !m_dicLobbyMotion.ContainsKey( sLobbyMotion.iIndex ) )
                            {
                                m_dicLobbyMotion.Add( sLobbyMotion.iIndex, sLobbyMotion );
                            }

                            else
                            {
                                CDefine.DebugLog( "m_dicLobbyMotion 중복키:" + sLobbyMotion.iIndex );
                            }
                        }
                    }
                    break;

                // Rows with the same index are logged and dropped, and the first one stays in
                // force.
                case "A04lobbyMotionTable":
                    {
                        foreach ( XElement Ele in Elements.Elements() )
                        {
                            stLobbyMotionTable			sLobbyMotionTable			= new stLobbyMotionTable();

                            foreach ( XAttribute Att in Ele.Attributes() )
                            {
                                if ( string.IsNullOrEmpty( Att.Value ) ) continue;

                                switch ( Att.Name.ToString() )
                                {
                                    case "index":																// 인덱스.
                                        sLobbyMotionTable.iIndex		= int.Parse( Att.Value );

                                        break;
                                    
                                    case "duration":															// 모션 시간.
                                        sLobbyMotionTable.fDuration		= float.Parse( Att.Value );

                                        break;

                                    case "userMotion":															// 모션.
                                        sLobbyMotionTable.iUserMotion	= int.Parse( Att.Value );

                                        break;

                                    case "subState":
                                        sLobbyMotionTable.fSubState	= float.Parse( Att.Value );

                                        break;
                                }
                            }

                            if ( !m_dicLobbyMotionTable.ContainsKey( sLobbyMotionTable.iIndex ) )
                            {
                                m_dicLobbyMotionTable.Add( sLobbyMotionTable.iIndex, sLobbyMotionTable );
                            }

                            else
                            {
                                CDefine.DebugLog( "m_dicLobbyMotionTable 중복키:" + sLobbyMotionTable.iIndex );
                            }
                        }
                    }
                    break;
            }
        }

        // Empties the parsed tree once every section has been copied into the dictionaries.
        Xmldoc.RemoveAll();

        Xmldoc				= null;
    }

    /// <summary>
    /// Update
    /// </summary>
    public override void Update()
    {
        // m_bCapture stays true for exactly one Update call after m_fCaptureTime passes. The next
        // call switches it back off.
        if ( !m_bCapture && m_fCaptureTime != 0f && m_fCaptureTime < Time.time )
        {
            m_fCaptureTime = 0f;

            m_bCapture = true;
        }

        else if ( m_bCapture )
        {
            m_bCapture = false;
        }
    }

    /// <summary>
    /// LoadGameShader
    /// </summary>
    private void LoadGameShader()
    {
        // Instantiates the "Shader/Shader_1" prefab and keeps it across scene loads. Each shader
        // on its first child MeshRenderer is then loaded through ResourceSwitcher by name. Reading
        // .materials gives instanced copies of the renderer's materials.
        GameObject			objCharacter		= ( GameObject ) UnityEngine.Object.Instantiate( Resources.Load( "Shader/Shader_1" ) );

        UnityEngine.Object.DontDestroyOnLoad( objCharacter );

        MeshRenderer		meshRenderer		= objCharacter.GetComponentInChildren< MeshRenderer >();

        for ( int i = 0; i < meshRenderer.materials.Length; i ++ )
        {
            ResourceSwitcher.Load( meshRenderer.materials[ i ].shader.name, typeof( Shader ) );
        }
    }

    /// <summary>
    /// GetAnimInfo
    /// </summary>
    /// <param name="iIndex"></param>
    /// <returns></returns>
    public CAnimInfo GetAnimInfo( int iIndex )
    {
        // Returns null for an unknown index, so callers must check the result.
        if ( m_dicAnimInfo.ContainsKey( iIndex ) ) return m_dicAnimInfo[ iIndex ];


        return null;
    }


    /// <summary>
    /// CheckAnimState
    /// </summary>
    /// <param name="iIndex"></param>
    /// <param name="eState"></param>
    /// <returns></returns>
    public bool CheckAnimState( int iIndex, CAnimatorController.e_State eState )
    {
        // True only when the group exists and at least one motion name for eState got an index
        // from A01anim. A state listed in A00table with no matching attributes in the row returns
        // false.
        if ( m_dicAnimInfo.ContainsKey( iIndex ) &&
            m_dicAnimInfo[ iIndex ].dicAnimIndex.ContainsKey( eState ) &&
            m_dicAnimInfo[ iIndex ].dicAnimIndex[ eState ].Keys.Count > 0  )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Capture
    /// </summary>
    IEnumerator CaptureS2()
    {
        // Waiting for the end of the frame lets ReadPixels copy the finished, rendered screen into
        // the texture.
        yield return new WaitForEndOfFrame();

        if ( m_texCapture != null ) UnityEngine.Object.Destroy( m_texCapture );


        int				iWidth					= Screen.width;

        int				iHeight					= Screen.height;

        m_texCapture									= new Texture2D( iWidth, iHeight, TextureFormat.ARGB32, false );


        // 읽어들일 RenderTexture 영역 지정

        m_texCapture.ReadPixels( new Rect( 0, 0, iWidth, iHeight ), 0, 0 );

        // 실제 적용

        m_texCapture.Apply();

        // 파일명

        string          strFile;

        // The name joins the year, month, hour, minute and second without padding or separators.
        // Two captures in the same second give the same name, and WriteAllBytes overwrites the
        // earlier file while the list gets its path again.
        strFile											= "s"
                                + DateTime.Now.Year.ToString()
                                + string.Empty
                                + DateTime.Now.Month.ToString()
                                + string.Empty
                                + DateTime.Now.Hour.ToString()
                                + string.Empty
                                + DateTime.Now.Minute.ToString()
                                + string.Empty
                                + DateTime.Now.Second.ToString()
                                + ".png";

        // 경로

        string          strPath;

        // Saves into the same folder that ClearScreenshot empties, so these files are removed on
        // the next Init or OnDestroy.
        strPath                   = string.Empty;

        strPath						= CSingleton<CFileControl>.Instance.GetAndroidFilePath();

        // 읽어들인 RenderTexture를 PNG로 얻기

        byte[]          data							= m_texCapture.EncodeToPNG();

        // 파일 쓰기

        File.WriteAllBytes( strPath + "/" + strFile, data );

        // 캡처된 화면을 배열에 넣는다.

        m_lstScreenshot.Add( strPath + "/" + strFile );

        // The popup is shown only after the file is written and its path recorded, so it can read
        // the newest entry.
        pUI.PopupScreenShot();
    }

    /// <summary>
    /// CaptureS
    /// </summary>
    void CaptureS()
    {
        // An alternative capture path that uses Application.CaptureScreenshot and then polls for
        // the file.
        pUI.StartCoroutine( TakeScreenShot() );
    }

    /// <summary>
    /// TakeScreenShot
    /// </summary>
    IEnumerator TakeScreenShot()
    {
        // A zero-second wait yields once, so the capture starts on a later frame.
        yield return new WaitForSeconds(0f);

        // 파일명

        string          strFile;

        // Uses the same unpadded name format as CaptureS2.
        strFile						= "s"
                                + DateTime.Now.Year.ToString()
                                + string.Empty
                                + DateTime.Now.Month.ToString()
                                + string.Empty
                                + DateTime.Now.Hour.ToString()
                                + string.Empty
                                + DateTime.Now.Minute.ToString()
                                + string.Empty
                                + DateTime.Now.Second.ToString()
                                + ".png";

        // 경로

        string          strPath;

        strPath                   = string.Empty;

        // CaptureScreenshot is given only a relative file name. The recorded path joins
        // persistentDataPath with that name, and GoPopupScreenShot polls for it there.
        strPath						= Application.persistentDataPath;

        // The screenshot is written later, not during this call. The path is recorded now, and
        // GoPopupScreenShot waits for the file to appear.
        Application.CaptureScreenshot( strFile );

        m_lstScreenshot.Add( strPath + "/" + strFile );
        
        pUI.StartCoroutine( GoPopupScreenShot() );
    }

    /// <summary>
    /// GoPopupScreenShot
    /// </summary>
    /// <returns></returns>
    IEnumerator GoPopupScreenShot()
    {
        // Polls about once per frame: each failed attempt starts a fresh copy of this coroutine on
        // pUI and ends this one. It keeps going until the newest file exists and can be opened and
        // read.
        yield return new WaitForSeconds( 0f );

        // Runs on every polling attempt, before the file is checked.
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty( string.Empty, pUI );

        // 캡처된 화면을 배열에 넣는다.

        if ( !File.Exists( m_lstScreenshot[ m_lstScreenshot.Count - 1 ] ) )
        {
            pUI.StartCoroutine( GoPopupScreenShot() );

            yield break;
        }

        // A new texture is created on every attempt, including ones that fail below. The next
        // attempt destroys it.
        if ( m_texCapture != null )
            UnityEngine.Object.Destroy( m_texCapture );

        // 스크린샷 그림파일 찍기.

        m_texCapture											= new Texture2D( Screen.width, Screen.height, TextureFormat.ARGB32, false );

        FileStream				fs						= null;

        try
        {
            // Opening can fail while the capture is still being written, so failures lead to a
            // retry instead of an abort.
            fs													= File.OpenRead( m_lstScreenshot[ m_lstScreenshot.Count - 1 ] );
        }

        catch ( Exception exmsg )
        {
            CDefine.DebugLog( exmsg.Message );

            pUI.StartCoroutine( GoPopupScreenShot() );

            yield break;
        }
        
        byte[]					bt						= new byte[ fs.Length ];

        try
        {
            fs.Read( bt, 0, ( int ) fs.Length );
        }

        catch ( Exception exmsg )
        {
            CDefine.DebugLog( exmsg.Message );

            fs.Close();

            pUI.StartCoroutine( GoPopupScreenShot() );

            yield break;
        }
        

        // LoadImage decodes the PNG bytes and resizes the texture to the image's own size,
        // replacing the screen-sized placeholder.
        m_texCapture.LoadImage( bt );

        m_texCapture.Apply();

        fs.Close();

        // 화면보이기.

        pUI.PopupScreenShot();
    }

    /// <summary>
    /// Capture
    /// </summary>
    /// <param name="fDelay"></param>
    public void Screenshot( float fDelay )
    {
        // Uses the end-of-frame capture path, which writes the PNG synchronously inside the
        // coroutine.
        pUI.StartCoroutine( CaptureS2() );
    }

    /// <summary>
    /// 스크린샷이 하나도 없나?
    /// </summary>
    /// <returns></returns>
    public bool EmptyScreenshot()
    {
        // Throws after OnDestroy, which sets the list to null.
        if ( m_lstScreenshot.Count == 0 ) return true;

        return false;
    }

    /// <summary>
    /// GetScreenshotPath
    /// </summary>
    /// <returns></returns>
    public string GetScreenshotPath()
    {
        // 사진 없는데 가져가려고 해면 안되는데?

        if ( EmptyScreenshot() ) return null;

        // The newest capture, because captures are appended.
        return m_lstScreenshot[ m_lstScreenshot.Count - 1 ];
    }

    /// <summary>
    /// GetScreenshot
    /// </summary>
    /// <returns></returns>
    public Texture2D GetScreenshot()
    {
        // May be null before the first capture, and is destroyed when the next capture starts.
        return m_texCapture;
    }

    /// <summary>
    /// Exposes the list itself, not a copy. Changes through it, or a list assigned here, affect
    /// GetScreenshotPath and the capture coroutines.
    /// </summary>
    public List< string > lstScreenshot
    {
        get
        {
            return m_lstScreenshot;
        }

        set
        {
            m_lstScreenshot								= value;
        }
    }

    /// <summary>
    /// 문자열에 @CAnimatorController.State@ 값이 있나 검사
    /// </summary>
    /// <param name="strMotion"></param>
    /// <returns></returns>
    public CAnimatorController.e_State GetAnimAtString( string strMotion )
    {
        // Returns the first state, in enum order from Idle up to Count, whose name appears
        // anywhere in strMotion. Empty input or no match also yields Idle, so callers cannot tell
        // a miss from a real Idle. States whose values are below Idle are never tested.
        if ( string.IsNullOrEmpty( strMotion ) ) return CAnimatorController.e_State.Idle;

        for ( CAnimatorController.e_State i = CAnimatorController.e_State.Idle; i < CAnimatorController.e_State.Count; i ++ )
        {
            if ( strMotion.Contains( i.ToString() ) )
            {
                return i;
            }
        }

        return CAnimatorController.e_State.Idle;
    }

    /// <summary>
    /// GetDicAnimMotion
    /// </summary>
    /// <returns></returns>
    public Dictionary<CAnimatorController.e_State, CAnimInfo.stAnimMotion> GetDicAnimMotion()
    {
        // The dictionary itself, not a copy, so changes made by callers are seen by the index and
        // speed sections.
        return m_dicAnimMotion;
    }


    /// <summary>
    /// ResetLobbyMotion
    /// </summary>
    public void ResetLobbyMotion()
    {
        // Restarts the clock and sets the row key to zero, so the next UpdateLobbyMotion call
        // picks a new random sequence at once.
        m_fTotalLobbyMotionTime		= 0f;

        m_iProgressLobbyMotion		= 0;

        m_fStartTimeLobbyMotion		= 0f;
    }

    /// <summary>
    /// UpdateLobbyMotion
    /// </summary>
    /// <param name="iMotion"></param>
    /// <param name="fSubState"></param>
    public void UpdateLobbyMotion( ref int iMotion, ref float fSubState )
    {
        // Trace for a sequence with iStartTable 3 and iEndTable 5: row 3 plays first. Once its
        // duration passes, the key becomes 4 and row 4's motion is written out, then row 5. When
        // the key reaches 6, which is past the end, a new sequence is picked in the same call.
        // iMotion and fSubState change only when a row starts; otherwise they keep the caller's
        // values.
        m_fTotalLobbyMotionTime			+= Time.deltaTime;

        // 로비 모션 진행상황 확인.

        if ( m_dicLobbyMotionTable.ContainsKey( m_iProgressLobbyMotion ) )									// 진행중인 모션이 존재한다.
        {
            stLobbyMotionTable			sLobbyMotionTable			= m_dicLobbyMotionTable[ m_iProgressLobbyMotion ];		// 현재 진행중인 로비모션.

            if ( m_fTotalLobbyMotionTime >= m_fStartTimeLobbyMotion + sLobbyMotionTable.fDuration )							// 현재 로비모션이 정해진 시간이 지났다? 2014.09.28
            {
                // The next row's timing counts from the moment this row ended, not from when the
                // check ran.
                m_fStartTimeLobbyMotion		= m_fTotalLobbyMotionTime;

                m_iProgressLobbyMotion ++;

                if ( m_sLobbyMotion.iEndTable >= m_iProgressLobbyMotion )											// 끝낼라는 로비 모션이 아직 안지난 경우에만 뒤에 나오게한다.
                {
                    // This indexer throws if a key between iStartTable and iEndTable is missing
                    // from the table.
                    stLobbyMotionTable			sNewLobbyMotionTable		= m_dicLobbyMotionTable[ m_iProgressLobbyMotion ];	// 2014.09.28 : 중복된 모션도 추가로 실행되게 수정.

                    iMotion				= sNewLobbyMotionTable.iUserMotion;

                    fSubState			= sNewLobbyMotionTable.fSubState;
                }
            }
        }

        // 끝낼라는 로비 모션에 도달했다면 or 아무것도 진행안했을때.

        if ( m_iProgressLobbyMotion == 0 || m_sLobbyMotion.iEndTable < m_iProgressLobbyMotion )
        {
            // Next(0, Count) gives 0 to Count-1, so iRand ranges from 1 to Count. With no
            // sequences loaded, iRand is 1, nothing is found, and the outputs stay unchanged.
            int					iRand						= CDefine.randSeed.Next( 0, m_dicLobbyMotion.Count ) + 1;

            // If the random key is not present, nothing changes this frame, and another pick is
            // tried on the next call.
            if (m_dicLobbyMotion.ContainsKey(iRand))
            {
                // 로비 모션.

                m_sLobbyMotion			= m_dicLobbyMotion[iRand];

                // 모션 시작을 알린다.

                m_iProgressLobbyMotion	= m_sLobbyMotion.iStartTable;

                // 모션 실행.

                stLobbyMotionTable sLobbyMotionTable = m_dicLobbyMotionTable[m_iProgressLobbyMotion];

                // The first row plays as soon as it is picked. Its duration is measured from
                // m_fStartTimeLobbyMotion, which is not updated here.
                iMotion = sLobbyMotionTable.iUserMotion;

                fSubState = sLobbyMotionTable.fSubState;
            }
        }
    }
}
