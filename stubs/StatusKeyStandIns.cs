// Plain stand-ins for the status keys' ActiveX objects, which these machines do not have. Each
// keeps what is set and gives it back, marks InitOCX/ExitOCX as started and stopped, and writes
// the calls that reach it into Calls, in order. It calls its sink only where this library says
// the control reports something (SetIncState through NewIncState); the other events come from
// the device, and a caller raises them through the control's multicaster.
using System.Collections.Generic;
using PrimaryInterOp;
using PrimaryInterOp.MoveStatKey;
using PrimaryInterOp.ParaStatKey;
using PrimaryInterOp.UserStatKey;

namespace Stubs
{
	/// <summary>
	/// Members that every status key's object shares.
	/// </summary>
	public class StatKeyStandIn : _DStatKey
	{
		public readonly List<string> Calls = new List<string>();
		public bool Started;
		public string Text;
		short state;
		short userMode;

		public bool Enabled { get; set; }
		public stdole.StdFont Font { get; set; }
		public string Version { get { return "stand-in"; } }
		public short NumStates { get; set; }
		public short LogLevel { get; set; }
		public object Value { get; private set; }
		public short State { get { return state; } set { state = Log("State", value); } }
		public short UserMode { get { return userMode; } set { userMode = Log("UserMode", value); } }

		public void AboutBox() { Calls.Add("AboutBox"); }
		public void InitOCX() { Started = true; Calls.Add("InitOCX"); }
		public void ExitOCX() { Started = false; Calls.Add("ExitOCX"); }
		public void KeyDown(bool bSecond) { Calls.Add("KeyDown(" + bSecond + ")"); }
		public void KeyUp(bool bSecond) { Calls.Add("KeyUp(" + bSecond + ")"); }
		public void SetText(string strText) { Text = strText; Calls.Add("SetText(" + strText + ")"); }
		public void SetValue(object value) { Value = value; Calls.Add("SetValue(" + value + ")"); }

		public short ModulProc(short nProcID, string strParaList)
		{
			Calls.Add("ModulProc(" + nProcID + "," + strParaList + ")");
			return 0;
		}

		/// <summary>
		/// Writes a property set into Calls and gives the value back to be kept.
		/// </summary>
		protected T Log<T>(string property, T value)
		{
			Calls.Add(property + "=" + value);
			return value;
		}
	}

	public class CoordStatKeyStandIn : StatKeyStandIn, _DCoordStatKey
	{
	}

	public class ModeStatKeyStandIn : StatKeyStandIn, _DModeStatKey
	{
		_DModeStatKeyEvents sink;

		public bool SafetySwitch { get; set; }
		public bool MouseMove { get; set; }
		public bool KeyMove { get; set; }
		public bool AsyncMove { get; set; }
		public bool UserKeys { get; set; }

		/// <summary>
		/// Takes the control's multicaster, as the connection point would.
		/// </summary>
		public void Advise(_DModeStatKeyEvents sink) { this.sink = sink; }

		public void SetKeyMove(short nKey1, short nKey2, short nKey3, short nKey4, short nKey5, short nKey6)
		{
			Calls.Add(string.Format("SetKeyMove({0},{1},{2},{3},{4},{5})", nKey1, nKey2, nKey3, nKey4, nKey5, nKey6));
		}

		public void SetIncState(short nState)
		{
			Calls.Add("SetIncState(" + nState + ")");
			if (sink != null) sink.NewIncState(nState);
		}
	}

	public class EAxisStatKeyStandIn : StatKeyStandIn, _DEAxisStatKey
	{
		/// <summary>
		/// The key mappings that GetKeyMove reports.
		/// </summary>
		public readonly short[] KeyMove = new short[6];
		bool cart;
		short modeState;
		bool robot;
		bool external;

		public bool Cart { get { return cart; } set { cart = Log("Cart", value); } }
		public short ModeState { get { return modeState; } set { modeState = Log("ModeState", value); } }
		public bool Robot { get { return robot; } set { robot = Log("Robot", value); } }
		public bool Extern { get { return external; } set { external = Log("Extern", value); } }

		public void GetKeyMove(ref short nKey1, ref short nKey2, ref short nKey3, ref short nKey4, ref short nKey5, ref short nKey6)
		{
			nKey1 = KeyMove[0]; nKey2 = KeyMove[1]; nKey3 = KeyMove[2];
			nKey4 = KeyMove[3]; nKey5 = KeyMove[4]; nKey6 = KeyMove[5];
		}
	}

	public class StepStatKeyStandIn : StatKeyStandIn, _DStepStatKey
	{
	}

	public class IncStatKeyStandIn : StatKeyStandIn, _DIncStatKey
	{
	}

	public class OvProStatKeyStandIn : StatKeyStandIn, _DOvProStatKey
	{
	}

	public class OvJogStatKeyStandIn : StatKeyStandIn, _DOvJogStatKey
	{
	}

	public class MoveStatKeyStandIn : StatKeyStandIn, _DMoveStatKey
	{
		short keyIndex;

		public short Achse { get; set; }
		public bool Cart { get; set; }
		public short KeyIndex { get { return keyIndex; } set { keyIndex = Log("KeyIndex", value); } }
	}

	public class DomStatKeyStandIn : StatKeyStandIn, _DDomStatKey
	{
	}

	public class ParaStatKeyStandIn : StatKeyStandIn, _DParaStatKey
	{
		public short Repeat { get; set; }
		public short Delay { get; set; }
		public short Delay1 { get; set; }
		public short Delay2 { get; set; }
	}

	public class UserStatKeyStandIn : StatKeyStandIn, _DUserStatKey
	{
		public string UserText { get; set; }
	}
}
