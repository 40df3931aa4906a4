/*
 * Hosts the OvProStatKey ActiveX control in Windows Forms and exposes it through IStatusKey and
 * IOverrideKey. AxHost calls AttachInterfaces to obtain the typed control in ocx. CreateSink then
 * binds an AxOvProStatKeyEventMulticaster to the control's event interface, and that sink forwards
 * COM events into the host's Raise methods, which invoke the interface events. OnCreateControl
 * initializes the control once and applies the buffered user mode, and each later handle creation
 * restarts it with ExitOCX and InitOCX. Most members throw InvalidActiveXStateException while ocx
 * is null, while Enabled, Font, the Text getter and the UserMode setter use local state instead.
 */
namespace BelneVel.AxMoveStatKeyLib
{
	using System.Windows.Forms;
	using System;
	using BelneVel.AxControls;
	using BelneVel.KRCModel.Commands;
	using System.Runtime.InteropServices;
	using System.ComponentModel;
	
	
	/// <summary>
	/// Wrapper class for the ActiveX control OvProStatKey.
	/// </summary>
	[
		DefaultEvent("NewValue"),
        AxHost.ClsidAttribute("{fa45f643-6d1a-11cf-918d-0020af3c12ce}"),
	    DesignTimeVisible(true)
	]
	public class AxOvProStatKey : BaseAxHost, IOverrideKey, IStatusKey
	{
        #region Fields
    	
		/// <summary>
		/// Typed interface of the hosted control. It is null until AttachInterfaces succeeds, and
		/// it remains null if GetOcx or the cast throws, since the exception is swallowed.
		/// </summary>
		private PrimaryInterOp.MoveStatKey._DOvProStatKey ocx = null;
		/// <summary>
		/// Sink passed to the connection point. It is built in CreateSink and holds this host as
		/// its parent.
		/// </summary>
		private AxOvProStatKeyEventMulticaster eventMulticaster = null;
		/// <summary>
		/// Connection obtained when the sink is hooked up; DetachSink disconnects through it.
		/// </summary>
		private AxHost.ConnectionPointCookie cookie;
		/// <summary>
		/// Set by the first OnCreateControl. From then on, OnHandleCreated treats a new handle as a
		/// recreation and restarts the control.
		/// </summary>
		private bool isInitialized = false; // Used for keeping track of solo initialization.  See OnCreateControl.
		/// <summary>
		/// Last text the control accepted through SetText. The Text getter returns this copy, and
		/// it is null until the first successful set.
		/// </summary>
		private string strKeyText;
		/// <summary>
		/// Holds the last user mode set, also before the control is attached, so OnCreateControl
		/// can pass it on after InitOCX.
		/// </summary>
		private short userMode = 0;
        #endregion

        #region Constructor
        /// <summary>
        /// Hands the control's class id to the base host; it matches the ClsidAttribute on the
        /// class.
        /// </summary>
        public AxOvProStatKey() : 
                base("fa45f643-6d1a-11cf-918d-0020af3c12ce")
		{
			// Clearing Selectable stops the host from taking focus as a selectable control.
			this.SetStyle(ControlStyles.Selectable, false);
            // Routes the host's about box request to AboutBox, which requires an attached control.
            SetAboutBoxDelegate(new AboutBoxDelegate(AboutBox));
		}
        #endregion

        #region IStatusKey Members

        /// <summary>
        /// Explicit IStatusKey member, separate from the inherited Control.Enabled and reachable
        /// only through the interface.
        /// </summary>
        bool IStatusKey.Enabled
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                // The control's flag is used only when the control is attached and AxHost reports
                // its properties valid; otherwise the base flag is returned.
                if (ocx != null && PropsValid())
                    return ocx.Enabled;
                return base.Enabled;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                // The base flag is set first so the host keeps the value without a control; an
                // attached control receives it as well.
                base.Enabled = value;
                if (ocx != null)
                    ocx.Enabled = value;
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// DispId -512 is the standard COM font property id; the font is not serialized by the
        /// designer.
        /// </summary>
        [DispId((-512)), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ComAliasName("stdole.StdFont")]
		public override System.Drawing.Font Font
		{
			[System.Diagnostics.DebuggerStepThrough] get 
			{ 
				// Converts the control's COM font to a managed Font when the control is attached
				// and its properties are valid, otherwise returns the base font.
				if (ocx != null && PropsValid())
					return AxHost.GetFontFromIFont(ocx.Font);
				return base.Font; 
			}
			[System.Diagnostics.DebuggerStepThrough] set 
			{ 
                // The base keeps the font when no control is attached; otherwise the font is also
                // converted to an IFont and cast to StdFont for the control.
                base.Font = value; 
				if (ocx != null)
					ocx.Font = (stdole.StdFont)AxHost.GetIFontFromFont(value); 
			}
		}

