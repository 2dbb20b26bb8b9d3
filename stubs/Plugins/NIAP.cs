// Stand-in for the Naver in-app purchase plugin (NIAPNativeExtension, NIAPPurchase, NIAPResult, NIAPResultError):
// initialize answers BillingManager.InitializeCallback_Naver; the store lists no products and holds no purchases;
// a payment is cancelled unless a test sets bTestPaid (then it answers a purchase for the asked product and payload).
using System;
using System.Collections.Generic;
using SimpleJSON;

public class NIAPResult
{
	readonly string m_strResult;
	public NIAPResult(string result) { m_strResult = result; }
	public string getResult() { return m_strResult; }
	public override string ToString() { return m_strResult; }
}

public class NIAPResultError
{
	readonly string m_strCode, m_strMessage;
	public NIAPResultError(string code, string message) { m_strCode = code; m_strMessage = message; }
	public string getCode() { return m_strCode; }
	public string getMessage() { return m_strMessage; }
}

public class NIAPPurchase
{
	JSONNode m_original;
	string m_strOriginal, m_strSignature;

	string Get(string key) { return m_original == null ? null : (string)m_original[key]; }
	public string getPaymentSeq() { return Get("paymentSeq"); }
	public string getPurchaseToken() { return Get("purchaseToken"); }
	public string getPurchaseType() { return Get("purchaseType"); }
	public string getEnvironment() { return Get("environment"); }
	public string getPackageName() { return Get("packageName"); }
	public string getAppName() { return Get("appName"); }
	public string getProductCode() { return Get("productCode"); }
	public string getPaymentTime() { return Get("paymentTime"); }
	public string getNonce() { return Get("nonce"); }
	public string getDeveloperPayload() { return Get("developerPayload"); }
	public string getSignature() { return m_strSignature; }
	public string getOriginalPurchaseAsJsonText() { return m_strOriginal; }

	// {"originalPurchase": {...} or "<json text>", "signature": "..."}
	public static NIAPPurchase Build2(string json)
	{
		JSONNode node = JSON.Parse(json);
		NIAPPurchase p = new NIAPPurchase();
		JSONNode original = node["originalPurchase"];
		p.m_strOriginal = original.Count > 0 ? original.ToString() : original.Value;
		p.m_original = JSON.Parse(p.m_strOriginal);
		p.m_strSignature = node["signature"];
		return p;
	}
	public override string ToString() { return m_strOriginal; }
}

public class NIAPNativeExtension
{
	// Set by a test's own call only: the next payments answer paid, for this package name.
	public static bool bTestPaid;
	public static string strTestPackageName = string.Empty;

	static readonly NIAPNativeExtension s_instance = new NIAPNativeExtension();
	public static NIAPNativeExtension Instance { get { return s_instance; } }

	readonly List<string> m_lstPurchases = new List<string>();

	public void initialize(string publicKey)
	{
		PluginPump.Log("NIAP", "initialize");
		PluginPump.Post(() => PluginPump.SendTo("BillingManager", "InitializeCallback_Naver", "onSuccess"));
	}

	public void getProductDetails(List<string> productCodes, Action<NIAPResult> onSuccess, Action<NIAPResultError> onError)
	{
		PluginPump.Log("NIAP", "getProductDetails " + string.Join(",", productCodes));
		PluginPump.Post(() => onSuccess(new NIAPResult("[]")));
	}

	public void requestPayment(string productCode, int action, string payload, Action<NIAPPurchase> onSuccess, Action<NIAPResult> onCancel, Action<NIAPResultError> onError)
	{
		PluginPump.Log("NIAP", "requestPayment " + productCode + (bTestPaid ? " (test: paid)" : " (cancelled)"));
		if (!bTestPaid)
		{
			PluginPump.Post(() => onCancel(new NIAPResult("canceled")));
			return;
		}
		JSONClass original = new JSONClass();
		string seq = Guid.NewGuid().ToString("N");
		original.Add("paymentSeq", seq);
		original.Add("purchaseToken", Guid.NewGuid().ToString("N"));
		original.Add("purchaseType", "CONSUMABLE");
		original.Add("environment", "TEST");
		original.Add("packageName", strTestPackageName);
		original.Add("appName", strTestPackageName);
		original.Add("productCode", productCode);
		original.Add("paymentTime", DateTime.Now.ToString("yyyyMMddHHmmss"));
		original.Add("nonce", seq);
		original.Add("developerPayload", payload);
		JSONClass wrapper = new JSONClass();
		wrapper.Add("originalPurchase", original);
		wrapper.Add("signature", "TEST");
		string json = wrapper.ToString();
		m_lstPurchases.Add(json);
		PluginPump.Post(() => onSuccess(NIAPPurchase.Build2(json)));
	}

	public void requestConsume(string purchaseJson, string signature, Action<NIAPResult> onSuccess, Action<NIAPResultError> onError)
	{
		PluginPump.Log("NIAP", "requestConsume");
		int i = m_lstPurchases.FindIndex(s => NIAPPurchase.Build2(s).getOriginalPurchaseAsJsonText() == purchaseJson);
		if (i < 0) { PluginPump.Post(() => onError(new NIAPResultError("ERV050", "no such purchase"))); return; }
		m_lstPurchases.RemoveAt(i);
		PluginPump.Post(() => onSuccess(new NIAPResult("consumed")));
	}

	public void getPurchases(Action<NIAPResult> onSuccess, Action<NIAPResultError> onError)
	{
		PluginPump.Log("NIAP", "getPurchases");
		string json = "[" + string.Join(",", m_lstPurchases) + "]";
		PluginPump.Post(() => onSuccess(new NIAPResult(json)));
	}
}
