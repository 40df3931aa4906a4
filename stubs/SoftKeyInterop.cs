// Stand-in for the interop assembly of the soft key bar's and menu bar's ActiveX controls
// (SoftKey type library), which these machines do not have. It holds only the members that
// AxSoftKeyBar and AxMenuBar call, each typed as its callers use it.
namespace PrimaryInterOp.SoftKey
{
	/// <summary>
	/// Members that the soft key bar and the menu bar both offer.
	/// </summary>
	public interface _DKeyBar
	{
		uint BackColor { get; set; }
		stdole.StdFont Font { get; set; }
		bool Enabled { get; set; }
		string Version { get; }
		short UserMode { get; set; }
		string IniFileName { get; set; }
		string IniUserFileName { get; set; }
		short Buttons { get; set; }
		short Gap { get; set; }
		string ModulIdent { get; }
		string LineIdent { get; }
		string ButtonNames { get; }
		string ButtonKeys { get; }

		void AboutBox();
		void InitOCX();
		void ExitOCX();
		short SetSoftKeyBar(string strModul, string strEntry);
		short SetSoftKeyBtn(short nButton, string strCaption, string strModul, short nProcID, string strParam, short nUserMode);
		void EnableModulProc(string strModul, short nProcID, bool bEnable);
		void CheckModulProc(string strModul, short nProcID, bool bCheck);
		void EnableModulProcAll(string strModul, bool bEnable);
		void EnableButton(string strButton, bool bEnable);
		void KeyUp(short nIndex);
		void KeyDown(short nIndex);
		void ClosePopUpMenu();
		void NewLanguage();
		void GetMenuInfo(string strMenuText, ref bool bExist, ref bool bEnabled, ref bool bChecked, ref bool bPopup, ref bool bHilited, ref short nShortCut, ref short nCount);
		bool get_CheckState(short nButton);
		bool get_EnableState(short nButton);
	}

	/// <summary>
	/// Events that the soft key bar and the menu bar both raise.
	/// </summary>
	public interface _DKeyBarEvents
	{
		void SoftKey(string strModul, short nProcID, string strParam);
		void CheckModulProc(short nProcID, bool bCheck);
		void EnableModulProc(short nProcID, bool bEnable);
		void InitOK(bool bOK);
		void Help(string strModule, string strKey);
	}

	public interface _DSoftKeyBar : _DKeyBar
	{
	}

	public interface _DSoftKeyBarEvents : _DKeyBarEvents
	{
	}

	public interface _DMenuBar : _DKeyBar
	{
	}

	public interface _DMenuBarEvents : _DKeyBarEvents
	{
	}
}
