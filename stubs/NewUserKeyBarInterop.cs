// Stand-in for the interop assembly of the new user key bar's ActiveX control (NewUserKeyBar
// type library), which these machines do not have. It holds only the members that
// AxNewUserKeyBar calls, each typed as its callers use it.
namespace InterOp.NewUserKeyBar
{
	/// <summary>
	/// Result of the bar's requests.
	/// </summary>
	public enum USKB_ERROR
	{
		USKB_NO_ERROR = 0
	}

	/// <summary>
	/// Procedure ids for ModulProc; the caller names the procedure.
	/// </summary>
	public enum MODUL_PROC_ID
	{
	}

	public interface _NewUserKeyBar
	{
		string REG_KEY_PATH { get; }
		stdole.StdFont Font { get; set; }
		string DefaultKeyBar { get; set; }
		string LastRequestedKeyBar { get; }
		string Version { get; }
		short Spacing { get; set; }
		short UserMode { get; set; }

		void DoKeyUp(short nIndex);
		void DoKeyDown(short nIndex);
		USKB_ERROR RequireKeyBar(string szModuleName, string szKeyBarName);
		USKB_ERROR RequireKey(string szModuleName, string szKeyName, short nIndex);
		USKB_ERROR ModulProc(MODUL_PROC_ID nProcID, string strParaList);
		void SafetySwitchChanged(bool bOK);
		void NewLanguage();
		void InitOCX();
		void ExitOCX();
	}

	/// <summary>
	/// Events that the new user key bar raises.
	/// </summary>
	public interface __NewUserKeyBar
	{
		void InitOK(bool bOK);
		void EnableModulProc(short nProcID, bool bEnable);
		void CheckModulProc(short nProcID, bool bCheck);
	}
}
