/*
 * Tests each ActiveX status key wrapper against its own ocx object, activated through
 * ComActivation. UseStatusKey runs the checks every key shares: settings, key presses, and events
 * fed through the key's event multicaster. Each Fact adds the checks for one key's extra
 * interface. The remaining tests cover three things. Values written before activation, or between
 * Attach and Create, are replayed after InitOCX. A never-shown move key starts itself on its first
 * press. Override keys rewrite their procedure events.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelneVel.AxControls;
using BelneVel.AxMoveStatKeyLib;
using BelneVel.AxParaStatKeyLib;
using BelneVel.AxUserStatKeyLib;
using BelneVel.KRCModel.Commands;
using PrimaryInterOp;
using Stubs;
using Xunit;

namespace AxControls.Tests
{
	/// <summary>
	/// The status keys, activated with their stand-ins as COM activates them on Windows.
	/// </summary>
	public class StatusKeyTests
	{
		/// <summary>
		/// Returning the key keeps its concrete type, so construction and activation fit in one
		/// expression and the result can still be used through interfaces such as IMoveKey.
		/// </summary>
		static T Activate<T>(T key, StatKeyStandIn ocx) where T : AxHost
		{
			ComActivation.Activate(key, ocx);
			return key;
		}

		/// <summary>
		/// What every status key does: the caller's settings reach the object and read back, key
		/// presses reach it, and its state and key events come back with the control as sender.
		/// </summary>
		static void UseStatusKey(IStatusKey key, StatKeyStandIn ocx, _DStatKeyEvents events, bool pressKeys = true)
		{
			key.Text = "Tool 1";
			key.Value = "42";
			key.State = 2;
			key.UserMode = 3;
			key.LogLevel = 4;
			// NumStates is written only on ocx yet checked through key, so the key must read it
			// from the object rather than keep its own copy.
			ocx.NumStates = 5;
			Assert.Equal(new object[] { "Tool 1", "42", (short)2, (short)3, (short)4 }, new object[] { ocx.Text, ocx.Value, ocx.State, ocx.UserMode, ocx.LogLevel });
			Assert.Equal(new object[] { "Tool 1", "42", (short)2, (short)3, (short)4, (short)5 }, new object[] { key.Text, key.Value, key.State, key.UserMode, key.LogLevel, key.NumStates });

			if (pressKeys)
			{
				key.DoKeyDown(true);
				key.DoKeyUp(false);
				// Only the last two recorded calls are compared, so calls made during activation
				// are ignored.
				Assert.Equal(new[] { "KeyDown(True)", "KeyUp(False)" }, ocx.Calls.Skip(ocx.Calls.Count - 2));
			}

			var seen = new List<string>();
			key.StateChanged += (s, e) => { Assert.Same(key, s); seen.Add("State " + e.State); };
			key.KeyClick += (s, e) => { Assert.Same(key, s); seen.Add("Click " + e.State + " " + e.Plus); };
			key.KeyDown += (s, e) => { Assert.Same(key, s); seen.Add("Down " + e.State + " " + e.Plus); };
			key.KeyUp += (s, e) => { Assert.Same(key, s); seen.Add("Up " + e.State + " " + e.Plus); };
			// The multicaster plays the object's side: each call must reach the matching key event
			// with the same state and direction, in the order raised.
			events.StateChanged(1);
			events.StatKeyDown(1, true);
			events.StatKeyUp(1, true);
			events.StatKeyClick(2, false);
			Assert.Equal(new[] { "State 1", "Down 1 True", "Up 1 True", "Click 2 False" }, seen);
		}

		[Fact]
		public void CoordKey()
		{
			var ocx = new CoordStatKeyStandIn();
			var key = Activate(new AxCoordStatKey(), ocx);
			UseStatusKey(key, ocx, new AxCoordStatKeyEventMulticaster(key));
		}

		[Fact]
		public void ModeKey()
		{
			var ocx = new ModeStatKeyStandIn();
			var key = new AxModeStatKey();
			var events = new AxModeStatKeyEventMulticaster(key);
			// Here the multicaster is registered with ocx before activation, unlike the other
			// keys, which build it only after activating.
			ocx.Advise(events);
			Activate(key, ocx);
			IModeKey mode = key;
			UseStatusKey(key, ocx, events);

			mode.SafetySwitch = true;
			mode.MouseMove = true;
			mode.KeyMove = false;
			mode.AsyncMove = true;
			mode.UserKeys = true;
			Assert.Equal(new[] { true, true, false, true, true }, new[] { ocx.SafetySwitch, ocx.MouseMove, ocx.KeyMove, ocx.AsyncMove, ocx.UserKeys });
			Assert.Equal(new[] { true, true, false, true, true }, new[] { mode.SafetySwitch, mode.MouseMove, mode.KeyMove, mode.AsyncMove, mode.UserKeys });
			// Six mappings are expected to go to the object as a single SetKeyMove call carrying
			// all six values in the given order.
			mode.MoveKeyMappings = new short[] { 1, 2, 3, 4, 5, 6 };
			Assert.Equal("SetKeyMove(1,2,3,4,5,6)", ocx.Calls.Last());

			var seen = new List<string>();
			mode.IncStateChanged += (s, e) => { Assert.Same(key, s); seen.Add("Inc " + e.State); };
			mode.SafetySwitchChanged += (s, e) => { Assert.Same(key, s); seen.Add("Safety " + e.SafetySwitch); };
			mode.IncState = 3;
			events.SafetySwitchChanged(false);
			Assert.Equal(new[] { "Inc 3", "Safety False" }, seen);
		}

		[Fact]
		public void ExternalAxisKey()
		{
			var ocx = new EAxisStatKeyStandIn();
			var key = Activate(new AxEAxisStatKey(), ocx);
			IEAxisKey axis = key;
			UseStatusKey(key, ocx, new AxEAxisStatKeyEventMulticaster(key));

			axis.Cartesian = true;
			axis.MoveKeyMode = MoveKeyModes.KeyUser;
			axis.Robot = true;
			axis.Extern = true;
			// KeyUser is expected to reach the object as ModeState 10, and the wrapper must map
			// that value back to KeyUser on reading.
			Assert.Equal(new object[] { true, (short)10, true, true }, new object[] { ocx.Cart, ocx.ModeState, ocx.Robot, ocx.Extern });
			Assert.Equal(new object[] { true, MoveKeyModes.KeyUser, true, true }, new object[] { axis.Cartesian, axis.MoveKeyMode, axis.Robot, axis.Extern });
			// Writing into the object's KeyMove array and reading MoveKeyMappings shows the
			// mappings come from the object, not from a copy kept by the wrapper.
			new short[] { 7, 8, 9, 10, 11, 12 }.CopyTo(ocx.KeyMove, 0);
			Assert.Equal(new short[] { 7, 8, 9, 10, 11, 12 }, axis.MoveKeyMappings);
			axis.ReconfigExtAxis();
			// ReconfigExtAxis is expected to end in a ModulProc call with procedure 10 and an
			// empty string argument.
			Assert.Equal("ModulProc(10,)", ocx.Calls.Last());
		}

		[Fact]
		public void StepKey()
		{
			var ocx = new StepStatKeyStandIn();
			var key = Activate(new AxStepStatKey(), ocx);
			UseStatusKey(key, ocx, new AxStepStatKeyEventMulticaster(key));
		}

		[Fact]
		public void IncrementKey()
		{
			var ocx = new IncStatKeyStandIn();
			var key = Activate(new AxIncStatKey(), ocx);
			UseStatusKey(key, ocx, new AxIncStatKeyEventMulticaster(key));
		}

		[Fact]
		public void ProgramOverrideKey()
		{
			var ocx = new OvProStatKeyStandIn();
			var key = Activate(new AxOvProStatKey(), ocx);
			UseStatusKey(key, ocx, new AxOvProStatKeyEventMulticaster(key));
			((IOverrideKey)key).ToggleRange();
			// Each override key is expected to implement ToggleRange as ModulProc 10 with an empty
			// argument, the same call the external axis key uses.
			Assert.Equal("ModulProc(10,)", ocx.Calls.Last());
		}

		[Fact]
		public void JogOverrideKey()
		{
			var ocx = new OvJogStatKeyStandIn();
			var key = Activate(new AxOvJogStatKey(), ocx);
			UseStatusKey(key, ocx, new AxOvJogStatKeyEventMulticaster(key));
			((IOverrideKey)key).ToggleRange();
			Assert.Equal("ModulProc(10,)", ocx.Calls.Last());
		}

		[Fact]
		public void MoveKey()
		{
			var ocx = new MoveStatKeyStandIn();
			var key = Activate(new AxMoveStatKey(), ocx);
			IMoveKey move = key;
			// DoKeyDown/DoKeyUp create a window handle, which Mono's AxHost cannot.
			UseStatusKey(key, ocx, new AxMoveStatKeyEventMulticaster(key), false);
			move.Axis = 4;
			move.Cartesian = true;
			move.KeyIndex = 2;
			Assert.Equal(new object[] { (short)4, true, (short)2 }, new object[] { ocx.Achse, ocx.Cart, ocx.KeyIndex });
			Assert.Equal(new object[] { (short)4, true, (short)2 }, new object[] { move.Axis, move.Cartesian, move.KeyIndex });
		}

		[Fact]
		public void DomKey()
		{
			var ocx = new DomStatKeyStandIn();
			var key = Activate(new AxDomStatKey(), ocx);
			UseStatusKey(key, ocx, new AxDomStatKeyEventMulticaster(key));
			// ModulProc must return the object's result, 0 here, and pass the string through
			// unchanged, comma included.
			Assert.Equal(0, key.ModulProc(12, "a,b"));
			Assert.Equal("ModulProc(12,a,b)", ocx.Calls.Last());
		}

		[Fact]
		public void ParameterKey()
		{
			var ocx = new ParaStatKeyStandIn();
			var key = Activate(new AxParaStatKey(), ocx);
			IParameterKey para = key;
			UseStatusKey(key, ocx, new AxParaStatKeyEventMulticaster(key));
			para.Repeat = 1;
			para.Delay = 2;
			para.Delay1 = 3;
			para.Delay2 = 4;
			Assert.Equal(new short[] { 1, 2, 3, 4 }, new[] { ocx.Repeat, ocx.Delay, ocx.Delay1, ocx.Delay2 });
			Assert.Equal(new short[] { 1, 2, 3, 4 }, new[] { para.Repeat, para.Delay, para.Delay1, para.Delay2 });

			// If the Increment event never fires, seen stays null and reading seen.Plus throws,
			// failing the test.
			IncrementEventArgs seen = null;
			para.Increment += (s, e) => { Assert.Same(key, s); seen = e; };
			new AxParaStatKeyEventMulticaster(key).IncParam(false, 5);
			Assert.False(seen.Plus);
			Assert.Equal(5, seen.Step);
		}

		[Fact]
		public void UserKey()
		{
			var ocx = new UserStatKeyStandIn();
			var key = Activate(new AxUserStatKey(), ocx);
			UseStatusKey(key, ocx, new AxUserStatKeyEventMulticaster(key));
			((IUserKey)key).UserText = "Gripper";
			Assert.Equal("Gripper", ocx.UserText);
			Assert.Equal("Gripper", ((IUserKey)key).UserText);
		}

		/// <summary>
		/// Each call builds fresh, unactivated pairs, so every test that loops over them starts
		/// with empty call logs. The dictionary is keyed by wrapper reference.
		/// </summary>
		static Dictionary<IStatusKey, StatKeyStandIn> AllKeys()
		{
			return new Dictionary<IStatusKey, StatKeyStandIn>
			{
				{ new AxCoordStatKey(), new CoordStatKeyStandIn() }, { new AxModeStatKey(), new ModeStatKeyStandIn() },
				{ new AxStepStatKey(), new StepStatKeyStandIn() }, { new AxIncStatKey(), new IncStatKeyStandIn() },
				{ new AxOvProStatKey(), new OvProStatKeyStandIn() }, { new AxOvJogStatKey(), new OvJogStatKeyStandIn() },
				{ new AxMoveStatKey(), new MoveStatKeyStandIn() }, { new AxDomStatKey(), new DomStatKeyStandIn() },
				{ new AxParaStatKey(), new ParaStatKeyStandIn() }, { new AxUserStatKey(), new UserStatKeyStandIn() },
				{ new AxEAxisStatKey(), new EAxisStatKeyStandIn() },
			};
		}

		[Fact]
		public void WhatIsSetBeforeActivationIsAppliedAfterInitOCX()
		{
			foreach (var pair in AllKeys())
			{
				pair.Key.UserMode = 7;
				if (pair.Key is IMoveKey) ((IMoveKey)pair.Key).KeyIndex = 3;
				// The mappings are written twice, so only the latest array, 1 to 6, may be
				// replayed.
				if (pair.Key is IModeKey) ((IModeKey)pair.Key).MoveKeyMappings = new short[] { 6, 5, 4, 3, 2, 1 };
				if (pair.Key is IModeKey) ((IModeKey)pair.Key).MoveKeyMappings = new short[] { 1, 2, 3, 4, 5, 6 };
				// Nothing may reach the object before activation; every value must wait in the
				// wrapper.
				Assert.Empty(pair.Value.Calls);
				Activate((AxHost)pair.Key, pair.Value);

				// Replay comes after InitOCX in a fixed order: UserMode first, then KeyIndex for
				// move keys or SetKeyMove for mode keys.
				var expected = new List<string> { "InitOCX", "UserMode=7" };
				if (pair.Key is IMoveKey) expected.Add("KeyIndex=3");
				if (pair.Key is IModeKey) expected.Add("SetKeyMove(1,2,3,4,5,6)");
				Assert.Equal(expected, pair.Value.Calls);
				Assert.True(pair.Value.Started);
				// The value read back must still be 7 once the wrapper reads it from the started
				// object.
				Assert.Equal(7, pair.Key.UserMode);
			}
		}

		/// <summary>
		/// The object may start running after the form's setup and before the control is first
		/// created: what is set in between is what creation applies after InitOCX.
		/// </summary>
		[Fact]
		public void WhatIsSetAfterAttachingIsWhatCreationApplies()
		{
			foreach (var pair in AllKeys())
			{
				// These first values are set before Attach and are overwritten before Create, so
				// none of them may be replayed.
				pair.Key.UserMode = 7;
				if (pair.Key is IMoveKey) ((IMoveKey)pair.Key).KeyIndex = 3;
				if (pair.Key is IModeKey) ((IModeKey)pair.Key).MoveKeyMappings = new short[] { 1, 2, 3, 4, 5, 6 };
				ComActivation.Attach((AxHost)pair.Key, pair.Value);
				pair.Key.UserMode = 8;
				if (pair.Key is IMoveKey) ((IMoveKey)pair.Key).KeyIndex = 4;
				if (pair.Key is IModeKey) ((IModeKey)pair.Key).MoveKeyMappings = new short[] { 6, 5, 4, 3, 2, 1 };
				ComActivation.Create((AxHost)pair.Key);

				var expected = new List<string> { "InitOCX", "UserMode=8" };
				if (pair.Key is IMoveKey) expected.Add("KeyIndex=4");
				if (pair.Key is IModeKey) expected.Add("SetKeyMove(6,5,4,3,2,1)");
				// SkipWhile drops the calls recorded before InitOCX, so only the replay done by
				// Create is compared, and it must carry the later values 8, 4 and 6 to 1.
				Assert.Equal(expected, pair.Value.Calls.SkipWhile(call => call != "InitOCX"));
			}
		}

		/// <summary>
		/// A move key whose window the platform would make: Mono's AxHost cannot, so none is made.
		/// </summary>
		class WindowlessMoveStatKey : AxMoveStatKey
		{
			/// <summary>
			/// The empty override leaves the control without a window, so the key can only be
			/// started by its first press.
			/// </summary>
			protected override void CreateHandle() { }
		}

		[Fact]
		public void AMoveKeyNeverShownIsStartedBeforeItsFirstPress()
		{
			var ocx = new MoveStatKeyStandIn();
			IStatusKey key = new WindowlessMoveStatKey();
			key.UserMode = 2;
			ComActivation.Attach((AxHost)key, ocx);
			key.DoKeyDown(true);
			key.DoKeyUp(true);
			// The press starts the object first: InitOCX, the kept UserMode, then KeyIndex=0. The
			// index is replayed even though it was never set, unlike the other entries.
			Assert.Equal(new[] { "InitOCX", "UserMode=2", "KeyIndex=0", "KeyDown(True)", "KeyUp(True)" }, ocx.Calls);
		}

		[Fact]
		public void ExternalAxisKeyReplaysWhatItKeptInTheWrittenOrder()
		{
			var ocx = new EAxisStatKeyStandIn();
			var key = new AxEAxisStatKey();
			IEAxisKey axis = key;
			// Before activation the wrapper answers from its own defaults: empty text and value,
			// Prog mode and Cartesian false.
			Assert.Equal(new object[] { "", "", MoveKeyModes.Prog, false }, new object[] { axis.Text, axis.Value, axis.MoveKeyMode, axis.Cartesian });
			axis.Value = "0.5";
			axis.Text = "E1";
			axis.State = 2;
			axis.Robot = true;
			axis.Extern = false;
			axis.MoveKeyMode = MoveKeyModes.MouseMove;
			axis.Cartesian = true;
			axis.UserMode = 1;
			Assert.Equal(new object[] { "E1", "0.5", MoveKeyModes.MouseMove, true }, new object[] { axis.Text, axis.Value, axis.MoveKeyMode, axis.Cartesian });

			Activate(key, ocx);
			// Writes were Value, Text, State, Robot, Extern, MoveKeyMode, Cartesian, then
			// UserMode. The replay puts UserMode first and the rest in reverse: Cart, ModeState,
			// Extern, Robot, State, SetText, SetValue. MouseMove is expected to reach the object
			// as ModeState 5.
			Assert.Equal(new[] { "InitOCX", "UserMode=1", "Cart=True", "ModeState=5", "Extern=False", "Robot=True", "State=2", "SetText(E1)", "SetValue(0.5)" }, ocx.Calls);

			// Never-set entries are skipped, so a fresh key only starts its object.
			var fresh = new EAxisStatKeyStandIn();
			Activate(new AxEAxisStatKey(), fresh);
			Assert.Equal(new[] { "InitOCX" }, fresh.Calls);
		}

		[Fact]
		public void OverrideKeysReportTheirHmiProcedureWithTheCheckInverted()
		{
			var program = Activate(new AxOvProStatKey(), new OvProStatKeyStandIn());
			var jog = Activate(new AxOvJogStatKey(), new OvJogStatKeyStandIn());
			var seen = new List<string>();
			// Each foreach iteration has its own key variable, so every handler checks against the
			// key it was added to.
			foreach (IOverrideKey key in new IOverrideKey[] { program, jog })
			{
				key.CheckModulProc += (s, e) => { Assert.Same(key, s); seen.Add("Check " + e.Modul + " " + e.ProcID + " " + e.Check); };
				key.EnableModulProc += (s, e) => { Assert.Same(key, s); seen.Add("Enable " + e.Modul + " " + e.ProcID + " " + e.Enable); };
			}
			var programEvents = new AxOvProStatKeyEventMulticaster(program);
			var jogEvents = new AxOvJogStatKeyEventMulticaster(jog);
			programEvents.CheckModulProc(1, true);
			programEvents.EnableModulProc(1, false);
			jogEvents.CheckModulProc(2, false);
			jogEvents.EnableModulProc(2, true);
			// The module is always reported as HMI, and the procedure number is the key's own, 170
			// or 171, whatever number was raised. Check is inverted, true to False and false to
			// True, while Enable passes through unchanged.
			Assert.Equal(new[] { "Check HMI 170 False", "Enable HMI 170 False", "Check HMI 171 True", "Enable HMI 171 True" }, seen);
		}
	}
}
