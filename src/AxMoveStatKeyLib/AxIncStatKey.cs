/*
 * Hosts a registered ActiveX key control in Windows Forms and exposes it through IStatusKey. The
 * host framework calls AttachInterfaces to fetch the COM object into ocx, and CreateSink to hook
 * an AxIncStatKeyEventMulticaster to the object's event connection point; DetachSink undoes that
 * link. The multicaster wraps each COM callback in event args and calls one of the internal Raise
 * methods, which fire the handlers kept in private delegate fields. OnCreateControl runs a
 * one-time InitOCX and passes on the cached UserMode, and later handle re-creations run ExitOCX
 * and InitOCX again.
 */
namespace BelneVel.AxMoveStatKeyLib
{
    using System;

    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Diagnostics;

    using PrimaryInterOp.MoveStatKey;
    using BelneVel.AxControls;

    /// <summary>
    /// <see cref="IStatusKey"/> Verion des ActiveX Controls "Statische incrementale Taste"
    /// </summary>
    [DesignTimeVisible(true), AxHost.ClsidAttribute("{fa45f64b-6d1a-11cf-918d-0020af3c12ce}")]
    public class AxIncStatKey : BaseAxHost, IStatusKey
    {
        /// <summary>
        /// COM interface of the hosted control, null until AttachInterfaces succeeds; most members
        /// check it and throw InvalidActiveXStateException while it is null.
        /// </summary>
        private _DIncStatKey ocx;
        private AxIncStatKeyEventMulticaster eventMulticaster;
        /// <summary>
        /// Connection-point link to the COM event interface, created in CreateSink and broken in
        /// DetachSink.
        /// </summary>
        private ConnectionPointCookie cookie;
        /// <summary>
        /// Set by the first OnCreateControl, so InitOCX runs only once per instance, and read by
        /// OnHandleCreated to tell a re-created handle from the first one.
        /// </summary>
        private bool isInitialized = false;
        /// <summary>
        /// Local copies of the last text and value sent to the control; the IStatusKey Text and
        /// Value getters return these and never read back from the COM object.
        /// </summary>
        private string strKeyText;
        private string strKeyValue;
        /// <summary>
        /// UserMode requested through IStatusKey, kept so it can be handed to the COM object during
        /// the one-time init in OnCreateControl.
        /// </summary>
        private short userMode = 0;
        /// <summary>
        /// Backing delegates for the explicitly implemented IStatusKey events, changed by the add
        /// and remove accessors below and read by the Raise methods.
        /// </summary>
        private BelneVel.AxControls.StateChangedEventHandler stateChanged;
        private BelneVel.KRCModel.Commands.StateKeyEventHandler keyClick;
        private BelneVel.KRCModel.Commands.StateKeyEventHandler keyUp;
        private BelneVel.KRCModel.Commands.StateKeyEventHandler keyDown;

        public AxIncStatKey()
            : base("fa45f64b-6d1a-11cf-918d-0020af3c12ce")
        {
            // With Selectable turned off, the control does not take focus when selected.
            SetStyle(ControlStyles.Selectable, false);
            // Registers AboutBox as the host's About box handler; that call throws while ocx is
            // null.
            SetAboutBoxDelegate(new AboutBoxDelegate(AboutBox));
        }

        #region IStatusKey Member

        /// <summary>
        /// The getter reads from the COM control only when it exists and PropsValid reports its
        /// properties usable, and otherwise from the managed base; the setter writes both, so the
        /// two stay in step.
        /// </summary>
        bool IStatusKey.Enabled
        {
            [DebuggerStepThrough]
            get { return ((ocx != null) && PropsValid()) ? ocx.Enabled : base.Enabled; }
            [DebuggerStepThrough]
            set
            {
                base.Enabled = value;

                if (ocx != null)
                    ocx.Enabled = value;
            }
        }

        [ComAliasName("stdole.StdFont"), DispIdAttribute((unchecked((int)0xfffffe00))), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Font Font
        {
            // Converts between the COM IFont and a managed Font with the AxHost helpers, falling
            // back to base.Font while the COM object is missing or PropsValid is false.
            get { return ((ocx != null) && PropsValid()) ? AxHost.GetFontFromIFont(ocx.Font) : base.Font; }
            set
            {
                base.Font = value;

                if (ocx != null)
                    ocx.Font = (stdole.StdFont)AxHost.GetIFontFromFont(value);
            }
        }

        [DispIdAttribute(0x3fd), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string Version
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("Version", AxHost.ActiveXInvokeKind.PropertyGet);

                return ocx.Version;
            }
        }

        [DebuggerStepThrough]
        public virtual void AboutBox()
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("AboutBox", AxHost.ActiveXInvokeKind.MethodInvoke);

            ocx.AboutBox();
        }

