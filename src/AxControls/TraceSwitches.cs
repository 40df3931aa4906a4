using System.Diagnostics;

namespace BelneVel.AxControls
{
	/// <summary>
	/// Trace switches of the controls. General is off unless the application's configuration
	/// file sets its level.
	/// </summary>
	public sealed class TraceSwitches
	{
		public static readonly TraceSwitch General = new TraceSwitch("General", "AxControls: handle and ini file tracing");

		private TraceSwitches()
		{
		}
	}
}