        [DispId(1021), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string Version
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                // Throws instead of returning a default while no control is attached.
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Version", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Version;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Opens the control's own about box and throws InvalidActiveXStateException while ocx is
        /// null.
        /// </summary>
        public virtual void AboutBox()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("AboutBox", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.AboutBox();
        }
		
		/// <summary>
		/// Lets the control know that it has been created.
		/// </summary>
		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			// The body runs once per instance; handle recreation is handled in OnHandleCreated
			// instead.
			if (!isInitialized)
			{
				// Because the flag is set before InitOCX, a throwing InitOCX is not retried on a
				// later call.
				isInitialized = true;
				// InitOCX must run before UserMode is set, since userMode holds the value set so
				// far, also while no control was attached.
				ocx.InitOCX();
                // Example: if IStatusKey.UserMode was set to 3 before the control attached,
                // userMode holds 3 and the control receives 3 here; without an earlier set it
                // receives 0.
                ocx.UserMode = userMode;
			}
		}
		
		/// <summary>
		/// Called when the control recreates its handle.
		/// </summary>
		protected override void OnHandleCreated(EventArgs ea)
		{
			base.OnHandleCreated(ea);
			// If the control has already been initialized.
			if (isInitialized)
			{
				// Written only when the general trace switch enables error tracing.
				System.Diagnostics.Trace.WriteLineIf(TraceSwitches.General.TraceError, "Recreated OnHandleCreated: " + this.Name);
				// On the first handle creation isInitialized is still false, so OnCreateControl
				// does the initializing. Later handles restart the control with ExitOCX and then
				// InitOCX.
				ocx.ExitOCX();
				ocx.InitOCX();
			}
		}

		/// <summary>
		/// Only logs the handle teardown; the control is shut down in DetachSink.
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs ea) 
		{
			base.OnHandleDestroyed(ea);

			System.Diagnostics.Trace.WriteLineIf(TraceSwitches.General.TraceError, 
				String.Format("OnHandleDestroyed: {0} - {1}", Name, GetType()));
		}
		
