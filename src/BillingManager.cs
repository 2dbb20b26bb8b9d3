/*
 * Runs in-app purchases for several store back ends from one persistent MonoBehaviour. Request
 * methods (Purchase, CheckPurchase, requestPayment, GetPurchase) first record the pending product
 * code, transaction GUID and mode flags, and only then hand off to native code. The matching
 * callback later receives a delimited or JSON string, parses it and checks it against that stored
 * state. Accepted purchases are posted as a WWWForm to CDefine.ACCOUNT_URL through
 * CWebManager.Send. The server reply, or the callback itself on some paths, then calls
 * pUI.onPaymentCompleted or shows a popup. Nearly every path starts by hiding or showing the
 * shared empty popup, so each request is expected to end with exactly one of those closing
 * actions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using SimpleJSON;

/// <summary>
/// Singleton 패턴에 근접함
/// 스토어별 결제 요청, 결제 결과 검증, 서버 전송을 처리한다
/// </summary>
public class BillingManager : MonoBehaviour
{
	public bool bGoogleTestPay = false;

	/// <summary>
	/// True while restoring earlier purchases rather than buying. CheckPurchase and the Naver
	/// getPurchase branch set it to true, and Purchase resets it to false. When true, the "empty"
	/// reply is accepted as "nothing stored", and the Google callback skips its product-code and
	/// payload comparisons.
	/// </summary>
	bool m_bCheckPurchase = false;	// 구글 결제 재평가 체크 유무
	/// <summary>
	/// GUID of the request in progress, set by Purchase, CheckPurchase and GetPurchase. It is sent
	/// as the native payload, compared with developerPayload in PurchaseCallback_Google and posted
	/// in the culture form.
	/// </summary>
	Guid transaction_id;	// 거래 아이디

	/// <summary>
	/// Product code of the last Purchase call. PurchaseCallback_Google requires the returned
	/// productId to equal it, and cultureCheck posts it as inappCode.
	/// </summary>
	private string m_strCode = string.Empty; // 일반 결제 요청 결제 코드

	// 앱스토어 결제에서 체크 해야될 부분
	int m_iNoneConsumeCheckPurchaseID = 0;	// 영구 아이템 결제가 실패했을때 요청을 하였던 아이템 아이디
	string m_strNoneConsumeCheckPurchaseCode = string.Empty;	// 영구 아이템 결제가 실패했을때 요청을 하였던 결제 코드
	/// <summary>
	/// SKU codes already sent to getProductDetails by InitializeCallback_Naver. A code is added
	/// once and never removed, so later calls request only codes not yet sent.
	/// </summary>
	List<string> m_lstproductCodeList = new List<string>();		// 현재 판매중인 상품 결제 코드 리스트
	/// <summary>
	/// Selects what PurchaseCallback_iOS does with a reply. When false, the raw result string is
	/// only stored through AddiOSPurchaseInfo. When true, the parsed fields are posted to the
	/// server and ResponseBillingIOS handles the answer.
	/// </summary>
	bool m_bUserProcessiOS = false;	// 영수증 검증을 직접 처리하느냐

	// 네이버 결제 변수
	int m_iRequestPaymentNaverIndex = 0;
	string m_strRequestPaymentNaverGUID = string.Empty;
	/// <summary>
	/// Decides which branch InitializeCallback_Naver runs: payment buys
	/// m_iRequestPaymentNaverIndex, and getPurchase lists and consumes existing purchases.
	/// requestPayment and GetPurchase set it before they call initialize.
	/// </summary>
	enum e_NaverInitalizeType { payment, getPurchase }
	e_NaverInitalizeType m_eNaverInitalizeType = e_NaverInitalizeType.payment;
	/// <summary>
	/// Retry allowance shown to the user on each ERA005 error. onError_Naver lowers it by one but
	/// never below zero, so starting from 5 the first ERA005 popup reports 4.
	/// </summary>
	int m_iNaverERA005Count = 5;
	/// <summary>
	/// Maps store error codes to switch cases in onError_Naver. It is static and built on first
	/// use, so it is shared by every instance and filled only once.
	/// </summary>
	static Dictionary<string, int> errorPopupMessageDic;

	static	BillingManager _instance = null;
	public static BillingManager Instance {
		get {
			// Lazy lookup: an existing component in the loaded scenes is reused first, and a new
			// GameObject is created only when none is found. Afterwards the cached reference is
			// returned directly.
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(BillingManager)) as BillingManager;
				if (_instance == null)
				{
					_instance = new GameObject("BillingManager").AddComponent<BillingManager>();
				}
			}

			return _instance;
		}
	}


	/// <summary>
	/// Lets other code tell whether the current store reply belongs to a restore check or to a
	/// normal purchase.
	/// </summary>
	public bool GetCheckPurChase()
	{
		return m_bCheckPurchase;
	}

	// Use this for initialization
	void Awake ()
	{
		// Keeps this object alive across scene loads, so that callbacks arriving after a scene
		// change still find the stored purchase state.
		DontDestroyOnLoad(this);
	}
	
	void Destroy ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	#region Android
	/// <summary>
	/// 앱스토어 연결 상태 체크
	/// </summary>
	public void Initialize()
	{
		// 애드몹 최초 초기화
		CSingletonMono<AdMobManager>.newInstance.Init();

		// The language control supplies pUI, the UI object passed to SetReceiveDeviceCheck once
		// the native billing setup has been started.
		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);

		// 스토어로 판매 정보를 보낼 때 
		string strproductCodeList = string.Empty;
		string strsubscriptionIdList = string.Empty;
		
		// SKU codes from dicShopCash are collected first, then those from dicSpecialPrice, each
		// followed by '|'. Entries with an empty SKU are skipped.
		CShopControl shopCon = (CShopControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_SHOP_CONTROL);
		foreach (int iIndex in shopCon.dicShopCash.Keys)
		{
			stShopPrice stShopPrice = shopCon.dicShopCash[iIndex];
			if (!string.IsNullOrEmpty(stShopPrice.strSkuCode))
			{				
				strproductCodeList += stShopPrice.strSkuCode + "|";
			}
		}
		foreach (int iIndex in shopCon.dicSpecialPrice.Keys)
		{
			stShopPrice stShopPrice = shopCon.dicSpecialPrice[iIndex];
			if (!string.IsNullOrEmpty(stShopPrice.strSkuCode))
			{				
				strproductCodeList += stShopPrice.strSkuCode + "|";
			}
		}
		// Drops the trailing separator. For example, codes a and b first build "a|b|", which
		// becomes "a|b". With no codes the string stays empty and Remove is not called.
		if (strproductCodeList.Length != 0)
		{
			strproductCodeList = strproductCodeList.Remove(strproductCodeList.Length-1, 1);
		}

		if (strsubscriptionIdList.Length != 0)
		{
			strsubscriptionIdList = strsubscriptionIdList.Remove(strsubscriptionIdList.Length-1, 1);
		}

		// 커스텀 빌링 초기화
		AndroidManager.Instance.activity.Call("InitBilling", CDefine.RSA_KEY, strproductCodeList, strsubscriptionIdList);
		// Google 전용 영수증 검증
		CSingleton<GoogleSignatureVerify>.Instance.Init(CDefine.RSA_KEY);

		//SetReceive
		CSingleton<CState>.Instance.SetReceiveDeviceCheck(CState.e_deviceCheck.initPaymentSystem, true, LangCon.pUI);
	}

	/// <summary>
	/// 앱을 나갈 때 호출하는 함수
	/// </summary>
	public void Exit()
	{
	}

	/// <summary>
	/// 앱스토어 연결 결과 받는 함수
	/// </summary>
	/// <param name="result_string">Result_string.</param>
	private void InitializeCallback(string result_string)
	{
		// An empty reply returns at once, so initPaymentSystem is not reported from this callback.
		if (string.IsNullOrEmpty(result_string))
		{
			return;
		}
		// Removes the last character before splitting. With a trailing '|', this keeps Split from
		// producing an empty final entry.
		result_string = result_string.Remove(result_string.Length-1, 1);

		// 구분자 |
		string[] results = result_string.Split('|');
		if(results == null)
		{
			return;
		}
		if (results.Length < 1)
		{
			return;
		}

		string  key = string.Empty;
		string skuName = string.Empty;

		// JSonData Parsing
		CShopControl shopCon = (CShopControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_SHOP_CONTROL);
		// Each '|' separated entry is one product as a JSON object. Its fields are copied into a
		// new stShopPrice and applied to the shop by SKU code.
		for(int i = 0; i < results.Length; i++) 
		{
			// Any parse error or bad title aborts the whole loop with return. Products after the
			// failing entry keep their old prices, and initPaymentSystem is not reported.
			try
			{
				// string => LitJson
				JsonData jsonData = JsonMapper.ToObject(results[i]);

				stShopPrice stShopPrice = new stShopPrice();

				key = "productId";
				if( jsonData[key] != null )
				{
					stShopPrice.strSkuCode = jsonData[key].ToString();
				}
				// The title is cut just before the first '('. For example, "Gem Pack (Game)" has
				// '(' at index 9, which keeps the first 8 characters, "Gem Pack". A title without
				// '(' makes IndexOf return -1, so Substring(0, -2) throws and the catch ends the
				// loop.
				key = "title";
				if( jsonData[key] != null )
				{
					skuName = jsonData[key].ToString();
				}
				// title의 게임이름 짤라내기 ( ..(게임이름)짤라내기)
				skuName = skuName.Substring(0, skuName.IndexOf('(')-1);
				stShopPrice.strName = skuName;
				key = "price";
				if( jsonData[key] != null )
				{
					stShopPrice.strPriceMoney = jsonData[key].ToString();
				}
				key = "description";
				if( jsonData[key] != null )
				{
					stShopPrice.strCaption = jsonData[key].ToString();
				}
				key = "price_currency_code";
				if( jsonData[key] != null )
				{
					stShopPrice.strPriceCode = jsonData[key].ToString();
				}

				// ChangeShopPrice is keyed by the SKU code, so a product the shop does not list is
				// matched by nothing shown here.
				shopCon.ChangeShopPrice(stShopPrice, stShopPrice.strSkuCode);
			}
			catch( Exception ex )
			{
				// LitJson Parsing Error ex.Message
				CDefine.DebugLog( ex.Message );
				return;
			}
		}

		// Reached only when every entry parsed, and it reports the payment system as ready.
		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);

		//SetReceive
		CSingleton<CState>.Instance.SetReceiveDeviceCheck(CState.e_deviceCheck.initPaymentSystem, true, LangCon.pUI);
	}

	/// <summary>
	/// 컬처 복귀시 처리
	/// </summary>
	/// <param name="result_string">Result_string.</param>
	private void PurchaseCallback_Culture(string result_string)
	{
		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
		// The loading popup is hidden first, so every later exit replaces it with an OK popup or
		// starts the next step.
		LangCon.pUI.EH_btn_popup_empty ();

		if (string.IsNullOrEmpty(result_string))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		// The "empty" reply means nothing stored only during a restore check. In a normal purchase
		// it falls through to the JSON parsing below and usually fails there.
		if ( m_bCheckPurchase )
		{
			if ( result_string == "empty" )
			{
				// 저장된 정보가 없음.
				CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10007029), 0, "RemovePopupUI", LangCon.pUI);
				return;
			}
		}
		if ( result_string == "failed" )
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}

		// The reply is a JSON object whose data field holds a nested object with controlCode,
		// cashAmount and safeAmount.
		JSONNode jsonData = JSON.Parse(result_string);

		string retCode = string.Empty;
		string errorMessage = string.Empty;
		string data = string.Empty;
		string controlCode = string.Empty;
		string cashAmount = string.Empty;
		string safeAmount = string.Empty;

		string column = string.Empty;


		try
		{
			column = "retCode";
			if ( jsonData[column] != null )
				retCode = (string)jsonData[column];
			column = "errorMessage";
			if ( jsonData[column] != null )
				errorMessage = (string)jsonData[column];

			// The nested object is re-serialized with ToString and parsed again. When data is
			// missing, the empty string is parsed and the three amounts stay empty.
			column = "data";
			if ( jsonData[column] != null )
				data = jsonData[column].ToString();
			JSONNode jsonDataMessage = JSON.Parse(data);
			column = "controlCode";
			if ( jsonDataMessage[column] != null )
				controlCode = (string)jsonDataMessage[column];
			column = "cashAmount";
			if ( jsonDataMessage[column] != null )
				cashAmount = (string)jsonDataMessage[column];
			column = "safeAmount";
			if ( jsonDataMessage[column] != null )
				safeAmount = (string)jsonDataMessage[column];
		}
		catch( Exception ex )
		{
			CDefine.DebugLog( ex.Message );
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}

		// Only retCode "0000" continues to server-side confirmation. Any other code shows the
		// store's own errorMessage text to the user.
		if ( retCode == "0000" )
		{
			// 인증 요청
			StartCoroutine( cultureCheck(controlCode, cashAmount, safeAmount) );
		}
		else
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(errorMessage, 0, "RemovePopupUI", LangCon.pUI);
		}
	}

	/// <summary>
	/// 컬처 확인
	/// </summary>
	IEnumerator cultureCheck(string controlCode, string cashAmount, string safeAmount)
	{
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		// The loading popup stays up while the check request runs, and it is hidden after the
		// response is read.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);

		string strAddress = "https://store-m.cultureland.co.kr/inAppPayment/inAppChargeCheckForCP.do";
		// The mode is sent both in the query string here and as the type form field below.
		string strMode = "REAL";

		string retCode = string.Empty;
		string retMessage = string.Empty;
		
		// HTTP_GET
		using (WWW www = new WWW(strAddress + "?appCode=CULTURELAND_APP_CODE&controlCode=" + controlCode + "&type=" + strMode))
		{
			// Polls the request once per frame until it completes.
			while (!www.isDone)
			{
				yield return null;
			}

			// http 실패
			if (!string.IsNullOrEmpty(www.error))
			{
				// On an HTTP error the coroutine ends here. The loading popup is not hidden, no
				// form is posted and onPaymentCompleted is not called.
				yield break;
			}

			if( www == null || www.text == null || www.bytes.Length == 0 )
			{
				yield break;
			}

			JSONNode jsonData = JSON.Parse(www.text);
			
			string strColumn = string.Empty;
			// A parse failure is only logged. retCode and retMessage then stay empty, so the form
			// below is still posted and the final branch shows an empty message popup.
			try
			{
				strColumn = "retCode";
				if ( jsonData[strColumn] != null )
					retCode = (string)jsonData[strColumn];
				strColumn = "retMessage";
				if(jsonData[strColumn] != null)
					retMessage = (string)jsonData[strColumn];
			}
			catch( Exception ex )
			{
				// JSON Parser Error - 유저 처리 어길이가 없음
				CDefine.DebugLog( ex.Message );
			}
		}

		// 결재 팝업 숨기기
		pLangControl.pUI.EH_btn_popup_empty();

		// http Server Response - cash table

		//코인 충전
		WWWForm form = new WWWForm();
		// The result form is posted whatever retCode is, with a null callback, so the server's
		// reply is not read here.
		form.AddField("cmd", "billing_culture");
		form.AddField("retCode", retCode);
		form.AddField("retMessage", retMessage);
		form.AddField("controlCode", controlCode);
		form.AddField("cashAmount", cashAmount);
		form.AddField("safeAmount", safeAmount);
		form.AddField("appCode", "CULTURELAND_APP_CODE");
		form.AddField("type", "REAL");
		// transaction_id and m_strCode come from the last Purchase call, so that call must precede
		// this flow.
		form.AddField("transaction_id", transaction_id.ToString());
		form.AddField("inappCode", m_strCode);
		form.AddField("userid", CSingleton<CGlobalUI>.Instance.m_strDeviceID);
		form.AddField("usernick", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
		// 최종 결과 저장
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(
			CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, null, false, 20201)
			);

		// billing succeess
		if ( retCode == "0000")
		{
			pLangControl.pUI.onPaymentCompleted(controlCode, m_strCode, true);
		}
		else
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(retMessage, 0, "RemovePopupUI", pLangControl.pUI);
		}
	}

	/// <summary>
	/// 구글 복귀시 처리
	/// </summary>
	/// <param name="result_string">Result_string.</param>
	private void PurchaseCallback_Google(string result_string)
	{	
		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
		// Same opening as the culture callback: the popup is hidden, then empty, "empty" and
		// "failed" replies end in an OK popup.
		LangCon.pUI.EH_btn_popup_empty ();

		if (string.IsNullOrEmpty(result_string))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if ( m_bCheckPurchase )
		{
			if ( result_string == "empty" )
			{
				// 저장된 정보가 없음.
				CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10007029), 0, "RemovePopupUI", LangCon.pUI);
				return;
			}
		}
		if ( result_string == "failed" )
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}

		// Expected format is originalJson|signature. A reply without a second part throws on
		// results[1], which the catch turns into the generic failure popup.
		string[] results = result_string.Split('|');
		string originalJson = string.Empty;
		string signature = string.Empty;
		try
		{
			originalJson = results[0];
			signature = results[1];
		}
		catch( Exception ex )
		{
			CDefine.DebugLog( ex.Message );
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}

		string column = string.Empty;
		BillingResponse_Purchase billingResponse_Purchase = new BillingResponse_Purchase();

		// Java Callback Var
		billingResponse_Purchase.originalJson = originalJson;
		try
		{
			JSONNode jsonData = JSON.Parse( originalJson );
			// Each field is read only when its key exists. A missing field therefore stays null
			// and fails the required-field checks below instead of throwing.
			List<string> lstKeyValueValString = jsonData.Keys();

			// The anonymous delegate captures the shared variable column. Exists runs immediately,
			// so each test uses the key just assigned.
			column = "orderId";
			if( lstKeyValueValString.Exists(
				delegate(string value) { 
					return column == value;
				} 
			))
				billingResponse_Purchase.orderId = (string)jsonData[column];
			column = "packageName";
			if( lstKeyValueValString.Exists(
				delegate(string value) { 
					return column == value;
				} 
				))
				billingResponse_Purchase.packageName = (string)jsonData[column];
			column = "productId";
			if( lstKeyValueValString.Exists(
				delegate(string value) { 
					return column == value;
				} 
				))
				billingResponse_Purchase.productId = (string)jsonData[column];
			column = "purchaseTime";
			if( lstKeyValueValString.Exists(
				delegate(string value) { 
					return column == value;
				} 
				))
				billingResponse_Purchase.purchaseTime = (string)jsonData[column];
			column = "purchaseState";
			if( lstKeyValueValString.Exists(
				delegate(string value) { 
					return column == value;
				} 
				))
				billingResponse_Purchase.purchaseState = (string)jsonData[column];
			column = "developerPayload";
			if( lstKeyValueValString.Exists(
				delegate(string value) { 
					return column == value;
				} 
				))
				billingResponse_Purchase.developerPayload = (string)jsonData[column];
			column = "purchaseToken";
			if( lstKeyValueValString.Exists(
				delegate(string value) { 
					return column == value;
				} 
				))
				billingResponse_Purchase.purchaseToken = (string)jsonData[column];

		}
		catch( Exception ex )
		{
			CDefine.DebugLog( ex.Message );
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}

		// 검증 보안이 상당히 강화됨.
		billingResponse_Purchase.message = "success";
		if( string.IsNullOrEmpty( billingResponse_Purchase.packageName ) || 
		    billingResponse_Purchase.packageName != CDefine.APP_PACKAGE_NAME)
		{
			billingResponse_Purchase.message = "failed";
		}

		// 일반 결제, 긴급 결제 일때만 체크
		if( !m_bCheckPurchase )
		{
			if( string.IsNullOrEmpty( m_strCode ) || string.IsNullOrEmpty( billingResponse_Purchase.productId ) ||
			    m_strCode != billingResponse_Purchase.productId)
			{
				billingResponse_Purchase.message = "failed";
			}
			if( string.IsNullOrEmpty( transaction_id.ToString() ) || string.IsNullOrEmpty( billingResponse_Purchase.developerPayload ) ||
			    transaction_id.ToString() != billingResponse_Purchase.developerPayload)
			{
				billingResponse_Purchase.message = "failed";
			}
		}
		if( string.IsNullOrEmpty( billingResponse_Purchase.purchaseTime ) )
		{
			billingResponse_Purchase.message = "failed";
		}
		if( string.IsNullOrEmpty( billingResponse_Purchase.purchaseState ) )
		{
			billingResponse_Purchase.message = "failed";
		}
		if( string.IsNullOrEmpty( billingResponse_Purchase.purchaseToken ) )
		{
			billingResponse_Purchase.message = "failed";
		}

		// 서명 검증 (위변조 여부)
		if (!CSingleton<GoogleSignatureVerify>.Instance.Verify (originalJson, signature))
		{
			billingResponse_Purchase.message = "failed";
		}

		// Only fully verified purchases reach the server. The loading popup opened next stays up
		// until ResponseBillingGoogle hides it.
		if( billingResponse_Purchase.message == "success" )
		{
			// 코인 충전
			WWWForm form = new WWWForm();

			//서버에게 검증 요청 - http POST
			form.AddField("cmd", "billing_google");
			form.AddField("orderId", billingResponse_Purchase.orderId);
			form.AddField("productId", billingResponse_Purchase.productId);
			form.AddField("purchaseTime", billingResponse_Purchase.purchaseTime);
			form.AddField("originalJson", billingResponse_Purchase.originalJson);
			form.AddField("signature", signature);
			form.AddField("userid", CSingleton<CGlobalUI>.Instance.m_strDeviceID);
			form.AddField("usernick", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
			// 최종 결과 저장
			CSingletonMono<CWebManager>.newInstance.StartCoroutine(
				CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseBillingGoogle, false, 20201)
				);
			// 결제 함수
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, LangCon.pUI);
		}
		else
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
		}
	}

	/// <summary>
	/// 최종 결과 
	/// </summary>
	private void ResponseBillingGoogle(string data)
	{
		// Called by CWebManager with the server reply. It hides the loading popup opened by
		// PurchaseCallback_Google.
		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
		// 결재 팝업 숨기기
		LangCon.pUI.EH_btn_popup_empty ();

		// Both flags default to 0, so a reply with no rows falls into the failure popup.
		int iResultCode = 0;
		int iReceipt = 0;
		string strOrderID = string.Empty;
		string strProductID = string.Empty;

		// http Server Response - cash table
		JSONNode jsonData = JSON.Parse(data);
		// The reply is walked two levels deep, and each row overwrites the previous values. Only
		// the last row decides the outcome: with two rows, the second row's codes win. int.Parse
		// is unguarded, so a row without numeric iResultCode or bReceipt throws out of this
		// method.
		for (int i = 0; i < jsonData.Count; i++)
		{
			for (int j = 0; j < jsonData[i].Count; j++)
			{
				iResultCode = int.Parse((string)jsonData[i][j]["iResultCode"]);
				iReceipt = int.Parse((string)jsonData[i][j]["bReceipt"]);
				strOrderID = (string)jsonData[i][j]["strOrderId"];
				strProductID = (string)jsonData[i][j]["strProductId"];
			}
		}
		// billing succeess
		if ( iResultCode == 1 && iReceipt == 1)
		{
			// A missing order id is replaced by a new GUID, so onPaymentCompleted always receives
			// a non-empty id.
			if( string.IsNullOrEmpty(strOrderID))
			{
				strOrderID = Guid.NewGuid().ToString();
			}
			LangCon.pUI.onPaymentCompleted(strOrderID, strProductID, true);
		}
		else
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10010878), null, "RemovePopupUI", LangCon.pUI);
		}
	}

	/// <summary>
	/// 네이버 결제 완료 처리
	/// </summary>
	/// <param name="result">Result.</param>
	void completePayment_Naver(NIAPPurchase result)
	{
		// The flag starts true and is set to false by any failed check, so false here means
		// reject. Every check runs before the decision.
		bool bError = true;

		string paymentSeq = result.getPaymentSeq ();
		string purchaseToken = result.getPurchaseToken ();
		string purchaseType = result.getPurchaseType ();
		string environment = result.getEnvironment ();
		string packageName = result.getPackageName ();
		string appName = result.getAppName ();
		string productCode = result.getProductCode ();
		string paymentTime = result.getPaymentTime ();
		string nonce = result.getNonce ();
		string developerPayload = result.getDeveloperPayload ();
		string signature = result.getSignature ();

		if (string.IsNullOrEmpty (paymentSeq)) bError = false;
		if (string.IsNullOrEmpty (purchaseToken)) bError = false;
		if (string.IsNullOrEmpty (purchaseType)) bError = false;
		if (string.IsNullOrEmpty (environment)) bError = false;
		// Besides being non-empty, the package name must equal CDefine.APP_PACKAGE_NAME.
		if (string.IsNullOrEmpty (packageName) || packageName != CDefine.APP_PACKAGE_NAME) bError = false;
		if (string.IsNullOrEmpty (appName)) bError = false;
		if (string.IsNullOrEmpty (productCode)) bError = false;
		if (string.IsNullOrEmpty (paymentTime)) bError = false;
		if (string.IsNullOrEmpty (nonce)) bError = false;
		if (string.IsNullOrEmpty (developerPayload)) bError = false;
		if (string.IsNullOrEmpty (signature)) bError = false;
		if (!bError) {
			CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk (LangCon.GetText (10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}

		CLanguageControl LangCon2 = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
		// The loading popup is shown again while verification runs, after the payment popup was
		// hidden by the requestPayment callback.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty (string.Empty, LangCon2.pUI);

		string IAP_PUBLIC_KEY = "NAVER_IAP_PUBLIC_KEY";

		// Verification is handed to AndroidManager with the original purchase JSON, its signature,
		// the payment sequence and the product code. This method grants nothing itself.
		AndroidManager.Instance.requestCheckVerify_Naver (IAP_PUBLIC_KEY,result.getOriginalPurchaseAsJsonText(),result.getSignature(),paymentSeq, productCode);
	}

	/// <summary>
	/// 네이버 결제 반환 함수
	/// </summary>
	/// <param name="result_string">Result_string.</param>
	public void PurchaseCallback_Naver(string result_string)
	{
		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
		LangCon.pUI.EH_btn_popup_empty ();

		if (string.IsNullOrEmpty (result_string)) {
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if (result_string == "failed") {
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}

		// Expected format is orderID|productID. A missing second part is caught and shown as the
		// generic failure.
		string[] results = result_string.Split ('|');

		string orderID = string.Empty;
		string productID = string.Empty;
		try
		{
			orderID = results[0];
			productID = results[1];
		}
		catch( Exception ex )
		{
			CDefine.DebugLog( ex.Message );
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}

		// Completion is granted straight from the reply, with no form posted from this method.
		LangCon.pUI.onPaymentCompleted(orderID, productID, true);
	}
	#endregion

	#region iOS

	/// <summary>
	/// 앱스토어 상품 정보 결과 받는 함수
	/// </summary>
	/// <param name="result_string">Result_string.</param>
	public void InitializeCallback_iOS(string result_string)
	{
		if (string.IsNullOrEmpty(result_string))
		{
			return;
		}
		// Drops the last character, a trailing '|' when present, so Split yields no empty final
		// entry.
		result_string = result_string.Remove(result_string.Length-1, 1);

		// 상품 하나당 5개 값 : 코드|이름|설명|가격|로케일
		string[] results = result_string.Split('|');
		if(results == null)
		{
			return;
		}
		if (results.Length < 1)
		{
			return;
		}

		CShopControl shopCon = (CShopControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_SHOP_CONTROL);
		// Reads five fields per product: code, name, description, price and locale. If the entry
		// count is not a multiple of five, the last partial group throws on an index, and the
		// catch returns before initPaymentSystem is reported.
		for(int i = 0; i < results.Length; i += 5) 
		{
			try
			{
				stShopPrice stShopPrice = new stShopPrice();
				stShopPrice.strSkuCode = results[i];
				stShopPrice.strName = results[i + 1];
				stShopPrice.strCaption = results[i + 2];
				// The price is round-tripped through float, so "1.990" is stored as "1.99". A
				// non-numeric price throws and ends the loop.
				stShopPrice.strPriceMoney = float.Parse(results[i + 3]).ToString();
				// 로케일 문자열의 '=' 뒤가 통화 코드
				string strLocale = results[i + 4];
				// The currency code is everything after the first '='. For example,
				// "en_US@currency=USD" has '=' at index 14, leaving "USD". Without '=', IndexOf
				// gives -1 and the start becomes 0, so the whole locale string is kept.
				int iCodeStart = strLocale.IndexOf('=') + 1;
				stShopPrice.strPriceCode = strLocale.Substring(iCodeStart, strLocale.Length - iCodeStart);

				shopCon.ChangeShopPrice(stShopPrice, stShopPrice.strSkuCode);
			}
			catch( Exception ex )
			{
				CDefine.DebugLog( ex.Message );
				return;
			}
		}

		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);

		//SetReceive
		CSingleton<CState>.Instance.SetReceiveDeviceCheck(CState.e_deviceCheck.initPaymentSystem, true, LangCon.pUI);
	}

	public void PurchaseCallback_iOS(string result_string)
	{
		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
		LangCon.pUI.EH_btn_popup_empty ();

		if (string.IsNullOrEmpty(result_string))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if ( m_bCheckPurchase )
		{
			if ( result_string == "empty" )
			{
				// 저장된 정보가 없음.
				CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10007029), 0, "RemovePopupUI", LangCon.pUI);
				return;
			}
		}
		if ( result_string == "failed" )
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		// Fields are separated by '|', and the layout is given in the Korean comment below. Index
		// 3, the quantity, is not read.
		string[] results = result_string.Split('|');
		// 0 트렌젝션 아이디, 1 구매 시간, 2 상품 아이디, 3 수량, 4 구매 정보, 5 영수증

		string column = string.Empty;

		BillingResponse_Purchase billingResponse_Purchase = new BillingResponse_Purchase();

		string signature = string.Empty;
		string purchase_info = string.Empty;
		string environment = string.Empty;
		string Pod = string.Empty;
		string signing_status = string.Empty;
		string strReceipt = string.Empty;

		try
		{
			billingResponse_Purchase.orderId = results[0];
			billingResponse_Purchase.packageName = string.Empty;
			billingResponse_Purchase.productId = results[2];
			billingResponse_Purchase.purchaseTime = results[1];
			billingResponse_Purchase.purchaseState = string.Empty;
			billingResponse_Purchase.developerPayload = string.Empty;
			billingResponse_Purchase.purchaseToken = string.Empty;
			// Converts the purchase info from "key" = "value"; pairs into JSON. For example,
			// {"pod" = "1"; "environment" = "Sandbox";} becomes
			// {"pod":"1","environment":"Sandbox",}, and the next line removes that last comma.
			billingResponse_Purchase.originalJson = results[4].Replace("\" = \"", "\":\"").Replace(';', ',');
			// JSON의 마지막 , 짤라내기
			billingResponse_Purchase.originalJson = billingResponse_Purchase.originalJson.Remove(billingResponse_Purchase.originalJson.LastIndexOf(','), 1);

			// The receipt is taken as a separate field and posted as strReceipt.
			strReceipt = results[5];

			// Any exception in this block is ignored. Fields already assigned keep their values
			// and the rest stay empty, so a parse failure still continues with partial data.
			JsonData jsonData = JsonMapper.ToObject(billingResponse_Purchase.originalJson);
			column = "signature";
			if( jsonData[column] != null )
			{
				signature = jsonData[column].ToString();
			}
			column = "purchase-info";
			if( jsonData[column] != null )
			{
				purchase_info = jsonData[column].ToString();
			}
			column = "environment";
			if( jsonData[column] != null )
			{
				environment = jsonData[column].ToString();
			}
			column = "pod";
			if( jsonData[column] != null )
			{
				Pod = jsonData[column].ToString();
			}
			column = "signing-status";
			if( jsonData[column] != null )
			{
				signing_status = jsonData[column].ToString();
			}
		}
		catch(Exception)
		{
		}

		// 앱스토어에서 보내준 정보
		billingResponse_Purchase.message = "success";
		// message is always "success" at this point, so m_bUserProcessiOS alone chooses between
		// storing the raw reply locally and posting it for server verification.
		if ( !m_bUserProcessiOS && billingResponse_Purchase.message == "success" )
		{
			// 구매 정보만 저장
			CSingleton<CClient>.Instance.pUser.pUserInfo.AddiOSPurchaseInfo(result_string);
			return;
		}
		else if( billingResponse_Purchase.message == "success" )
		{
			// 코인 충전 서버 통신 후 상용 아이템 지급
			WWWForm form = new WWWForm();

			//서버에게 검증 요청 - http Protocol ( trans ) WWWForm 사용해도됨
			form.AddField("cmd", "billing_ios");
			// Unlike the Google form, the iOS form also carries the user sequence number and the
			// store fields extracted from the purchase info.
			form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
			form.AddField("orderId", billingResponse_Purchase.orderId);
			form.AddField("productId", billingResponse_Purchase.productId);
			form.AddField("purchaseTime", billingResponse_Purchase.purchaseTime);
			form.AddField("originalJson", billingResponse_Purchase.originalJson);
			form.AddField("strReceipt", strReceipt);
			form.AddField("signature", signature);
			form.AddField("purchase_info", purchase_info);
			form.AddField("environment", environment);
			form.AddField("pod", Pod);
			form.AddField("signing_status", signing_status);
			form.AddField("userid", CSingleton<CGlobalUI>.Instance.m_strDeviceID);
			form.AddField("usernick", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
			CSingletonMono<CWebManager>.newInstance.StartCoroutine(
				CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseBillingIOS, false, 20201)
				);
			// 결제 함수
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, LangCon.pUI);
		}
		else
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
		}
	}

	/// <summary>
	/// 최종 결과 iOS
	/// </summary>
	private void ResponseBillingIOS(string data)
	{
		// Reads the server reply to the billing_ios form and hides the loading popup.
		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
		// 결재 팝업 숨기기
		LangCon.pUI.EH_btn_popup_empty ();

		int iResultCode = 0;
		int iIOSReturn = 0;
		string strProductId = string.Empty;
		string strTransactionId = string.Empty;

		// http Server Response - cash table
		JSONNode jsonData = JSON.Parse(data);
		// As in ResponseBillingGoogle, the last row of the nested reply wins. A missing numeric
		// field makes int.Parse throw.
		for (int i = 0; i < jsonData.Count; i++)
		{
			for (int j = 0; j < jsonData[i].Count; j++)
			{
				iResultCode = int.Parse((string)jsonData[i][j]["iResultCode"]);
				strTransactionId = (string)jsonData[i][j]["strTransactionId"];
				strProductId = (string)jsonData[i][j]["strProductId"];
				iIOSReturn = int.Parse((string)jsonData[i][j]["iIOSReturn"]);
			}
		}
		// billing succeess
		if ( iResultCode == 1 && iIOSReturn == 1)
		{
			LangCon.pUI.onPaymentCompleted(strTransactionId, strProductId, true);
		}
		else
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10010878), null, "RemovePopupUI", LangCon.pUI);
		}
	}

	#endregion

	#region ConnectToStore

	public void CommandResponse(string response)
	{
		// Handles replies to store commands. The method field selects the price refresh, purchase
		// history or product property branch.
		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
		// 결재 팝업 숨기기
		LangCon.pUI.EH_btn_popup_empty ();

		IapResponse.Response res = null;
		// Known error texts are filtered before deserializing, so they are not fed to JsonMapper
		// and leave res null.
		if (!string.IsNullOrEmpty(response) && !response.Contains("onError() identifier") && !response.Contains("Query request was failure."))
		{
			res = JsonMapper.ToObject<IapResponse.Response>(response);
		}
		
		// Failures are silent on the patch and title scenes. Elsewhere a pending recovery code
		// selects the "nothing stored" text, and otherwise the generic failure text is shown.
		if (res == null || res.result.code != "0000")
		{
			if (LangCon.pUI.strThisScene == CDefine.strScenePatch || LangCon.pUI.strThisScene == CDefine.strSceneTitle)
			{
				return;
			}
			if (!string.IsNullOrEmpty(m_strNoneConsumeCheckPurchaseCode))
			{
				CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10007029), 0, "RemovePopupUI", LangCon.pUI);
			}
			else
			{
				CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			}
			return;
		}
		
		CShopControl shopCon = (CShopControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_SHOP_CONTROL);
		// 클라이언트 스토어에서 받아온 상품에 맞춰 상품 정보 갱신
		{
			// Price refresh: each product with an id replaces the shop price by SKU, with the
			// currency fixed to KRW.
			if (res.method == "request_product_info")
			{
				if (0 < res.result.count)
				{
					for (int i = 0; i < res.result.product.Count; i++)
					{
						IapResponse.Product product = res.result.product[i];
						if (!string.IsNullOrEmpty(product.id))
						{
							stShopPrice stShopPrice = new stShopPrice();
							stShopPrice.strSkuCode = product.id;
							stShopPrice.strName = product.name;
							stShopPrice.strCaption = product.name;
							// The string "\\" is a single backslash character placed before the
							// comma-formatted price.
							stShopPrice.strPriceMoney = "\\"+LangCon.pUI.InsertComma(product.price.ToString());
							stShopPrice.strPriceCode = "KRW";
	
							shopCon.ChangeShopPrice(stShopPrice, stShopPrice.strSkuCode);
						}
					}
				}
			} else if (res.method == "request_purchase_history")
			{
			// 영구 아이템 상품 검증
				bool bPurchase = false;
				if (0 < res.result.count)
				{
					for (int i = 0; i < res.result.product.Count; i++)
					{
						IapResponse.Product product = res.result.product[i];
						// Only history entries whose status code is "PH00" are considered, and all
						// others are skipped.
						if (product.status.code != "PH00")
							continue;

						// 구매 실패코드 있을때 딱 한번 요청해
						if (!string.IsNullOrEmpty(m_strNoneConsumeCheckPurchaseCode))
						{
							// Recovery mode: only the product that failed earlier counts, and only
							// with validity above zero. A match grants it once with false as the
							// last argument and stops the scan.
							if (product.id == m_strNoneConsumeCheckPurchaseCode && product.validity > 0d)
							{
								bPurchase = true;
								LangCon.pUI.onPaymentCompleted(Guid.NewGuid().ToString(), product.id, false); // 사용완료
								break;
							}
						}
						else // 일반적인 경우에는 서버에 영구아이템 상품코드를 전달해라
						{
							bool bOneItem = false;
							// 원아이템 성성 아이템이면
							stShopPrice sp = shopCon.GetShopInfo(product.id);
							if (sp.iIndex != 0 && sp.bOneItem)
								bOneItem = true;
							// 상점 원아이템 검증
							if (bOneItem)
							{
								bool bNoe = false; // 중복 상점 영구제품 결제코드
								// A one-item product already in lstNoneConsumePurchaseInfo with
								// validity above zero is a duplicate and is not granted again. The
								// scan then moves on to the next history entry.
								for (int j = 0; j < CSingleton<CClient>.Instance.pUser.pUserInfo.lstNoneConsumePurchaseInfo.Count; j++)
								{
									if (product.id == CSingleton<CClient>.Instance.pUser.pUserInfo.lstNoneConsumePurchaseInfo[j] && product.validity > 0d)
									{
										bNoe = true;
										break;
									}
								}
								// 중복 영구제품 아님
								if (!bNoe)
								{
									bPurchase = true;
									LangCon.pUI.onPaymentCompleted(Guid.NewGuid().ToString(), product.id, false); // 사용완료
									break;
								}
							}
							else
							{
								// 일반 상점 아템검증 유효기간(0보다 크면) 유료 번들 상품중 결제를 하지 않은 정보가 있다는 것이다
								if (product.validity == 0d)
								{
									continue;
								}
								bPurchase = true;
								if (!string.IsNullOrEmpty(product.id))
								{
									CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, LangCon.pUI);
								}
								else
								{
									 // 상점 영구제품 결제코드
									CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10007029), 0, "RemovePopupUI", LangCon.pUI);
								}
								break;
							}
						}
					}
				}
				// 영구 결제 복구 프로세스 마무리
				if (!string.IsNullOrEmpty(m_strNoneConsumeCheckPurchaseCode))
				{
					if (!bPurchase)
					{
						Purchase(m_iNoneConsumeCheckPurchaseID, m_strNoneConsumeCheckPurchaseCode, transaction_id, true);
					}
					// 한번만 불리게 하기
					m_iNoneConsumeCheckPurchaseID = 0;
					m_strNoneConsumeCheckPurchaseCode = string.Empty;
				}
				// 팝업 마무리
				else if (!bPurchase)
				{
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10007029), 0, "RemovePopupUI", LangCon.pUI);
				}			
			} else if (res.method == "change_product_properties")
			{
			// 이 프로세스는 계정의 구매정보 검증 - 예를들면 앱스토어에서 구매는 했는데 결제는 아직 되지 않아서 결재가 진행 못한 상태라던지 이런처리
				if (0 < res.result.count)
				{
					for (int i = 0; i < res.result.product.Count; i++)
					{
						IapResponse.Product product = res.result.product[i];
						LangCon.pUI.onPaymentCompleted(Guid.NewGuid().ToString(), product.id, true);
					}
				}
			}
		}
	}
		
	public void CommandError(string message)
	{
		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
		// Errors are ignored on the patch and title scenes, where no payment popup is expected.
		if (LangCon.pUI.strThisScene == CDefine.strScenePatch || LangCon.pUI.strThisScene == CDefine.strSceneTitle)
		{
			return;
		}
		// 결재 팝업 숨기기
		LangCon.pUI.EH_btn_popup_empty ();

		// The error JSON is deserialized, and its message is appended under the generic failure
		// text.
		IapError.Error error = JsonMapper.ToObject<IapError.Error>(message);

		// 서버 오류 에러가 이쪽으로 넘어옴
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029) + "\n\n" + error.errorMessage, 0, "RemovePopupUI", LangCon.pUI);
	}

	public void PaymentResponse(string response)
	{
		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
		// 결재 팝업 숨기기
		LangCon.pUI.EH_btn_popup_empty ();

		// Known failure texts each end in the same generic popup before any parsing is tried, so
		// only other replies reach the JSON deserializer.
		if (string.IsNullOrEmpty(response))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if (response.Contains("Payment request was failure."))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if (response.Contains("response data is null"))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if (response.Contains("invalid response data"))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if (response.Contains("Failed to request to purchase a item")) //TEST 계정
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if (response.Contains("Purchase fail"))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if (response.Contains("onError() identifier"))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if (response.Contains("E-receipt verification fail"))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if (response.Contains("E-receipt verification error"))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		// A "0000" result falls through with no popup and no grant in this method.
		IapResponse.Response res = JsonMapper.ToObject<IapResponse.Response>(response);
		if (res.result.code != "0000")
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
	}
		
	public void PaymentError(string message)
	{
		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
		if (LangCon.pUI.strThisScene == CDefine.strScenePatch || LangCon.pUI.strThisScene == CDefine.strSceneTitle)
		{
			return;
		}
		// 결재 팝업 숨기기
		LangCon.pUI.EH_btn_popup_empty ();

		IapError.Error error = JsonMapper.ToObject<IapError.Error>(message);

		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029) + "\n\n" + error.errorMessage, 0, "RemovePopupUI", LangCon.pUI);
	}
	#endregion

	#region VerifyReceipt

	public void ReceiptVerificationResponse(string response)
	{
		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
		// 결재 팝업 숨기기
		LangCon.pUI.EH_btn_popup_empty ();

		if (string.IsNullOrEmpty(response))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if (response.Contains("Payment request was failure."))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if (response.Contains("response data is null"))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if (response.Contains("invalid response data"))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if (response.Contains("Failed to request to purchase a item")) //TEST 계정
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if (response.Contains("Purchase fail"))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if (response.Contains("onError() identifier"))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if (response.Contains("E-receipt verification fail"))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		if (response.Contains("E-receipt verification error"))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		// Only the first product of the verified receipt is used. An empty product list ends in
		// the failure popup.
		IapVerifyReceipt.VerifyReceipt res = JsonMapper.ToObject<IapVerifyReceipt.VerifyReceipt>(response);
		if (res.product.Count == 0)
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029), 0, "RemovePopupUI", LangCon.pUI);
			return;
		}
		IapVerifyReceipt.Product product = res.product[0];

		// Null strings are replaced by empty ones, so every form field below receives a string
		// value.
		string retMessage = string.IsNullOrEmpty(res.message) ? string.Empty : res.message;
		string retCount = res.count.ToString();
		string log_time = string.IsNullOrEmpty(product.log_time) ? string.Empty : product.log_time;
		string appid = string.IsNullOrEmpty(product.appid) ? string.Empty : product.appid;
		string product_id = string.IsNullOrEmpty(product.product_id) ? string.Empty : product.product_id;
		string charge_amount = product.charge_amount.ToString();
		string tid = string.IsNullOrEmpty(product.tid) ? string.Empty : product.tid;
		string detail_pname = string.IsNullOrEmpty(product.detail_pname) ? string.Empty : product.detail_pname;
		string bp_info = string.IsNullOrEmpty(product.bp_info) ? string.Empty : product.bp_info;
		string tcash_flag = string.IsNullOrEmpty(product.tcash_flag) ? string.Empty : product.tcash_flag;

		// 코인 충전
		WWWForm form = new WWWForm();
		// The billing_one form is posted with a null callback, so its reply is not awaited before
		// the grant decision below.
		form.AddField("cmd", "billing_one");
		form.AddField("message", retMessage);
		form.AddField("count", retCount);
		form.AddField("log_time", log_time);
		form.AddField("appid", appid);
		form.AddField("product_id", product_id);
		form.AddField("charge_amount", charge_amount);
		form.AddField("tid", tid);
		form.AddField("detail_pname", detail_pname);
		form.AddField("bp_info", bp_info);
		form.AddField("tcash_flag", tcash_flag);
		form.AddField("userid", CSingleton<CGlobalUI>.Instance.m_strDeviceID);
		form.AddField("usernick", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
		// 최종 결과 저장
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(
			CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, null, false, 20201)
			);


		// billing succeess
		CShopControl shopCon = (CShopControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_SHOP_CONTROL);
		// Only shop one-item products are completed here, with a new GUID as the order id. For any
		// other product the loading popup is left shown.
		bool bOneItem = false;
		// 상점 원아이템
		stShopPrice sp = shopCon.GetShopInfo(product.product_id);
		if (sp.iIndex != 0 && sp.bOneItem)
			bOneItem = true;

		if (bOneItem)
		{
			LangCon.pUI.onPaymentCompleted(Guid.NewGuid().ToString(), product.product_id, true);
		}
		else
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, LangCon.pUI);
		}
	}
	
	public void ReceiptVerificationError(string message)
	{
		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
		// 결재 팝업 숨기기
		LangCon.pUI.EH_btn_popup_empty ();

		// Shows the verification error text under the generic failure message.
		IapError.Error error = JsonMapper.ToObject<IapError.Error>(message);

		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(LangCon.GetText(10006029) + "\n\n" + error.errorMessage, 0, "RemovePopupUI", LangCon.pUI);
	}
	#endregion
	
	public void Purchase(int ItemID, string strCode, Guid trans_id, bool bForce = false)
	{
		// Clears any pending recovery, so a later history reply in CommandResponse no longer
		// retries this product.
		m_iNoneConsumeCheckPurchaseID = 0;
		m_strNoneConsumeCheckPurchaseCode = string.Empty;
		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, LangCon.pUI);
		// 일반 상품 결제
		m_bCheckPurchase = false;
		// The code and GUID must be stored before the native call, because the purchase callback
		// compares the reply with them.
		transaction_id = trans_id;
		m_strCode = strCode;

		// 커스텀 결제 요청
		AndroidManager.Instance.activity.Call("doPurchase", ItemID, strCode, trans_id.ToString());
	}

	public void culturePayment()
	{
	}

	/// <summary>
	/// 구글 서버 끊기거나 클라에 psd 파일 지우거나 문제 생겼을때 임시 방편으로 사용
	/// </summary>
	/// <param name="trans_id">Trans_id.</param>
	public void CheckPurchase(Guid trans_id)
	{

		// 영구아이템 string으로 만듬
		// 영구 아이템 코드 string으로 보낸다
		string noneConsumePurchaseInfo = string.Empty;

		// Joins every stored one-time purchase code with '|' and drops the trailing separator. For
		// example, x and y are sent as "x|y", and an empty list is sent as an empty string.
		foreach (string skuInfo in CSingleton<CClient>.Instance.pUser.pUserInfo.lstNoneConsumePurchaseInfo)
		{
			noneConsumePurchaseInfo += skuInfo + "|";
		}

		//마지막 '|' 제거. lstNoneConsumePurchaseInfo
		if (noneConsumePurchaseInfo.Length != 0)
		{
			noneConsumePurchaseInfo = noneConsumePurchaseInfo.Remove(noneConsumePurchaseInfo.Length-1, 1);
		}

		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, LangCon.pUI);
		// 물품 추가 구입한 목록 검증 결제
		m_bCheckPurchase = true;
		// Setting m_bCheckPurchase makes the purchase callback accept "empty" and skip the product
		// and payload match.
		transaction_id = trans_id;

		// 커스텀 구매 내역 확인
		AndroidManager.Instance.activity.Call("doCheckPurchase", noneConsumePurchaseInfo);
	}

	//--Naver
	public void InitializeCallback_Naver(string strResult)
	{
		// Runs after initialize from requestPayment or GetPurchase. m_eNaverInitalizeType chooses
		// between buying and restoring.
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		pLangControl.pUI.EH_btn_popup_empty();

		if (string.IsNullOrEmpty(strResult))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
			return;
		}

		// no installed marketLib
		if( strResult.Contains("NEED_INSTALL_OR_UPDATE_APPSTORE"))
		{
			return;
		}
		if( strResult.Contains("onFail"))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
			return;
		}

		if (m_eNaverInitalizeType == e_NaverInitalizeType.payment)
		{
			CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
			List<string> lstProduct = new List<string>();
			foreach (int iIndex in pShopControl.dicShopCash.Keys)
			{
				stShopPrice sShopPrice = pShopControl.dicShopCash[iIndex];
				// A SKU is requested only if it is non-empty, not sent before, and fits the limit
				// of 10 per call. With 13 new codes, the first call sends 10 and the next call
				// sends the remaining 3.
				if (!string.IsNullOrEmpty(sShopPrice.strSkuCode) && !m_lstproductCodeList.Exists(delegate(string value) { return sShopPrice.strSkuCode == value; }) && lstProduct.Count < 10)
				{
					m_lstproductCodeList.Add(sShopPrice.strSkuCode);
					lstProduct.Add(sShopPrice.strSkuCode);
				}
			}
			// 네이버 요청시 최초 인앱이 정보를 동기화시킴. 가성의 상용과금 방지
			if (0 < lstProduct.Count)
			{
				// Price details arrive asynchronously and update the shop later. The payment
				// request below is issued without waiting for them.
				NIAPNativeExtension.Instance.getProductDetails(lstProduct,
				                                               (NIAPResult result) =>
				                                               {
					showMessage("product infos result : " + result);

					if (string.IsNullOrEmpty(result.getResult()))
					{
						return;
					}

					JSONNode jsonData = JSON.Parse(result.getResult());
					if (jsonData != null && 0 < jsonData.Count)
					{
						string key = string.Empty;
						for (int i = 0; i < jsonData.Count; ++i)
						{
							stShopPrice stShopPrice = new stShopPrice();
							key = "productCode";
							if (jsonData[i][key] != null)
							{
								stShopPrice.strSkuCode = jsonData[i][key].ToString();
							}
							key = "productName";
							if (jsonData[i][key] != null)
							{
								stShopPrice.strName = stShopPrice.strCaption = jsonData[i][key].ToString();
							}
							key = "sellPrice";
							if (jsonData[i][key] != null)
							{
								stShopPrice.strPriceMoney = jsonData[i][key].ToString();	// 판매 가격
							}

							// ToString on a SimpleJSON string node keeps its JSON quotes, so they
							// are stripped from each field before use.
							stShopPrice.strSkuCode = stShopPrice.strSkuCode.Replace("\"", string.Empty);
							stShopPrice.strName = stShopPrice.strName.Replace("\"", string.Empty);
							stShopPrice.strCaption = stShopPrice.strCaption.Replace("\"", string.Empty);
							stShopPrice.strPriceMoney = "\\" + pLangControl.pUI.InsertComma(stShopPrice.strPriceMoney.Replace("\"", string.Empty));
							stShopPrice.strPriceCode = "KRW";

							pShopControl.ChangeShopPrice(stShopPrice, stShopPrice.strSkuCode);
						}
					}
				}, delegate(NIAPResultError error) {
					showMessage("getProductDetails error code : " + error.getCode() + ", error message : " + error.getMessage());
				});
			}
			
			// The index stored by requestPayment must resolve to a shop cash entry, and iIndex 0
			// means none, which shows the failure popup.
			stShopPrice stShopCash = pShopControl.GetShopCash(m_iRequestPaymentNaverIndex);
			if (stShopCash.iIndex == 0)
			{
				CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
				return;
			}
			
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);
			string productCode = stShopCash.strSkuCode;
			string payLoad = m_strRequestPaymentNaverGUID;
			int iAction = 100;
			NIAPNativeExtension.Instance.requestPayment(productCode, iAction, payLoad,
			                                            (NIAPPurchase result) =>
			                                            {
				pLangControl.pUI.EH_btn_popup_empty ();
				if( result != null ) {
					// The payment result counts only when its developer payload equals the GUID
					// given to requestPayment. Any other payload shows the failure popup.
					if( result.getDeveloperPayload () == payLoad ) {
						// The purchase is consumed first, and only the consume success callback
						// passes it to completePayment_Naver for field checks and verification.
						if( result.getOriginalPurchaseAsJsonText () != null && result.getSignature() != null) {
							NIAPNativeExtension.Instance.requestConsume( result.getOriginalPurchaseAsJsonText(), result.getSignature(),
							                                             (NIAPResult niapResult) =>
							                                             {
								showMessage( "requestConsume niapResult : " + niapResult );
								completePayment_Naver(result);
							}, delegate(NIAPResultError error) {
								showMessage( "requestConsume error code : " + error.getCode() + ", error message : " + error.getMessage() );
								onError_Naver(error.getCode());
							}
							);
						}
					} else {
						showMessage( "requestPayment result : " + result );
						CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
					}
				}
			}, (NIAPResult result) =>
			             {
				showMessage( "requestPayment canceled" );
				pLangControl.pUI.EH_btn_popup_empty ();
				CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
			}, delegate(NIAPResultError error) {
				showMessage( "requestPayment error code : " + error.getCode() + ", error message : " + error.getMessage() );
				pLangControl.pUI.EH_btn_popup_empty ();
				onError_Naver(error.getCode());
			}
			);
		}
		else
		{
			// Restore mode is flagged here because the purchase found below is completed through
			// the same completePayment_Naver path.
			m_bCheckPurchase = true;
			NIAPNativeExtension.Instance.getPurchases((NIAPResult result) =>
																								{
				pLangControl.pUI.EH_btn_popup_empty();

				showMessage("getPurchases result : " + result);
				
				
				CShopControl shopCon = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

				// item code parsing
				bool bPurchase = false;
				// Only the first listed purchase is handled, because the loop breaks after one
				// entry. An empty or unparsable list leaves bPurchase false and ends in the
				// "nothing stored" popup.
				JSONNode jsonData = JSON.Parse(result.getResult());
				if (jsonData != null && 0 < jsonData.Count)
				{
					for (int i = 0; i < jsonData.Count; ++i )
					{
						// 지금은 아이템이 1개 이지만 추가적으로 늘어날수도 있다고 한다
						NIAPPurchase purchase = NIAPPurchase.Build2(jsonData[i].ToString());

						bPurchase = true;
						if ( !string.IsNullOrEmpty(purchase.getOriginalPurchaseAsJsonText()) && !string.IsNullOrEmpty(purchase.getSignature()) )
						{
							NIAPNativeExtension.Instance.requestConsume( purchase.getOriginalPurchaseAsJsonText(), purchase.getSignature(),
							                                            (NIAPResult niapResult) =>
							                                            {
								showMessage( "requestConsume niapResult : " + niapResult );
								completePayment_Naver( purchase );
							}, delegate(NIAPResultError error) {
								showMessage( "requestConsume error code : " + error.getCode() + ", error message : " + error.getMessage() );
								onError_Naver( error.getCode() );
							}
							);
						}
						else
						{
							CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10007029), 0, "RemovePopupUI", pLangControl.pUI);
						}
						
						// 한번만 체크
						break;
					}
				}

				if (!bPurchase)
				{
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10007029), 0, "RemovePopupUI", pLangControl.pUI);
				}
			}, delegate(NIAPResultError error) {
																									pLangControl.pUI.EH_btn_popup_empty();
				showMessage( "getPurchases error code : " + error.getCode() + ", error message : " + error.getMessage() );
				onError_Naver(error.getCode());
			}
			);
		}
	}
	
	// 네이버 초기화
	public void requestPayment(int iIndex, string strGUID)
	{
		// The payment target and payload are stored before initialize, because
		// InitializeCallback_Naver reads them when initialization finishes.
		m_eNaverInitalizeType = e_NaverInitalizeType.payment;
		m_iRequestPaymentNaverIndex = iIndex;
		m_strRequestPaymentNaverGUID = strGUID;

		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, LangCon.pUI);

		string IAP_PUBLIC_KEY = "NAVER_IAP_PUBLIC_KEY";
		NIAPNativeExtension.Instance.initialize(IAP_PUBLIC_KEY);
	}
	
	public void GetPurchase(System.Guid trans_id)
	{
		// Selects the restore branch of InitializeCallback_Naver and records the transaction GUID
		// before initializing.
		m_eNaverInitalizeType = e_NaverInitalizeType.getPurchase;
		transaction_id = trans_id;
		CLanguageControl LangCon = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, LangCon.pUI);

		string IAP_PUBLIC_KEY = "NAVER_IAP_PUBLIC_KEY";
		NIAPNativeExtension.Instance.initialize(IAP_PUBLIC_KEY);
	}

	/// <summary>
	/// 결제 서비스 오류값들을 유저에게 보여줍니다.
	/// </summary>
	/// <param name="strError"></param>
	public void onError_Naver(string strError)
	{
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		pLangControl.pUI.EH_btn_popup_empty();

		// A null code gets the generic failure popup before the table is touched.
		if (strError == null)
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
			return;
		}

		// The table is built only on the first call. Each code maps to a case number of the switch
		// below, and an unlisted code falls to the generic failure popup.
		if (null == errorPopupMessageDic)
		{
			errorPopupMessageDic = new Dictionary<string, int>(20);
			errorPopupMessageDic.Add("ERV010", 0);
			errorPopupMessageDic.Add("ERV020", 1);
			errorPopupMessageDic.Add("ERV030", 2);
			errorPopupMessageDic.Add("ERV040", 3);
			errorPopupMessageDic.Add("ERV050", 4);
			errorPopupMessageDic.Add("ERV070", 5);
			errorPopupMessageDic.Add("ERV090", 6);
			errorPopupMessageDic.Add("ERV099", 7);
			errorPopupMessageDic.Add("ERS001", 8);
			errorPopupMessageDic.Add("ERS002", 9);
			errorPopupMessageDic.Add("ERS003", 10);
			errorPopupMessageDic.Add("ERS008", 11);
			errorPopupMessageDic.Add("ERS009", 12);
			errorPopupMessageDic.Add("ERS999", 13);
			errorPopupMessageDic.Add("ERA001", 14);
			errorPopupMessageDic.Add("ERA002", 15);
			errorPopupMessageDic.Add("ERA005", 16);
			errorPopupMessageDic.Add("ERA006", 17);
			errorPopupMessageDic.Add("ERA008", 18);
			errorPopupMessageDic.Add("ERA999", 19);
		}

		int popupMessageID;
		if (errorPopupMessageDic.TryGetValue(strError, out popupMessageID))
		{
			switch (popupMessageID)
			{
				case 0: //ERV010
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("존재하지 않는 상품입니다.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				case 1: //ERV020
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("개발자 페이로드가 존재하지 않습니다.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				case 2: //ERV030
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("존재하지 않는 샵입니다.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				case 3: //ERV040
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("주문서를 위해 결제가 필요합니다.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				case 4: //ERV050
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("환불 내역이 존재하지 않습니다.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				case 5: //ERV070
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("개발자 페이로드가 유효하지 않습니다.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				case 6: //ERV090
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("상품 구매를 위해 결제가 필요합니다.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				case 7: //ERV099
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("알 수 없는 오류가 발생 하였습니다.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				case 8: //ERS001
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("결제 준비가 되어 있지 않습니다.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				case 9: //ERS002
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("파라미터 정보가 유효하지 않습니다.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				case 10: //ERS003
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("결제방법이 유효하지 않습니다.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				case 11: //ERS008
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("송신방식 송고가 사용 중 오류가 발생 하였습니다.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				case 12: //ERS009
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("에러가 있음 입니다.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				case 13: //ERS999
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("알 수 없는 오류가 발생 하였습니다.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				case 14: //ERA001
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("지원하지 않는 API 입니다.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				case 15: //ERA002
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("결제나 조회를 위해 네이버 앱스토어 설치 또는 버전이 업그레이드가 필요합니다.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				// ERA005 lowers the shared retry counter, never below zero, and the popup shows
				// the remaining count.
				case 16: //ERA005 서버 문제로 시퀀스 누락문제	발생 시 N회 재시도	
					if (0 < m_iNaverERA005Count)
						--m_iNaverERA005Count;
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("잠시 후 다시 시도해 주세요." + m_iNaverERA005Count.ToString() + "회 남음).", null, "RemovePopupUI", pLangControl.pUI);
					break;
				case 17: //ERA006
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("로그인마 한 후 다시 시도 해주세요.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				case 18: //ERA008
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("사용자가 로그인을 취소 하였습니다.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				case 19: //ERA999
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("알 수 없는 오류가 발생 하였습니다.", null, "RemovePopupUI", pLangControl.pUI);
					break;
				default:
					CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
					break;
			}
		}
		else
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
		}
	}

	private void showMessage(string message)
	{
	}
}
