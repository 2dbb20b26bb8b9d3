using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 모델, 이펙트 비쥬얼 관리. 만든 비쥬얼은 인덱스(1 부터)로 보관하고, 다 쓴 비쥬얼(SetUseVisual false)은
/// 꺼 두었다가 같은 경로를 다시 요청하면 재사용한다. 쉐이더, 파티클, 애니메이션, 부착 처리를 인덱스로 해 준다.
/// 전투에서는 CGameMain 의 매니저로, 로비에서는 CSingleton 으로 쓴다.
/// </summary>
public class CVisualManager : CManager
{
    private Dictionary<short, CVisual>      m_dicVisual         = new Dictionary<short, CVisual>();
    private short                           m_sVisualIndexCount = 0;

    public CVisualManager() : base(EManagerID.MI_VISUAL_MANAGER, 0f)
    {
    }

    public CVisualManager(EManagerID eManagerID, float fUpdateTime) : base(eManagerID, fUpdateTime)
    {
    }

    public override void OnDestroy()
    {
        foreach (CVisual pVisual in m_dicVisual.Values)
        {
            // The object may already be destroyed; pVisual.OnDestroy runs either way.
            if (pVisual.pGameObject != null)
                Object.Destroy(pVisual.pGameObject);
            pVisual.OnDestroy();
        }
        m_dicVisual.Clear();
    }

    public override void Init()
    {
    }

    public override IEnumerator LoadFromFile()
    {
        // Completion is reported to CGameMain after one frame, so that manager must exist.
        yield return null;

        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        pGameMain.AddManagerLoadComplete();
    }

    public override void Update()
    {
    }

    //------------------------------------------------------------------------------------------
    // 생성, 재사용
    //------------------------------------------------------------------------------------------

    /// <summary>
    /// 인덱스의 비쥬얼. 없거나 게임오브젝트가 이미 파괴되었으면 null.
    /// </summary>
    public CVisual GetVisual(short sVisualIndex)
    {
        CVisual pVisual;
        // Index 0 is the "no visual" value.
        if (sVisualIndex == 0 || m_dicVisual.TryGetValue(sVisualIndex, out pVisual) == false)
            return null;

        // A destroyed Unity object compares equal to null, so the stale entry is dropped here.
        // Since this mutates m_dicVisual, never call GetVisual while enumerating the dictionary.
        if (pVisual.pGameObject == null)
        {
            m_dicVisual.Remove(sVisualIndex);
            return null;
        }

        return pVisual;
    }

    /// <summary>
    /// 같은 경로로 만들어져 지금 쓰지 않는 비쥬얼. 없으면 null.
    /// </summary>
    public CVisual GetNotUseVisual(string strPath)
    {
        List<short> lstDead = null;
        CVisual pFind = null;

        // Dead keys are only collected during the loop and removed after it, because removing
        // while enumerating throws.
        foreach (KeyValuePair<short, CVisual> kv in m_dicVisual)
        {
            if (kv.Value.pGameObject == null)
            {
                if (lstDead == null) lstDead = new List<short>();
                lstDead.Add(kv.Key);
                continue;
            }

            // The first unused match wins. Dictionary order isn't guaranteed, so which one is
            // picked among several is unspecified. The path must match exactly.
            if (pFind == null && kv.Value.GetUse() == false && kv.Value.strPath == strPath)
                pFind = kv.Value;
        }

        if (lstDead != null)
        {
            for (int i = 0; i < lstDead.Count; ++i)
                m_dicVisual.Remove(lstDead[i]);
        }

        return pFind;
    }

