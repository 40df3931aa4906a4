// Stand-in for the interop assemblies of the status keys' ActiveX controls (MoveStatKey,
// ParaStatKey and UserStatKey type libraries), which these machines do not have. It holds only
// the members that the wrappers in src/ call, each typed as its callers use it.
namespace PrimaryInterOp
{
	/// <summary>
	/// Members that every status key's ActiveX object offers.
	/// </summary>
	public interface _DStatKey
	{
		bool Enabled { get; set; }
		stdole.StdFont Font { get; set; }
		string Version { get; }
		short NumStates { get; }
		short State { get; set; }
		short UserMode { get; set; }
		short LogLevel { get; set; }

		void AboutBox();
		void InitOCX();
		void ExitOCX();
		void KeyDown(bool bSecond);
		void KeyUp(bool bSecond);
		void SetText(string strText);
		void SetValue(object value);
	}

	/// <summary>
	/// Events that every status key's ActiveX object raises.
	/// </summary>
	public interface _DStatKeyEvents
	{
		void StateChanged(short nState);
		void StatKeyUp(short nState, bool bPlus);
		void StatKeyDown(short nState, bool bPlus);
		void StatKeyClick(short nState, bool bPlus);
		void CheckModulProc(short nProcID, bool bCheck);
		void EnableModulProc(short nProcID, bool bEnable);
		void InitOK(bool bOK);
		void Help(string strModule, string strKey);
	}
}

namespace PrimaryInterOp.MoveStatKey
{
	public interface _DCoordStatKey : _DStatKey
	{
	}

	public interface _DCoordStatKeyEvents : _DStatKeyEvents
	{
	}

	public interface _DModeStatKey : _DStatKey
	{
		bool SafetySwitch { get; set; }
		bool MouseMove { get; set; }
		bool KeyMove { get; set; }
		bool AsyncMove { get; set; }
		bool UserKeys { get; set; }

		void SetKeyMove(short nKey1, short nKey2, short nKey3, short nKey4, short nKey5, short nKey6);
		void SetIncState(short nState);
	}

	public interface _DModeStatKeyEvents : _DStatKeyEvents
	{
		void NewIncState(short nState);
		void DrivesOkChanged(bool bOK);
		void SafetySwitchChanged(bool bSafetySwitch);
		void NewModeOP(short nModeOP);
	}

	public interface _DEAxisStatKey : _DStatKey
	{
		bool Cart { get; set; }
		short ModeState { get; set; }
		bool Robot { get; set; }
		bool Extern { get; set; }

		void GetKeyMove(ref short nKey1, ref short nKey2, ref short nKey3, ref short nKey4, ref short nKey5, ref short nKey6);
		short ModulProc(short nProcID, string strParaList);
	}

	public interface _DEAxisStatKeyEvents : _DStatKeyEvents
	{
	}

	public interface _DStepStatKey : _DStatKey
	{
	}

	public interface _DStepStatKeyEvents : _DStatKeyEvents
	{
	}

	public interface _DIncStatKey : _DStatKey
	{
	}

	public interface _DIncStatKeyEvents : _DStatKeyEvents
	{
	}

	public interface _DOvProStatKey : _DStatKey
	{
		object Value { get; }

		short ModulProc(short nProcID, string strParaList);
	}

	public interface _DOvProStatKeyEvents : _DStatKeyEvents
	{
		void NewValue(short nValue);
	}

	public interface _DOvJogStatKey : _DStatKey
	{
		object Value { get; }

		short ModulProc(short nProcID, string strParaList);
	}

	public interface _DOvJogStatKeyEvents : _DStatKeyEvents
	{
		void NewValue(short nValue);
	}

	public interface _DMoveStatKey : _DStatKey
	{
		short Achse { get; set; }
		bool Cart { get; set; }
		short KeyIndex { get; set; }
	}

	public interface _DMoveStatKeyEvents : _DStatKeyEvents
	{
	}

	public interface _DDomStatKey : _DStatKey
	{
		short ModulProc(short nProcID, string strParaList);
	}

	public interface _DDomStatKeyEvents : _DStatKeyEvents
	{
	}
}

namespace PrimaryInterOp.ParaStatKey
{
	public interface _DParaStatKey : _DStatKey
	{
		short Repeat { get; set; }
		short Delay { get; set; }
		short Delay1 { get; set; }
		short Delay2 { get; set; }
	}

	public interface _DParaStatKeyEvents : _DStatKeyEvents
	{
		void IncParam(bool bPlus, short nStep);
	}
}

namespace PrimaryInterOp.UserStatKey
{
	public interface _DUserStatKey : _DStatKey
	{
		string UserText { get; set; }
	}

	public interface _DUserStatKeyEvents : _DStatKeyEvents
	{
	}
}
