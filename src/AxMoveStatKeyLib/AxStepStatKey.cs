/*
 * Wraps a native ActiveX step status key as a Windows Forms control exposed through IStatusKey,
 * with the same life cycle as AxEAxisStatKey: AttachInterfaces captures the native object,
 * CreateSink connects an event multicaster, and DetachSink calls ExitOCX and disconnects. Unlike
 * that wrapper, it records only the user mode while the native control is absent and applies it
 * once after InitOCX in OnCreateControl. The Text, Value, State and LogLevel setters need the
 * native control and throw InvalidActiveXStateException without it. Text and Value reads return
 * the last value handed to the native control, not one read back from it.
 */
using System;
using Microsoft.Win32;
using BelneVel.AxControls;
using BelneVel.KRCModel.Commands;

namespace BelneVel.AxMoveStatKeyLib {
	/// <summary>
	/// The same class id is passed to the base constructor below.
	/// </summary>
	[System.Windows.Forms.AxHost.ClsidAttribute("{fa45f639-6d1a-11cf-918d-0020af3c12ce}")]
	[System.ComponentModel.DesignTimeVisible(true)]
	public class AxStepStatKey : BaseAxHost, IStatusKey {
		
		/// <summary>
		/// Null until AttachInterfaces succeeds; a failed cast there is swallowed.
		/// </summary>
		private PrimaryInterOp.MoveStatKey._DStepStatKey ocx = null;
		private AxStepStatKeyEventMulticaster eventMulticaster;
		private System.Windows.Forms.AxHost.ConnectionPointCookie cookie;
		/// <summary>
		/// Last text and value sent to the native control, stored only after the native call
		/// returns; null until first set.
		/// </summary>
		private string strKeyText;
		private string strKeyValue;
		
		/// <summary>
		/// Guards the one-time InitOCX in OnCreateControl and lets OnHandleCreated recognise a
		/// recreated window.
		/// </summary>
		private bool isInitialized = false;
		/// <summary>
		/// Holds the last user mode set, also while the native control is absent. OnCreateControl
		/// applies it after InitOCX, because the native control has no user mode to receive before
		/// then.
		/// </summary>
		private short userMode = 0;
		
		#region event variables

		private StateChangedEventHandler stateChanged;
		private StateKeyEventHandler keyClick;
		private StateKeyEventHandler keyUp;
		private StateKeyEventHandler keyDown;

		#endregion event variables

		public AxStepStatKey() : base("fa45f639-6d1a-11cf-918d-0020af3c12ce") {
			SetStyle(System.Windows.Forms.ControlStyles.Selectable, false);
			// Registers AboutBox as the host's about-box handler.
			SetAboutBoxDelegate(new System.Windows.Forms.AxHost.AboutBoxDelegate(AboutBox));
		}

		#region IStatusKey Members

		bool IStatusKey.Enabled {
			get {
				// Falls back to the managed Enabled until a native control exists and PropsValid
				// allows reading it; the setter updates both sides.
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
				// Same fallback as Enabled, converting the native IFont on each read once the
				// native control is usable.
				return (ocx == null || !PropsValid() ? base.Font : (System.Drawing.Font)System.Windows.Forms.AxHost.GetFontFromIFont(ocx.Font));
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
		/// Shows the native control's about box and requires that control to exist.
		/// </summary>
		public virtual void AboutBox() {
			if (ocx == null) {
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AboutBox", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			ocx.AboutBox();
		}

		/// <summary>
		/// One-time start: InitOCX, then the recorded user mode, 0 if it was never set. Text, Value
		/// and State are not replayed.
		/// </summary>
		protected override void OnCreateControl() {
			base.OnCreateControl();
			if (!isInitialized) {
				isInitialized = true;
				ocx.InitOCX();
				ocx.UserMode = userMode;
			}
		}



		protected override void OnHandleCreated(EventArgs ea) {
			base.OnHandleCreated(ea);
			// A new handle after initialization restarts the native control; the user mode is not
			// applied again here.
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
		/// Connects the multicaster to the native event source; a failure is swallowed and native
		/// events then do not reach the wrapper.
		/// </summary>
		protected override void CreateSink() {
			try {
				eventMulticaster = new AxStepStatKeyEventMulticaster(this);
				cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(PrimaryInterOp.MoveStatKey._DStepStatKeyEvents));
			} catch (Exception) {
			}
		}
		
		/// <summary>
		/// ExitOCX runs before Disconnect; an exception from ExitOCX skips the Disconnect and is
		/// swallowed.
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
					ocx = (PrimaryInterOp.MoveStatKey._DStepStatKey)GetOcx();
			} catch (Exception ) {
			}
		}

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
				// Returns the cached text, null if never set; the native control is not asked.
				return strKeyText;
			}
			set {
				// Throws before the cache is touched, so a call made before creation leaves
				// strKeyText as it was.
				if (ocx == null) {
					throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetText", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
				}
				ocx.SetText(value);
				strKeyText = value;
			}
		}

		string IStatusKey.Value {
			get {
				return strKeyValue;
			}
			set {
				if (ocx == null) {
					throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetValue", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
				}
				ocx.SetValue(value);
				strKeyValue = value;
			}
		}

		/// <summary>
		/// Read only from the native control; nothing is cached.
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
			// Unlike UserMode, a state set before creation is not kept; the setter throws instead.
			set {
				if (ocx == null) {
					throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CtlState", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.State = value;
			}
		}

		short IStatusKey.UserMode {
			get {
				if (ocx == null) {
					throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("UserMode", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.UserMode;
			}
			// The only setter in this class that tolerates a missing native control; the value
			// is always kept in userMode for OnCreateControl.
			set {
				userMode = value;
				if (ocx != null) {
					ocx.UserMode = value;
				}
			}
		}

		/// <summary>
		/// Both accessors require the native control; the level is not cached.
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
		/// Called by AxStepStatKeyEventMulticaster with the wrapper as sender; nothing happens
		/// without subscribers.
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
	}

	/// <summary>
	/// Event sink: StateChanged and the three key notifications become wrapper events; the other
	/// four handlers have empty bodies, so those notifications are dropped.
	/// </summary>
	public class AxStepStatKeyEventMulticaster : PrimaryInterOp.MoveStatKey._DStepStatKeyEvents {
		private AxStepStatKey parent;

		public AxStepStatKeyEventMulticaster(AxStepStatKey parent) {
			this.parent = parent;
		}

		public virtual void StateChanged(short nState) {
			parent.RaiseOnStateChanged(parent, new StateChangedEventArgs(nState));
		}

		public virtual void StatKeyUp(short nState, bool bPlus) {
			parent.RaiseOnStatKeyUp(parent, new StateKeyEventArgs(nState, bPlus));
		}

		public virtual void StatKeyDown(short nState, bool bPlus) {
			parent.RaiseOnStatKeyDown(parent, new StateKeyEventArgs(nState, bPlus));
		}

		/// <summary>
		/// The native state number and bPlus flag are copied unchanged into StateKeyEventArgs.
		/// </summary>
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
