using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml.Linq;

/// <summary>
/// Plays sounds by key (the AudioSource name): BGM, effects, broadcast and cheer songs. Update picks the BGM
/// of the scene. The key's start gives its kind: "bg" BGM, "bcast" broadcast, "cheer"/"fan" cheer, else effect.
/// </summary>
public class CSoundControl : CControl {

	enum e_SoundType { bgm, fx, bcast, cheer }

	Dictionary<string, AudioSource>		m_dicAudioSource	= new Dictionary<string, AudioSource>();
	Dictionary<int, stSoundTable>		m_dicSoundTable		= new Dictionary<int, stSoundTable>();		// motion sounds
	GameObject							m_goSoundRoot;
	CUI									m_pBGMUI;							// UI of the scene the BGM was last chosen for

	string		m_strNowBGM		= string.Empty;
	string		m_strLastBcast	= string.Empty;
	string		m_strLastFan	= string.Empty;

	bool		m_bSoundMute;
	bool		m_bBGMMute;
	bool		m_bFXMute;
	bool		m_bBcastMute;
	float		m_fBGMVolume	= 1f;
	float		m_fFXVolume		= 1f;

	public bool			m_bBGMOff;											// BGM off after the stage ends
	public string		strMainBGM;
	public string[]		strCurrentListMainBGM	= { "bg_main" };
	public string		strGamePlayBGM			= string.Empty;				// empty: pick one of the map BGMs again
	public string		strActionBGM			= string.Empty;				// empty: pick one of the map action BGMs again

