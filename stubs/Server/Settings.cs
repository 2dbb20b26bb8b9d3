// Stand-in for the game's servers: the ports and version they serve, read from the game's default settings file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace ServerStandIn
{
	public class Settings
	{
		public string strPath;
		public List<int> lstHttpPorts = new List<int>();	// account, then time/time2/time3 where they differ
		public int iChatPort;
		public string strVersionName = string.Empty;
		public int iVersionCode;

		public static string FindFile()
		{
			List<string> lstStart = new List<string> { Environment.GetEnvironmentVariable("GAME_ROOT"), Directory.GetCurrentDirectory(), AppContext.BaseDirectory };
			foreach (string strStart in lstStart)
			{
				for (DirectoryInfo dir = string.IsNullOrEmpty(strStart) ? null : new DirectoryInfo(strStart); dir != null; dir = dir.Parent)
				{
					string strFile = Path.Combine(dir.FullName, "Assets", "StreamingAssets", "DefaultSetting.xml");
					if (File.Exists(strFile)) return strFile;
				}
			}
			return null;
		}

		public static Settings Load(string strFile)
		{
			strFile = strFile ?? FindFile();
			if (strFile == null || !File.Exists(strFile)) return null;
			XmlDocument doc = new XmlDocument { XmlResolver = null };
			doc.Load(strFile);
			Settings s = new Settings { strPath = strFile };
			foreach (XmlElement e in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
			{
				int iPort;
				int.TryParse(e.GetAttribute("port"), out iPort);
				string strName = e.GetAttribute("name");
				if (e.Name == "Version")
				{
					s.strVersionName = strName;
					int.TryParse(e.GetAttribute("code"), out s.iVersionCode);
				}
				else if (e.Name == "Setting" && strName == "chat") s.iChatPort = iPort;
				else if (e.Name == "Setting" && (strName == "account" || strName.StartsWith("time")) && iPort > 0 && !s.lstHttpPorts.Contains(iPort))
					s.lstHttpPorts.Insert(strName == "account" ? 0 : s.lstHttpPorts.Count, iPort);
			}
			return s;
		}
	}
}
