/*
 * Wraps a native ActiveX status key as a Windows Forms control and exposes it through IEAxisKey
 * and IStatusKey. AttachInterfaces captures the native object, CreateSink connects an event
 * multicaster that turns native notifications into the wrapper's own events, and DetachSink calls
 * ExitOCX and disconnects. Settings made through the interfaces are recorded in initProperties
 * and, if a native control already exists, passed on at once. On first creation OnCreateControl
 * calls InitOCX and then replays the recorded values in a fixed order. A later handle recreation
 * restarts the native control with ExitOCX and InitOCX but does not replay the settings.
 */
using System;
using Microsoft.Win32;
using BelneVel.AxControls;
using BelneVel.KRCModel.Commands;
using System.Collections.Specialized;

namespace BelneVel.AxMoveStatKeyLib {
	/// <summary>
	/// The same class id is passed to the base constructor below.
	/// </summary>
	[System.Windows.Forms.AxHost.ClsidAttribute("{fa45f63d-6d1a-11cf-918d-0020af3c12ce}")]
	[System.ComponentModel.DesignTimeVisible(true)]
	public class AxEAxisStatKey : BaseAxHost, IEAxisKey, IStatusKey {
		
		/// <summary>
		/// Native control interface, null until AttachInterfaces succeeds; a failed cast there is
		/// swallowed. While it is null, members either throw InvalidActiveXStateException, fall
		/// back to managed values, or only record the setting.
		/// </summary>
		private PrimaryInterOp.MoveStatKey._DEAxisStatKey ocx = null;
		/// <summary>
		/// Holds the sink object that CreateSink hands to the connection point.
		/// </summary>
		private AxEAxisStatKeyEventMulticaster eventMulticaster;
		/// <summary>
		/// Connection to the native event source; DetachSink disconnects it.
		/// </summary>
		private System.Windows.Forms.AxHost.ConnectionPointCookie cookie;

		/// <summary>
		/// Pending settings keyed by name. Every setting is always recorded, so creation replays
		/// the last value set. The getters of Text, Value, ModeState and Cart answer from here
		/// even after creation; those of UserMode, State, Robot and Extern read the native
		/// control. Each entry is boxed with the exact type OnCreateControl unboxes; storing, for
		/// example, an int under "UserMode" would throw InvalidCastException there.
		/// </summary>
		private ListDictionary initProperties = new ListDictionary();

		/// <summary>
		/// Set on the first OnCreateControl so that InitOCX and the replay run once per instance;
		/// afterwards OnHandleCreated treats every new handle as a recreated window.
		/// </summary>
		private bool isInitialized = false;

		#region event variables

		/// <summary>
		/// Delegates behind the explicit interface events; the Raise methods below invoke them with
		/// the wrapper as sender.
		/// </summary>
		private StateChangedEventHandler stateChanged;
		private StateKeyEventHandler keyClick;
		private StateKeyEventHandler keyUp;
		private StateKeyEventHandler keyDown;

		#endregion event variables
		
		public AxEAxisStatKey() : base("fa45f63d-6d1a-11cf-918d-0020af3c12ce") {
			// With Selectable turned off the control cannot receive focus.
			SetStyle(System.Windows.Forms.ControlStyles.Selectable, false);
		}

		#region IStatusKey Members