		/// <summary>
		/// Creates a connection to the hosted ActiveX control's connection
		/// points and hooks the sink objects up to them.
		/// </summary>
		protected override void CreateSink()
		{
			try
			{
				// A new sink is built on each call and forwards the control's events back to this
				// host.
				eventMulticaster = new AxOvProStatKeyEventMulticaster(this);
				// The cookie binds the sink to the control's event interface. A failure here is
				// swallowed, and the host then gets no events.
				cookie = new AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(PrimaryInterOp.MoveStatKey._DOvProStatKeyEvents));
			}
			catch (Exception) {}
		}
		
		protected override void DetachSink()
		{
			try
			{
				// The control is shut down before its events are disconnected. An exception from
				// either call is swallowed and ends the method.
				ocx.ExitOCX();
				cookie.Disconnect();
			}
			catch (Exception) {}
		}
		
		protected override void AttachInterfaces()
		{
			try
			{
				// GetOcx returns the hosted COM object, cast here to the typed interface. If the
				// cast fails, ocx stays null and the guarded members throw.
				ocx = (PrimaryInterOp.MoveStatKey._DOvProStatKey)GetOcx();
			}
			catch (Exception) {}
		}
        #endregion

        #region IStatusKey Members

        /// <summary>
        /// Simulates a key press on the control and passes bSecond through unchanged; throws while
        /// ocx is null.
        /// </summary>
        void IStatusKey.DoKeyDown(bool bSecond)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("DoKeyDown", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.KeyDown(bSecond);
        }

        /// <summary>
        /// Counterpart of DoKeyDown for the key release.
        /// </summary>
        void IStatusKey.DoKeyUp(bool bSecond)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("DoKeyUp", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.KeyUp(bSecond);
        }

        string IStatusKey.Text
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                // Returns the cached text without reading the control, so it works before
                // attachment.
                return strKeyText;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SetText", AxHost.ActiveXInvokeKind.MethodInvoke);
                }
                ocx.SetText(value);
                // The cache changes only after SetText returns, so a throwing SetText keeps the
                // old text.
                strKeyText = value;
            }
        }

        string IStatusKey.Value
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SetValue", AxHost.ActiveXInvokeKind.MethodInvoke);
                }
                // The control's value is converted with ToString; the setter passes a string to
                // SetValue.
                return ocx.Value.ToString();
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SetValue", AxHost.ActiveXInvokeKind.MethodInvoke);
                }
                ocx.SetValue(value);
            }
        }

        /// <summary>
        /// Read-only count of states, taken from the control each time it is read.
        /// </summary>
        short IStatusKey.NumStates
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("NumStates", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.NumStates;
            }
        }

        /// <summary>
        /// State is read from and written to the control directly, with no cached copy.
        /// </summary>
        short IStatusKey.State
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("CtlState", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.State;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("CtlState", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.State = value;
            }
        }

        /// <summary>
        /// The getter reads the control rather than the cached userMode, so unlike the setter it
        /// throws without a control.
        /// </summary>
        short IStatusKey.UserMode
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("UserMode", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.UserMode;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                // The value is always kept and applied after InitOCX in OnCreateControl; with no
                // control attached, the setter does not throw.
                userMode = value;
                if (ocx != null)
                {
                    ocx.UserMode = value;
                }
            }
        }

        /// <summary>
        /// Log level passes straight through to the control; both accessors need it attached.
        /// </summary>
        short IStatusKey.LogLevel
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LogLevel", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.LogLevel;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LogLevel", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.LogLevel = value;
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Backing delegate for the explicit StateChanged event; the accessors only add handlers to
        /// it and remove them.
        /// </summary>
        private StateChangedEventHandler stateChanged;
        event StateChangedEventHandler IStatusKey.StateChanged
        {
            add
            {
                stateChanged += value;
            }
            remove
            {
                stateChanged -= value;
            }
        }

        private StateKeyEventHandler keyClick;
        event StateKeyEventHandler IStatusKey.KeyClick
        {
            add
            {
                keyClick += value;
            }
            remove
            {
                keyClick -= value;
            }
        }

        private StateKeyEventHandler keyUp;
        event StateKeyEventHandler IStatusKey.KeyUp
        {
            add
            {
                keyUp += value;
            }
            remove
            {
                keyUp -= value;
            }
        }

        private StateKeyEventHandler keyDown;
        event StateKeyEventHandler IStatusKey.KeyDown
        {
            add
            {
                keyDown += value;
            }
            remove
            {
                keyDown -= value;
            }
        }

        /// <summary>
        /// Invoked by the sink. It skips the call when nothing is subscribed, and the sender is the
        /// host.
        /// </summary>
        internal void RaiseOnStateChanged(object sender, StateChangedEventArgs ea)
        {
            if(stateChanged != null)
            {
                stateChanged(sender, ea);
            }
        }

        /// <summary>
        /// Each key Raise method invokes its delegate only when at least one handler is subscribed.
        /// </summary>
        internal void RaiseOnStatKeyUp(object sender, StateKeyEventArgs ea)
        {
            if(keyUp != null)
            {
                keyUp(sender, ea);
            }
        }

        internal void RaiseOnStatKeyDown(object sender, StateKeyEventArgs ea)
        {
            if(keyDown != null)
            {
                keyDown(sender, ea);
            }
        }

        internal void RaiseOnStatKeyClick(object sender, StateKeyEventArgs ea)
        {
            if(keyClick != null)
            {
                keyClick(sender, ea);
            }
        }
        #endregion

        #region IOverrideKey Members

        /// <summary>
        /// Sends the fixed request shown to the control's ModulProc with an empty string argument;
        /// throws while ocx is null.
        /// </summary>
        void IOverrideKey.ToggleRange()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("ModulProc", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ModulProc(10, "");
        }

        /// <summary>
        /// Private field-like events that the explicit IOverrideKey accessors below add handlers to
        /// and remove them from.
        /// </summary>
        private event CheckModulProcEventHandler evCheckModulProc = null;
        event CheckModulProcEventHandler IOverrideKey.CheckModulProc
        {
            add
            {
                evCheckModulProc += value;
            }
            remove
            {
                evCheckModulProc -= value;
            }
        }

        private event EnableModulProcEventHandler evEnableModulProc = null;
        event EnableModulProcEventHandler IOverrideKey.EnableModulProc
        {
            add
            {
                evEnableModulProc += value;
            }
            remove
            {
                evEnableModulProc -= value;
            }
        }

        /// <summary>
        /// Invoked by the sink's CheckModulProc; it does nothing when no handler is subscribed.
        /// </summary>
        internal void RaiseOnCheckModulProc(object sender, CheckModulProcEventArgs ea)
        {
            if (evCheckModulProc != null)
            {
                evCheckModulProc(sender, ea);
            }
        }

        internal void RaiseOnEnableModulProc(object sender, EnableModulProcEventArgs ea)
        {
            if (evEnableModulProc != null)
            {
                evEnableModulProc(sender, ea);
            }
        }
        #endregion
    }
	
	/// <summary>
	/// Handles event sinking for the hosted control.
	/// </summary>
	public class AxOvProStatKeyEventMulticaster : PrimaryInterOp.MoveStatKey._DOvProStatKeyEvents
	{
		/// <summary>
		/// Host whose Raise methods receive every event this sink forwards.
		/// </summary>
		AxOvProStatKey parent;
		
		public AxOvProStatKeyEventMulticaster(AxOvProStatKey parent)
		{
			this.parent = parent;
		}

		/// <summary>
		/// Received from the control, but nothing is raised for it.
		/// </summary>
		public virtual void NewValue(short nValue)
		{
		}

        public virtual void StateChanged(short nState)
        {
            // Wraps the state number in StateChangedEventArgs and raises it with the host as
            // sender.
            parent.RaiseOnStateChanged(
                parent,
                new StateChangedEventArgs(nState));
        }

        public virtual void StatKeyUp(short nState, bool bPlus)
        {
            // Key events pass the state and the bPlus flag unchanged into StateKeyEventArgs.
            parent.RaiseOnStatKeyUp(parent, new StateKeyEventArgs(nState, bPlus));
        }

        public virtual void StatKeyDown(short nState, bool bPlus)
        {
            parent.RaiseOnStatKeyDown(parent, new StateKeyEventArgs(nState, bPlus));
        }

        public virtual void StatKeyClick(short nState, bool bPlus)
        {
            parent.RaiseOnStatKeyClick(parent, new StateKeyEventArgs(nState, bPlus));
        }

        public virtual void CheckModulProc(short nProcID, bool bCheck)
        {
            // The args carry the fixed module name and number shown, not nProcID, and bCheck is
            // inverted. For example, a call with bCheck false raises the event with true.
            parent.RaiseOnCheckModulProc(parent, new CheckModulProcEventArgs("HMI", 170, !bCheck));
        }

        public virtual void EnableModulProc(short nProcID, bool bEnable)
        {
            // Uses the same fixed module name and number, but bEnable is passed on unchanged.
            parent.RaiseOnEnableModulProc(parent, new EnableModulProcEventArgs("HMI", 170, bEnable));
        }

        /// <summary>
        /// InitOK and Help are received from the control, and nothing is raised for them.
        /// </summary>
        public virtual void InitOK(bool bOK)
        {
        }

        public virtual void Help(string strModule, string strKey)
        {
        }
    }

}