    CVisual CreateVisual(string strPath, bool bUnit, bool bAfterEffect, Vector3 v3Position, Quaternion qRotation)
    {
        Object pPrefab = ResourceSwitcher.Load(strPath);
        if (pPrefab == null)
        {
            CDefine.DebugLog("CVisualManager : no prefab " + strPath);
            return null;
        }

        // The prefab must be a GameObject, or this cast throws.
        GameObject goVisual = (GameObject)Object.Instantiate(pPrefab, v3Position, qRotation);

        CVisual pVisual = new CVisual();
        pVisual.pGameObject = goVisual;
        // Pre-increment from 0 makes the first index 1, because 0 means "none" everywhere
        // (GetVisual, sParentVisualIndex). Indices only grow and are never reused. In C#'s default
        // unchecked context the short wraps past 32767 to negative values.
        pVisual.sVisualIndex = ++m_sVisualIndexCount;
        pVisual.Init(strPath, bUnit, bAfterEffect);

        // Visuals are registered only after a successful load. A failed load uses no index.
        m_dicVisual.Add(pVisual.sVisualIndex, pVisual);

        return pVisual;
    }

    /// <summary>
    /// 쓰지 않는 같은 비쥬얼이 있으면 꺼내 쓰고, 없으면 새로 만든다. 위치와 회전을 주면 그 자리에 놓는다.
    /// </summary>
    public CVisual AddNotUseVisual(string strPath, bool bUnit = false, Vector3 v3Position = default(Vector3), Quaternion qRotation = default(Quaternion), bool bAfterEffect = false)
    {
        if (string.IsNullOrEmpty(strPath))
            return null;

        // default(Quaternion) 는 (0,0,0,0) 이라 회전이 아니다.
        if (qRotation.x == 0f && qRotation.y == 0f && qRotation.z == 0f && qRotation.w == 0f)
            qRotation = Quaternion.identity;

        CVisual pVisual = GetNotUseVisual(strPath);
        if (pVisual == null)
            return CreateVisual(strPath, bUnit, bAfterEffect, v3Position, qRotation);

        pVisual.Init(strPath, bUnit, bAfterEffect);
        pVisual.pGameObject.SetActive(true);
        pVisual.pTransform.position = v3Position;
        pVisual.pTransform.rotation = qRotation;
        // Restores the scale, which SetScale may have changed during the last use. Position and
        // rotation are world space, even if the Transform still has a parent.
        pVisual.pTransform.localScale = pVisual.v3Scale;

        return pVisual;
    }

    /// <summary>
    /// 미리 만들어 goParent 아래에 꺼 둔다. 나중에 AddNotUseVisual 이 꺼내 쓴다.
    /// </summary>
    public CVisual PreLoadVisual(string strPath, GameObject goParent, bool bUnit = false, bool bAfterEffect = false)
    {
        CVisual pVisual = CreateVisual(strPath, bUnit, bAfterEffect, Vector3.zero, Quaternion.identity);
        if (pVisual == null)
            return null;

        if (goParent != null)
            pVisual.pTransform.parent = goParent.transform;

        // Putting it away right away sets fUseTime, so UpdateNotUseTimeRemoveVisual can remove it
        // fTime seconds after preload if it is never used.
        SetUseVisual(pVisual.sVisualIndex, false);

        return pVisual;
    }

