using UnityEngine;

/// <summary>
/// 외부 결제(K코인) 확인 팝업. 확인하면 결제 페이지를 열고, 결제 완료는 결제 쪽 응답으로만 처리된다.
/// </summary>
public class CChildKCoinUI : CChildUI {

	private stShopPrice m_sShopPrice;

	void Start()
	{
		// The popup prefab is created only once. A reused instance just gets this child id again.
		if (m_CUI.GetUI("popup_kcoin_Panel(Clone)") == null)
		{
			GameObject pObj = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_kcoin_Panel"));
			m_CUI.AddDynamicUI(pObj.transform, "Anchor");
			m_CUI.AddPopupUI(pObj.name, EChildID.k_coin);
		}
		else
		{
			m_CUI.SetPopupChildID("popup_kcoin_Panel(Clone)", EChildID.k_coin);
		}

		// OK calls EH_btn_KCoinBuy on this component. Cancel calls RemovePopupUI on m_CUI.
		m_CUI.EditButtonLinkScript("Btt_kcoin_ok", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_kcoin_ok", "EH_btn_KCoinBuy", UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript("Btt_kcoin_cancel", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_kcoin_cancel", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		Refresh();
	}

	public void SetShopPrice(stShopPrice sShopPrice)
	{
		m_sShopPrice = sShopPrice;
		Refresh();
	}

	private void Refresh()
	{
		// The price may arrive before or after Start, so the label is filled once both exist.
		if (m_CUI == null || m_sShopPrice == null) return;
		m_CUI.EditUILabelText("txt_kcoin_price", m_CUI.InsertComma(m_sShopPrice.iPriceKCoin.ToString()));
	}

	void EH_btn_KCoinBuy()
	{
		if (m_sShopPrice == null) return;
		// The page gets the item code and the user number. The popup closes right away without
		// waiting for the purchase.
		Application.OpenURL(m_CUI.SbString(CSingleton<CGlobalUI>.Instance.TDP_URL, "?item=", m_sShopPrice.strSkuCode, "&user=", CSingleton<CClient>.Instance.pUser.lUserSeq));
		m_CUI.RemovePopupUI();
	}
}
