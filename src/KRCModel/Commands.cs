/*
 * Declares four event delegates and their argument classes. Each class keeps its values in
 * readonly fields set once by its constructor, so a handler can read them but not change them.
 */
namespace BelneVel.KRCModel.Commands
{
	#region Delegates and Event-Arg Classes

	public delegate void StateKeyEventHandler(object sender, StateKeyEventArgs ea);
	public delegate void CheckModulProcEventHandler(object sender, CheckModulProcEventArgs ea);
	public delegate void EnableModulProcEventHandler(object sender, EnableModulProcEventArgs ea);
	public delegate void IncrementEventHandler(object sender, IncrementEventArgs ea);

	/// <summary>
	/// Carries the key's state and whether the plus side of the key was pressed.
	/// </summary>
	public class StateKeyEventArgs {
		public readonly int State;
		public readonly bool Plus;
		public StateKeyEventArgs(int nState, bool bPlus) {
			State=nState;
			Plus=bPlus;
		}
	}
	public class CheckModulProcEventArgs {
		public readonly string Modul;
		/// <summary>
		/// A short, as in the ActiveX objects' CheckModulProc and EnableModulProc events, which
		/// carry the procedure id but no module name.
		/// </summary>
		public readonly short ProcID;
		public readonly bool Check;
		public CheckModulProcEventArgs(string modul, short procId, bool check) {
			Modul=modul;
			ProcID=procId;
			Check=check;
		}
	}
	public class EnableModulProcEventArgs {
		public readonly string Modul;
		public readonly short ProcID;
		public readonly bool Enable;
		public EnableModulProcEventArgs(string modul, short procId, bool enable) {
			Modul=modul;
			ProcID=procId;
			Enable=enable;
		}
	}
	public class IncrementEventArgs {
		public readonly bool Plus;
		public readonly int Step;
		public IncrementEventArgs(bool plus, int step) {
			Plus=plus;
			Step=step;
		}
	}

	#endregion
}