    /// <summary>
    /// 쓰는지 여부. 끌 때는 붙어 있던 자식 비쥬얼도 같이 끄고 부모에서 떼어 낸다.
    /// </summary>
    public void SetUseVisual(short sVisualIndex, bool bUse)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null)
            return;

        pVisual.SetUse(bUse);
        pVisual.pGameObject.SetActive(bUse);

        if (bUse)
            return;

        // Unused time is counted from here by UpdateNotUseTimeRemoveVisual.
        pVisual.fUseTime = Time.time;
        pVisual.TrailRendererEnable(false);

        for (int i = 0; i < pVisual.lstChildVisualIndex.Count; ++i)
        {
            CVisual pChild = GetVisual(pVisual.lstChildVisualIndex[i]);
            // The parent-index check skips children that were later attached to another visual,
            // since AddChild leaves the old parent's list untouched. Setting the child's parent to
            // 0 before recursing makes its GetVisual(0) lookup return null, so the recursive call
            // doesn't remove from the list this loop is walking.
            if (pChild != null && pChild.sParentVisualIndex == sVisualIndex)
            {
                pChild.sParentVisualIndex = 0;
                SetUseVisual(pChild.sVisualIndex, false);
            }
        }
        // Only the index links are cleared. A Transform parent set by Attach or PreLoadVisual is
        // left as it is.
        pVisual.lstChildVisualIndex.Clear();

        CVisual pParent = GetVisual(pVisual.sParentVisualIndex);
        if (pParent != null)
            pParent.lstChildVisualIndex.Remove(sVisualIndex);
        pVisual.sParentVisualIndex = 0;
    }

    /// <summary>
    /// 모두 쓰지 않는 상태로 (화면이 바뀔 때 미리보기 모델 정리).
    /// </summary>
    public void OffSetUseVisual()
    {
        // Keys are copied because SetUseVisual calls GetVisual, which can remove entries for
        // destroyed objects; changing the dictionary while enumerating it would throw.
        List<short> lstIndex = new List<short>(m_dicVisual.Keys);
        for (int i = 0; i < lstIndex.Count; ++i)
        {
            CVisual pVisual = GetVisual(lstIndex[i]);
            if (pVisual != null && pVisual.GetUse())
                SetUseVisual(lstIndex[i], false);
        }
    }

    public void DestroyVisual(short sVisualIndex)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null)
            return;

        // Turning it off first releases its children (they are turned off, not destroyed) and
        // unlinks it from its parent before the entry goes away.
        SetUseVisual(sVisualIndex, false);
        m_dicVisual.Remove(sVisualIndex);
        // Object.Destroy takes effect at the end of the frame. The entry is removed now so the
        // index can't be looked up meanwhile.
        Object.Destroy(pVisual.pGameObject);
        pVisual.OnDestroy();
    }

    /// <summary>
    /// fTime 초 넘게 쓰지 않은 비쥬얼을 지운다.
    /// </summary>
    public void UpdateNotUseTimeRemoveVisual(float fTime)
    {
        List<short> lstRemove = new List<short>();
        foreach (KeyValuePair<short, CVisual> kv in m_dicVisual)
        {
            // Visuals in use are never removed here. Example: put away at fUseTime 10 with fTime
            // 30, it goes once Time.time passes 40. Entries whose object was already destroyed are
            // removed too.
            if (kv.Value.pGameObject == null || (kv.Value.GetUse() == false && kv.Value.fUseTime + fTime < Time.time))
                lstRemove.Add(kv.Key);
        }

        for (int i = 0; i < lstRemove.Count; ++i)
        {
            // The indexer can't miss, because the keys came from this dictionary and nothing was
            // removed in between.
            CVisual pVisual = m_dicVisual[lstRemove[i]];
            m_dicVisual.Remove(lstRemove[i]);
            if (pVisual.pGameObject != null)
                Object.Destroy(pVisual.pGameObject);
            pVisual.OnDestroy();
        }
    }

    //------------------------------------------------------------------------------------------
    // 부착
    //------------------------------------------------------------------------------------------
    public void AddChild(short sParentIndex, short sChildIndex)
    {
        CVisual pParent = GetVisual(sParentIndex);
        CVisual pChild = GetVisual(sChildIndex);
        if (pParent == null || pChild == null)
            return;

        // The child list holds no duplicates. The child is not removed from a previous parent's
        // list.
        if (pParent.lstChildVisualIndex.Contains(sChildIndex) == false)
            pParent.lstChildVisualIndex.Add(sChildIndex);
        pChild.sParentVisualIndex = sParentIndex;
    }

    /// <summary>
    /// 부모에 붙은 자식 중 strPath 로 만든, 쓰고 있는 비쥬얼의 인덱스. 없으면 0.
    /// </summary>
    public short GetChildIndex(short sParentIndex, string strPath)
    {
        CVisual pParent = GetVisual(sParentIndex);
        if (pParent == null)
            return 0;

        for (int i = 0; i < pParent.lstChildVisualIndex.Count; ++i)
        {
            CVisual pChild = GetVisual(pParent.lstChildVisualIndex[i]);
            if (pChild != null && pChild.GetUse() && pChild.strPath == strPath)
                return pChild.sVisualIndex;
        }

        return 0;
    }

    Transform GetBip(CVisual pVisual, string strBip)
    {
        Transform pBip;
        // Falls back to the model root when the name is empty, there are no sockets, the name is
        // missing, or the bone was destroyed.
        if (string.IsNullOrEmpty(strBip) == false && pVisual.dicBipSocket != null && pVisual.dicBipSocket.TryGetValue(strBip, out pBip) && pBip != null)
            return pBip;

        return pVisual.pTransform;
    }

    /// <summary>
    /// 자식 비쥬얼을 부모의 본(소켓)에 붙인다. 본 이름이 모델 이름이면 모델에 붙는다.
    /// </summary>
    public void Attach(short sParentIndex, short sChildIndex, string strBip)
    {
        CVisual pParent = GetVisual(sParentIndex);
        CVisual pChild = GetVisual(sChildIndex);
        if (pParent == null || pChild == null)
            return;

        // Local position and rotation are zeroed so the child sits exactly on the socket. Local
        // scale is kept.
        pChild.pTransform.parent = GetBip(pParent, strBip);
        pChild.pTransform.localPosition = Vector3.zero;
        pChild.pTransform.localRotation = Quaternion.identity;

        AddChild(sParentIndex, sChildIndex);
    }

    public Vector3 GetPositionBip(short sVisualIndex, string strBip)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null)
            return Vector3.zero;

        // A missing visual gives Vector3.zero, which can't be told apart from the origin.
        return GetBip(pVisual, strBip).position;
    }

    //------------------------------------------------------------------------------------------
    // 트랜스폼
    //------------------------------------------------------------------------------------------
    public void SetPosition(short sVisualIndex, Vector3 v3Position)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual != null)
            pVisual.pTransform.position = v3Position;
    }

    public void SetLocalPosition(short sVisualIndex, Vector3 v3Position)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual != null)
            pVisual.pTransform.localPosition = v3Position;
    }

    public void ResetRotation(short sVisualIndex)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual != null)
            pVisual.pTransform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// 지금 회전에 더한다. 바꾸려면 ResetRotation 뒤에 부른다.
    /// </summary>
    public void SetRotation(short sVisualIndex, Vector3 v3Rotation)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual != null)
            pVisual.pTransform.Rotate(v3Rotation);
    }

    public void SetRotation(short sVisualIndex, Quaternion qRotation)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual != null)
            pVisual.pTransform.rotation = pVisual.pTransform.rotation * qRotation;
    }

    public void SetLocalRotation(short sVisualIndex, Vector3 v3Rotation)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual != null)
            pVisual.pTransform.localRotation = Quaternion.Euler(v3Rotation);
    }

    public void SetScale(short sVisualIndex, float fScale)
    {
        SetScale(sVisualIndex, Vector3.one * fScale);
    }

    public void SetScale(short sVisualIndex, Vector3 v3Scale)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual != null)
            pVisual.pTransform.localScale = v3Scale;
    }

    //------------------------------------------------------------------------------------------
    // 렌더러
    //------------------------------------------------------------------------------------------

    /// <summary>
    /// 모든 렌더러를 켜고 끈다. bChild 면 붙어 있는 자식 비쥬얼도 같이.
    /// </summary>
    public void RendererEnable(short sVisualIndex, bool bEnable, bool bChild = false)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null)
            return;

        if (pVisual.lstRenderer != null)
        {
            for (int i = 0; i < pVisual.lstRenderer.Count; ++i)
            {
                if (pVisual.lstRenderer[i] != null)
                    pVisual.lstRenderer[i].enabled = bEnable;
            }
        }

        if (bChild == false)
            return;

        // Children are called with bChild true, so the whole attached subtree follows.
        for (int i = 0; i < pVisual.lstChildVisualIndex.Count; ++i)
            RendererEnable(pVisual.lstChildVisualIndex[i], bEnable, true);
    }

    /// <summary>
    /// strName 오브젝트(무기, 화살 등) 아래의 렌더러만 켜고 끈다.
    /// </summary>
    public void RendererEnable(short sVisualIndex, string strName, bool bEnable)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null || pVisual.dicBipSocket == null)
            return;

        Transform pPart;
        if (pVisual.dicBipSocket.TryGetValue(strName, out pPart) == false || pPart == null)
            return;

        // Inactive children are included.
        Renderer[] arrRenderer = pPart.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < arrRenderer.Length; ++i)
            arrRenderer[i].enabled = bEnable;
    }

    public void TrailRendererEnable(short sVisualIndex, bool bEnable)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual != null)
            pVisual.TrailRendererEnable(bEnable);
    }

    //------------------------------------------------------------------------------------------
    // 쉐이더
    //------------------------------------------------------------------------------------------
    public string GetShaderName(short sVisualIndex)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null || pVisual.lstRenderer == null)
            return string.Empty;

        for (int i = 0; i < pVisual.lstRenderer.Count; ++i)
        {
            Renderer pRenderer = pVisual.lstRenderer[i];
            // Renderer.material gives this renderer its own material copy, so changes don't reach
            // other objects sharing the asset. The same holds for .materials below.
            if (pRenderer != null && pRenderer.material != null && pRenderer.material.shader != null)
                return pRenderer.material.shader.name;
        }

        return string.Empty;
    }

    /// <summary>
    /// 첫 재질의 색. strShader 를 주면 그 쉐이더 재질만, strMaterial 을 주면 그 이름 재질만 본다. 없으면 흰색.
    /// </summary>
    public Color GetShaderColor(short sVisualIndex, string strProperty, string strShader = "", string strMaterial = "")
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null || pVisual.lstRenderer == null)
            return Color.white;

        for (int i = 0; i < pVisual.lstRenderer.Count; ++i)
        {
            if (pVisual.lstRenderer[i] == null)
                continue;

            Material[] arrMaterial = pVisual.lstRenderer[i].materials;
            for (int j = 0; j < arrMaterial.Length; ++j)
            {
                Material pMaterial = arrMaterial[j];
                // The shader and material-name filters both apply when given. The first material
                // that has the property wins.
                if (string.IsNullOrEmpty(strShader) == false && pMaterial.shader.name != strShader)
                    continue;
                if (string.IsNullOrEmpty(strMaterial) == false && pMaterial.name != strMaterial)
                    continue;
                if (pMaterial.HasProperty(strProperty))
                    return pMaterial.GetColor(strProperty);
            }
        }

        return Color.white;
    }

    /// <summary>
    /// 모든 재질을 strShader 로 바꾸고 주어진 속성들을 넣는다. 속성 이름이 비어 있으면 넘어간다.
    /// </summary>
    public void ChangeShaderColor(short sVisualIndex, string strShader, string strProperty1, Color color1,
                                  string strProperty2 = "", Color color2 = default(Color), string strProperty3 = "", float fValue3 = 0f)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null || pVisual.lstRenderer == null)
            return;

        // An empty or unknown shader name leaves shaders unchanged, and only the properties are
        // set.
        Shader pShader = string.IsNullOrEmpty(strShader) ? null : Shader.Find(strShader);

        for (int i = 0; i < pVisual.lstRenderer.Count; ++i)
        {
            if (pVisual.lstRenderer[i] == null)
                continue;

            Material[] arrMaterial = pVisual.lstRenderer[i].materials;
            for (int j = 0; j < arrMaterial.Length; ++j)
            {
                Material pMaterial = arrMaterial[j];
                if (pShader != null && pMaterial.shader != pShader)
                    pMaterial.shader = pShader;

                if (string.IsNullOrEmpty(strProperty1) == false)
                    pMaterial.SetColor(strProperty1, color1);
                // If strProperty2 is given without color2, the default color (0, 0, 0, 0) is
                // written.
                if (string.IsNullOrEmpty(strProperty2) == false)
                    pMaterial.SetColor(strProperty2, color2);
                if (string.IsNullOrEmpty(strProperty3) == false)
                    pMaterial.SetFloat(strProperty3, fValue3);
            }
        }
    }

    /// <summary>
    /// 처음 쉐이더와 색(카드 색이 있으면 그 색)으로 되돌린다.
    /// </summary>
    public void RestoreShader(short sVisualIndex)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null || pVisual.lstRenderer == null || pVisual.dicShader == null)
            return;

        for (int i = 0; i < pVisual.lstRenderer.Count; ++i)
        {
            if (pVisual.lstRenderer[i] == null)
                continue;

            Material[] arrMaterial = pVisual.lstRenderer[i].materials;
            for (int j = 0; j < arrMaterial.Length; ++j)
            {
                CVisual.stShader sShader;
                // Only materials recorded in dicShader are restored; others keep their changes.
                if (pVisual.dicShader.TryGetValue(arrMaterial[j].name, out sShader) == false)
                    continue;

                Shader pShader = Shader.Find(sShader.strName);
                if (pShader != null && arrMaterial[j].shader != pShader)
                    arrMaterial[j].shader = pShader;
                if (arrMaterial[j].HasProperty("_Color"))
                    arrMaterial[j].SetColor("_Color", sShader.color);
            }
        }

        // Only the stored value is reset, to match the restored colors.
        pVisual.fShaderAlpha = 1f;
    }

    /// <summary>
    /// 카드 색을 재질 색에 곱하고, 그 색을 되돌릴 기본 색으로 남긴다.
    /// </summary>
    public void SetShaderCardColor(short sVisualIndex, stCardInfo.e_Color eColor)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null || pVisual.lstRenderer == null || pVisual.dicOriginShader == null)
            return;

        pVisual.eCardColor = eColor;

        // Any other enum value stays white, which leaves the origin color unchanged.
        Color colorCard = Color.white;
        switch (eColor)
        {
            case stCardInfo.e_Color.gray:   colorCard = Color.gray; break;
            case stCardInfo.e_Color.black:  colorCard = new Color(0.2f, 0.2f, 0.2f, 1f); break;
        }

        for (int i = 0; i < pVisual.lstRenderer.Count; ++i)
        {
            if (pVisual.lstRenderer[i] == null)
                continue;

            Material[] arrMaterial = pVisual.lstRenderer[i].materials;
            for (int j = 0; j < arrMaterial.Length; ++j)
            {
                CVisual.stShader sOrigin;
                if (pVisual.dicOriginShader.TryGetValue(arrMaterial[j].name, out sOrigin) == false)
                    continue;

                // The tint is always taken from the origin color, never the current one, so
                // repeated calls don't compound. Example: origin (0.8, 0.6, 0.4) with gray (0.5)
                // gives (0.4, 0.3, 0.2); with black (0.2) it gives (0.16, 0.12, 0.08).
                Color color = sOrigin.color * colorCard;
                // Alpha is kept from the origin so the card color never changes transparency.
                color.a = sOrigin.color.a;
                // dicShader must already hold every material name found in dicOriginShader, or
                // this indexer throws KeyNotFoundException. Storing the tinted color here is what
                // makes RestoreShader bring back the card color, not the plain original.
                pVisual.dicShader[arrMaterial[j].name] = new CVisual.stShader(pVisual.dicShader[arrMaterial[j].name].strName, color);

                if (arrMaterial[j].HasProperty("_Color"))
                    arrMaterial[j].SetColor("_Color", color);
            }
        }
    }

    /// <summary>
    /// 모델 재질의 strProperty 색 알파만 바꾼다 (나타나기, 사라지기).
    /// </summary>
    public void SetSkinnedMeshTextureAlpha(short sVisualIndex, string strProperty, float fAlpha)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null)
            return;

        // Stored even without renderers, so GetSkinnedMeshTextureAlpha reports it.
        pVisual.fShaderAlpha = fAlpha;

        if (pVisual.lstRenderer == null)
            return;

        for (int i = 0; i < pVisual.lstRenderer.Count; ++i)
        {
            if (pVisual.lstRenderer[i] == null)
                continue;

            Material[] arrMaterial = pVisual.lstRenderer[i].materials;
            for (int j = 0; j < arrMaterial.Length; ++j)
            {
                if (arrMaterial[j].HasProperty(strProperty) == false)
                    continue;

                Color color = arrMaterial[j].GetColor(strProperty);
                // Only alpha changes; RGB is kept.
                color.a = fAlpha;
                arrMaterial[j].SetColor(strProperty, color);
            }
        }
    }

    public float GetSkinnedMeshTextureAlpha(short sVisualIndex)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null)
            return 1f;

        return pVisual.fShaderAlpha;
    }

    /// <summary>
    /// 카드 데이타의 부위 텍스쳐를 입힌다. 원래 텍스쳐는 처음 한번만 기억해 RestoreMonsterPartTexture 로 되돌린다.
    /// </summary>
    public void SetMonsterPartTexture(short sVisualIndex, Dictionary<string, List<string>> dicTexturePart)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null || pVisual.lstRenderer == null || dicTexturePart == null)
            return;

        if (pVisual.dicTexturePart == null)
            pVisual.dicTexturePart = new Dictionary<string, List<Texture>>();

        for (int i = 0; i < pVisual.lstRenderer.Count; ++i)
        {
            Renderer pRenderer = pVisual.lstRenderer[i];
            // Texture lists are matched by the renderer's GameObject name, and by material slot up
            // to the shorter of the two lists.
            if (pRenderer == null || dicTexturePart.ContainsKey(pRenderer.name) == false)
                continue;

            List<string> lstTexture = dicTexturePart[pRenderer.name];
            Material[] arrMaterial = pRenderer.materials;
            for (int j = 0; j < arrMaterial.Length && j < lstTexture.Count; ++j)
            {
                if (string.IsNullOrEmpty(lstTexture[j]))
                    continue;

                Texture2D pTexture = (Texture2D)ResourceSwitcher.Load(lstTexture[j], typeof(Texture2D));
                if (pTexture == null)
                    continue;

                if (pVisual.dicTexturePart.ContainsKey(pRenderer.name) == false)
                    pVisual.dicTexturePart.Add(pRenderer.name, new List<Texture>());
                // The original is saved only while the list doesn't reach slot j yet. A second
                // call therefore keeps the first-remembered texture instead of one that was
                // already replaced.
                if (pVisual.dicTexturePart[pRenderer.name].Count <= j)
                    pVisual.dicTexturePart[pRenderer.name].Add(arrMaterial[j].GetTexture("_MainTex"));

                arrMaterial[j].SetTexture("_MainTex", pTexture);
            }
        }
    }

    public void RestoreMonsterPartTexture(short sVisualIndex)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null || pVisual.lstRenderer == null || pVisual.dicTexturePart == null)
            return;

        for (int i = 0; i < pVisual.lstRenderer.Count; ++i)
        {
            Renderer pRenderer = pVisual.lstRenderer[i];
            if (pRenderer == null || pVisual.dicTexturePart.ContainsKey(pRenderer.name) == false)
                continue;

            List<Texture> lstTexture = pVisual.dicTexturePart[pRenderer.name];
            Material[] arrMaterial = pRenderer.materials;
            for (int j = 0; j < arrMaterial.Length && j < lstTexture.Count; ++j)
            {
                // A slot that had no _MainTex originally is left with the part texture.
                if (lstTexture[j] != null)
                    arrMaterial[j].SetTexture("_MainTex", lstTexture[j]);
            }
        }

        // Cleared so the next SetMonsterPartTexture records originals afresh.
        pVisual.dicTexturePart.Clear();
    }

    //------------------------------------------------------------------------------------------
    // 파티클
    //------------------------------------------------------------------------------------------
    public void SetParticleEnable(short sVisualIndex, bool bEnable)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null || pVisual.lstParticleSystem == null)
            return;

        for (int i = 0; i < pVisual.lstParticleSystem.Count; ++i)
        {
            ParticleSystem pParticle = pVisual.lstParticleSystem[i];
            if (pParticle == null)
                continue;
            if (bEnable)
                pParticle.Play();
            else
                pParticle.Stop();
        }
    }

    /// <summary>
    /// 처음 크기에 곱한다. 0 은 처음 크기.
    /// </summary>
    public void SetParticleScale(short sVisualIndex, float fScale)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null || pVisual.lstParticleSystem == null)
            return;

        // A scale of 0 means 1; negative values aren't checked.
        if (fScale == 0f)
            fScale = 1f;

        for (int i = 0; i < pVisual.lstParticleSystem.Count; ++i)
        {
            ParticleSystem pParticle = pVisual.lstParticleSystem[i];
            // The saved start size is multiplied, not the current one, so repeated calls don't
            // compound. Example: saved 2 with fScale 1.5 gives 3.
            if (pParticle != null && pVisual.dicSaveParticleSystem.ContainsKey(pParticle.name))
                pParticle.startSize = pVisual.dicSaveParticleSystem[pParticle.name].fStartSize * fScale;
        }
    }

    public void SetParticleColor(short sVisualIndex, Color color)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null || pVisual.lstParticleSystem == null)
            return;

        for (int i = 0; i < pVisual.lstParticleSystem.Count; ++i)
        {
            if (pVisual.lstParticleSystem[i] != null)
                pVisual.lstParticleSystem[i].startColor = color;
        }
    }

    /// <summary>
    /// 낮은 그래픽 옵션 : 방출량을 처음의 절반으로.
    /// </summary>
    public void SetLowGraphicParticle(short sVisualIndex)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null || pVisual.lstParticleSystem == null)
            return;

        for (int i = 0; i < pVisual.lstParticleSystem.Count; ++i)
        {
            ParticleSystem pParticle = pVisual.lstParticleSystem[i];
            if (pParticle != null && pVisual.dicSaveParticleSystem.ContainsKey(pParticle.name))
                pParticle.emissionRate = pVisual.dicSaveParticleSystem[pParticle.name].fEmissionRate * 0.5f;
        }
    }

    /// <summary>
    /// 파티클이 끝나는 데 걸리는 가장 긴 시간 (지연 + 재생 시간). 파티클이 없으면 0.
    /// </summary>
    public float GetParticleDurationTime(short sVisualIndex)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null || pVisual.lstParticleSystem == null)
            return 0f;

        float fDuration = 0f;
        for (int i = 0; i < pVisual.lstParticleSystem.Count; ++i)
        {
            ParticleSystem pParticle = pVisual.lstParticleSystem[i];
            if (pParticle != null)
                fDuration = Mathf.Max(fDuration, pParticle.startDelay + pParticle.duration);
        }

        return fDuration;
    }

    //------------------------------------------------------------------------------------------
    // 레거시 애니메이션
    //------------------------------------------------------------------------------------------
    public void AnimationPlay(short sVisualIndex, string strAnimation)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null || pVisual.pAnimation == null)
            return;

        pVisual.pAnimation.Play(strAnimation);
        // Only Play updates strLastAnimation; PlayQueued doesn't.
        pVisual.strLastAnimation = strAnimation;
        if (pVisual.lstAnimation != null)
            pVisual.lstAnimation.Add(strAnimation);
    }

    public void AnimationPlayQueued(short sVisualIndex, string strAnimation)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null || pVisual.pAnimation == null)
            return;

        pVisual.pAnimation.PlayQueued(strAnimation);
        if (pVisual.lstAnimation != null)
            pVisual.lstAnimation.Add(strAnimation);
    }

    public void AnimationStop(short sVisualIndex, string strAnimation)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null || pVisual.pAnimation == null)
            return;

        pVisual.pAnimation.Stop(strAnimation);
        // List.Remove drops only the first matching entry, and Play doesn't clear the list, so
        // repeated names can pile up.
        if (pVisual.lstAnimation != null)
            pVisual.lstAnimation.Remove(strAnimation);
    }

    public void AnimationSpeed(short sVisualIndex, string strAnimation, float fSpeed)
    {
        CVisual pVisual = GetVisual(sVisualIndex);
        if (pVisual == null || pVisual.pAnimation == null)
            return;

        // Unknown clip names give null.
        AnimationState pState = pVisual.pAnimation[strAnimation];
        if (pState != null)
            pState.speed = fSpeed;
    }
}
