// Plain stand-in for the ActiveX objects of the soft key bar and the menu bar, which these
// machines do not have; one class serves both. It keeps what is set and gives it back, counts
// InitOCX/ExitOCX, keeps the buttons that SetSoftKeyBtn places and their enable and check states,
// and reports a press (KeyDown) on an enabled button through SoftKey with that button's module,
// procedure id and parameter. It reads no ini file: the ini file names are only kept.
using System.Collections.Generic;
using System.Linq;
using PrimaryInterOp.SoftKey;

namespace Stubs
{
	public class KeyBarStandIn : _DSoftKeyBar, _DMenuBar
	{
		/// <summary>
		/// A button as SetSoftKeyBtn placed it.
		/// </summary>
		public class Button
		{
			public string Caption;
			public string Modul;
			public short ProcID;
			public string Param;
			public short UserMode;
			public bool Enabled = true;
			public bool Checked;
		}

		public readonly SortedDictionary<short, Button> Placed = new SortedDictionary<short, Button>();
		public int InitCount;
		public int ExitCount;
		_DKeyBarEvents sink;

		public uint BackColor { get; set; }
		public stdole.StdFont Font { get; set; }
		public bool Enabled { get; set; }
		public string Version { get { return "stand-in"; } }
		public short UserMode { get; set; }
		public string IniFileName { get; set; }
		public string IniUserFileName { get; set; }
		public short Buttons { get; set; }
		public short Gap { get; set; }
		public string ModulIdent { get; private set; }
		public string LineIdent { get; private set; }
		public string ButtonKeys { get; set; }

		/// <summary>
		/// The captions of the placed buttons in button order, separated by ';'.
		/// </summary>
		public string ButtonNames { get { return string.Join(";", Placed.Values.Select(b => b.Caption)); } }

		/// <summary>
		/// Takes the control's multicaster, as the connection point would.
		/// </summary>
		public void Advise(_DKeyBarEvents sink) { this.sink = sink; }

		public void AboutBox() { }
		public void InitOCX() { InitCount++; }
		public void ExitOCX() { ExitCount++; }
		public void ClosePopUpMenu() { }
		public void NewLanguage() { }

		public short SetSoftKeyBar(string strModul, string strEntry)
		{
			ModulIdent = strModul;
			LineIdent = strEntry;
			return 0;
		}

		public short SetSoftKeyBtn(short nButton, string strCaption, string strModul, short nProcID, string strParam, short nUserMode)
		{
			Placed[nButton] = new Button { Caption = strCaption, Modul = strModul, ProcID = nProcID, Param = strParam, UserMode = nUserMode };
			return 0;
		}

		public void EnableModulProc(string strModul, short nProcID, bool bEnable)
		{
			foreach (Button b in Placed.Values.Where(b => b.Modul == strModul && b.ProcID == nProcID)) b.Enabled = bEnable;
		}

		public void CheckModulProc(string strModul, short nProcID, bool bCheck)
		{
			foreach (Button b in Placed.Values.Where(b => b.Modul == strModul && b.ProcID == nProcID)) b.Checked = bCheck;
		}

		public void EnableModulProcAll(string strModul, bool bEnable)
		{
			foreach (Button b in Placed.Values.Where(b => b.Modul == strModul)) b.Enabled = bEnable;
		}

		public void EnableButton(string strButton, bool bEnable)
		{
			foreach (Button b in Placed.Values.Where(b => b.Caption == strButton)) b.Enabled = bEnable;
		}

		public bool get_EnableState(short nButton) { return Placed.ContainsKey(nButton) && Placed[nButton].Enabled; }
		public bool get_CheckState(short nButton) { return Placed.ContainsKey(nButton) && Placed[nButton].Checked; }

		public void KeyDown(short nIndex)
		{
			Button b;
			if (sink != null && Placed.TryGetValue(nIndex, out b) && b.Enabled) sink.SoftKey(b.Modul, b.ProcID, b.Param);
		}

		public void KeyUp(short nIndex) { }

		public void GetMenuInfo(string strMenuText, ref bool bExist, ref bool bEnabled, ref bool bChecked, ref bool bPopup, ref bool bHilited, ref short nShortCut, ref short nCount)
		{
			Button b = Placed.Values.FirstOrDefault(x => x.Caption == strMenuText);
			bExist = b != null;
			bEnabled = bExist && b.Enabled;
			bChecked = bExist && b.Checked;
			bPopup = false;
			bHilited = false;
			nShortCut = 0;
			nCount = 0;
		}
	}
}