		bool IStatusKey.Enabled {
			get {
				// Reports the managed Enabled until a native control exists and PropsValid allows
				// its properties to be read; the setter updates both sides.
				return (ocx == null || !PropsValid() ? base.Enabled : ocx.Enabled);
			} set {
				base.Enabled = value;
				if (ocx != null) {
					ocx.Enabled = value;
				}
			}
		}

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.Runtime.InteropServices.DispId(-512)]
		[System.Runtime.InteropServices.ComAliasName("stdole.StdFont")]
		public override System.Drawing.Font Font {
			get {
				// Same fallback as Enabled; once the native control is usable, each read converts
				// its IFont into a new managed Font.
				return (ocx == null || !PropsValid() ? base.Font : System.Windows.Forms.AxHost.GetFontFromIFont(ocx.Font));
			} set {
				base.Font = value;
				if (ocx != null) {
					ocx.Font = (stdole.StdFont)System.Windows.Forms.AxHost.GetIFontFromFont(value);
				}
			}
		}

		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.Runtime.InteropServices.DispId(1021)]
		public virtual string Version {
			get {
				if (ocx == null) {
					throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Version", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.Version;
			}
		}

		/// <summary>
		/// Runs its body once per instance: InitOCX first, then each recorded setting is written to
		/// the native control. It relies on AttachInterfaces having set ocx.
		/// </summary>
		protected override void OnCreateControl() {
			base.OnCreateControl();
			if (!isInitialized) {
				isInitialized = true;
				ocx.InitOCX();
				// The replay order is fixed, whatever order the setters were called in; State, for
				// example, is always applied after UserMode, Cart, ModeState, Extern and Robot.
				if(initProperties.Contains("UserMode")) {
					ocx.UserMode = (short)initProperties["UserMode"];
				}
				if(initProperties.Contains("Cart")) {
					ocx.Cart = (bool)initProperties["Cart"];
				}
				if(initProperties.Contains("ModeState")) {
					// Recorded boxed as MoveKeyModes, so it is unboxed to the enum first and only
					// then narrowed to short.
					ocx.ModeState = (short)(MoveKeyModes)initProperties["ModeState"];
				}
				if(initProperties.Contains("Extern")) {
					ocx.Extern = (bool)initProperties["Extern"];
				}
				if(initProperties.Contains("Robot")) {
					ocx.Robot = (bool)initProperties["Robot"];
				}
				if(initProperties.Contains("State")) {
					ocx.State = (short)initProperties["State"];
				}
				// Text and Value are recorded under the keys SetText and SetValue; these names
				// must match the ones used by the IStatusKey.Text and IStatusKey.Value setters, or
				// the replay silently skips them.
				if(initProperties.Contains("SetText")) {
					ocx.SetText((string)initProperties["SetText"]);
				}
				if(initProperties.Contains("SetValue")) {
					ocx.SetValue((string)initProperties["SetValue"]);
				}
			}
		}

		protected override void OnHandleCreated(EventArgs ea) {
			base.OnHandleCreated(ea);
			// A handle created after initialization means the window was recreated; the native
			// control is shut down and started again, and the recorded settings are not written to
			// it again here.
			if (isInitialized) {
				if(TraceSwitches.General.TraceError) System.Diagnostics.Trace.WriteLine("Recreated OnHandleCreated: " + this.Name);
				ocx.ExitOCX();
				ocx.InitOCX();
			}
		}

		protected override void OnHandleDestroyed(EventArgs ea) {
			base.OnHandleDestroyed(ea);
			if (TraceSwitches.General.TraceError)  System.Diagnostics.Trace.WriteLine(string.Format("OnHandleDestroyed: {0} - {1}", Name, GetType()));
		}

		/// <summary>
		/// Routes native events to the multicaster; if the connection fails, the exception is
		/// swallowed and native events then do not reach the wrapper.
		/// </summary>
		protected override void CreateSink() {
			try {
				eventMulticaster = new AxEAxisStatKeyEventMulticaster(this);
				cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(PrimaryInterOp.MoveStatKey._DEAxisStatKeyEvents));
			} catch (Exception ) {
			}
		}
		
		/// <summary>
		/// ExitOCX runs before Disconnect; an exception from either is swallowed, and one thrown by
		/// ExitOCX skips the Disconnect.
		/// </summary>
		protected override void DetachSink() {
			try {
				ocx.ExitOCX();
				cookie.Disconnect();
			} catch (Exception) {
			}
		}

		protected override void AttachInterfaces() {
			try {
					ocx = (PrimaryInterOp.MoveStatKey._DEAxisStatKey)GetOcx();
			} catch (Exception ) {
			}
		}

		/// <summary>
		/// Forwards the key press to the native control and requires it to exist.
		/// </summary>
		void IStatusKey.DoKeyDown(bool bSecond) {
			if (ocx == null) {
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DoKeyDown", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			ocx.KeyDown(bSecond);
		}

		void IStatusKey.DoKeyUp(bool bSecond) {
			if (ocx == null) {
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DoKeyUp", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			ocx.KeyUp(bSecond);
		}

		string IStatusKey.Text {
			get {
				// Answers from the recorded value rather than the native control; an empty string
				// when nothing has been set.
				if (initProperties.Contains("SetText")) return initProperties["SetText"].ToString();
				else return string.Empty;
			}
			set {
				initProperties["SetText"] = value;
				if (ocx != null) {
					ocx.SetText(value);
				}
			}
		}

		string IStatusKey.Value {
			get {
				if (initProperties.Contains("SetValue")) return initProperties["SetValue"].ToString();
				else return string.Empty;
			}
			set {
				initProperties["SetValue"] = value;
				if (ocx != null) {
					ocx.SetValue(value);
				}
			}
		}

		/// <summary>
		/// Read only from the native control; there is no recorded fallback.
		/// </summary>
		short IStatusKey.NumStates {
			get {
				if (ocx == null) {
					throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("NumStates", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.NumStates;
			}
		}

		short IStatusKey.State {
			get {
				if (ocx == null) {
					throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CtlState", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.State;
			}
			set {
				// Always kept for the replay on creation. Reads always go to the native control
				// and throw without it.
				initProperties["State"] = value;
				if (ocx != null) ocx.State = value;
			}
		}

		short IStatusKey.UserMode {
			get {
				if (ocx == null) {
					throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("UserMode", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.UserMode;
			}
			set {
				initProperties["UserMode"] = value;
				if (ocx != null) {
					ocx.UserMode = value;
				}
			}
		}

		/// <summary>
		/// Not recorded: both accessors need the native control, so a log level set before creation
		/// throws instead of being replayed.
		/// </summary>
		short IStatusKey.LogLevel {
			get {
				if (ocx == null) {
					throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LogLevel", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.LogLevel;
			}
			set {
				if (ocx == null) {
					throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LogLevel", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.LogLevel = value;
			}
		}

		event StateChangedEventHandler IStatusKey.StateChanged {
			add {
				stateChanged += value;
			}
			remove {
				stateChanged -= value;
			}
		}

		event StateKeyEventHandler IStatusKey.KeyClick {
			add {
				keyClick += value;
			}
			remove {
				keyClick -= value;
			}
		}

		event StateKeyEventHandler IStatusKey.KeyUp {
			add {
				keyUp += value;
			}
			remove {
				keyUp -= value;
			}
		}

		event StateKeyEventHandler IStatusKey.KeyDown {
			add {
				keyDown += value;
			}
			remove {
				keyDown -= value;
			}
		}

		#endregion

		#region wrapped Event-Methods
		/// <summary>
		/// Invoked by the multicaster, which passes the wrapper as sender; handlers run only if at
		/// least one is subscribed.
		/// </summary>
		internal void RaiseOnStateChanged(object sender, StateChangedEventArgs ea) {
			if (stateChanged != null) {
				stateChanged(sender, ea);
			}
		}

		internal void RaiseOnStatKeyUp(object sender, StateKeyEventArgs ea) {
			if (keyUp != null) {
				keyUp(sender, ea);
			}
		}

		internal void RaiseOnStatKeyDown(object sender, StateKeyEventArgs ea) {
			if (keyDown != null) {
				keyDown(sender, ea);
			}
		}

		internal void RaiseOnStatKeyClick(object sender, StateKeyEventArgs ea) {
			if (keyClick != null) {
				keyClick(sender, ea);
			}
		}

		#endregion

		#region IEAxisKey Members

		short[] IEAxisKey.MoveKeyMappings {
			get {
				// A new six-element array on each call; without a native control it stays
				// {0,0,0,0,0,0}, otherwise GetKeyMove fills each slot through its reference.
				short[] mappings = new short[6];
				if (ocx != null) {
					ocx.GetKeyMove(ref mappings[0], ref mappings[1], ref mappings[2], ref mappings[3], ref mappings[4], ref mappings[5]);
				}
				return mappings;
			}
		}

		MoveKeyModes IEAxisKey.MoveKeyMode {
			get {
				// Defaults to MoveKeyModes.Prog when nothing has been recorded.
				if (initProperties.Contains("ModeState")) return (MoveKeyModes)initProperties["ModeState"];
				else return MoveKeyModes.Prog;
			}
			set {
				initProperties["ModeState"] = value;
				if (ocx != null) {
					ocx.ModeState = (short)value;
				}
			}
		}

		bool IEAxisKey.Cartesian {
			get {
				// False until set; like MoveKeyMode it answers from the recorded value, not the
				// native control.
				if (initProperties.Contains("Cart")) return (bool)initProperties["Cart"];
				else return false;
			}
			set {
				initProperties["Cart"] = value;
				if (ocx != null) {
					ocx.Cart = value;
				}
			}
		}

		bool IEAxisKey.Robot {
			get {
				if (ocx == null) {
					throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Robot", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.Robot;
			}
			// Always kept in the pending settings as well, so the value set last is the one
			// replayed on creation.
			set {
				initProperties["Robot"] = value;
				if (ocx != null) {
					ocx.Robot = value;
				}
			}
		}

		bool IEAxisKey.Extern {
			get {
				if (ocx == null) {
					throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Extern", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.Extern;
			}
			set {
				initProperties["Extern"] = value;
				if (ocx != null) {
					ocx.Extern = value;
				}
			}
		}

		/// <summary>
		/// Requires the native control; sends a fixed module procedure request with an empty string
		/// argument.
		/// </summary>
		void IEAxisKey.ReconfigExtAxis() {
			if (ocx == null) {
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ReconfigExtAxis", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
			}
			ocx.ModulProc(10, "");
		}

		#endregion
	}

	/// <summary>
	/// Sink for the native event interface. StateChanged and the three key notifications become
	/// wrapper events with the wrapper as sender; CheckModulProc, EnableModulProc, InitOK and Help
	/// have empty bodies, so those notifications are dropped.
	/// </summary>
	public class AxEAxisStatKeyEventMulticaster : PrimaryInterOp.MoveStatKey._DEAxisStatKeyEvents {
		private AxEAxisStatKey parent;

		public AxEAxisStatKeyEventMulticaster(AxEAxisStatKey parent) {
			this.parent = parent;
		}

		/// <summary>
		/// The native state number is passed through unchanged in the event arguments.
		/// </summary>
		public virtual void StateChanged(short nState) {
			parent.RaiseOnStateChanged(parent, new StateChangedEventArgs(nState));
		}

		public virtual void StatKeyUp(short nState, bool bPlus) {
			parent.RaiseOnStatKeyUp(parent, new StateKeyEventArgs(nState, bPlus));
		}

		public virtual void StatKeyDown(short nState, bool bPlus) {
			parent.RaiseOnStatKeyDown(parent, new StateKeyEventArgs(nState, bPlus));
		}

		public virtual void StatKeyClick(short nState, bool bPlus) {
			parent.RaiseOnStatKeyClick(parent, new StateKeyEventArgs(nState, bPlus));
		}

		public virtual void CheckModulProc(short nProcID, bool bCheck) {
		}

		public virtual void EnableModulProc(short nProcID, bool bEnable) {
		}

		public virtual void InitOK(bool bOK) {
		}

		public virtual void Help(string strModule, string strKey) {
		}

	}

}
