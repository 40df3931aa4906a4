/*
 * Declares the shared contracts for the key controls. It holds event delegates with small argument
 * classes, a move-mode enum built from bit values, and interfaces for a soft key bar, for test
 * access to it, and for a family of status keys. Each specialised key interface extends
 * IStatusKey. Code holding any of them can therefore use Text, Value, State and Enabled and
 * subscribe to StateChanged and the key events. The argument classes fix their values in the
 * constructor through readonly fields, except AutoInitializingEventArgs, which carries a writable
 * result.
 */
using System;
using System.Windows.Forms;
using BelneVel.KRCModel.Commands;

namespace BelneVel.AxControls
{
	#region Delegates and Event-Arg Classes

	public delegate void AutoInitializingEventHandler(object sender, AutoInitializingEventArgs ea);
	public delegate void IncStateChangedEventHandler(object sender, IncStateChangedEventArgs ea);
	public delegate void SoftKeyEventHandler(object sender, SoftKeyEventArgs ea);
	public delegate void SafetySwitchChangedEventHandler(object sender, SafetySwitchChangedEventArgs ea);
	public delegate void StateChangedEventHandler(object sender,StateChangedEventArgs ea);

	public class SoftKeyEventArgs {
		public readonly string Modul;
		public readonly short ProcID;
		public readonly string Parameter;
		public SoftKeyEventArgs(string modul,short procId,string parameter){
			Modul=modul;
			ProcID=procId;
			Parameter=parameter;}
	}
	public class AutoInitializingEventArgs {
		/// <summary>
		/// This field is public and writable and starts as true, so a handler of AutoInitializing
		/// can set it to false on the shared argument object.
		/// </summary>
		public bool Ok=true;
		public AutoInitializingEventArgs() {
		}
	}
	public class SafetySwitchChangedEventArgs {
		public readonly bool SafetySwitch;
		public SafetySwitchChangedEventArgs(bool bSafetySwitch) {
			SafetySwitch=bSafetySwitch;
		}
	}
	public class IncStateChangedEventArgs {
		public readonly short State;
		public IncStateChangedEventArgs(short nState) {
			State=nState;
		}
	}
	public class StateChangedEventArgs {
		/// <summary>
		/// The state is an int here, while IncStateChangedEventArgs uses a short, so a 16-bit state
		/// passed in widens without loss.
		/// </summary>
		public readonly int State;
		public StateChangedEventArgs(int iState) {
			State=iState;
		}
	}

	#endregion

	#region Enums

	/// <summary>
	/// NoMove, User, Mouse and Key are distinct bits (1, 2, 4, 8). The combined members are their
	/// sums, which equal bitwise ORs, for example MouseUser is 2+4=6 and KeyMove is 8+1=9. Prog is
	/// 0, the combination with no bits set.
	/// </summary>
	public enum MoveKeyModes{Prog=0,NoMove=1,User=2,Mouse=4,MouseMove=NoMove+Mouse,MouseUser=User+Mouse,Key=8,KeyMove=Key+NoMove,KeyUser=Key+User};

	#endregion

	#region Interfaces

	public interface IKeyBarTest {
		/// <summary>
		/// Results come back only through the ref parameters: the caller passes variables and reads
		/// back the existence, enabled, checked, popup and highlight flags plus a shortcut and a
		/// count.
		/// </summary>
		void GetMenuInfo(string strMenuText, ref bool bExist, ref bool bEnabled, ref bool bChecked, ref bool bPopup, ref bool bHilited, ref short nShortCut, ref short nCount);
		bool EnableState(short nButton);
		bool CheckState(short nButton);

		string ButtonKeys{get;}
		string ButtonNames{get;}
		string LineIdent{get;}
		string ModulIdent{get;}
	}

	public interface IKeyBar {
		event SoftKeyEventHandler SoftKey;
		event AutoInitializingEventHandler AutoInitializing;
		event EventHandler AutoInitialized;

		short Buttons{get;set;}
		short Gap{get;set;}
		short UserMode{get;set;}
		string IniFileName{get;set;}
		string IniUserFileName{get;set;}

		void Init();
		short SetSoftKeyBar(string strModul, string strEntry);
		short SetSoftKeyBtn(short nButton,string strCaption,string strModul,short nProcID,string strParam, short nUserMode);
		void EnableModulProc(string strModul,short nProcID,bool bEnable);
		void CheckModulProc(string strModul,short nProcID,bool bCheck);
		void EnableModulProcAll(string strModul,bool bEnable);
		void EnableButton(string strButton,bool bEnable);

		void KeyUp(short nIndex);
		void KeyDown(short nIndex);
		void ClosePopUpMenu();
		void NewLanguage();
	}

	public interface IStatusKey {
		event StateChangedEventHandler StateChanged;
		event StateKeyEventHandler KeyClick;
		event StateKeyEventHandler KeyUp;
		event StateKeyEventHandler KeyDown;

		void DoKeyDown(bool bSecond);
		void DoKeyUp(bool bSecond);

		string Text{get;set;}
		string Value{get;set;}

		/// <summary>
		/// NumStates is read-only, so the implementation fixes the number of states, while callers
		/// may set State itself.
		/// </summary>
		short NumStates{get;}
		short State{get;set;}

		short UserMode{get;set;}
		short LogLevel{get;set;}

		bool Enabled{get;set;}
	}

	public interface IEAxisKey : IStatusKey {
		/// <summary>
		/// The mappings are readable here, whereas IModeKey declares MoveKeyMappings write-only, so
		/// one read-write property can satisfy both.
		/// </summary>
		short[] MoveKeyMappings{get;}
		MoveKeyModes MoveKeyMode{get;set;}

		bool Cartesian{get;set;}
		bool Robot{get;set;}
		bool Extern{get;set;}
		void ReconfigExtAxis();
	}

	public interface IMoveKey : IStatusKey {
		bool Cartesian{get;set;}
		short Axis{get;set;}
		short KeyIndex{get;set;}
	}

	public interface IOverrideKey:IStatusKey {
		void ToggleRange();
		event CheckModulProcEventHandler CheckModulProc;
		event EnableModulProcEventHandler EnableModulProc;
	}

	public interface IParameterKey:IStatusKey {
		short Repeat{get;set;}
		short Delay{get;set;}
		short Delay1{get;set;}
		short Delay2{get;set;}
		event IncrementEventHandler Increment;
	}

	public interface IModeKey:IStatusKey {
		bool SafetySwitch{get;set;}
		bool MouseMove{get;set;}
		bool KeyMove{get;set;}
		bool AsyncMove{get;set;}
		bool UserKeys{get;set;}
		/// <summary>
		/// This property and IncState are write-only, so callers push values in and cannot read
		/// them back through this interface.
		/// </summary>
		short[] MoveKeyMappings{set;}

		short IncState{set;}

		/// <summary>
		/// These events report changes to the safety switch and the increment state as argument
		/// objects carrying the new value.
		/// </summary>
		event SafetySwitchChangedEventHandler SafetySwitchChanged;
		event IncStateChangedEventHandler IncStateChanged;
	}

	public interface IUserKey:IStatusKey {
		string UserText{get;set;}
	}
	#endregion
}
