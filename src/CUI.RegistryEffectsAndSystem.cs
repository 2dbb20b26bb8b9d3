using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class CUI : MonoBehaviour
{
	// 버튼별 데이터 (이름 -> 트리거 -> 값)
	private Dictionary<string, Dictionary<UIButtonMessage.Trigger, object>> m_dicUIData = new Dictionary<string, Dictionary<UIButtonMessage.Trigger, object>>();
	/// <summary>
	/// This is a second store with the same keys as m_dicUIData. Both lose a name on unregistration
	/// and are emptied in ClearUI.
	/// </summary>
	private Dictionary<string, Dictionary<UIButtonMessage.Trigger, object>> m_dicUIData2 = new Dictionary<string, Dictionary<UIButtonMessage.Trigger, object>>();

	#region UI 등록
	private bool IsUIType(Component pComponent)
	{
		// Transform is included so every GameObject gets at least a name entry that a later UI
		// component can replace.
		return pComponent is Transform || pComponent is UIWidget || pComponent is UIPanel || pComponent is UIGrid ||
			pComponent is UIReuseGrid || pComponent is UIToggle || pComponent is UISlider;
	}

	private bool IsAnimation(Component pComponent)
	{
		return pComponent is Animation;
	}

	public bool IsNGUIWidget(Component pComponent)
	{
		return pComponent is UIWidget;
	}

	private void AddOriginalUIInfo(Component pComponent)
	{
		UIWidget pWidget = pComponent.GetComponent<UIWidget>();
		Color color = (pWidget != null) ? pWidget.color : Color.white;
		m_dicOriginalUIInfo[pComponent.name] = new COriginalUIInfo(pComponent.transform.localPosition, pComponent.transform.localScale, color);
	}

	private void InitUIPosZ(ref Dictionary<string, float> dicTemp, Component pComponent)
	{
		// 이번 등록에서 패널마다 처음 본 Z를 기록한다
		UIPanel pPanel = pComponent.GetComponentInParent<UIPanel>();
		if(pPanel == null) return;
		if(false == dicTemp.ContainsKey(pPanel.name))
		{
			dicTemp.Add(pPanel.name, pPanel.transform.localPosition.z);
		}
	}

	private void AddUIButtonMessage(Component pComponent)
	{
		UIButtonMessage pMessage = pComponent as UIButtonMessage;
		if(pMessage == null) return;
		if(false == m_dicUIButtonMessage.ContainsKey(pComponent.name))
		{
			m_dicUIButtonMessage.Add(pComponent.name, new Dictionary<UIButtonMessage.Trigger, UIButtonMessage>());
		}
		// Per name, the first message found for each trigger is kept; later ones with the same
		// name and trigger are ignored.
		if(false == m_dicUIButtonMessage[pComponent.name].ContainsKey(pMessage.trigger))
		{
			m_dicUIButtonMessage[pComponent.name].Add(pMessage.trigger, pMessage);
		}
	}

	private void RegisterUI(Component pComponent, ref Dictionary<string, float> dicTemp)
	{
		EditLanguageText(pComponent);
		AddAudioSource(pComponent);
		AddUIButton(pComponent);
		AddUIJoystick(pComponent);
		AddUIScrollView(pComponent);
		AddUIButtonMessage(pComponent);

		if(IsUIType(pComponent))
		{
			// GetComponentsInChildren lists each GameObject's Transform first, so a name is
			// registered as its Transform and then upgraded to the UI component on the same
			// object. A live non-Transform entry is never overwritten, so among duplicate names
			// the first UI component found wins, and only that component's original position,
			// scale and color are recorded.
			Component pOld = null;
			m_dicUI.TryGetValue(pComponent.name, out pOld);
			// 이미 지워진 UI나 Transform만 있던 이름은 새 컴포넌트로 바꾼다
			if(pOld == null || pOld.GetType() == typeof(Transform))
			{
				m_dicUI[pComponent.name] = pComponent;
				AddOriginalUIInfo(pComponent);
				InitUIPosZ(ref dicTemp, pComponent);
			}
		}

		if(IsAnimation(pComponent))
		{
			if(false == m_dicAnimation.ContainsKey(pComponent.name)) m_dicAnimation.Add(pComponent.name, (Animation)pComponent);
		}
	}

	public void AddDynamicUI(Transform tr, string strParent, string strIndex = "")
	{
		if(tr == null) return;

		// If the parent name is not registered, the UI root is used. With no root either, the
		// object moves to the scene root.
		Transform trParent = (true == SetUI(strParent)) ? m_pComponent.transform : (m_goUIRoot != null ? m_goUIRoot.transform : null);
		// Assigning Transform.parent keeps the world pose, which changes the local values. The
		// prefab's local position, rotation and scale are saved and written back so it keeps its
		// authored layout under the new parent.
		Vector3 v3Position = tr.localPosition;
		Quaternion qRotation = tr.localRotation;
		Vector3 v3Scale = tr.localScale;
		tr.parent = trParent;
		tr.localPosition = v3Position;
		tr.localRotation = qRotation;
		tr.localScale = v3Scale;

		// 같은 프리팹을 여러 번 붙일 수 있게 모든 자식 이름 뒤에 strIndex를 붙인다
		Transform[] atr = tr.GetComponentsInChildren<Transform>(true);
		// Renaming happens before registration, so every key carries the suffix: "Btt_ok" with
		// index "3" is registered as "Btt_ok3". With an empty index the names stay as they are,
		// and a name already held by a live UI component keeps its old entry.
		if(false == string.IsNullOrEmpty(strIndex))
		{
			for(int i = 0; i < atr.Length; ++i) atr[i].name = atr[i].name + strIndex;
		}

		Dictionary<string, float> dicTemp = new Dictionary<string, float>();
		Component[] acComponent = tr.GetComponentsInChildren<Component>(true);
		for(int i = 0; i < acComponent.Length; ++i)
		{
			RegisterUI(acComponent[i], ref dicTemp);
		}

		// A coroutine cannot be started from an inactive GameObject, so the joypad refresh is
		// skipped while this UI is inactive.
		if(gameObject.activeInHierarchy)
		{
			StartCoroutine(CSingletonMono<JoypadManager>.newInstance.InputJoyPadUpdateTry(0.1f, JoypadManager.e_TryType.add, tr.name));
		}
	}

	public void RemoveDynamicUI(string strUIName, bool bImmediate = false)
	{
		if(false == SetUI(strUIName)) return;

		GameObject go = m_pComponent.gameObject;
		// Unregistration runs before destruction because it compares each entry's GameObject with
		// the removed one, and that needs the objects still alive.
		Component[] acComponent = go.GetComponentsInChildren<Component>(true);
		for(int i = 0; i < acComponent.Length; ++i)
		{
			UnregisterUI(acComponent[i]);
		}

		// Destroy is deferred to the end of the frame, so the object is detached first to keep it
		// out of the parent's children meanwhile. DestroyImmediate removes it at once, which a
		// caller needs when it re-creates objects with the same names in the same frame.
		go.transform.parent = null;
		if(bImmediate) DestroyImmediate(go);
		else Destroy(go);

		if(gameObject.activeInHierarchy)
		{
			StartCoroutine(CSingletonMono<JoypadManager>.newInstance.InputJoyPadUpdateTry(0.1f, JoypadManager.e_TryType.remove, strUIName));
		}
	}

	private void UnregisterUI(Component pComponent)
	{
		string strName = pComponent.name;
		GameObject go = pComponent.gameObject;

		Component pOld = null;
		// The name entry and all per-name data and effect state are dropped only when the
		// registered component is already destroyed or sits on this same GameObject. Removing one
		// copy therefore never unregisters a different live object that shares the name.
		if(m_dicUI.TryGetValue(strName, out pOld) && (pOld == null || pOld.gameObject == go))
		{
			m_dicUI.Remove(strName);
			m_dicOriginalUIInfo.Remove(strName);
			m_dicUIData.Remove(strName);
			m_dicUIData2.Remove(strName);
			m_dicFadeUI.Remove(strName);
			m_dicImpactUI.Remove(strName);
			m_dicMovingUI.Remove(strName);
			m_dicRotatingUI.Remove(strName);
			m_dicUISpriteFillAmount.Remove(strName);
			m_dicEditUILabelTextNumber.Remove(strName);
			m_dicActiveUI.Remove(strName);
		}
		// Each typed table is cleared only when it holds this exact instance, for the same reason.
		if(pComponent is UIButton && m_dicUIButton.ContainsKey(strName) && m_dicUIButton[strName] == pComponent) m_dicUIButton.Remove(strName);
		if(pComponent is UIJoystick && m_dicUIJoystick.ContainsKey(strName) && m_dicUIJoystick[strName] == pComponent) m_dicUIJoystick.Remove(strName);
		if(pComponent is UIScrollView && m_dicUIScrollView.ContainsKey(strName) && m_dicUIScrollView[strName] == pComponent) m_dicUIScrollView.Remove(strName);
		if(pComponent is UIReuseScrollView && m_dicUIReuseScrollView.ContainsKey(strName) && m_dicUIReuseScrollView[strName] == pComponent) m_dicUIReuseScrollView.Remove(strName);
		if(pComponent is AudioSource && m_dicAudioSource.ContainsKey(strName) && m_dicAudioSource[strName] == pComponent) m_dicAudioSource.Remove(strName);
		if(pComponent is Animation && m_dicAnimation.ContainsKey(strName) && m_dicAnimation[strName] == pComponent) m_dicAnimation.Remove(strName);
		if(pComponent is UIButtonMessage && m_dicUIButtonMessage.ContainsKey(strName))
		{
			UIButtonMessage pMessage = (UIButtonMessage)pComponent;
			if(m_dicUIButtonMessage[strName].ContainsKey(pMessage.trigger) && m_dicUIButtonMessage[strName][pMessage.trigger] == pMessage)
			{
				m_dicUIButtonMessage[strName].Remove(pMessage.trigger);
			}
			// A name whose last trigger is gone is removed entirely.
			if(0 == m_dicUIButtonMessage[strName].Count) m_dicUIButtonMessage.Remove(strName);
		}
	}

	// 위젯의 원래 위치에서 다른 부모로 옮긴다
	public void Attach(string strParent, string strChild)
	{
		if(false == SetUI(strParent)) return;
		// SetUI overwrites m_pComponent, so the parent transform is captured before the child
		// lookup.
		Transform trParent = m_pComponent.transform;
		if(false == SetUI(strChild)) return;

		m_pComponent.transform.parent = trParent;
		// The child is placed at its recorded original local position under the new parent, or at
		// the origin when none was recorded.
		m_pComponent.transform.localPosition = m_dicOriginalUIInfo.ContainsKey(strChild) ? m_dicOriginalUIInfo[strChild].v3Position : Vector3.zero;
	}
	#endregion

	#region Get / Set
	protected bool SetUI(string strUIName)
	{
		// Each Set* lookup stores its result in a shared field that the caller reads right after,
		// and any nested lookup overwrites it. A destroyed component compares equal to null, so a
		// stale entry returns false.
		m_pComponent = null;
		if(m_dicUI == null || string.IsNullOrEmpty(strUIName)) return false;
		if(false == m_dicUI.TryGetValue(strUIName, out m_pComponent)) return false;
		return m_pComponent != null;
	}

	public Component GetUI(string strUIName)
	{
		if(false == SetUI(strUIName)) return null;
		return m_pComponent;
	}

	protected bool SetUIButton(string strUIName)
	{
		m_pUIButton = null;
		if(m_dicUIButton == null || string.IsNullOrEmpty(strUIName)) return false;
		if(false == m_dicUIButton.TryGetValue(strUIName, out m_pUIButton)) return false;
		return m_pUIButton != null;
	}

	public bool GetUIButtonEnable(string strUIName)
	{
		return GetUIButtonEnabled(strUIName);
	}

	protected bool SetUIJoystick(string strUIName)
	{
		m_pUIJoystick = null;
		if(m_dicUIJoystick == null || string.IsNullOrEmpty(strUIName)) return false;
		if(false == m_dicUIJoystick.TryGetValue(strUIName, out m_pUIJoystick)) return false;
		return m_pUIJoystick != null;
	}

	public UIJoystick GetUIJoystick(string strUIName)
	{
		if(false == SetUIJoystick(strUIName)) return null;
		return m_pUIJoystick;
	}

	protected bool SetUIScrollView(string strUIName)
	{
		m_pUIScrollView = null;
		if(m_dicUIScrollView == null || string.IsNullOrEmpty(strUIName)) return false;
		// A name missing from this table falls back to a UIScrollView on the registered UI's
		// GameObject, which is then cached. GetUI also overwrites m_pComponent.
		if(false == m_dicUIScrollView.TryGetValue(strUIName, out m_pUIScrollView))
		{
			Component pComponent = GetUI(strUIName);
			if(pComponent == null) return false;
			m_pUIScrollView = pComponent.GetComponent<UIScrollView>();
			if(m_pUIScrollView == null) return false;
			m_dicUIScrollView.Add(strUIName, m_pUIScrollView);
		}
		return m_pUIScrollView != null;
	}

	protected bool SetUIReuseScrollView(string strUIName)
	{
		m_pUIReuseScrollView = null;
		if(m_dicUIReuseScrollView == null || string.IsNullOrEmpty(strUIName)) return false;
		if(false == m_dicUIReuseScrollView.TryGetValue(strUIName, out m_pUIReuseScrollView))
		{
			Component pComponent = GetUI(strUIName);
			if(pComponent == null) return false;
			m_pUIReuseScrollView = pComponent.GetComponent<UIReuseScrollView>();
			if(m_pUIReuseScrollView == null) return false;
			m_dicUIReuseScrollView.Add(strUIName, m_pUIReuseScrollView);
		}
		return m_pUIReuseScrollView != null;
	}

	public UIButtonMessage GetUIButtonMessage(string strUIName, UIButtonMessage.Trigger eTrigger = UIButtonMessage.Trigger.OnClick)
	{
		if(m_dicUIButtonMessage == null || string.IsNullOrEmpty(strUIName)) return null;
		if(false == m_dicUIButtonMessage.ContainsKey(strUIName)) return null;
		if(false == m_dicUIButtonMessage[strUIName].ContainsKey(eTrigger)) return null;
		return m_dicUIButtonMessage[strUIName][eTrigger];
	}

	// 없으면 해당 트리거의 UIButtonMessage를 붙여서 등록한다
	private UIButtonMessage LinkButtonMessage(GameObject go, UIButtonMessage.Trigger eTrigger)
	{
		if(go == null) return null;
		UIButtonMessage pMessage = GetUIButtonMessage(go.name, eTrigger);
		// A registered message is reused only when it is on this same GameObject, since another
		// object can share the name.
		if(pMessage != null && pMessage.gameObject == go) return pMessage;

		pMessage = null;
		UIButtonMessage[] arMessage = go.GetComponents<UIButtonMessage>();
		for(int i = 0; i < arMessage.Length; ++i)
		{
			// If several messages on the object share the trigger, the last one wins.
			if(arMessage[i].trigger == eTrigger) pMessage = arMessage[i];
		}
		if(pMessage == null)
		{
			pMessage = go.AddComponent<UIButtonMessage>();
			pMessage.trigger = eTrigger;
		}
		if(false == m_dicUIButtonMessage.ContainsKey(go.name)) m_dicUIButtonMessage.Add(go.name, new Dictionary<UIButtonMessage.Trigger, UIButtonMessage>());
		// The found or added message replaces whatever was registered under this name and trigger.
		m_dicUIButtonMessage[go.name][eTrigger] = pMessage;
		return pMessage;
	}

	public void EditButtonLinkScript(string strUIName, object script, UIButtonMessage.Trigger eTrigger = UIButtonMessage.Trigger.OnClick)
	{
		if(false == SetUI(strUIName)) return;
		EditButtonLinkScript(m_pComponent.gameObject, script, eTrigger);
	}

	public void EditButtonLinkScript(GameObject go, object script, UIButtonMessage.Trigger eTrigger = UIButtonMessage.Trigger.OnClick)
	{
		UIButtonMessage pMessage = LinkButtonMessage(go, eTrigger);
		if(pMessage == null) return;
		Component pScript = script as Component;
		// A Component links its GameObject and a GameObject links itself. Any other object leaves
		// the target null.
		pMessage.target = (pScript != null) ? pScript.gameObject : script as GameObject;
	}

	public void EditButtonLinkFunction(string strUIName, string strFunction, UIButtonMessage.Trigger eTrigger = UIButtonMessage.Trigger.OnClick)
	{
		if(false == SetUI(strUIName)) return;
		EditButtonLinkFunction(m_pComponent.gameObject, strFunction, eTrigger);
	}

	public void EditButtonLinkFunction(GameObject go, string strFunction, UIButtonMessage.Trigger eTrigger = UIButtonMessage.Trigger.OnClick)
	{
		UIButtonMessage pMessage = LinkButtonMessage(go, eTrigger);
		if(pMessage == null) return;
		pMessage.functionName = strFunction;
	}

	public GameObject GetButtonLinkScript(string strUIName, UIButtonMessage.Trigger eTrigger = UIButtonMessage.Trigger.OnClick)
	{
		UIButtonMessage pMessage = GetUIButtonMessage(strUIName, eTrigger);
		if(pMessage == null) return null;
		// A null target falls back to the message's own GameObject.
		return (pMessage.target != null) ? pMessage.target : pMessage.gameObject;
	}

	public string GetButtonLinkFunction(string strUIName, UIButtonMessage.Trigger eTrigger = UIButtonMessage.Trigger.OnClick)
	{
		UIButtonMessage pMessage = GetUIButtonMessage(strUIName, eTrigger);
		if(pMessage == null) return string.Empty;
		return pMessage.functionName;
	}

	private void SetData(Dictionary<string, Dictionary<UIButtonMessage.Trigger, object>> dicData, string strUIName, object data, UIButtonMessage.Trigger eTrigger)
	{
		if(dicData == null || string.IsNullOrEmpty(strUIName)) return;
		if(false == dicData.ContainsKey(strUIName)) dicData.Add(strUIName, new Dictionary<UIButtonMessage.Trigger, object>());
		// Data is keyed by object name and trigger, not by instance. Objects sharing a name share
		// data, and a later value replaces the earlier one.
		dicData[strUIName][eTrigger] = data;
	}

	private object GetData(Dictionary<string, Dictionary<UIButtonMessage.Trigger, object>> dicData, string strUIName, UIButtonMessage.Trigger eTrigger)
	{
		if(dicData == null || string.IsNullOrEmpty(strUIName)) return null;
		if(false == dicData.ContainsKey(strUIName)) return null;
		object data = null;
		dicData[strUIName].TryGetValue(eTrigger, out data);
		return data;
	}

	public void SetUIData(string strUIName, object data, UIButtonMessage.Trigger eTrigger = UIButtonMessage.Trigger.OnClick)
	{
		SetData(m_dicUIData, strUIName, data, eTrigger);
	}

	public void SetUIData(Component pComponent, object data, UIButtonMessage.Trigger eTrigger = UIButtonMessage.Trigger.OnClick)
	{
		if(pComponent != null) SetData(m_dicUIData, pComponent.name, data, eTrigger);
	}

	public void SetUIData(GameObject go, object data, UIButtonMessage.Trigger eTrigger = UIButtonMessage.Trigger.OnClick)
	{
		if(go != null) SetData(m_dicUIData, go.name, data, eTrigger);
	}

	public object GetUIData(string strUIName, UIButtonMessage.Trigger eTrigger = UIButtonMessage.Trigger.OnClick)
	{
		return GetData(m_dicUIData, strUIName, eTrigger);
	}

	public void SetUIData2(string strUIName, object data, UIButtonMessage.Trigger eTrigger = UIButtonMessage.Trigger.OnClick)
	{
		SetData(m_dicUIData2, strUIName, data, eTrigger);
	}

	public object GetUIData2(string strUIName, UIButtonMessage.Trigger eTrigger = UIButtonMessage.Trigger.OnClick)
	{
		return GetData(m_dicUIData2, strUIName, eTrigger);
	}
	#endregion

	#region Active
	public void ActiveUI(string strUIName, bool bActive = true, bool bChild = true)
	{
		if(false == SetUI(strUIName)) return;
		ActiveUI(m_pComponent.gameObject, bActive, bChild);
	}

	public void ActiveUI(string strUIName, bool bActive, bool bChild, float fDelay)
	{
		// A zero or negative delay applies at once. There is one pending entry per name, so a
		// newer call replaces an older delayed request.
		if(fDelay <= 0f)
		{
			ActiveUI(strUIName, bActive, bChild);
			return;
		}
		CActiveUI pActive = new CActiveUI();
		pActive.fStartTime = Time.time + fDelay;
		pActive.bActive = bActive;
		pActive.bChild = bChild;
		m_dicActiveUI[strUIName] = pActive;
	}

	public IEnumerator ActiveUI(float fWait, string strUIName, bool bActive, bool bChild)
	{
		yield return new WaitForSeconds(fWait);
		ActiveUI(strUIName, bActive, bChild);
	}

	public void ActiveUI(Component pComponent, bool bActive = true, bool bChild = true)
	{
		if(pComponent != null) ActiveUI(pComponent.gameObject, bActive, bChild);
	}

	public void ActiveUI(GameObject go, bool bActive = true, bool bChild = true)
	{
		if(go == null) return;
		go.SetActive(bActive);
		if(false == bActive || false == bChild) return;

		// 자식이 모두 꺼져 있을 때만 자식까지 켠다 (NGUITools.SetActive와 같은 규칙)
		Transform tr = go.transform;
		for(int i = 0; i < tr.childCount; ++i)
		{
			if(tr.GetChild(i).gameObject.activeSelf) return;
		}
		for(int i = 0; i < tr.childCount; ++i)
		{
			// The same rule is applied again at each level below. Deactivation, or bChild false,
			// touches only this object.
			ActiveUI(tr.GetChild(i).gameObject, true, true);
		}
	}

	public void RemoveActiveUI(string strUIName)
	{
		if(m_dicActiveUI != null) m_dicActiveUI.Remove(strUIName);
	}

	public bool GetActiveUI(string strUIName)
	{
		if(false == SetUI(strUIName)) return false;
		return m_pComponent.gameObject.activeSelf;
	}

	public bool GetParentActiveUI(string strUIName)
	{
		if(false == SetUI(strUIName)) return false;
		Transform trParent = m_pComponent.transform.parent;
		// An object with no parent reports its own hierarchy state.
		if(trParent == null) return m_pComponent.gameObject.activeInHierarchy;
		return trParent.gameObject.activeInHierarchy;
	}

	// 보스 등장 연출 동안 Anchor 아래 UI를 숨겼다가 되돌린다
	public void HideAll()
	{
		if(false == SetUI("Anchor")) return;
		Transform tr = m_pComponent.transform;
		for(int i = 0; i < tr.childCount; ++i)
		{
			GameObject go = tr.GetChild(i).gameObject;
			// Only children that were active are recorded, so ActiveAll turns back on exactly
			// those and leaves children that were already hidden off.
			if(false == go.activeSelf) continue;
			m_dicAllActiveUI[go.name] = Time.time;
			go.SetActive(false);
		}
	}

	public void ActiveAll()
	{
		foreach(string strName in m_dicAllActiveUI.Keys)
		{
			// Restoring looks names up in the UI registry, so a hidden child that is not
			// registered under its own name stays inactive.
			if(true == SetUI(strName)) m_pComponent.gameObject.SetActive(true);
		}
		m_dicAllActiveUI.Clear();
	}

	public void RendererEnableUI(string strUIName, bool bEnable, GameObject go = null)
	{
		if(go == null)
		{
			if(false == SetUI(strUIName)) return;
			go = m_pComponent.gameObject;
		}
		Renderer[] arRenderer = go.GetComponentsInChildren<Renderer>(true);
		for(int i = 0; i < arRenderer.Length; ++i) arRenderer[i].enabled = bEnable;
	}

	public void RestoreShader(CVisual pVisual)
	{
		if(pVisual == null || pVisual.lstRenderer == null || pVisual.dicShader == null) return;
		for(int i = 0; i < pVisual.lstRenderer.Count; ++i)
		{
			// Renderer.materials returns this renderer's own material instances, so changes do not
			// reach the shared assets.
			Material[] arMaterial = pVisual.lstRenderer[i].materials;
			for(int j = 0; j < arMaterial.Length; ++j)
			{
				if(false == pVisual.dicShader.ContainsKey(arMaterial[j].name)) continue;
				CVisual.stShader sShader = pVisual.dicShader[arMaterial[j].name];
				Shader pShader = Shader.Find(sShader.strName);
				// If the saved shader name no longer resolves, the current shader is kept. The
				// saved color is still applied when the material has _Color.
				if(pShader != null) arMaterial[j].shader = pShader;
				if(arMaterial[j].HasProperty("_Color")) arMaterial[j].SetColor("_Color", sShader.color);
			}
		}
	}
	#endregion

	#region Color / Alpha
	public void SetColor(string strUIName, Color color, bool bChild = true)
	{
		if(false == SetUI(strUIName)) return;
		if(bChild)
		{
			UIWidget[] arWidget = m_pComponent.GetComponentsInChildren<UIWidget>(true);
			for(int i = 0; i < arWidget.Length; ++i) arWidget[i].color = color;
		}
		else
		{
			UIWidget pWidget = m_pComponent.GetComponent<UIWidget>();
			if(pWidget != null) pWidget.color = color;
		}
	}

	public Color GetColor(string strUIName)
	{
		if(false == SetUI(strUIName)) return Color.white;
		UIWidget pWidget = m_pComponent.GetComponent<UIWidget>();
		return (pWidget != null) ? pWidget.color : Color.white;
	}

	public void RevertOriginalColor(string strUIName, bool bChild = true)
	{
		if(false == SetUI(strUIName)) return;
		UIWidget[] arWidget = bChild ? m_pComponent.GetComponentsInChildren<UIWidget>(true) : m_pComponent.GetComponents<UIWidget>();
		for(int i = 0; i < arWidget.Length; ++i)
		{
			COriginalUIInfo pInfo = null;
			// Each widget is looked up by its own name, so only registered children get their
			// color back; the rest keep their current color.
			if(m_dicOriginalUIInfo.TryGetValue(arWidget[i].name, out pInfo)) arWidget[i].color = pInfo.color;
		}
	}

	public void RevertOriginalPosition(string strUIName)
	{
		if(false == SetUI(strUIName)) return;
		COriginalUIInfo pInfo = null;
		if(m_dicOriginalUIInfo.TryGetValue(strUIName, out pInfo)) m_pComponent.transform.localPosition = pInfo.v3Position;
	}

	public void SetAlpha(string strUIName, float fAlpha, bool bChild = true)
	{
		if(false == SetUI(strUIName)) return;
		SetAlpha(m_pComponent, fAlpha, bChild);
	}

	private void SetAlpha(Component pComponent, float fAlpha, bool bChild)
	{
		UIPanel pPanel = pComponent as UIPanel;
		// A panel's alpha covers all its widgets, so bChild is not used for panels.
		if(pPanel != null)
		{
			pPanel.alpha = fAlpha;
			return;
		}
		UIWidget[] arWidget = bChild ? pComponent.GetComponentsInChildren<UIWidget>(true) : pComponent.GetComponents<UIWidget>();
		for(int i = 0; i < arWidget.Length; ++i) arWidget[i].alpha = fAlpha;
	}
	#endregion

	#region Transform
	private Transform GetTransform(string strUIName, GameObject go)
	{
		if(go != null) return go.transform;
		if(false == SetUI(strUIName)) return null;
		return m_pComponent.transform;
	}

	public void SetLocalPosition(string strUIName, Vector3 v3Position, GameObject go = null)
	{
		Transform tr = GetTransform(strUIName, go);
		if(tr != null) tr.localPosition = v3Position;
	}

	public Vector3 GetLocalPosition(string strUIName, bool bOriginal = false)
	{
		if(false == SetUI(strUIName)) return Vector3.zero;
		if(bOriginal && m_dicOriginalUIInfo.ContainsKey(strUIName)) return m_dicOriginalUIInfo[strUIName].v3Position;
		return m_pComponent.transform.localPosition;
	}

	public void SetGlobalPosition(string strUIName, Vector3 v3Position, GameObject go = null)
	{
		Transform tr = GetTransform(strUIName, go);
		if(tr != null) tr.position = v3Position;
	}

	public Vector3 GetGlobalPosition(string strUIName)
	{
		if(false == SetUI(strUIName)) return Vector3.zero;
		return m_pComponent.transform.position;
	}

	public void SetLocalRotation(string strUIName, Vector3 v3Euler, GameObject go = null)
	{
		Transform tr = GetTransform(strUIName, go);
		if(tr != null) tr.localRotation = Quaternion.Euler(v3Euler);
	}

	public void SetLocalScale(string strUIName, Vector3 v3Scale, GameObject go = null)
	{
		Transform tr = GetTransform(strUIName, go);
		if(tr != null) tr.localScale = v3Scale;
	}

	public void SetLocalScale(string strUIName, float fScale, GameObject go = null)
	{
		SetLocalScale(strUIName, new Vector3(fScale, fScale, fScale), go);
	}

	public void SetLayer(string strUIName, int iLayer, bool bChild = false, GameObject go = null)
	{
		Transform tr = GetTransform(strUIName, go);
		if(tr == null) return;
		if(false == bChild)
		{
			tr.gameObject.layer = iLayer;
			return;
		}
		Transform[] atr = tr.GetComponentsInChildren<Transform>(true);
		for(int i = 0; i < atr.Length; ++i) atr[i].gameObject.layer = iLayer;
	}

	// 화면 비율이 기준 해상도보다 좁으면 Anchor를 줄여 가로를 맞춘다
	protected void SetAnchorScale()
	{
		if(false == SetUI("Anchor") || Screen.height <= 0 || CDefine.v2Resolution.y <= 0f) return;
		// Example: a 16:9 reference (about 1.78) on a 4:3 screen (about 1.33) gives 0.75, so the
		// Anchor is drawn at 75% in x and y. Screens as wide or wider keep their scale. The zero
		// checks above prevent division by zero.
		float fRate = ((float)Screen.width / Screen.height) / (CDefine.v2Resolution.x / CDefine.v2Resolution.y);
		if(fRate < 1f) m_pComponent.transform.localScale = new Vector3(fRate, fRate, 1f);
	}
	#endregion

	#region Tween
	private UITweener[] GetTweeners(string strUIName, bool bChild, GameObject go)
	{
		Transform tr = GetTransform(strUIName, go);
		if(tr == null) return new UITweener[0];
		return bChild ? tr.GetComponentsInChildren<UITweener>(true) : tr.GetComponents<UITweener>();
	}

	public void SetTweenerEnable(string strUIName, bool bEnable = true, bool bChild = true)
	{
		SetTweenerEnable(GetTweeners(strUIName, bChild, null), bEnable);
	}

	public void SetTweenerEnable(string strUIName, bool bEnable, GameObject go)
	{
		SetTweenerEnable(GetTweeners(strUIName, true, go), bEnable);
	}

	private void SetTweenerEnable(UITweener[] arTweener, bool bEnable)
	{
		for(int i = 0; i < arTweener.Length; ++i)
		{
			if(bEnable)
			{
				// Enabling always restarts from the beginning. Disabling stops at the current
				// state without resetting.
				arTweener[i].ResetToBeginning();
				arTweener[i].PlayForward();
			}
			else
			{
				arTweener[i].enabled = false;
			}
		}
	}

	public void SetTweenerStyle(string strUIName, UITweener.Style eStyle)
	{
		UITweener[] arTweener = GetTweeners(strUIName, true, null);
		for(int i = 0; i < arTweener.Length; ++i) arTweener[i].style = eStyle;
	}

	public float GetTweenTime(string strUIName)
	{
		float fTime = 0f;
		UITweener[] arTweener = GetTweeners(strUIName, true, null);
		// Example: delay 0.2 + duration 0.5 and delay 0 + duration 0.6 give 0.7. With no tweeners,
		// or an unknown name, the result is 0.
		for(int i = 0; i < arTweener.Length; ++i) fTime = Mathf.Max(fTime, arTweener[i].delay + arTweener[i].duration);
		return fTime;
	}
	#endregion

	#region Audio
	public void SetAudioSourceMute(string strUIName, bool bMute)
	{
		if(m_dicAudioSource != null && m_dicAudioSource.ContainsKey(strUIName)) m_dicAudioSource[strUIName].mute = bMute;
	}

	public void SetAllAudioSourceMute(bool bMute)
	{
		if(m_dicAudioSource == null) return;
		foreach(AudioSource pAudioSource in m_dicAudioSource.Values)
		{
			if(pAudioSource != null) pAudioSource.mute = bMute;
		}
	}
	#endregion

	#region String
	public string InsertComma(string strValue)
	{
		if(string.IsNullOrEmpty(strValue)) return strValue;
		int iStart = (strValue[0] == '-' || strValue[0] == '+') ? 1 : 0;
		int iEnd = strValue.IndexOf('.');
		if(iEnd < 0) iEnd = strValue.Length;
		// Commas are inserted from the right so positions to the left stay valid. Example:
		// "-1234567.89" has start 1 and end 8; inserting at 5 and then 2 gives "-1,234,567.89".
		// The loop stops before the sign, so "-100" is unchanged and "1000" becomes "1,000".
		for(int i = iEnd - 3; i > iStart; i -= 3)
		{
			strValue = strValue.Insert(i, ",");
		}
		return strValue;
	}
	#endregion

	#region Effect
	public void AddFadeUI(string strUIName, float fDelay, float fTime, bool bFadeIn = false, bool bAdd = false)
	{
		if(false == SetUI(strUIName)) return;
		CFadeUI pFade = new CFadeUI();
		pFade.pComponent = m_pComponent;
		pFade.fStartTime = Time.time + fDelay;
		pFade.fEndTime = pFade.fStartTime + fTime;
		pFade.bFadeIn = bFadeIn;
		// bAdd면 같은 UI의 앞선 효과를 지우지 않고 따로 쌓는다
		m_dicFadeUI[bAdd ? SbString(strUIName, "#", m_iFadeCount--) : strUIName] = pFade;
	}

	public void DeleteFadeUI(string strUIName)
	{
		DeleteEffect(m_dicFadeUI, strUIName);
	}

	public void AddImpactUI(string strUIName, float fDelay = 0f, float fTime = 0.2f, float fScaleDifference = 1f, byte btImpactMode = 0, bool bStartWithActive = true, bool bAdd = false)
	{
		if(false == SetUI(strUIName)) return;
		CImpactUI pImpact = new CImpactUI();
		pImpact.pComponent = m_pComponent;
		// The base scale comes from the scale recorded at registration when there is one, so an
		// impact started mid-animation does not multiply an already enlarged scale.
		pImpact.v3Scale = m_dicOriginalUIInfo.ContainsKey(strUIName) ? m_dicOriginalUIInfo[strUIName].v3Scale : m_pComponent.transform.localScale;
		pImpact.fStartTime = Time.time + fDelay;
		pImpact.fEndTime = pImpact.fStartTime + fTime;
		pImpact.btImpactMode = btImpactMode;
		pImpact.bStartWithActive = bStartWithActive;
		pImpact.fScaleDifference = fScaleDifference;
		m_dicImpactUI[bAdd ? SbString(strUIName, "#", m_iImpactCount--) : strUIName] = pImpact;
	}

	// 크기 차이와 모드 없이 부르는 꼴: 기본 크기 차이 1, 모드 0 (세 번째 플래그는 모든 호출이 false)
	public void AddImpactUI(string strUIName, float fDelay, float fTime, bool bStartWithActive, bool bAdd, bool bChild = false)
	{
		AddImpactUI(strUIName, fDelay, fTime, 1f, 0, bStartWithActive, bAdd);
	}

	public IEnumerator AddImpactUI(float fWait, string strUIName, float fDelay, float fTime, bool bStartWithActive, bool bAdd, bool bChild = false)
	{
		yield return new WaitForSeconds(fWait);
		AddImpactUI(strUIName, fDelay, fTime, bStartWithActive, bAdd, bChild);
	}

	public void AddMovingUI(string strUIName, float fDelay, float fTime, E_MOVING_UI_POSITION eDirection, Vector3 v3Target)
	{
		if(false == SetUI(strUIName)) return;
		CMovingUI pMoving = new CMovingUI();
		pMoving.pComponent = m_pComponent;
		pMoving.eMovingDirection = eDirection;
		// This overload starts from the current local position. A new move for the same name
		// replaces the pending one.
		pMoving.v3Position = m_pComponent.transform.localPosition;
		pMoving.v3Target = v3Target;
		pMoving.fStartTime = Time.time + fDelay;
		pMoving.fEndTime = pMoving.fStartTime + fTime;
		m_dicMovingUI[strUIName] = pMoving;
	}

	public void AddMovingUI(string strUIName, float fDelay, float fTime, E_MOVING_UI_POSITION eDirection, float fDistance, bool bIsMovingFrom = false, bool bStartWithActive = false, bool bAdd = false)
	{
		if(false == SetUI(strUIName)) return;
		Vector3 v3Dir = Vector3.zero;
		// Diagonals are not normalized: they move fDistance on both axes, about 1.41 times
		// fDistance in a straight line. A direction not listed leaves the vector zero, and the
		// element stays in place.
		switch(eDirection)
		{
		case E_MOVING_UI_POSITION.E_TOP_LEFT:		v3Dir = new Vector3(-1f, 1f, 0f);	break;
		case E_MOVING_UI_POSITION.E_TOP_CENTER:		v3Dir = new Vector3(0f, 1f, 0f);	break;
		case E_MOVING_UI_POSITION.E_TOP_RIGHT:		v3Dir = new Vector3(1f, 1f, 0f);	break;
		case E_MOVING_UI_POSITION.E_MID_LEFT:		v3Dir = new Vector3(-1f, 0f, 0f);	break;
		case E_MOVING_UI_POSITION.E_MID_RIGHT:		v3Dir = new Vector3(1f, 0f, 0f);	break;
		case E_MOVING_UI_POSITION.E_BOT_LEFT:		v3Dir = new Vector3(-1f, -1f, 0f);	break;
		case E_MOVING_UI_POSITION.E_BOT_CENTER:		v3Dir = new Vector3(0f, -1f, 0f);	break;
		case E_MOVING_UI_POSITION.E_BOT_RIGHT:		v3Dir = new Vector3(1f, -1f, 0f);	break;
		}
		CMovingUI pMoving = new CMovingUI();
		pMoving.pComponent = m_pComponent;
		pMoving.eMovingDirection = eDirection;
		pMoving.fMovingDistance = fDistance;
		pMoving.bIsMovingFrom = bIsMovingFrom;
		pMoving.bStartWithActive = bStartWithActive;
		Vector3 v3Now = m_pComponent.transform.localPosition;
		// From이면 떨어진 곳에서 지금 자리로, 아니면 지금 자리에서 떨어진 곳으로 움직인다
		pMoving.v3Position = bIsMovingFrom ? v3Now + v3Dir * fDistance : v3Now;
		pMoving.v3Target = bIsMovingFrom ? v3Now : v3Now + v3Dir * fDistance;
		// With From, the element is placed at the start point right away, so it never shows at its
		// final place during the delay. Example: at (0,0) with E_TOP_RIGHT and 100, it starts at
		// (100,100) and moves to (0,0).
		if(bIsMovingFrom) m_pComponent.transform.localPosition = pMoving.v3Position;
		pMoving.fStartTime = Time.time + fDelay;
		pMoving.fEndTime = pMoving.fStartTime + fTime;
		m_dicMovingUI[bAdd ? SbString(strUIName, "#", m_iMovingCount--) : strUIName] = pMoving;
	}

	public void DeleteMovingUI(string strUIName)
	{
		DeleteEffect(m_dicMovingUI, strUIName);
	}

	public void AddUISpriteFillAmount(string strUIName, float fDelay, float fTime, float fStartValue, float fEndValue)
	{
		if(false == SetUI(strUIName)) return;
		CUISpriteFillAmount pFill = new CUISpriteFillAmount();
		pFill.pComponent = m_pComponent;
		pFill.fStartTime = Time.time + fDelay;
		pFill.fEndTime = pFill.fStartTime + fTime;
		pFill.fStartValue = fStartValue;
		pFill.fEndValue = fEndValue;
		UISprite pSprite = m_pComponent as UISprite;
		// The start value is applied at once so the old fill does not show during the delay. The
		// effect runs only when the registered component itself is a UISprite; otherwise it is
		// dropped on the next update.
		if(pSprite != null) pSprite.fillAmount = fStartValue;
		m_dicUISpriteFillAmount[strUIName] = pFill;
	}

	public IEnumerator AddUISpriteFillAmount(float fWait, string strUIName, float fDelay, float fTime, float fStartValue, float fEndValue)
	{
		yield return new WaitForSeconds(fWait);
		AddUISpriteFillAmount(strUIName, fDelay, fTime, fStartValue, fEndValue);
	}

	public void DeleteUISpriteFillAmount(string strUIName)
	{
		DeleteEffect(m_dicUISpriteFillAmount, strUIName);
	}

	public void AddEditUILabelTextNumber(string strUIName, float fDelay, float fTime, double dStartValue, double dEndValue, double dPointDigits = 0, string strAddHead = "", string strAddTail = "")
	{
		if(false == SetUI(strUIName)) return;
		CEditUILabelTextNumber pNumber = new CEditUILabelTextNumber();
		pNumber.pComponent = m_pComponent;
		pNumber.fStartTime = Time.time + fDelay;
		pNumber.fEndTime = pNumber.fStartTime + fTime;
		pNumber.dStartValue = dStartValue;
		pNumber.dEndValue = dEndValue;
		pNumber.dPointDigits = dPointDigits;
		pNumber.strAddHead = strAddHead;
		pNumber.strAddTail = strAddTail;
		// The effect runs only when the registered component itself is a UILabel; otherwise it is
		// dropped on the next update.
		m_dicEditUILabelTextNumber[strUIName] = pNumber;
	}

	public IEnumerator AddEditUILabelTextNumber(float fWait, string strUIName, float fDelay, float fTime, double dStartValue, double dEndValue, double dPointDigits, string strAddHead, string strAddTail)
	{
		yield return new WaitForSeconds(fWait);
		AddEditUILabelTextNumber(strUIName, fDelay, fTime, dStartValue, dEndValue, dPointDigits, strAddHead, strAddTail);
	}

	public void DeleteEditUILabelTextNumber(string strUIName)
	{
		DeleteEffect(m_dicEditUILabelTextNumber, strUIName);
	}

	// 이름 그대로의 효과와 bAdd로 쌓인 "이름#번호" 효과를 함께 지운다
	private void DeleteEffect<T>(Dictionary<string, T> dicEffect, string strUIName)
	{
		if(dicEffect == null) return;
		List<string> lstKey = new List<string>();
		foreach(string strKey in dicEffect.Keys)
		{
			// Example: deleting "Title" removes "Title" and "Title#..." keys but not "Title2".
			if(strKey == strUIName || strKey.StartsWith(strUIName + "#")) lstKey.Add(strKey);
		}
		for(int i = 0; i < lstKey.Count; ++i) dicEffect.Remove(lstKey[i]);
	}

	/// <summary>
	/// A zero or negative duration returns 1, so the effect completes on the first frame it starts
	/// instead of dividing by zero. Example: start 10 s, end 12 s, now 11 s gives 0.5. The result
	/// is clamped to 0..1, so late frames never overshoot.
	/// </summary>
	private float EffectRate(float fStartTime, float fEndTime)
	{
		if(fEndTime <= fStartTime) return 1f;
		return Mathf.Clamp01((Time.time - fStartTime) / (fEndTime - fStartTime));
	}

	private string NumberText(CEditUILabelTextNumber pNumber, double dValue)
	{
		int iDigits = (int)pNumber.dPointDigits;
		// Math.Round uses banker's rounding by default, so with zero digits 2.5 becomes 2 and 3.5
		// becomes 4. With 2 digits, 1234.567 becomes "1234.57" and then "1,234.57".
		dValue = Math.Round(dValue, iDigits);
		string strValue = (iDigits <= 0) ? ((long)dValue).ToString() : dValue.ToString("F" + iDigits);
		return SbString(pNumber.strAddHead, InsertComma(strValue), pNumber.strAddTail);
	}

	private void UpdateUIEffect()
	{
		float fTime = Time.time;

		// Finished or orphaned keys are collected in the delete lists and removed only after each
		// loop, because removing from a Dictionary while enumerating its Keys throws. An effect
		// whose component was destroyed compares equal to null and is dropped without being
		// applied.
		foreach(string strKey in m_dicFadeUI.Keys)
		{
			CFadeUI pFade = m_dicFadeUI[strKey];
			if(pFade.pComponent == null) { m_lstDeleteFadeUI.Add(strKey); continue; }
			if(fTime < pFade.fStartTime) continue;
			pFade.bStart = true;
			float fRate = EffectRate(pFade.fStartTime, pFade.fEndTime);
			SetAlpha(pFade.pComponent, pFade.bFadeIn ? fRate : 1f - fRate, true);
			if(1f <= fRate) m_lstDeleteFadeUI.Add(strKey);
		}
		for(int i = 0; i < m_lstDeleteFadeUI.Count; ++i) m_dicFadeUI.Remove(m_lstDeleteFadeUI[i]);
		m_lstDeleteFadeUI.Clear();

		foreach(string strKey in m_dicImpactUI.Keys)
		{
			CImpactUI pImpact = m_dicImpactUI[strKey];
			if(pImpact.pComponent == null) { m_lstDeleteImpactUI.Add(strKey); continue; }
			if(fTime < pImpact.fStartTime) continue;
			if(false == pImpact.bStart)
			{
				pImpact.bStart = true;
				// Activation happens once, on the first frame after the delay.
				if(pImpact.bStartWithActive) ActiveUI(pImpact.pComponent.gameObject, true, false);
			}
			float fRate = EffectRate(pImpact.fStartTime, pImpact.fEndTime);
			float fScale = 1f;
			// Example with fScaleDifference 1: mode 0 starts at 2x and shrinks to 1x, giving 1.5x
			// at rate 0.5. Mode 1 grows from 1x to 2x while alpha falls to 0. Any other mode
			// follows a sine bump that peaks at 2x at rate 0.5 and returns to 1x.
			switch(pImpact.btImpactMode)
			{
			case 0:	fScale = 1f + pImpact.fScaleDifference * (1f - fRate);	break;	// 크게 나타나 원래 크기로
			case 1:									// 커지며 사라짐
				fScale = 1f + pImpact.fScaleDifference * fRate;
				SetAlpha(pImpact.pComponent, 1f - fRate, true);
				break;
			default: fScale = 1f + pImpact.fScaleDifference * Mathf.Sin(fRate * Mathf.PI);	break;	// 한번 튀었다 돌아옴
			}
			pImpact.pComponent.transform.localScale = pImpact.v3Scale * fScale;
			if(1f <= fRate)
			{
				// Mode 1 ends at 1 + difference and the sine mode ends just above 1, so the scale
				// is set back to the base exactly.
				pImpact.pComponent.transform.localScale = pImpact.v3Scale;
				// Mode 1 leaves the element hidden and puts its alpha back to 1, so it is fully
				// visible the next time it is activated.
				if(1 == pImpact.btImpactMode)
				{
					pImpact.pComponent.gameObject.SetActive(false);
					SetAlpha(pImpact.pComponent, 1f, true);
				}
				m_lstDeleteImpactUI.Add(strKey);
			}
		}
		for(int i = 0; i < m_lstDeleteImpactUI.Count; ++i) m_dicImpactUI.Remove(m_lstDeleteImpactUI[i]);
		m_lstDeleteImpactUI.Clear();

		foreach(string strKey in m_dicMovingUI.Keys)
		{
			CMovingUI pMoving = m_dicMovingUI[strKey];
			if(pMoving.pComponent == null) { m_lstDeleteMovingUI.Add(strKey); continue; }
			if(fTime < pMoving.fStartTime) continue;
			if(false == pMoving.bStart)
			{
				pMoving.bStart = true;
				if(pMoving.bStartWithActive) ActiveUI(pMoving.pComponent.gameObject, true, false);
			}
			float fRate = EffectRate(pMoving.fStartTime, pMoving.fEndTime);
			pMoving.pComponent.transform.localPosition = Vector3.Lerp(pMoving.v3Position, pMoving.v3Target, fRate);
			if(1f <= fRate) m_lstDeleteMovingUI.Add(strKey);
		}
		for(int i = 0; i < m_lstDeleteMovingUI.Count; ++i) m_dicMovingUI.Remove(m_lstDeleteMovingUI[i]);
		m_lstDeleteMovingUI.Clear();

		foreach(string strKey in m_dicUISpriteFillAmount.Keys)
		{
			CUISpriteFillAmount pFill = m_dicUISpriteFillAmount[strKey];
			UISprite pSprite = pFill.pComponent as UISprite;
			if(pSprite == null) { m_lstDeleteUISpriteFillAmount.Add(strKey); continue; }
			if(fTime < pFill.fStartTime) continue;
			float fRate = EffectRate(pFill.fStartTime, pFill.fEndTime);
			pSprite.fillAmount = Mathf.Lerp(pFill.fStartValue, pFill.fEndValue, fRate);
			if(1f <= fRate) m_lstDeleteUISpriteFillAmount.Add(strKey);
		}
		for(int i = 0; i < m_lstDeleteUISpriteFillAmount.Count; ++i) m_dicUISpriteFillAmount.Remove(m_lstDeleteUISpriteFillAmount[i]);
		m_lstDeleteUISpriteFillAmount.Clear();

		foreach(string strKey in m_dicEditUILabelTextNumber.Keys)
		{
			CEditUILabelTextNumber pNumber = m_dicEditUILabelTextNumber[strKey];
			UILabel pLabel = pNumber.pComponent as UILabel;
			if(pLabel == null) { m_lstDeleteEditUILabelTextNumber.Add(strKey); continue; }
			if(fTime < pNumber.fStartTime) continue;
			float fRate = EffectRate(pNumber.fStartTime, pNumber.fEndTime);
			pLabel.text = NumberText(pNumber, pNumber.dStartValue + (pNumber.dEndValue - pNumber.dStartValue) * fRate);
			if(1f <= fRate) m_lstDeleteEditUILabelTextNumber.Add(strKey);
		}
		for(int i = 0; i < m_lstDeleteEditUILabelTextNumber.Count; ++i) m_dicEditUILabelTextNumber.Remove(m_lstDeleteEditUILabelTextNumber[i]);
		m_lstDeleteEditUILabelTextNumber.Clear();

		foreach(string strKey in m_dicActiveUI.Keys)
		{
			if(fTime < m_dicActiveUI[strKey].fStartTime) continue;
			m_lstDeleteActiveUI.Add(strKey);
		}
		for(int i = 0; i < m_lstDeleteActiveUI.Count; ++i)
		{
			// The entry is removed before ActiveUI runs. If an OnEnable or OnDisable handler
			// schedules a new delayed activation for the same name, that new entry survives.
			CActiveUI pActive = m_dicActiveUI[m_lstDeleteActiveUI[i]];
			m_dicActiveUI.Remove(m_lstDeleteActiveUI[i]);
			ActiveUI(m_lstDeleteActiveUI[i], pActive.bActive, pActive.bChild);
		}
		m_lstDeleteActiveUI.Clear();
	}

	// 매 프레임 화면 스크립트가 부른다: UI 효과, 채팅 패킷, 시간 체크
	protected void UpdateUI()
	{
		if(m_dicUI == null) return;

		UpdateUIEffect();

		if(m_pChatClient != null)
		{
			NetworkLibrary.Packet.PKS_PACKET packet = null;
			// Every queued chat packet is drained in the same frame, not one per frame.
			while((packet = m_pChatClient.GetPostProcessPacket()) != null)
			{
				ChatServer.CChatPacket.SUB sub = (ChatServer.CChatPacket.SUB)packet.GetSUB();
				ChatMessageParser(sub, packet);
				// The child UIs are copied to a new list before dispatch, so a handler that adds
				// or removes child UIs does not break the enumeration.
				foreach(CChildUI pChildUI in new List<CChildUI>(m_dicChildUI.Values))
				{
					if(pChildUI != null) pChildUI.NetworkMessageParser(sub, packet);
				}
			}
		}

		// 다른 곳에서 SendBird 창을 닫으면 채팅 창도 따라 닫힌다
		if(m_goChatWindow != null && m_goChatWindow.activeSelf != CSingletonMono<SendBirdManager>.newInstance.GetActiveUI())
			m_goChatWindow.SetActive(!m_goChatWindow.activeSelf);
	}
	#endregion

	#region Clear
	protected void ClearUI()					{ if(m_dicUI != null) m_dicUI.Clear(); if(m_dicUIData != null) m_dicUIData.Clear(); if(m_dicUIData2 != null) m_dicUIData2.Clear(); }
	protected void ClearAudioSource()			{ if(m_dicAudioSource != null) m_dicAudioSource.Clear(); }
	protected void ClearUIButton()				{ if(m_dicUIButton != null) m_dicUIButton.Clear(); }
	protected void ClearUIJoystick()			{ if(m_dicUIJoystick != null) m_dicUIJoystick.Clear(); }
	protected void ClearUIScrollView()			{ if(m_dicUIScrollView != null) m_dicUIScrollView.Clear(); }
	protected void ClearUIReuseScrollView()		{ if(m_dicUIReuseScrollView != null) m_dicUIReuseScrollView.Clear(); }
	protected void ClearUIButtonMessage()		{ if(m_dicUIButtonMessage != null) m_dicUIButtonMessage.Clear(); }
	protected void ClearAnimation()				{ if(m_dicAnimation != null) m_dicAnimation.Clear(); if(m_lstPlayingAnimation != null) m_lstPlayingAnimation.Clear(); }
	protected void ClearUISpriteFillAmount()	{ if(m_dicUISpriteFillAmount != null) m_dicUISpriteFillAmount.Clear(); if(m_lstDeleteUISpriteFillAmount != null) m_lstDeleteUISpriteFillAmount.Clear(); }
	protected void ClearEditUILabelTextNumber()	{ if(m_dicEditUILabelTextNumber != null) m_dicEditUILabelTextNumber.Clear(); if(m_lstDeleteEditUILabelTextNumber != null) m_lstDeleteEditUILabelTextNumber.Clear(); }
	protected void ClearActiveUI()				{ if(m_dicActiveUI != null) m_dicActiveUI.Clear(); if(m_lstDeleteActiveUI != null) m_lstDeleteActiveUI.Clear(); }
	protected void ClearTexture2D()				{ if(m_dicTexture2D != null) m_dicTexture2D.Clear(); }
	protected void ClearOriginalUIInfo()		{ if(m_dicOriginalUIInfo != null) m_dicOriginalUIInfo.Clear(); }

	public void ClearUIEffect()
	{
		// Fill, number and delayed-activation entries are not cleared here; they have their own
		// Clear methods.
		if(m_dicFadeUI != null) m_dicFadeUI.Clear();
		if(m_dicImpactUI != null) m_dicImpactUI.Clear();
		if(m_dicMovingUI != null) m_dicMovingUI.Clear();
		if(m_dicRotatingUI != null) m_dicRotatingUI.Clear();
		if(m_lstDeleteFadeUI != null) m_lstDeleteFadeUI.Clear();
		if(m_lstDeleteImpactUI != null) m_lstDeleteImpactUI.Clear();
		if(m_lstDeleteMovingUI != null) m_lstDeleteMovingUI.Clear();
		if(m_lstDeleteRotatingUI != null) m_lstDeleteRotatingUI.Clear();
	}
	#endregion

	#region Popup
	public void EH_btn_popup_empty()
	{
		RemovePopupUI("popup_set_empty(Clone)", true);
	}

	public void EH_btn_popup_empty_cha()
	{
		RemovePopupUI("popup_set_empty_cha(Clone)", true);
	}

	// 데이터 로딩용 빈 팝업이 응답 없이 남지 않도록 잠시 뒤 닫는다
	public IEnumerator DelayEH_btn_popup_empty()
	{
		// The wait uses scaled time, so it does not advance while the time scale is 0.
		yield return new WaitForSeconds(3f);
		EH_btn_popup_empty();
	}

	public void EH_btn_popup_set_ok_OK()
	{
		RemovePopupUI("popup_set_ok(Clone)", true);
	}

	public void EH_btn_popup_set_ok_no_OK()
	{
		RemovePopupUI("popup_set_ok_no(Clone)", true);
	}

	// 네트워크 확인 응답이 오지 않으면 대기 팝업을 닫고 알린다
	public void PopupDelayNetworkStateCheckOK()
	{
		// CancelInvoke comes first so a repeated call restarts the 10-second timer instead of
		// queuing a second popup. Invoke finds the method by name, so the string must match the
		// method.
		CancelInvoke("DelayNetworkStateCheckOK");
		Invoke("DelayNetworkStateCheckOK", 10f);
	}

	public void PopupDelayNetworkStateCheckOKStop()
	{
		CancelInvoke("DelayNetworkStateCheckOK");
	}

	private void DelayNetworkStateCheckOK()
	{
		EH_btn_popup_empty();
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		// The OK handler is passed by method name and called on this object, so the string must
		// name an existing method.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(SbString(pLanguageControl.GetText(10006028), "[110]"), null, "RemovePopupUI", this);
	}

	// 기기 확인 응답이 오지 않으면 다시 시도할 수 있게 한다
	public void PopupDelayDeviceCheck()
	{
		CancelInvoke("DelayDeviceCheck");
		Invoke("DelayDeviceCheck", 10f);
	}

	public void PopupDelayDeviceCheckStop()
	{
		CancelInvoke("DelayDeviceCheck");
	}

	private void DelayDeviceCheck()
	{
		EH_btn_popup_empty();
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(SbString(pLanguageControl.GetText(10006028), "[111]"), null, "EH_btn_TryDeviceCheck", this);
	}

	private void EH_btn_TryDeviceCheck()
	{
		EH_btn_popup_set_ok_OK();
		CSingleton<CState>.Instance.SetTryDeviceCheck(CSingleton<CState>.Instance.GetDeviceCheck(), false, null);
	}

	// 새 버전이 있을 때: 업데이트 말고는 진행할 수 없다
	protected void PopupVersionAgreementOK()
	{
		if(GetUI("popup_version_update(Clone)") != null) return;
		// Instantiate appends "(Clone)" to the name, which is the name the guard above checks, so
		// a second call opens no second copy.
		GameObject go = (GameObject)Instantiate(ResourceSwitcher.Load("GlobalPrefabs/popup_version_update"));
		AddDynamicUI(go.transform, "Anchor", string.Empty);
		AddPopupUI(go.name, CChildUI.EChildID.none);
		EditButtonLinkScript("Btt_version_update", this);
		EditButtonLinkFunction("Btt_version_update", "EH_btn_VersionUpdate");
	}

	private void EH_btn_VersionUpdate()
	{
		Application.OpenURL(SbString("market://details?id=", CDefine.APP_PACKAGE_NAME));
	}

	// 라이선스 확인 실패: 앱을 더 쓸 수 없다
	protected IEnumerator PopupCheckLVLApp(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		PopupBlockApp();
	}

	// 변조/부정 앱이 감지됨: 앱을 더 쓸 수 없다
	protected IEnumerator PopupDissconnectionApp(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		CSingleton<CGlobalUI>.Instance.bDissconnectionApp = true;
		PopupBlockApp();
	}

	private void PopupBlockApp()
	{
		EH_btn_popup_empty();
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLanguageControl.GetText(10010919), null, "ApplicationQuit", this);
		// A time scale of 0 also stops Time.time, WaitForSeconds and Invoke, so scaled effects,
		// delayed activations and timed popups freeze.
		Time.timeScale = 0f;
	}

	protected void ApplicationQuit()
	{
		Application.Quit();
	}

	protected void EH_btn_Quit_OK()
	{
		Application.Quit();
	}

	protected void ReStartGame()
	{
		EH_btn_popup_set_ok_OK();
		StartCoroutine(LoadScene(CDefine.strSceneTitle, 0f, null));
	}
	#endregion

	#region Notice / Chat
	private CNoticeControl GetNoticeControl()
	{
		return (CNoticeControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_NOTICE_CONTROL);
	}

	public void EH_btn_Notice_close()
	{
		GetNoticeControl().DeactivateWebView();
		RemovePopupUI("popup_notice_list(Clone)", true);
	}

	protected void EH_btn_Notice_Open()
	{
		GetNoticeControl().ShowNoticePopup(GetNoticeControl().m_lstWebNotice.Count);
		GetNoticeControl().ActiveInWebNotice();
	}

	// 공지 상세의 "목록보기"
	protected void EH_btn_Notice()
	{
		RemovePopupUI("popup_notice(Clone)", true);
		GetNoticeControl().ActiveNoticeList();
	}

	protected void EH_btn_Detail(object data)
	{
		// data is the clicked GameObject. Its stored OnClick value must be a boxed int, and
		// nothing happens when none was set.
		if(GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
		RemovePopupUI("popup_notice_list(Clone)", true);
		GetNoticeControl().ActiveNotice((int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick));
	}

	protected void EH_btn_Event_close()
	{
		RemovePopupUI("popup_notice_list(Clone)", true);
	}

	// 화면에 채팅 버튼이 있으면 채팅 창을 여닫게 연결한다
	protected void LoadChatWindow()
	{
		if(GetUI("Btt_chat") == null) return;
		EditButtonLinkScript("Btt_chat", this);
		EditButtonLinkFunction("Btt_chat", "EH_btn_Chat");
	}

	public void EH_btn_Chat()
	{
		SendBirdManager pSendBird = CSingletonMono<SendBirdManager>.newInstance;
		// The state is toggled first. The window is created lazily, once, so the channel is
		// entered only on that first open.
		pSendBird.ActiveUI(!pSendBird.GetActiveUI(), string.Empty);

		// 처음 열 때 채팅 창을 만들고 1번 채널에 들어간다 (입장 응답이 최근 메시지를 준다)
		if(m_goChatWindow == null && pSendBird.GetActiveUI())
		{
			m_goChatWindow = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_chat"));
			AddDynamicUI(m_goChatWindow.transform, "Anchor", string.Empty);
			EditButtonLinkScript("Btt_chat_send", this);
			EditButtonLinkFunction("Btt_chat_send", "EH_btn_ChatSend");
			EditButtonLinkScript("Btt_chat_close", this);
			EditButtonLinkFunction("Btt_chat_close", "EH_btn_Chat");
			if(m_pChatClient != null) m_pChatClient.SendC_CS_CHAT_CHANNEL_ENTER(1);
		}
		if(m_goChatWindow != null) m_goChatWindow.SetActive(pSendBird.GetActiveUI());
	}

	private GameObject m_goChatWindow;
	private List<string> m_lstChatLine = new List<string>();

	// 입력한 글을 채팅 서버로 보낸다; 서버가 채널의 모두에게 돌려주면 창에 찍힌다
	void EH_btn_ChatSend()
	{
		UIInput pInput = GetUI("Input_chat").GetComponent<UIInput>();
		// Whitespace-only input is not sent. The input is cleared after sending, and the line
		// appears only when the server echoes it back.
		if(m_pChatClient == null || pInput.value.Trim().Length == 0) return;
		m_pChatClient.SendC_CS_CHAT_MESSAGE(pInput.value);
		pInput.value = string.Empty;
	}

	private void ChatMessageParser(ChatServer.CChatPacket.SUB sub, NetworkLibrary.Packet.PKS_PACKET packet)
	{
		if(sub == ChatServer.CChatPacket.SUB.CS_C_CHAT_CHANNEL_ENTER)
		{
			// Entering a channel replaces the history with the server's list.
			m_lstChatLine.Clear();
			NetworkLibrary.PacketType.PArray<ChatServer.CChatPacket.PackChatMessage> arMessage = ((ChatServer.CChatPacket.CS_C_CHAT_CHANNEL_ENTER)packet).lstPackChatMessage;
			for(int i = 0; i < arMessage.Count; ++i)
				m_lstChatLine.Add(SbString(arMessage[i].strName.str, " : ", arMessage[i].strMessage.str));
		}
		else if(sub == ChatServer.CChatPacket.SUB.CS_C_CHAT_MESSAGE)
		{
			ChatServer.CChatPacket.PackChatMessage pMessage = ((ChatServer.CChatPacket.CS_C_CHAT_MESSAGE)packet).packChatMessage;
			m_lstChatLine.Add(SbString(pMessage.strName.str, " : ", pMessage.strMessage.str));
		}
		else return;

		// 창에는 최근 20줄만 남긴다
		if(20 < m_lstChatLine.Count) m_lstChatLine.RemoveRange(0, m_lstChatLine.Count - 20);
		// After trimming, for example 23 lines down to the newest 20 by dropping the first 3, the
		// label shows the lines oldest first, one per line. It is written only once the window
		// exists.
		if(m_goChatWindow != null) EditUILabelText("Label_chat_list", string.Join("\n", m_lstChatLine.ToArray()));
	}
	#endregion

	#region Scene / Device
	// 씬을 떠나기 전에 현재 씬을 이전 씬으로 적어 두면 baseOnDestroy가 네트워크를 끊지 않는다
	public IEnumerator LoadScene(string strScene, float fDelay = 0f, CGamePlayScene pGamePlayScene = null)
	{
		if(0f < fDelay) yield return new WaitForSeconds(fDelay);

		CSingleton<CGlobalUI>.Instance.strPrevScene = m_strThisScene;
		// 라운드 씬은 첫 라운드만 단독으로 열고, 이후 라운드는 플레이 화면 위에 더한다
		LoadSceneMode eMode = (pGamePlayScene == null || pGamePlayScene.bFirst) ? LoadSceneMode.Single : LoadSceneMode.Additive;
		async = SceneManager.LoadSceneAsync(strScene, eMode);
		if(pGamePlayScene != null) pGamePlayScene.pAsyncOperation = async;
		yield return async;
	}

	// 게임 플레이로 들어가기 전 네트워크 확인; 응답은 onCheckNetworkStateLoadScene
	public void requestNetworkStateLoadScene()
	{
		m_strInputScene = CDefine.strSceneLoading;
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
		AndroidManager.Instance.requestCheckNetworkState("LoadScene");
	}

	private void onCheckNetworkStateLoadScene(string strResult)
	{
		EH_btn_popup_empty();
		// A null, empty or "TYPE_NONE" result counts as no connection and offers a retry.
		// Otherwise the requested scene loads, falling back to the loading scene.
		if(string.IsNullOrEmpty(strResult) || strResult.Contains("TYPE_NONE"))
		{
			CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(SbString(pLanguageControl.GetText(10006028), "[108]"), null, "EH_btn_TrycheckNetworkStateLoadScene", this);
			return;
		}
		StartCoroutine(LoadScene(string.IsNullOrEmpty(m_strInputScene) ? CDefine.strSceneLoading : m_strInputScene, 0f, null));
	}

	private void EH_btn_TrycheckNetworkStateLoadScene()
	{
		EH_btn_popup_set_ok_OK();
		requestNetworkStateLoadScene();
	}

	private void onCheckNetworkStateFile(string strResult)
	{
		EH_btn_popup_empty();
		if(string.IsNullOrEmpty(strResult) || strResult.Contains("TYPE_NONE"))
		{
			CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(SbString(pLanguageControl.GetText(10006028), "[107]"), null, "EH_btn_TrycheckNetworkStateFile", this);
			return;
		}
		CSingleton<CFileControl>.Instance.NetworkStateCheckOK();
	}

	private void EH_btn_TrycheckNetworkStateFile()
	{
		EH_btn_popup_set_ok_OK();
		CSingleton<CFileControl>.Instance.NetworkStateCheckTry();
	}

	protected void requestCheckApp()
	{
		AndroidManager.Instance.requestCheckApp();
	}

	// 기기에서 부정 앱을 찾았으면 "YES"로 답한다
	private void onCheckApp(string strValue)
	{
		if(strValue == "YES") StartCoroutine(PopupDissconnectionApp(0f));
	}

	// 기기 시간(ms)과 게임 시간의 흐름을 비교해 속도 조작을 막는다
	private void onCheckTime(string strValue)
	{
		long lSystemTick = 0;
		if(false == long.TryParse(strValue, out lSystemTick)) return;
		long lProcessTick = (long)(Time.realtimeSinceStartup * 1000f);
		// A value that does not parse is ignored by the check above. The baseline is taken on the
		// first call and again after a resume, which clears the system tick to 0.
		if(Time.unscaledTime < m_fOnCheckTimeStartTime || 0 == m_lOnCheckTimeStartSystemTick)
		{
			m_lOnCheckTimeStartSystemTick = lSystemTick;
			m_lOnCheckTimeStartProcessTick = lProcessTick;
			return;
		}
		m_iOnCheckTimeSystemTime = (int)(lSystemTick - m_lOnCheckTimeStartSystemTick);
		m_iOnCheckTimeProcessTime = (int)(lProcessTick - m_lOnCheckTimeStartProcessTick);
		// Example: 60000 ms of device time against 66000 ms of process time exceeds the 5000 ms
		// allowance and opens the disconnection popup; 64000 ms would not.
		if(m_iOnCheckTimeProcessTime > m_iOnCheckTimeSystemTime + 5000)
		{
			StartCoroutine(PopupDissconnectionApp(0f));
		}
	}

	public void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus)
		{
			// The save is skipped until file loading has completed, so a partly loaded state is
			// never written.
			if(CSingleton<CClient>.Instance.IsFileLoadComplete()) CSingleton<CFileControl>.Instance.SaveFile(false, false);
		}
		else
		{
			// 멈춰 있던 동안은 시간 비교에서 뺀다
			m_lOnCheckTimeStartSystemTick = 0;
		}
	}

	// 처음 한 번: 컨트롤 밖의 테이블을 읽는다
	public void LoadFromFileControl()
	{
		StartCoroutine(CSingleton<CRandomTable>.Instance.Init());
		StartCoroutine(CSingleton<Table.CTableForbiddenNames>.Instance.LoadFromFile());
	}
	#endregion

	#region Component / Scroll list
	// 칸의 자식을 이름으로 찾은 컴포넌트에 직접 쓰는 꼴
	public void EditUILabelText(Component pComponent, string strValue)
	{
		UILabel pLabel = (pComponent != null) ? pComponent.GetComponent<UILabel>() : null;
		if(pLabel != null) pLabel.text = strValue;
	}

	public void EditUILabelText(Component pComponent, int iCodeString)
	{
		UILabel pLabel = (pComponent != null) ? pComponent.GetComponent<UILabel>() : null;
		if(pLabel == null) return;
		pLabel.languageCode = iCodeString;
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		string strLang = pLanguageControl.GetText(iCodeString);
		if(string.IsNullOrEmpty(strLang)) return;
		pLanguageControl.SetLanFont(pLabel.bitmapFont);
		pLabel.text = strLang;
	}

	public void EditUISpriteFillAmount(Component pComponent, float fPercent)
	{
		UISprite pSprite = (pComponent != null) ? pComponent.GetComponent<UISprite>() : null;
		if(pSprite != null) pSprite.fillAmount = fPercent;
	}

	public void SetUISprite(Component pComponent, string strName)
	{
		if(pComponent != null) SetUISprite(pComponent.gameObject, strName);
	}

	public void SetUISprite(GameObject go, string strName)
	{
		UISprite pSprite = (go != null) ? go.GetComponent<UISprite>() : null;
		if(pSprite != null) pSprite.spriteName = strName;
	}

	public void Close_UI(string strUIName)
	{
		ActiveUI(strUIName, false);
	}

	// 손으로 만든 스크롤 목록: 이름 -> 설정, 이름 -> 만든 칸
	private Dictionary<string, ScrollViewInfo> m_dicScrollViewInfo = new Dictionary<string, ScrollViewInfo>();
	private Dictionary<string, List<GameObject>> m_dicScrollViewItem = new Dictionary<string, List<GameObject>>();
	private UIButtonMessage m_pEventTrigger;

	public void EditScrollInfo(string strName, ScrollViewInfo pInfo)
	{
		m_dicScrollViewInfo[strName] = pInfo;
		if(false == m_dicScrollViewItem.ContainsKey(strName)) m_dicScrollViewItem.Add(strName, new List<GameObject>());
	}

	// 다시 채우기 전: 앞서 만든 칸을 지우고 본보기 칸은 숨긴다
	public void StartNGUIScrollView(string strName)
	{
		if(false == m_dicScrollViewInfo.ContainsKey(strName)) return;
		if(m_dicScrollViewInfo[strName].goCellObject != null) m_dicScrollViewInfo[strName].goCellObject.SetActive(false);
		foreach(GameObject go in m_dicScrollViewItem[strName])
		{
			// Cells are destroyed immediately so the refill can reuse their names in the same
			// frame. RemoveDynamicUI finds each cell by its registered root name.
			if(go != null) RemoveDynamicUI(go.name, true);
		}
		m_dicScrollViewItem[strName].Clear();
	}

	// 본보기 칸을 복사해 "이름+번호"로 붙인다. 칸 안의 자식은 transform.Find로도 찾으므로 이름은 두고 "자식이름+번호"로 등록한다
	public void AddItemInScrollView(string strName, int iIndex)
	{
		ScrollViewInfo pInfo = null;
		if(false == m_dicScrollViewInfo.TryGetValue(strName, out pInfo) || pInfo.goCellObject == null) return;
		GameObject go = (GameObject)Instantiate(pInfo.goCellObject);
		// Example: strName "slot" with index 3 gives the cell "slot3", and its child "Label_name"
		// is keyed "Label_name3".
		go.name = SbString(strName, iIndex);
		go.transform.parent = pInfo.goViewBox.transform;
		// Reparenting keeps the world scale, so the template's local scale is applied again.
		go.transform.localScale = pInfo.goCellObject.transform.localScale;
		go.SetActive(true);
		m_dicScrollViewItem[strName].Add(go);

		Component[] acComponent = go.GetComponentsInChildren<Component>(true);
		for(int i = 0; i < acComponent.Length; ++i)
		{
			if(false == IsUIType(acComponent[i])) continue;
			string strKey = (acComponent[i].gameObject == go) ? go.name : SbString(acComponent[i].name, iIndex);
			Component pOld = null;
			// An entry is replaced unless it already holds a live non-Transform component on this
			// same object, so a refilled cell takes over the key from an old one. Only m_dicUI is
			// filled here.
			if(false == m_dicUI.TryGetValue(strKey, out pOld) || pOld == null || pOld is Transform || pOld.gameObject != acComponent[i].gameObject) m_dicUI[strKey] = acComponent[i];
		}
	}

	// strEvent(OnPress, OnRelease...)의 UIButtonMessage를 붙인다; 바로 뒤의 EditEventTrigger가 이것을 잇는다
	public void AddEventTrigger(GameObject go, EventTriggerType eType, string strEvent)
	{
		UIButtonMessage.Trigger eTrigger;
		// An event name that is not a Trigger value clears the pending trigger, and the following
		// EditEventTrigger then does nothing.
		m_pEventTrigger = Enum.TryParse(strEvent, out eTrigger) ? LinkButtonMessage(go, eTrigger) : null;
	}

	public void EditEventTrigger(GameObject go, object data, object script, EventTriggerType eType, string strFunction)
	{
		// This applies only to the object passed to the last AddEventTrigger.
		if(m_pEventTrigger == null || m_pEventTrigger.gameObject != go) return;
		EditButtonLinkScript(go, script, m_pEventTrigger.trigger);
		EditButtonLinkFunction(go, strFunction, m_pEventTrigger.trigger);
		SetUIData(go, data, m_pEventTrigger.trigger);
	}

	// 칸을 다 채운 뒤 스크롤 뷰를 범위 안으로 되돌린다
	public void EH_btn_SetScroll(object data)
	{
		UIScrollView pScrollView = ((GameObject)data).GetComponentInParent<UIScrollView>();
		if(pScrollView != null) pScrollView.RestrictWithinBoundsForce();
	}

	// tr 칸만 선택 색(노랑)으로, 같은 목록의 다른 칸은 흰색으로
	public void ScrollSetSlotColor(Transform tr)
	{
		if(tr == null) return;
		foreach(List<GameObject> lstItem in m_dicScrollViewItem.Values)
		{
			// Only lists that contain tr are recolored, using a UIWidget on each cell's root.
			if(false == lstItem.Contains(tr.gameObject)) continue;
			for(int i = 0; i < lstItem.Count; ++i)
			{
				UIWidget pWidget = (lstItem[i] != null) ? lstItem[i].GetComponent<UIWidget>() : null;
				if(pWidget != null) pWidget.color = (lstItem[i] == tr.gameObject) ? Color.yellow : Color.white;
			}
		}
	}
	#endregion
}
