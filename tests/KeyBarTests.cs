using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using BelneVel.AxControls;
using BelneVel.AxSoftKeyLib;
using PrimaryInterOp.SoftKey;
using Stubs;
using Xunit;

namespace AxControls.Tests
{
	/// <summary>
	/// The soft key bar and the menu bar, activated with their stand-in.
	/// </summary>
	public class KeyBarTests
	{
		static IKeyBar Activate(AxHost bar, KeyBarStandIn ocx)
		{
			// The cast to _DKeyBarEvents gives both branches one type; a control that is not a
			// soft key bar is cast to AxMenuBar.
			ocx.Advise(bar is AxSoftKeyBar ? (_DKeyBarEvents)new AxSoftKeyBarEventMulticaster((AxSoftKeyBar)bar) : new AxMenuBarEventMulticaster((AxMenuBar)bar));
			ComActivation.Activate(bar, ocx);
			return (IKeyBar)bar;
		}

		/// <summary>
		/// Each call yields new controls, so no test reuses a bar another has activated.
		/// </summary>
		static IEnumerable<AxHost> Bars()
		{
			yield return new AxSoftKeyBar();
			yield return new AxMenuBar();
		}

		[Fact]
		public void ButtonsAreSetEnabledCheckedAndPressed()
		{
			foreach (AxHost control in Bars())
			{
				var ocx = new KeyBarStandIn();
				IKeyBar bar = Activate(control, ocx);
				IKeyBarTest test = (IKeyBarTest)bar;
				// Activation alone has already started the object once.
				Assert.Equal(1, ocx.InitCount);

				bar.Buttons = 8;
				bar.Gap = 4;
				bar.UserMode = 2;
				Assert.Equal(new short[] { 8, 4, 2 }, new[] { bar.Buttons, bar.Gap, bar.UserMode });
				Assert.Equal(0, bar.SetSoftKeyBar("Editor", "Main"));
				Assert.Equal("Editor", test.ModulIdent);
				Assert.Equal("Main", test.LineIdent);
				bar.SetSoftKeyBtn(0, "Open", "Editor", 1, "file", 0);
				bar.SetSoftKeyBtn(1, "Save", "Editor", 2, "", 0);
				Assert.Equal("Open;Save", test.ButtonNames);

				// Only Save has procedure 2 and only Open has procedure 1, so the enable states
				// become {true, false} and the check states {true, false}.
				bar.EnableModulProc("Editor", 2, false);
				bar.CheckModulProc("Editor", 1, true);
				Assert.Equal(new[] { true, false }, new[] { test.EnableState(0), test.EnableState(1) });
				Assert.Equal(new[] { true, false }, new[] { test.CheckState(0), test.CheckState(1) });
				// Both buttons are disabled here, then Save is enabled again by caption; Open
				// stays disabled but checked, giving {true, false, true}.
				bar.EnableModulProcAll("Editor", false);
				bar.EnableButton("Save", true);
				bool exist = false, enabled = true, check = false, popup = false, hilited = false;
				short shortCut = 0, count = 0;
				test.GetMenuInfo("Open", ref exist, ref enabled, ref check, ref popup, ref hilited, ref shortCut, ref count);
				Assert.Equal(new[] { true, false, true }, new[] { exist, enabled, check });
				Assert.True(test.EnableState(1));

				var seen = new List<string>();
				bar.SoftKey += (s, e) => { Assert.Same(bar, s); seen.Add(e.Modul + " " + e.ProcID + " " + e.Parameter); };
				// Open is disabled, so only the press on Save reports; its empty parameter leaves
				// the trailing space in "Editor 2 ".
				bar.KeyDown(0);
				bar.KeyUp(0);
				bar.KeyDown(1);
				bar.KeyUp(1);
				Assert.Equal(new[] { "Editor 2 " }, seen);
			}
		}

		[Fact]
		public void UserModeSetAfterAttachingIsWhatCreationApplies()
		{
			foreach (AxHost control in Bars())
			{
				var ocx = new KeyBarStandIn();
				IKeyBar bar = (IKeyBar)control;
				bar.UserMode = 1;
				ComActivation.Attach(control, ocx);
				// Set while the object is attached but before creation; creation must leave 2, not
				// the 1 set before attaching.
				bar.UserMode = 2;
				ComActivation.Create(control);
				Assert.Equal(1, ocx.InitCount);
				Assert.Equal(2, bar.UserMode);
			}
		}

		/// <summary>
		/// Places each bar on a form whose handle exists, so the ini watcher's events reach it, points
		/// it at fresh ini files and starts it; then writes the named file and pumps the form's
		/// messages for as long as the reload may take. Gives what the bar reported, by bar.
		/// </summary>
		static List<List<string>> WriteAfterInit(string file, bool vetoReload)
		{
			var reports = new List<List<string>>();
			foreach (AxHost control in Bars())
			{
				// A unique folder per bar keeps one run's files out of another's watcher.
				string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(folder);
				foreach (string name in new[] { "bar.ini", "user.ini", "other.ini" }) File.WriteAllText(Path.Combine(folder, name), "[Keys]\n");
				var form = new Form();
				IntPtr handle = form.Handle;
				// Added before activation: joining a form reads Font, which needs PropsValid once an object is attached.
				form.Controls.Add(control);
				var ocx = new KeyBarStandIn();
				IKeyBar bar = Activate(control, ocx);
				var seen = new List<string>();
				// Records the start count at each event; leaving Ok false vetoes the reload.
				bar.AutoInitializing += (s, e) => { seen.Add("AutoInitializing " + ocx.InitCount); e.Ok = !vetoReload; };
				bar.AutoInitialized += (s, e) => seen.Add("AutoInitialized " + ocx.InitCount);
				bar.IniFileName = Path.Combine(folder, "bar.ini");
				bar.IniUserFileName = Path.Combine(folder, "user.ini");
				bar.Init();

				File.AppendAllText(Path.Combine(folder, file), "Key=1\n");
				var watch = Stopwatch.StartNew();
				// The loop stops once the third start is reported; vetoed or ignored writes wait
				// the full three seconds.
				while (!seen.Contains("AutoInitialized 3") && watch.ElapsedMilliseconds < 3000)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(20);
				}
				reports.Add(seen);
				Directory.Delete(folder, true);
			}
			return reports;
		}

		[Fact]
		public void WritingTheIniFileRestartsTheBar()
		{
			// Init reports with count 2; the write raises AutoInitializing still at 2, and the
			// restart brings the count to 3.
			foreach (List<string> seen in WriteAfterInit("bar.ini", false))
				Assert.Equal(new[] { "AutoInitialized 2", "AutoInitializing 2", "AutoInitialized 3" }, seen);
		}

		[Fact]
		public void AHandlerThatLeavesOkFalseStopsTheRestart()
		{
			// The user ini file is watched too, but the veto stops after AutoInitializing.
			foreach (List<string> seen in WriteAfterInit("user.ini", true))
				Assert.Equal(new[] { "AutoInitialized 2", "AutoInitializing 2" }, seen);
		}

		[Fact]
		public void WritingAnotherIniFileInTheFolderChangesNothing()
		{
			// Only the report from Init appears, since a file the bar was not pointed at starts
			// nothing.
			foreach (List<string> seen in WriteAfterInit("other.ini", false))
				Assert.Equal(new[] { "AutoInitialized 2" }, seen);
		}
	}
}