        [DebuggerStepThrough]
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            
            // One-time init: InitOCX first, then the cached userMode is passed on, so a UserMode
            // set before creation reaches the COM object.
            if (!isInitialized)
            {
                isInitialized = true;

                ocx.InitOCX();
                ocx.UserMode = userMode;
            }
        }

        protected override void OnHandleCreated(System.EventArgs ea)
        {
            base.OnHandleCreated(ea);

            // On first creation, WinForms creates the handle before OnCreateControl runs, so
            // isInitialized is still false here and nothing happens; only a later re-creation of
            // the handle leads to the ExitOCX and InitOCX pair below.
            if (isInitialized)
            {
                if (TraceSwitches.General.TraceError)
                    Trace.WriteLine("Recreated OnHandleCreated: " + this.Name);

                // Das Setzen der Parentdialogwindow bobachtet den Ctl-Status
                // in der Control. Damit muss die Ctrl quasi neu initialisiert werden
                // Bei ShowDialog kann es passieren, dass die Ctrl keine State Änderungen
                // mehr bekommt. Daher reinitialisieren
                ocx.ExitOCX();
                ocx.InitOCX();
            }
        }

        [DebuggerStepThrough]
        protected override void OnHandleDestroyed(System.EventArgs ea)
        {
            base.OnHandleDestroyed(ea);
            // Only writes a trace line when the TraceError switch is on; the COM object is not
            // shut down here.
            if (TraceSwitches.General.TraceError) Trace.WriteLine(string.Format("OnHandleDestroyed: {0} - {1}", this.Name, this.GetType()));
        }

        [DebuggerStepThrough]
        protected override void CreateSink()
        {
            // Any failure is swallowed, so the connection is not made and no COM events reach the
            // Raise methods.
            try
            {
                // Create an event sink for the ActiveX control and tell the object to call its _DIncStatKeyEvents methods when it needs to raise events.
                eventMulticaster = new AxIncStatKeyEventMulticaster(this);
                cookie = new ConnectionPointCookie(ocx, eventMulticaster, typeof(_DIncStatKeyEvents));
            }
            catch (Exception)
            {
            }
        }

        [DebuggerStepThrough]
        protected override void DetachSink()
        {
            try
            {
                // ExitOCX runs while the sink is still connected, so callbacks the control fires
                // during shutdown can still reach the multicaster; an exception from either call
                // is swallowed.
                ocx.ExitOCX();

                // Detach the event sink.
                cookie.Disconnect();
            }
            catch (Exception)
            {
            }
        }

        [DebuggerStepThrough]
        protected override void AttachInterfaces()
        {
            try
            {
                // A failed fetch or cast is swallowed and leaves ocx null, which makes the guarded
                // members throw InvalidActiveXStateException.
                ocx = (_DIncStatKey)GetOcx();
            }
            catch (Exception)
            {
            }
        }

		#endregion

		#region IStatusKey Member

        /// <summary>
        /// bSecond goes to the COM control unchanged; any StatKeyDown callback the control fires
        /// comes back through the multicaster to the KeyDown event.
        /// </summary>
        void IStatusKey.DoKeyDown(bool bSecond)
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("DoKeyDown", AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.KeyDown(bSecond);
		}

        void IStatusKey.DoKeyUp(bool bSecond)
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("DoKeyUp", AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.KeyUp(bSecond);
        }

        string IStatusKey.Text
        {
            get { return strKeyText; }
            // The COM call comes first, so if it throws, the cached text keeps its old value.
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("SetText", AxHost.ActiveXInvokeKind.MethodInvoke);

                ocx.SetText(value);
                strKeyText = value;
            }
        }

        string IStatusKey.Value
        {
            get { return strKeyValue; }
            // Same order as Text: the cached value changes only after SetValue returns.
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("SetValue", AxHost.ActiveXInvokeKind.MethodInvoke);

                ocx.SetValue(value);
                strKeyValue = value;
            }
        }

        short IStatusKey.NumStates
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("NumStates", AxHost.ActiveXInvokeKind.PropertyGet);

                return ocx.NumStates;
            }
        }

        /// <summary>
        /// Not cached; both accessors go to the COM object and report CtlState as the member name
        /// when it is missing.
        /// </summary>
        short IStatusKey.State
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("CtlState", AxHost.ActiveXInvokeKind.PropertyGet);

                return ocx.State;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("CtlState", AxHost.ActiveXInvokeKind.PropertySet);

                ocx.State = value;
            }
        }

        short IStatusKey.UserMode
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("UserMode", AxHost.ActiveXInvokeKind.PropertyGet);

                return ocx.UserMode;
            }
            // Unlike the getter, the setter also works before the COM object exists: the value is
            // stored in userMode and sent on by OnCreateControl, or at once when ocx is already
            // set.
            set
            {
                userMode = value;
                if (ocx != null)
                    ocx.UserMode = value;
            }
        }

        /// <summary>
        /// Not cached; both reading and writing need the COM object.
        /// </summary>
        short IStatusKey.LogLevel
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("LogLevel", AxHost.ActiveXInvokeKind.PropertyGet);

                return ocx.LogLevel;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("LogLevel", AxHost.ActiveXInvokeKind.PropertySet);

                ocx.LogLevel = value;
            }
        }

        /// <summary>
        /// Explicit interface events with hand-written accessors that combine into, and remove
        /// from, the private delegate fields, so callers must subscribe through an IStatusKey
        /// reference.
        /// </summary>
        event BelneVel.AxControls.StateChangedEventHandler IStatusKey.StateChanged
        {
            [DebuggerStepThrough]
            add { stateChanged = (BelneVel.AxControls.StateChangedEventHandler)Delegate.Combine(stateChanged, value); }
            [DebuggerStepThrough]
            remove { stateChanged = (BelneVel.AxControls.StateChangedEventHandler)Delegate.Remove(stateChanged, value); }
        }

        event BelneVel.KRCModel.Commands.StateKeyEventHandler IStatusKey.KeyClick
        {
            [DebuggerStepThrough]
            add { keyClick = (BelneVel.KRCModel.Commands.StateKeyEventHandler)Delegate.Combine(keyClick, value); }
            [DebuggerStepThrough]
            remove { keyClick = (BelneVel.KRCModel.Commands.StateKeyEventHandler)Delegate.Remove(keyClick, value); }
        }

        event BelneVel.KRCModel.Commands.StateKeyEventHandler IStatusKey.KeyUp
        {
            [DebuggerStepThrough]
            add { keyUp = (BelneVel.KRCModel.Commands.StateKeyEventHandler)Delegate.Combine(keyUp, value); }
            [DebuggerStepThrough]
            remove { keyUp = (BelneVel.KRCModel.Commands.StateKeyEventHandler)Delegate.Remove(keyUp, value); }
        }

        event BelneVel.KRCModel.Commands.StateKeyEventHandler IStatusKey.KeyDown
        {
            [DebuggerStepThrough]
            add { keyDown = (BelneVel.KRCModel.Commands.StateKeyEventHandler)Delegate.Combine(keyDown, value); }
            [DebuggerStepThrough]
            remove { keyDown = (BelneVel.KRCModel.Commands.StateKeyEventHandler)Delegate.Remove(keyDown, value); }
        }

        [DebuggerStepThrough]
        internal void RaiseOnStateChanged(object sender, BelneVel.AxControls.StateChangedEventArgs ea)
        {
            // The field is copied to a local first, so a handler removed between the null check
            // and the call cannot turn the field null under it; the three Raise methods below work
            // the same way.
            BelneVel.AxControls.StateChangedEventHandler handler = stateChanged;
            if (handler != null) handler(sender, ea);
        }

        [DebuggerStepThrough]
        internal void RaiseOnStatKeyUp(object sender, BelneVel.KRCModel.Commands.StateKeyEventArgs ea)
        {
            BelneVel.KRCModel.Commands.StateKeyEventHandler handler = keyUp;
            if (handler != null) handler(sender, ea);
        }

        [DebuggerStepThrough]
        internal void RaiseOnStatKeyDown(object sender, BelneVel.KRCModel.Commands.StateKeyEventArgs ea)
        {
            BelneVel.KRCModel.Commands.StateKeyEventHandler handler = keyDown;
            if (handler != null) handler(sender, ea);
        }

        [DebuggerStepThrough]
        internal void RaiseOnStatKeyClick(object sender, BelneVel.KRCModel.Commands.StateKeyEventArgs ea)
        {
            BelneVel.KRCModel.Commands.StateKeyEventHandler handler = keyClick;
            if (handler != null) handler(sender, ea);
        }

        #endregion
    }

    /// <summary>
    /// Auf Events von den unterliegenden OCX reagieren, damit wird <see cref="AxControls.IStatusKey"/>-Events ausgelöst
    /// </summary>
    public class AxIncStatKeyEventMulticaster : _DIncStatKeyEvents
    {
        /// <summary>
        /// Host that receives every forwarded event; set once in the constructor.
        /// </summary>
        private AxIncStatKey parent;

        public AxIncStatKeyEventMulticaster(AxIncStatKey parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Each callback passes the host, not the multicaster, as sender, so subscribers see the
        /// AxIncStatKey.
        /// </summary>
        public virtual void StateChanged(System.Int16 nState)
        {
            parent.RaiseOnStateChanged(parent, new BelneVel.AxControls.StateChangedEventArgs(nState));
        }

        public virtual void StatKeyUp(System.Int16 nState, bool bPlus)
        {
            // nState and bPlus are passed into StateKeyEventArgs unchanged.
            parent.RaiseOnStatKeyUp(parent, new BelneVel.KRCModel.Commands.StateKeyEventArgs(nState, bPlus));
        }

        public virtual void StatKeyDown(System.Int16 nState, bool bPlus)
        {
            parent.RaiseOnStatKeyDown(parent, new BelneVel.KRCModel.Commands.StateKeyEventArgs(nState, bPlus));
        }

        public virtual void StatKeyClick(System.Int16 nState, bool bPlus)
        {
            parent.RaiseOnStatKeyClick(parent, new BelneVel.KRCModel.Commands.StateKeyEventArgs(nState, bPlus));
        }

        /// <summary>
        /// These four callbacks are accepted and dropped; no event is raised for them.
        /// </summary>
        public virtual void CheckModulProc(System.Int16 nProcID, bool bCheck) {}

        public virtual void EnableModulProc(System.Int16 nProcID, bool bEnable) {}

        public virtual void InitOK(bool bOK) {}

        public virtual void Help(string strModule, string strKey) {}
    }
}
