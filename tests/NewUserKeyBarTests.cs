/*
 * Tests for an AxNewUserKeyBar wrapper paired with the object ocx through ComActivation. They
 * check that property writes reach the object and read back, and that key, procedure and language
 * calls are forwarded in order. Events raised through AxNewUserKeyBarEventMulticaster must reach
 * handlers with the wrapper as sender. The later tests split activation into Attach and Create to
 * pin down when an early UserMode write is replayed after InitOCX.
 */
using System.Collections.Generic;
using System.Linq;
using BelneVel.AxNewUserKeyBar;
using InterOp.NewUserKeyBar;
using Stubs;
using Xunit;

namespace AxControls.Tests
{
	/// <summary>
	/// The new user key bar, activated with its stand-in.
	/// </summary>
	public class NewUserKeyBarTests
	{
		[Fact]
		public void KeyBarAndKeysAreAskedForPressedAndReported()
		{
			var ocx = new NewUserKeyBarStandIn();
			var bar = new AxNewUserKeyBar();
			ComActivation.Activate(bar, ocx);

			bar.DefaultKeyBar = "Main";
			bar.Spacing = 6;
			bar.UserMode = 2;
			Assert.Equal(new object[] { "Main", (short)6, (short)2 }, new object[] { ocx.DefaultKeyBar, ocx.Spacing, ocx.UserMode });
			Assert.Equal(new object[] { "Main", (short)6, (short)2 }, new object[] { bar.DefaultKeyBar, bar.Spacing, bar.UserMode });

			// RequireKey is expected to store the module and key names at the index it is given,
			// and LastRequestedKeyBar to return the key bar name given to RequireKeyBar.
			Assert.Equal(USKB_ERROR.USKB_NO_ERROR, bar.RequireKeyBar("Gripper", "GripperKeys"));
			Assert.Equal(USKB_ERROR.USKB_NO_ERROR, bar.RequireKey("Gripper", "Open", 3));
			Assert.Equal("GripperKeys", bar.LastRequestedKeyBar);
			Assert.Equal(new KeyValuePair<string, string>("Gripper", "Open"), ocx.Keys[3]);

			bar.DoKeyDown(3);
			bar.DoKeyUp(3);
			bar.ModulProc((MODUL_PROC_ID)5, "p");
			bar.SafetySwitchChanged(true);
			bar.NewLanguage();
			// Only the last five recorded calls are compared, so calls made during activation do
			// not affect the check.
			Assert.Equal(new[] { "DoKeyDown(3)", "DoKeyUp(3)", "ModulProc(5,p)", "SafetySwitchChanged(True)", "NewLanguage" }, ocx.Calls.Skip(ocx.Calls.Count - 5));

			var seen = new List<string>();
			bar.InitOK += (s, e) => { Assert.Same(bar, s); seen.Add("InitOK " + e.bOK); };
			bar.EnableModulProc += (s, e) => { Assert.Same(bar, s); seen.Add("Enable " + e.nProcID + " " + e.bEnable); };
			bar.CheckModulProc += (s, e) => { Assert.Same(bar, s); seen.Add("Check " + e.nProcID + " " + e.bCheck); };
			var events = new AxNewUserKeyBarEventMulticaster(bar);
			events.InitOK(true);
			events.EnableModulProc(4, false);
			events.CheckModulProc(7, true);
			Assert.Equal(new[] { "InitOK True", "Enable 4 False", "Check 7 True" }, seen);
		}

		[Fact]
		public void UserModeSetBeforeActivationIsAppliedAfterInitOCX()
		{
			var ocx = new NewUserKeyBarStandIn();
			var bar = new AxNewUserKeyBar();
			bar.UserMode = 9;
			// Until activation the wrapper keeps the value, so ocx records nothing; Activate then
			// starts the object and replays the kept value.
			Assert.Empty(ocx.Calls);
			ComActivation.Activate(bar, ocx);
			Assert.Equal(new[] { "InitOCX", "UserMode=9" }, ocx.Calls);
			Assert.True(ocx.Started);
		}

		[Fact]
		public void UserModeSetAfterAttachingIsWhatCreationApplies()
		{
			var ocx = new NewUserKeyBarStandIn();
			var bar = new AxNewUserKeyBar();
			bar.UserMode = 9;
			ComActivation.Attach(bar, ocx);
			// After Attach this write reaches the object at once, recorded first, and Create
			// replays the latest value, 4, after InitOCX, so the earlier 9 never arrives.
			bar.UserMode = 4;
			ComActivation.Create(bar);
			Assert.Equal(new[] { "UserMode=4", "InitOCX", "UserMode=4" }, ocx.Calls);
		}
	}
}