	public CSoundControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime) {
	}

	public override void OnDestroy() {
		Clear();
		m_dicAudioSource.Clear();
		if(m_goSoundRoot != null)	Object.Destroy(m_goSoundRoot);
		m_goSoundRoot = null;
	}

	public override void Init() {
		// The main BGM is one of the list.
		if(string.IsNullOrEmpty(strMainBGM) && strCurrentListMainBGM.Length > 0)
			strMainBGM = strCurrentListMainBGM[Random.Range(0, strCurrentListMainBGM.Length)];
	}

	public override IEnumerator LoadFromFile() {
		if(GetLoadFromFileComplete())	yield break;

		TryLoadFromFile();

		string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "sound_table.lkt";
		string strFile = Path.GetFileNameWithoutExtension(strFilePath);
		XElement Xmldoc = null;

		if((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.RESOURCES) || Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM) {
			using(WWW wwwUrl = new WWW(strFilePath)) {
				yield return wwwUrl;
				if(wwwUrl.error != null)		CDefine.DebugLog("error : " + wwwUrl.error);

				Stream stream = new MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, "TABLE_KEY_PLACEHOLDER" + Path.GetFileName(strFile)));
				Xmldoc = XElement.Load(System.Xml.XmlReader.Create(stream));
			}
		}
		else {
			Stream stream = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, "TABLE_KEY_PLACEHOLDER" + Path.GetFileName(strFile)));
			Xmldoc = XElement.Load(System.Xml.XmlReader.Create(stream));
		}

		if(Xmldoc != null) {
			// <sound index="1" 공격="fx_..." />: every attribute but index maps a motion name to a sound key.
			foreach(XElement sub in Xmldoc.Descendants("sound")) {
				stSoundTable sTable = new stSoundTable();
				sTable.dicMotion = new Dictionary<string, string>();
				foreach(XAttribute att in sub.Attributes()) {
					if(att.Name.ToString() == "index")	sTable.iIndex = int.Parse(att.Value);
					else								sTable.dicMotion[att.Name.ToString()] = att.Value;
				}
				if(!m_dicSoundTable.ContainsKey(sTable.iIndex))	m_dicSoundTable.Add(sTable.iIndex, sTable);
			}
		}

		LoadFromFileComplete();
	}

	/// <summary>
	/// Plays the scene's BGM: in play the map action BGM if any, else the map BGM (none while m_bBGMOff); loading
	/// keeps what plays; other scenes the main BGM. A new scene (new UI) restarts a stopped BGM.
	/// </summary>
	public override void Update() {
		if(pUI == null)	return;

		string strScene = pUI.strThisScene;
		if(strScene == CDefine.strSceneLoading)	return;

		string strBGM = strMainBGM;
		if(strScene == CDefine.strSceneGamePlay)
			strBGM = m_bBGMOff ? string.Empty : GetGamePlayBGM();

		bool bNewScene = (pUI != m_pBGMUI);
		m_pBGMUI = pUI;

		if(string.IsNullOrEmpty(strBGM)) {
			if(!string.IsNullOrEmpty(m_strNowBGM))	StopLastBGM();
			m_strNowBGM = string.Empty;
		}
		else if(strBGM != m_strNowBGM || (bNewScene && !IsPlaying(strBGM))) {
			PlayBGM(strBGM);
		}
	}

	string GetGamePlayBGM() {
		List<string> lstAction = null;
		if(CSingletonMono<CGamePlay>.Instance != null) {
			CMapManager pMapManager = (CMapManager)CSingletonMono<CGamePlay>.Instance.Manager(CManager.EManagerID.MI_MAP_MANAGER);
			if(pMapManager != null)	lstAction = pMapManager.GetActionBGM();
		}

		if(lstAction != null && lstAction.Count > 0) {
			if(string.IsNullOrEmpty(strActionBGM))	strActionBGM = lstAction[Random.Range(0, lstAction.Count)];
			return strActionBGM;
		}

		if(string.IsNullOrEmpty(strGamePlayBGM)) {
			CMapControl pMapControl = (CMapControl)Control(EControlID.CI_START_INIT);
			stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
			if(sMapInfo.lstBGM != null && sMapInfo.lstBGM.Count > 0)
				strGamePlayBGM = sMapInfo.lstBGM[Random.Range(0, sMapInfo.lstBGM.Count)];
		}
		return strGamePlayBGM;
	}

	e_SoundType GetSoundType(string strKey) {
		if(strKey.StartsWith("bg"))										return e_SoundType.bgm;
		if(strKey.StartsWith("bcast"))									return e_SoundType.bcast;
		if(strKey.StartsWith("cheer") || strKey.StartsWith("fan"))		return e_SoundType.cheer;
		return e_SoundType.fx;
	}

	/// <summary>
	/// Applies the options' on/off and volume and this control's mute and volume scale to the source.
	/// </summary>
	void ApplyOption(string strKey, AudioSource pSource) {
		COptionControl pOption = (COptionControl)CSingleton<CClient>.Instance.Control(EControlID.CI_OPTION_CONTROL);
		switch(GetSoundType(strKey)) {
			case e_SoundType.bgm:
				pSource.mute	= m_bSoundMute || m_bBGMMute || !pOption.GetBGMSoundOn();
				pSource.volume	= pOption.fBGMVolume * m_fBGMVolume;
				break;
			case e_SoundType.bcast:
				pSource.mute	= m_bSoundMute || m_bBcastMute || !pOption.GetFXSoundOn();
				pSource.volume	= pOption.fBroadCastVolume * m_fFXVolume;
				break;
			default:
				pSource.mute	= m_bSoundMute || m_bFXMute || !pOption.GetFXSoundOn();
				pSource.volume	= pOption.fFXVolume * m_fFXVolume;
				break;
		}
	}

	void ApplyOptionAll() {
		foreach(KeyValuePair<string, AudioSource> kvp in m_dicAudioSource) {
			if(kvp.Value != null)	ApplyOption(kvp.Key, kvp.Value);
		}
	}

	/// <summary>
	/// Registers the AudioSources under the root (inactive ones too) by name; a live name already held is kept.
	/// </summary>
	public void AddFile(GameObject goRoot) {
		if(goRoot == null)	return;

		AudioSource[] asAudioSource = goRoot.GetComponentsInChildren<AudioSource>(true);
		for(int i = 0; i < asAudioSource.Length; ++i) {
			if(m_dicAudioSource.ContainsKey(asAudioSource[i].name) && m_dicAudioSource[asAudioSource[i].name] != null)	continue;

			m_dicAudioSource[asAudioSource[i].name] = asAudioSource[i];
			ApplyOption(asAudioSource[i].name, asAudioSource[i]);
		}
	}

	public void RemoveFile(List<string> lstName) {
		for(int i = 0; i < lstName.Count; ++i) {
			if(lstName[i] == m_strNowBGM)	m_strNowBGM = string.Empty;
			m_dicAudioSource.Remove(lstName[i]);
		}
	}

	/// <summary>
	/// The key's AudioSource; when missing, one is made under the sound root with the clip Sound/key.
	/// </summary>
	public AudioSource GetAudioSource(string strKey) {
		if(string.IsNullOrEmpty(strKey))	return null;

		AudioSource pSource;
		if(m_dicAudioSource.TryGetValue(strKey, out pSource) && pSource != null)	return pSource;

		AudioClip pClip = ResourceSwitcher.Load("Sound/" + strKey, typeof(AudioClip)) as AudioClip;
		if(pClip == null)	return null;

		if(m_goSoundRoot == null) {
			m_goSoundRoot = new GameObject("SoundControl");
			Object.DontDestroyOnLoad(m_goSoundRoot);
		}

		GameObject goSound = new GameObject(strKey);
		goSound.transform.parent = m_goSoundRoot.transform;
		pSource = goSound.AddComponent<AudioSource>();
		pSource.clip = pClip;
		pSource.playOnAwake = false;
		m_dicAudioSource[strKey] = pSource;
		ApplyOption(strKey, pSource);

		return pSource;
	}

	public string GetMotionSound(int iIndex, string strMotion) {
		stSoundTable sTable;
		string strSound;
		if(m_dicSoundTable.TryGetValue(iIndex, out sTable) && sTable.dicMotion.TryGetValue(strMotion, out strSound))
			return strSound;

		return string.Empty;
	}

	/// <summary>
	/// With bContinue a sound already playing is not restarted.
	/// </summary>
	public void Play(string strKey, bool bContinue = false) {
		AudioSource pSource = GetAudioSource(strKey);
		if(pSource == null)	return;

		if(bContinue && pSource.isPlaying)	return;

		PlaySource(strKey, pSource, 0f);
	}

	public void Play(string strKey, float fDelay) {
		AudioSource pSource = GetAudioSource(strKey);
		if(pSource == null)	return;

		PlaySource(strKey, pSource, fDelay);
	}

	void PlaySource(string strKey, AudioSource pSource, float fDelay) {
		e_SoundType eType = GetSoundType(strKey);
		if(eType == e_SoundType.bcast) {
			StopBcast();
			m_strLastBcast = strKey;
		}
		else if(eType == e_SoundType.cheer) {
			m_strLastFan = strKey;
		}

		ApplyOption(strKey, pSource);
		pSource.gameObject.SetActive(true);
		if(fDelay > 0f)	pSource.PlayDelayed(fDelay);
		else			pSource.Play();
	}

	/// <summary>
	/// One BGM loops at a time; the same BGM already playing is left as is.
	/// </summary>
	public void PlayBGM(string strKey) {
		AudioSource pSource = GetAudioSource(strKey);
		if(strKey == m_strNowBGM && pSource != null && pSource.isPlaying)	return;

		StopLastBGM();
		m_strNowBGM = strKey;
		if(pSource == null)	return;

		ApplyOption(strKey, pSource);
		pSource.loop = true;
		pSource.gameObject.SetActive(true);
		pSource.Play();
	}

	public void PlayOneShot(string strKey) {
		AudioSource pSource = GetAudioSource(strKey);
		if(pSource == null)	return;

		ApplyOption(strKey, pSource);
		if(!pSource.mute)	pSource.PlayOneShot(pSource.clip, pSource.volume);
	}

	public void PlayClipAtPoint(string strKey, Vector3 position) {
		PlayClipAtPoint(strKey, position, 1f);
	}

	public void PlayClipAtPoint(string strKey, Vector3 position, float volume) {
		AudioSource pSource = GetAudioSource(strKey);
		if(pSource == null)	return;

		ApplyOption(strKey, pSource);
		if(!pSource.mute)	AudioSource.PlayClipAtPoint(pSource.clip, position, pSource.volume * volume);
	}

	public void Pause(string strKey) {
		AudioSource pSource = GetAudioSource(strKey);
		if(pSource != null)	pSource.Pause();
	}

	public void Stop(string strKey) {
		AudioSource pSource;
		if(m_dicAudioSource.TryGetValue(strKey, out pSource) && pSource != null)	pSource.Stop();
	}

	public bool IsPlaying(string strKey) {
		AudioSource pSource;
		return m_dicAudioSource.TryGetValue(strKey, out pSource) && pSource != null && pSource.isPlaying;
	}

	public float GetSoundLength(string strKey) {
		AudioSource pSource = GetAudioSource(strKey);
		if(pSource == null || pSource.clip == null)	return 0f;

		return pSource.clip.length;
	}

	/// <summary>
	/// Stops the BGM; its name is kept so Update does not restart it in the same scene.
	/// </summary>
	public void StopLastBGM() {
		if(!string.IsNullOrEmpty(m_strNowBGM))	Stop(m_strNowBGM);
	}

	public void StopLastFan() {
		if(!string.IsNullOrEmpty(m_strLastFan))	Stop(m_strLastFan);
	}

	public void StopCheerAll() {
		foreach(KeyValuePair<string, AudioSource> kvp in m_dicAudioSource) {
			if(kvp.Value != null && GetSoundType(kvp.Key) == e_SoundType.cheer)	kvp.Value.Stop();
		}
	}

	public void StopBcast() {
		if(!string.IsNullOrEmpty(m_strLastBcast))	Stop(m_strLastBcast);
	}

	public bool IsBcastPlaying() {
		return !string.IsNullOrEmpty(m_strLastBcast) && IsPlaying(m_strLastBcast);
	}

	/// <summary>
	/// Stops every sound; the sources stay.
	/// </summary>
	public void Clear() {
		foreach(KeyValuePair<string, AudioSource> kvp in m_dicAudioSource) {
			if(kvp.Value != null)	kvp.Value.Stop();
		}
		m_strNowBGM = string.Empty;
	}

	/// <summary>
	/// Forgets the sound; a source this control made is destroyed too.
	/// </summary>
	public void Delete(string strName) {
		AudioSource pSource;
		if(!m_dicAudioSource.TryGetValue(strName, out pSource))	return;

		m_dicAudioSource.Remove(strName);
		if(strName == m_strNowBGM)	m_strNowBGM = string.Empty;
		if(pSource == null)	return;

		pSource.Stop();
		if(m_goSoundRoot != null && pSource.transform.parent == m_goSoundRoot.transform)	Object.Destroy(pSource.gameObject);
	}

	public void SoundMute(bool bValue) {
		m_bSoundMute = bValue;
		ApplyOptionAll();
	}

	public void BGMMute(bool bValue) {
		m_bBGMMute = bValue;
		ApplyOptionAll();
	}

	public void FXMute(bool bValue) {
		m_bFXMute = bValue;
		ApplyOptionAll();
	}

	public void BroadCastMute(bool bValue) {
		m_bBcastMute = bValue;
		ApplyOptionAll();
	}

	public void BGMVolume(float fValue) {
		m_fBGMVolume = fValue;
		ApplyOptionAll();
	}

	public void FXVolume(float fValue) {
		m_fFXVolume = fValue;
		ApplyOptionAll();
	}
}
