// Stand-in for the game's servers: what the account server keeps in memory (accounts keyed by device id and
// user seq, unique nicknames, mail with items, cloud slots and saves) and its reply to each `cmd`, shaped as the
// game's response callbacks read it: result sets, each a list of rows whose values are all strings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ServerStandIn
{
	public class AccountStore
	{
		class cMail
		{
			public long lSeq;
			public string strMessage;
			public int iItemIndex, iItemCount;
			public DateTime dtLimit;
			public bool bDelivered, bDone;	// sent to the game (mailitemreceive), taken by the player (mailitemok)
		}

		class cAccount
		{
			public long lSeq;
			public string strDeviceID, strNick = string.Empty, strCountry = string.Empty, strLanguage = string.Empty, strFacebook = string.Empty;
			public int iLogger;
			public List<cMail> lstMail = new List<cMail>();
		}

		class cCloud
		{
			public int iSlot;
			public string strNick = string.Empty, strSaveTime = string.Empty, strData;
		}

		// A new account's welcome mails: gold and ruby (the item indexes the game's shops show for them).
		static readonly int[,] s_arrWelcome = { { 899998, 10000 }, { 899999, 100 } };

		readonly object m_lock = new object();
		readonly Dictionary<long, cAccount> m_dicAccount = new Dictionary<long, cAccount>();
		readonly Dictionary<string, cAccount> m_dicDevice = new Dictionary<string, cAccount>();
		readonly Dictionary<string, cCloud> m_dicCloud = new Dictionary<string, cCloud>();	// email/type
		readonly string m_strVersionName;
		readonly int m_iVersionCode;
		long m_lNextSeq = 1, m_lNextMailSeq = 1;
		public bool bBillingPaid;
		public TimeSpan tsClockOffset;

		public AccountStore(string strVersionName, int iVersionCode)
		{
			m_strVersionName = strVersionName ?? string.Empty;
			m_iVersionCode = iVersionCode;
		}

		// The account of a seq or device id; a device not seen yet gets a new account (keeping the seq the game
		// sends, so a game that kept its seq across a server restart finds it again).
		cAccount Account(long lSeq, string strDeviceID, bool bCreate)
		{
			cAccount a;
			if (lSeq > 0 && m_dicAccount.TryGetValue(lSeq, out a)) return a;
			if (!string.IsNullOrEmpty(strDeviceID) && m_dicDevice.TryGetValue(strDeviceID, out a)) return a;
			if (!bCreate || string.IsNullOrEmpty(strDeviceID)) return null;
			a = new cAccount { lSeq = lSeq > 0 ? lSeq : m_lNextSeq, strDeviceID = strDeviceID };
			m_lNextSeq = Math.Max(m_lNextSeq, a.lSeq + 1);
			m_dicAccount[a.lSeq] = a;
			m_dicDevice[strDeviceID] = a;
			for (int i = 0; i < s_arrWelcome.GetLength(0); i++)
				a.lstMail.Add(new cMail { lSeq = m_lNextMailSeq++, strMessage = "Welcome", iItemIndex = s_arrWelcome[i, 0], iItemCount = s_arrWelcome[i, 1], dtLimit = DateTime.Now.AddDays(30) });
			return a;
		}

		// The chat server's login: the user seq of the device's account.
		public long UserSeq(string strDeviceID)
		{
			lock (m_lock) { cAccount a = Account(0, strDeviceID, true); return a == null ? 0 : a.lSeq; }
		}

		// The operator's mail to the teams of a name: an item each takes from its mail box.
		public void SendMail(string strNick, string strMessage, int iItemIndex, int iItemCount)
		{
			lock (m_lock)
				foreach (cAccount a in m_dicAccount.Values.Where(x => x.strNick == strNick))
					a.lstMail.Add(new cMail { lSeq = m_lNextMailSeq++, strMessage = strMessage, iItemIndex = iItemIndex, iItemCount = iItemCount, dtLimit = DateTime.Now.AddDays(30) });
		}

		// The account's team name now (the chat server names each message by it), or empty.
		public string Nick(long lSeq)
		{
			lock (m_lock) { cAccount a = Account(lSeq, null, false); return a == null ? string.Empty : a.strNick; }
		}

		// The reply to one request, or null for an unknown cmd.
		public List<List<string>> Handle(string strCmd, Dictionary<string, string> f, out string strSummary)
		{
			lock (m_lock) return Process(strCmd, f, out strSummary);
		}

		List<List<string>> Process(string strCmd, Dictionary<string, string> f, out string strSummary)
		{
			cAccount a = null;
			cCloud c = null;
			string strCloudKey = Get(f, "email") + "/" + Get(f, "type");
			int iPaid = bBillingPaid ? 1 : 0;
			string strPaid = bBillingPaid ? "paid (set by a test)" : "unpaid";
			switch (strCmd)
			{
				case "version":
					strSummary = "version " + m_strVersionName + " (" + m_iVersionCode + ")";
					return Sets(Rows(Row("iVersionCode", m_iVersionCode, "strVersionName", m_strVersionName)));

				case "login":
					{
						string strID = Get(f, "id");
						bool bNew = strID.Length > 0 && !m_dicDevice.ContainsKey(strID);
						a = Account(0, strID, true);
						if (a == null) { strSummary = "0 (no id)"; return Sets(Rows(Row("strSection", "ACCOUNT", "iResultCode", 0))); }
						if (Get(f, "country").Length > 0) a.strCountry = Get(f, "country");
						if (Get(f, "language").Length > 0) a.strLanguage = Get(f, "language");
						strSummary = "1 seq " + a.lSeq + (bNew ? " new account" : "");
						return Sets(Rows(Row("strSection", "ACCOUNT", "iResultCode", 1, "lUserSeq", a.lSeq, "bUserBlock", 0, "bNewAccount", bNew ? 1 : 0, "iAdmin", 0)));
					}

				case "userinfo":
					a = Account(Long(f, "userseq"), Get(f, "deviceid"), true);
					if (a == null) { strSummary = "0 (unknown user)"; return Result(0); }
					if (a.strCountry.Length == 0) a.strCountry = Get(f, "country");
					strSummary = "1 seq " + a.lSeq + " nick '" + a.strNick + "'";
					return Sets(Result(1)[0], Rows(Row("strSection", "USER_INFO", "lUserSeq", a.lSeq, "strNick", a.strNick, "strCountry", a.strCountry, "bUserBlock", 0)));

				case "nickname":
					{
						a = Account(Long(f, "userseq"), null, false);
						string strNick = Get(f, "nick").Trim();
						if (a == null || strNick.Length == 0) { strSummary = "0 (unknown user or empty nick)"; return Result(0); }
						if (m_dicAccount.Values.Any(x => x != a && string.Equals(x.strNick, strNick, StringComparison.OrdinalIgnoreCase)))
						{
							strSummary = "0 (nick '" + strNick + "' taken)";
							return Result(0);
						}
						a.strNick = strNick;
						strSummary = "1 seq " + a.lSeq + " nick '" + strNick + "'";
						return Result(1);
					}

				case "mailinfo":
					{
						a = Account(Long(f, "userseq"), Get(f, "deviceid"), true);
						if (a == null) { strSummary = "0 (unknown user)"; return Sets(Rows(Row("strSection", "RESULT", "iResultCode", 0))); }
						DateTime dtNow = DateTime.Now;
						List<string> lstMail = a.lstMail.Where(m => !m.bDelivered && !m.bDone && m.dtLimit > dtNow).Select(m => Row("strSection", "MAIL",
							"lMailSeq", m.lSeq, "strMessage", m.strMessage, "dtLimitDate", m.dtLimit.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
							"iItemIndex", m.iItemIndex, "iItemCount", m.iItemCount, "iCodeMessage", 0, "btItemType", 0)).ToList();
						strSummary = "1 seq " + a.lSeq + ", " + lstMail.Count + " mail(s)";
						return Sets(Rows(Row("strSection", "RESULT", "iResultCode", 1)), Rows(Row("strSection", "USER_INFO", "bUserBlock", 0)), lstMail);
					}

				case "mailitemreceive":
				case "mailitemok":
					{
						a = Account(Long(f, "userseq"), null, false);
						long lMailSeq = Long(f, "mailseq");
						cMail m = a == null ? null : a.lstMail.Find(x => x.lSeq == lMailSeq);
						if (m == null) { strSummary = "0 (no mail " + lMailSeq + ")"; return Result(0); }
						m.bDelivered = true;
						if (strCmd == "mailitemok") m.bDone = true;
						strSummary = "1 mail " + lMailSeq + (m.bDone ? " taken" : " delivered");
						return Result(1);
					}

				case "logger2":
					a = Account(Long(f, "userseq"), null, false);
					if (a != null) a.iLogger++;
					strSummary = (a == null ? "0 (unknown user)" : "1 seq " + a.lSeq) + " type " + Get(f, "type");
					return Result(a == null ? 0 : 1);

				case "facebook":
					a = Account(Long(f, "userseq"), null, false);
					if (a != null) a.strFacebook = Get(f, "facebook");
					strSummary = a == null ? "0 (unknown user)" : "1 seq " + a.lSeq + " facebook " + a.strFacebook;
					return Result(a == null ? 0 : 1);

				case "cloudsave":
					{
						int iSlot = (int)Long(f, "slot");
						if (Get(f, "email").Length == 0 || iSlot <= 0) { strSummary = "0 (no email or slot)"; return Result(0); }
						Cloud(strCloudKey, true).iSlot = iSlot;
						strSummary = "1 " + strCloudKey + " slot " + iSlot;
						return Sets(Rows(Row("iResultCode", 1, "iSlot", iSlot)));
					}

				case "cloudload":
					if (Get(f, "email").Length == 0) { strSummary = "slot 0 (no email)"; return Sets(Rows(Row("iSlot", 0))); }
					c = Cloud(strCloudKey, true);
					if (c.iSlot == 0) c.iSlot = 1;
					strSummary = strCloudKey + " slot " + c.iSlot;
					return Sets(Rows(Row("iSlot", c.iSlot)));

				case "checkcloudload":
				case "datacloudload":
				case "datacloudloadnick":
					c = Cloud(strCloudKey, false);
					if (c == null || c.strData == null) { strSummary = "0 (no save for " + strCloudKey + ")"; return Result(0); }
					strSummary = "1 " + strCloudKey + " saved " + c.strSaveTime + " by '" + c.strNick + "'" + (strCmd == "datacloudload" ? ", " + c.strData.Length + " chars" : "");
					if (strCmd == "datacloudload")
						return Sets(Result(1)[0], Rows(Row("strSection", "DATA_INFO", "strNick", c.strNick, "strSaveTime", c.strSaveTime, "strData", XmlAscii(c.strData))));
					return Sets(Result(1)[0], Rows(Row("strSection", "DATA_INFO", "strNick", c.strNick, "strSaveTime", c.strSaveTime)));

				case "datacloudsave":
					{
						string strData = Get(f, "data");
						int iAuto = Get(f, "auto") == "1" ? 1 : 0;
						if (Get(f, "email").Length == 0 || strData.Length == 0 || Long(f, "length") != strData.Length)
						{
							strSummary = "0 (no email, or data missing or not of the given length)";
							return Sets(Rows(Row("iResultCode", 0, "btAuto", iAuto)));
						}
						c = Cloud(strCloudKey, true);
						c.strData = strData;
						c.strNick = Get(f, "nick");
						c.strSaveTime = Get(f, "time").Length > 0 ? Get(f, "time") : DateTime.Now.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture);
						strSummary = "1 " + strCloudKey + " " + strData.Length + " chars at " + c.strSaveTime + (iAuto == 1 ? " (auto)" : "");
						return Sets(Rows(Row("iResultCode", 1, "btAuto", iAuto)), Rows(Row("strSection", "DATA_INFO", "strSaveTime", c.strSaveTime)));
					}

				case "billing_google":
					strSummary = strPaid + " " + Get(f, "productId");
					return Sets(Rows(Row("iResultCode", iPaid, "bReceipt", iPaid, "strOrderId", Get(f, "orderId"), "strProductId", Get(f, "productId"))));
				case "billing_ios":
					strSummary = strPaid + " " + Get(f, "productId");
					return Sets(Rows(Row("iResultCode", iPaid, "iIOSReturn", iPaid, "strTransactionId", Get(f, "orderId"), "strProductId", Get(f, "productId"))));
				case "billing_one":
					strSummary = strPaid + " " + Get(f, "product_id");
					return Sets(Rows(Row("iResultCode", iPaid, "strProductId", Get(f, "product_id"), "strTid", Get(f, "tid"))));
				case "billing_culture":
					strSummary = strPaid + " " + Get(f, "inappCode");
					return Sets(Rows(Row("iResultCode", iPaid, "strProductId", Get(f, "inappCode"), "strControlCode", Get(f, "controlCode"))));
			}
			strSummary = null;
			return null;
		}

		cCloud Cloud(string strKey, bool bCreate)
		{
			cCloud c;
			if (!m_dicCloud.TryGetValue(strKey, out c) && bCreate) m_dicCloud[strKey] = c = new cCloud();
			return c;
		}

		static string Get(Dictionary<string, string> f, string strKey)
		{
			string v;
			return f.TryGetValue(strKey, out v) && v != null ? v : string.Empty;
		}

		static long Long(Dictionary<string, string> f, string strKey)
		{
			long l;
			return long.TryParse(Get(f, strKey), NumberStyles.Integer, CultureInfo.InvariantCulture, out l) ? l : 0;
		}

		static List<List<string>> Sets(params List<string>[] sets) { return new List<List<string>>(sets); }
		static List<string> Rows(params string[] rows) { return new List<string>(rows); }
		static List<List<string>> Result(int iResult) { return Sets(Rows(Row("iResultCode", iResult))); }

		// One row: a JSON object of name/value pairs, every value a string; text outside printable ASCII is
		// written as \u escapes (the game reads the body as ASCII).
		static string Row(params object[] kv)
		{
			StringBuilder sb = new StringBuilder("{");
			for (int i = 0; i + 1 < kv.Length; i += 2)
			{
				if (i > 0) sb.Append(',');
				Quote(sb, kv[i].ToString());
				sb.Append(':');
				Quote(sb, Convert.ToString(kv[i + 1], CultureInfo.InvariantCulture));
			}
			return sb.Append('}').ToString();
		}

		// The save's XML with text outside ASCII as character references, the same document once parsed: the game
		// reads this reply as ASCII and strips every backslash before it parses the XML.
		static string XmlAscii(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] <= 0x7e) { sb.Append(s[i]); continue; }
				int iCode = char.IsSurrogatePair(s, i) ? char.ConvertToUtf32(s[i], s[++i]) : s[i];
				sb.Append("&#").Append(iCode).Append(';');
			}
			return sb.ToString();
		}

		static void Quote(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char ch in s ?? string.Empty)
			{
				if (ch == '"' || ch == '\\') sb.Append('\\').Append(ch);
				else if (ch < 0x20 || ch > 0x7e) sb.Append("\\u").Append(((int)ch).ToString("x4"));
				else sb.Append(ch);
			}
			sb.Append('"');
		}
	}
}
