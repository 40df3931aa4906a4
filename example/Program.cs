using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BelneVel.AxControls;
using BelneVel.AxMoveStatKeyLib;
using BelneVel.AxSoftKeyLib;
using Stubs;

namespace Example
{
	/// <summary>
	/// Uses the controls as a caller does: places them on a form and talks to them through their
	/// interfaces. ComActivation and the stand-ins play the part that COM and the ActiveX objects
	/// play on Windows.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			var form = new Form();
			// Reading Handle creates the form's window, through which the ini watcher's events
			// reach the bar.
			IntPtr handle = form.Handle;
			var softKeyBar = new AxSoftKeyBar();
			var modeKey = new AxModeStatKey();
			var coordKey = new AxCoordStatKey();
			form.Controls.AddRange(new Control[] { softKeyBar, modeKey, coordKey });

			var barObject = new KeyBarStandIn();
			barObject.Advise(new AxSoftKeyBarEventMulticaster(softKeyBar));
			ComActivation.Activate(softKeyBar, barObject);
			var modeObject = new ModeStatKeyStandIn();
			modeObject.Advise(new AxModeStatKeyEventMulticaster(modeKey));
			ComActivation.Activate(modeKey, modeObject);
			ComActivation.Activate(coordKey, new CoordStatKeyStandIn());

			IKeyBar bar = softKeyBar;
			bool reloaded = false;
			bar.SoftKey += (s, e) => Console.WriteLine("SoftKey: {0} {1} {2}", e.Modul, e.ProcID, e.Parameter);
			bar.AutoInitializing += (s, e) => Console.WriteLine("AutoInitializing");
			bar.AutoInitialized += (s, e) => { Console.WriteLine("AutoInitialized"); reloaded = true; };
			IModeKey mode = modeKey;
			mode.IncStateChanged += (s, e) => Console.WriteLine("IncStateChanged: {0}", e.State);

			string folder = Path.Combine(Path.GetTempPath(), "AxControlsExample");
			Directory.CreateDirectory(folder);
			string iniFile = Path.Combine(folder, "softkeys.ini");
			File.WriteAllText(iniFile, "[SoftKeys]\n");
			bar.IniFileName = iniFile;
			bar.Init();
			bar.SetSoftKeyBtn(0, "Start", "Program", 1, "main.src", 0);
			bar.SetSoftKeyBtn(1, "Stop", "Program", 2, "", 0);
			Console.WriteLine("Buttons: {0}", ((IKeyBarTest)bar).ButtonNames);
			bar.KeyDown(0);
			bar.KeyUp(0);

			mode.SafetySwitch = true;
			Console.WriteLine("SafetySwitch: {0}", mode.SafetySwitch);
			mode.IncState = 2;

			IStatusKey status = coordKey;
			status.Text = "World";
			status.Value = "1";
			status.State = 3;
			Console.WriteLine("Status key: {0} {1} {2}", status.Text, status.Value, status.State);

			// Init above already raised AutoInitialized and set the flag, so it is cleared before
			// the write that should trigger the reload.
			reloaded = false;
			File.AppendAllText(iniFile, "Key=1\n");
			var watch = Stopwatch.StartNew();
			while (!reloaded && watch.ElapsedMilliseconds < 5000)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Directory.Delete(folder, true);
		}
	}
}
