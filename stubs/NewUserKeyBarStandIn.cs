// Plain stand-in for the new user key bar's ActiveX object, which these machines do not have. It
// keeps what is set and gives it back, reports a fixed Version and REG_KEY_PATH of its own, keeps
// the key bar last asked for and the keys placed, marks InitOCX/ExitOCX as started and stopped,
// and writes the calls that reach it into Calls, in order. Its events (InitOK, EnableModulProc,
// CheckModulProc) come from the device: a caller raises them through the control's multicaster.
using System.Collections.Generic;
using InterOp.NewUserKeyBar;

namespace Stubs
{
	public class NewUserKeyBarStandIn : _NewUserKeyBar
	{
		public readonly List<string> Calls = new List<string>();
		/// <summary>
		/// The keys that RequireKey placed: index to module and key name.
		/// </summary>
		public readonly SortedDictionary<short, KeyValuePair<string, string>> Keys = new SortedDictionary<short, KeyValuePair<string, string>>();
		public bool Started;
		short userMode;

		public string REG_KEY_PATH { get { return @"Software\Stubs\NewUserKeyBar"; } }
		public string Version { get { return "stand-in"; } }
		public stdole.StdFont Font { get; set; }
		public string DefaultKeyBar { get; set; }
		public string LastRequestedKeyBar { get; private set; }
		public short Spacing { get; set; }
		public short UserMode { get { return userMode; } set { userMode = value; Calls.Add("UserMode=" + value); } }

		public void InitOCX() { Started = true; Calls.Add("InitOCX"); }
		public void ExitOCX() { Started = false; Calls.Add("ExitOCX"); }
		public void DoKeyDown(short nIndex) { Calls.Add("DoKeyDown(" + nIndex + ")"); }
		public void DoKeyUp(short nIndex) { Calls.Add("DoKeyUp(" + nIndex + ")"); }
		public void SafetySwitchChanged(bool bOK) { Calls.Add("SafetySwitchChanged(" + bOK + ")"); }
		public void NewLanguage() { Calls.Add("NewLanguage"); }

		public USKB_ERROR RequireKeyBar(string szModuleName, string szKeyBarName)
		{
			LastRequestedKeyBar = szKeyBarName;
			return USKB_ERROR.USKB_NO_ERROR;
		}

		public USKB_ERROR RequireKey(string szModuleName, string szKeyName, short nIndex)
		{
			Keys[nIndex] = new KeyValuePair<string, string>(szModuleName, szKeyName);
			return USKB_ERROR.USKB_NO_ERROR;
		}

		public USKB_ERROR ModulProc(MODUL_PROC_ID nProcID, string strParaList)
		{
			Calls.Add("ModulProc(" + (int)nProcID + "," + strParaList + ")");
			return USKB_ERROR.USKB_NO_ERROR;
		}
	}
}
