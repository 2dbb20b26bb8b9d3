using UnityEngine;

/// <summary>
/// Spawns a drop item under the model root: its model and shadow, a CDropItem filled from the drop
/// table entry, flying out away from v3MovePosition, registered with the item manager. With a
/// monster index, v3localPosition is an offset from that unit.
/// </summary>
public class CTriggerCreateDropItem : CTrigger
{
	int			m_iMonsterIndex;
	Vector3		m_v3LocalPosition;
	Vector3		m_v3MovePosition;
	stDropItem	m_sDropItem;
	int			m_iGold;
	GameObject	m_goModelPlayer;

	/// <summary>
	/// No unit index goes to the base. m_iMonsterIndex is used only to offset the spawn position.
	/// </summary>
	public CTriggerCreateDropItem(float fStartTime, float fDurationTime, int iMonsterIndex, Vector3 v3LocalPosition, Vector3 v3MovePosition, stDropItem sDropItem, int iGold, GameObject goModelPlayer) : base(fStartTime, fDurationTime)
	{
		m_iMonsterIndex = iMonsterIndex;
		m_v3LocalPosition = v3LocalPosition;
		m_v3MovePosition = v3MovePosition;
		m_sDropItem = sDropItem;
		m_iGold = iGold;
		m_goModelPlayer = goModelPlayer;
	}

	public override void Start()
	{
		// Without a model name nothing spawns and the item manager gets nothing.
		if (m_sDropItem == null || string.IsNullOrEmpty(m_sDropItem.strModel))
			return;

		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		// Index 0 means no monster, so the position is used as given. Example: offset (0,1,0) on a
		// monster at (5,0,3) gives (5,1,3).
		if (m_iMonsterIndex != 0)
		{
			CUnit pUnit = pUnitManager.GetUnit(m_iMonsterIndex);
			if (pUnit != null && pUnit.pVisual != null)
				m_v3LocalPosition += pUnit.pVisual.pTransform.localPosition;
		}

		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		CVisual pVisual = pVisualManager.AddNotUseVisual(m_sDropItem.strModel, false, m_v3LocalPosition, Quaternion.identity, false);
		if (pVisual == null)
			return;

		if (m_goModelPlayer != null)
			pVisual.pTransform.parent = m_goModelPlayer.transform;
		// Set again after parenting, because assigning a Unity parent keeps the world position and
		// would shift the local one.
		pVisual.pTransform.localPosition = m_v3LocalPosition;
		// A model size of 0 keeps the prefab scale.
		if (m_sDropItem.fModelSize != 0f)
			pVisual.pTransform.localScale = Vector3.one * m_sDropItem.fModelSize;

		CDropItem pDropItem = pVisual.pGameObject.GetComponent<CDropItem>();
		if (pDropItem == null)
			pDropItem = pVisual.pGameObject.AddComponent<CDropItem>();

		CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		pDropItem.pVisual = pVisual;
		// A shadow size of 0 falls back to 1.
		pDropItem.pObjectShadowVisual = pUIManager.CreateAttachShadow(null, null, "Prefabs/FX/FX_blackshadow", m_sDropItem.fShadowSize == 0f ? 1f : m_sDropItem.fShadowSize);

		pDropItem.Reset();
		pDropItem.eItemType = m_sDropItem.eType;
		pDropItem.iItemIndex = m_sDropItem.iItemIndex;
		pDropItem.fFeverTime = m_sDropItem.fFeverTime;
		pDropItem.fRecoverTime = m_sDropItem.fRecoverTime;
		// Recover HP is truncated, so 12.7 becomes 12.
		pDropItem.iRecoverHp = (int)m_sDropItem.fRecoverHp;
		pDropItem.iDropGold = m_iGold;
		pDropItem.v3MovePosition = m_v3MovePosition;
		pDropItem.bActive = true;
		pDropItem.SetTargetRay();

		CItemManager pItemManager = (CItemManager)Manager(CManager.EManagerID.MI_ITEM_MANAGER);
		pItemManager.AddDropItem(pDropItem);
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
	}
}
