using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BelneVel.KRCModel.Commands;
using MoveStatKey = PrimaryInterOp.MoveStatKey;
using BelneVel.AxControls;

namespace BelneVel.AxMoveStatKeyLib
{
    /// <summary>
    /// Represents the AxCoordStatKey control.
    /// </summary>
    [AxHost.Clsid("{fa45f631-6d1a-11cf-918d-0020af3c12ce}")]
    [DesignTimeVisible(true)]
    public class AxCoordStatKey : BaseAxHost, IStatusKey
    {
        private MoveStatKey._DCoordStatKey ocx;
        private AxCoordStatKeyEventMulticaster eventMulticaster;
        private AxHost.ConnectionPointCookie cookie;
        private string strKeyText;
        private string strKeyValue;
        private bool isInitialized = false;
        private short userMode = 0;

        private StateChangedEventHandler eventStateChanged;
        private StateKeyEventHandler eventKeyClick;
        private StateKeyEventHandler eventKeyUp;
        private StateKeyEventHandler eventKeyDown;

        public AxCoordStatKey()
            : base("fa45f631-6d1a-11cf-918d-0020af3c12ce")
        {
            // Not selectable, so the key never takes keyboard focus from the panel.
            this.SetStyle(ControlStyles.Selectable, false);
            this.SetAboutBoxDelegate(new AxHost.AboutBoxDelegate(this.AboutBox));
        }

        bool IStatusKey.Enabled
        {
            get
            {
                // Falls back to the host's own state while the ActiveX object is missing or its
                // properties are not yet valid.
                if (ocx == null || !this.PropsValid())
                    return base.Enabled;
                return ocx.Enabled;
            }
            set
            {
                // The host is always updated, so it keeps the value even when no ActiveX object
                // exists yet. That value is not pushed to the object later.
                base.Enabled = value;
                if (ocx != null) ocx.Enabled = value;
            }
        }

        /// <summary>
        /// This property is not relevant in the user interface.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(-512)]
        [Browsable(true)]
        [ComAliasName("stdole.StdFont")]
        public override Font Font
        {
            get
            {
                // Uses the host font until the ActiveX object is ready. After that, the object's
                // IFont is converted on every read.
                if (ocx == null || !this.PropsValid())
                    return base.Font;
                return AxHost.GetFontFromIFont(ocx.Font);
            }
            set
            {
                base.Font = value;
                // The host font is always updated. The ActiveX object receives it only if it
                // already exists.
                if (ocx != null) ocx.Font = (stdole.StdFont)AxHost.GetIFontFromFont(value);
            }
        }

        /// <summary>
        /// Represents the version of the underlying ActiveX control.
        /// </summary>
        [DispId(1021)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string Version
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("Version", AxHost.ActiveXInvokeKind.PropertyGet);
                return ocx.Version;
            }
        }

        /// <summary>
        /// Shows the AboutBox for this control.
        /// </summary>
        public virtual void AboutBox()
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("AboutBox", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.AboutBox();
        }

        /// <summary>
        /// Is called after the control was created
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            if (isInitialized == false)
            {
                isInitialized = true;

                // Runs once per control lifetime, guarded by isInitialized. InitOCX must precede
                // UserMode so the buffered value lands on an initialized object.
                ocx.InitOCX();
                // Applies the last value given to the UserMode setter. It is 0 if none was set.
                ocx.UserMode = userMode;
            }
        }

        /// <summary>
        /// Is called after the underlying win32 handle was created.
        /// </summary>
        /// <param name="ea">Ignored  <see cref="EventArgs"/></param>
        protected override void OnHandleCreated(EventArgs ea)
        {
            base.OnHandleCreated(ea);
            // This is false on the first handle creation, because OnCreateControl has not run yet.
            // It becomes true only when the handle is recreated, and then the ActiveX object is
            // shut down and initialized again. UserMode and the key mapping are not reapplied
            // here.
            if (isInitialized)
            {
                if (TraceSwitches.General.TraceError) System.Diagnostics.Trace.WriteLine("Recreated OnHandleCreated: " + this.Name);
                ocx.ExitOCX();
                ocx.InitOCX();
            }
        }

        /// <summary>
        /// Is called after the underlying win32 handle was destroyed.
        /// </summary>
        /// <param name="ea">Ignored  <see cref="EventArgs"/></param>
        protected override void OnHandleDestroyed(EventArgs ea)
        {
            base.OnHandleDestroyed(ea);
            if (TraceSwitches.General.TraceError) System.Diagnostics.Trace.WriteLine(System.String.Format("OnHandleDestroyed: {0} - {1}", this.Name, this.GetType()));
        }

        /// <summary>
        /// Creates a connection point and hooks the container up so it can receive outgoing (source) interface events
        /// from the Ocx control.
        /// </summary>
        protected override void CreateSink()
        {
            try
            {
                // If this fails, the exception is ignored and no ActiveX events reach the
                // subscribers. The control itself still works through ocx.
                eventMulticaster = new AxCoordStatKeyEventMulticaster(this);
                cookie = new AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(MoveStatKey._DCoordStatKeyEvents));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Detaches the sink from its ocx.
        /// </summary>
        protected override void DetachSink()
        {
            try
            {
                // ExitOCX runs before the connection point is disconnected, so the object shuts
                // down while events can still reach the multicaster. Any exception from either
                // call is ignored, so detaching never throws.
                ocx.ExitOCX();
                cookie.Disconnect();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called by <c>SimulateStart</c>  to provide successful simulated activation. Customers can override <c>AttachInterfaces</c> and store a typed reference to the activated
        /// object.
        /// </summary>
        protected override void AttachInterfaces()
        {
            try
            {
                // If the cast fails, ocx stays null, and every member that checks ocx then throws
                // InvalidActiveXStateException.
                ocx = (MoveStatKey._DCoordStatKey)this.GetOcx();
            }
            catch (Exception)
            {
            }
        }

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
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("SetText", AxHost.ActiveXInvokeKind.MethodInvoke);
                ocx.SetText(value);
                // The cache is updated only after SetText succeeds. The getter returns this cache,
                // not the object's value, and it is null until the first set.
                strKeyText = value;
            }
        }

        string IStatusKey.Value
        {
            get { return strKeyValue; }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("SetValue", AxHost.ActiveXInvokeKind.MethodInvoke);
                ocx.SetValue(value);
                // The cache is updated only after SetValue succeeds. The getter returns this
                // cache, which is null until the first set.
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
            set
            {
                // The value is always kept for OnCreateControl, so it is the one applied after
                // InitOCX. Before the ActiveX object exists the getter still throws.
                userMode = value;
                if (ocx != null) ocx.UserMode = value;
            }
        }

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

        event StateChangedEventHandler IStatusKey.StateChanged
        {
            add { eventStateChanged += value; }
            remove { eventStateChanged -= value; }
        }

        event StateKeyEventHandler IStatusKey.KeyClick
        {
            add { eventKeyClick += value; }
            remove { eventKeyClick -= value; }
        }

        event StateKeyEventHandler IStatusKey.KeyUp
        {
            add { eventKeyUp += value; }
            remove { eventKeyUp -= value; }
        }

        event StateKeyEventHandler IStatusKey.KeyDown
        {
            add { eventKeyDown += value; }
            remove { eventKeyDown -= value; }
        }

        /// <summary>
        /// Raises the OnStateChanged event.
        /// </summary>
        internal void RaiseOnStateChanged(object sender, StateChangedEventArgs ea)
        {
            // With no subscribers, the event is dropped.
            if (eventStateChanged != null) eventStateChanged(sender, ea);
        }

        /// <summary>
        /// Raises the OnStatKeyUp event.
        /// </summary>
        internal void RaiseOnStatKeyUp(object sender, StateKeyEventArgs ea)
        {
            if (eventKeyUp != null) eventKeyUp(sender, ea);
        }

        /// <summary>
        /// Raises the OnStatKeyDown event.
        /// </summary>
        internal void RaiseOnStatKeyDown(object sender, StateKeyEventArgs ea)
        {
            if (eventKeyDown != null) eventKeyDown(sender, ea);
        }

        /// <summary>
        /// Raises the OnStatKeyClick event.
        /// </summary>
        internal void RaiseOnStatKeyClick(object sender, StateKeyEventArgs ea)
        {
            if (eventKeyClick != null) eventKeyClick(sender, ea);
        }
    }

    /// <summary>
    /// Represents the EventMulticaster class for the AxCoordStatKey control.
    /// </summary>
    public class AxCoordStatKeyEventMulticaster : MoveStatKey._DCoordStatKeyEvents
    {
        private AxCoordStatKey parent;

        public AxCoordStatKeyEventMulticaster(AxCoordStatKey parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Relay for the _DCoordStatKeyEvents_Event::StateChanged event.
        /// </summary>
        public virtual void StateChanged(short nState)
        {
            // The sender is the wrapping control, not the ActiveX object, so subscribers can cast
            // it to the host type.
            this.parent.RaiseOnStateChanged(this.parent, new StateChangedEventArgs(nState));
        }

        /// <summary>
        /// Relay for the _DCoordStatKeyEvents_Event::StatKeyUp event.
        /// </summary>
        public virtual void StatKeyUp(short nState, bool bPlus)
        {
            // The short state is widened to int for the managed event args. Every short value
            // fits, so nothing is lost.
            this.parent.RaiseOnStatKeyUp(this.parent, new StateKeyEventArgs(nState, bPlus));
        }

        /// <summary>
        /// Relay for the _DCoordStatKeyEvents_Event::StatKeyDown event.
        /// </summary>
        public virtual void StatKeyDown(short nState, bool bPlus)
        {
            this.parent.RaiseOnStatKeyDown(this.parent, new StateKeyEventArgs(nState, bPlus));
        }

        /// <summary>
        /// Relay for the _DCoordStatKeyEvents_Event::StatKeyClick event.
        /// </summary>
        public virtual void StatKeyClick(short nState, bool bPlus)
        {
            this.parent.RaiseOnStatKeyClick(this.parent, new StateKeyEventArgs(nState, bPlus));
        }

        /// <summary>
        /// Relay for the _DCoordStatKeyEvents_Event::CheckModulProc event.
        /// </summary>
        public virtual void CheckModulProc(short nProcID, bool bCheck)
        {
        }

        /// <summary>
        /// Relay for the _DCoordStatKeyEvents_Event::EnableModulProc event.
        /// </summary>
        public virtual void EnableModulProc(short nProcID, bool bEnable)
        {
        }

        /// <summary>
        /// Relay for the _DCoordStatKeyEvents_Event::InitOK event.
        /// </summary>
        public virtual void InitOK(bool bOK)
        {
        }

        /// <summary>
        /// Relay for the _DCoordStatKeyEvents_Event::Help event.
        /// </summary>
        public virtual void Help(string strModule, string strKey)
        {
        }
    }

    /// <summary>
    /// Represents the AxModeStatKey control.
    /// </summary>
    [AxHost.Clsid("{fa45f635-6d1a-11cf-918d-0020af3c12ce}")]
    [DefaultEvent("NewModeOP")]
    [DesignTimeVisible(true)]
    public class AxModeStatKey : BaseAxHost, IModeKey, IStatusKey
    {
        private MoveStatKey._DModeStatKey ocx;
        private AxModeStatKeyEventMulticaster eventMulticaster;
        private AxHost.ConnectionPointCookie cookie;
        private string strKeyText;
        private string strKeyValue;
        private bool isInitialized = false;
        private short userMode = 0;
        /// <summary>
        /// Holds the last six key codes set through MoveKeyMappings, for OnCreateControl. It stays
        /// null if none were set.
        /// </summary>
        private short[] moveKeyMap = null;

        private StateChangedEventHandler eventStateChanged;
        private StateKeyEventHandler eventKeyClick;
        private StateKeyEventHandler eventKeyUp;
        private StateKeyEventHandler eventKeyDown;
        private SafetySwitchChangedEventHandler eventSafetySwitchChanged;
        private IncStateChangedEventHandler eventIncStateChanged;

        public AxModeStatKey()
            : base("fa45f635-6d1a-11cf-918d-0020af3c12ce")
        {
            // Not selectable, so the key never takes keyboard focus from the panel.
            this.SetStyle(ControlStyles.Selectable, false);
            this.SetAboutBoxDelegate(new AxHost.AboutBoxDelegate(this.AboutBox));
        }

        bool IStatusKey.Enabled
        {
            get
            {
                // Falls back to the host's own state while the ActiveX object is missing or its
                // properties are not yet valid.
                if (ocx == null || !this.PropsValid())
                    return base.Enabled;
                return ocx.Enabled;
            }
            set
            {
                // The host is always updated, so it keeps the value even when no ActiveX object
                // exists yet. That value is not pushed to the object later.
                base.Enabled = value;
                if (ocx != null) ocx.Enabled = value;
            }
        }

        /// <summary>
        /// This property is not relevant in the user interface.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(-512)]
        [Browsable(true)]
        [ComAliasName("stdole.StdFont")]
        public override Font Font
        {
            get
            {
                if (ocx == null || !this.PropsValid())
                    return base.Font;
                return AxHost.GetFontFromIFont(ocx.Font);
            }
            set
            {
                base.Font = value;
                if (ocx != null) ocx.Font = (stdole.StdFont)AxHost.GetIFontFromFont(value);
            }
        }

        /// <summary>
        /// Represents the version of the underlying ActiveX control.
        /// </summary>
        [DispId(1021)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string Version
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("Version", AxHost.ActiveXInvokeKind.PropertyGet);
                return ocx.Version;
            }
        }

        /// <summary>
        /// Shows the AboutBox for this control.
        /// </summary>
        public virtual void AboutBox()
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("AboutBox", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.AboutBox();
        }

        /// <summary>
        /// Is called after the control was created
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            if (isInitialized == false)
            {
                isInitialized = true;

                // Runs once per control lifetime, guarded by isInitialized. InitOCX must precede
                // UserMode so the buffered value lands on an initialized object.
                ocx.InitOCX();
                ocx.UserMode = userMode;

                // The last mapping set through MoveKeyMappings is applied here, after InitOCX and
                // UserMode. It is applied only once, on first
                // creation.
                if (moveKeyMap != null)
                {
                    ocx.SetKeyMove(moveKeyMap[0], moveKeyMap[1], moveKeyMap[2], moveKeyMap[3], moveKeyMap[4], moveKeyMap[5]);
                }
            }
        }

        /// <summary>
        /// Is called after the underlying win32 handle was created.
        /// </summary>
        /// <param name="ea">Ignored  <see cref="EventArgs"/></param>
        protected override void OnHandleCreated(EventArgs ea)
        {
            base.OnHandleCreated(ea);
            // This is false on the first handle creation, because OnCreateControl has not run yet.
            // It becomes true only when the handle is recreated, and then the ActiveX object is
            // shut down and initialized again. UserMode and the key mapping are not reapplied
            // here.
            if (isInitialized)
            {
                if (TraceSwitches.General.TraceError) System.Diagnostics.Trace.WriteLine("Recreated OnHandleCreated: " + this.Name);
                ocx.ExitOCX();
                ocx.InitOCX();
            }
        }

        /// <summary>
        /// Is called after the underlying win32 handle was destroyed.
        /// </summary>
        /// <param name="ea">Ignored  <see cref="EventArgs"/></param>
        protected override void OnHandleDestroyed(EventArgs ea)
        {
            base.OnHandleDestroyed(ea);
            if (TraceSwitches.General.TraceError) System.Diagnostics.Trace.WriteLine(System.String.Format("OnHandleDestroyed: {0} - {1}", this.Name, this.GetType()));
        }

        /// <summary>
        /// Creates a connection point and hooks the container up so it can receive outgoing (source) interface events
        /// from the Ocx control.
        /// </summary>
        protected override void CreateSink()
        {
            try
            {
                // If this fails, the exception is ignored and no ActiveX events reach the
                // subscribers. The control itself still works through ocx.
                eventMulticaster = new AxModeStatKeyEventMulticaster(this);
                cookie = new AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(MoveStatKey._DModeStatKeyEvents));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Detaches the sink from its ocx.
        /// </summary>
        protected override void DetachSink()
        {
            try
            {
                // ExitOCX runs before the connection point is disconnected, so the object shuts
                // down while events can still reach the multicaster. Any exception from either
                // call is ignored, so detaching never throws.
                ocx.ExitOCX();
                cookie.Disconnect();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called by <c>SimulateStart</c>  to provide successful simulated activation. Customers can override <c>AttachInterfaces</c> and store a typed reference to the activated
        /// object.
        /// </summary>
        protected override void AttachInterfaces()
        {
            try
            {
                // If the cast fails, ocx stays null, and every member that checks ocx then throws
                // InvalidActiveXStateException.
                ocx = (MoveStatKey._DModeStatKey)this.GetOcx();
            }
            catch (Exception)
            {
            }
        }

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
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("SetText", AxHost.ActiveXInvokeKind.MethodInvoke);
                ocx.SetText(value);
                // The cache is updated only after SetText succeeds. The getter returns this cache,
                // not the object's value, and it is null until the first set.
                strKeyText = value;
            }
        }

        string IStatusKey.Value
        {
            get { return strKeyValue; }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("SetValue", AxHost.ActiveXInvokeKind.MethodInvoke);
                ocx.SetValue(value);
                // The cache is updated only after SetValue succeeds. The getter returns this
                // cache, which is null until the first set.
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
            set
            {
                // The value is always kept for OnCreateControl, so it is the one applied after
                // InitOCX. Before the ActiveX object exists the getter still throws.
                userMode = value;
                if (ocx != null) ocx.UserMode = value;
            }
        }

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

        event StateChangedEventHandler IStatusKey.StateChanged
        {
            add { eventStateChanged += value; }
            remove { eventStateChanged -= value; }
        }

        event StateKeyEventHandler IStatusKey.KeyClick
        {
            add { eventKeyClick += value; }
            remove { eventKeyClick -= value; }
        }

        event StateKeyEventHandler IStatusKey.KeyUp
        {
            add { eventKeyUp += value; }
            remove { eventKeyUp -= value; }
        }

        event StateKeyEventHandler IStatusKey.KeyDown
        {
            add { eventKeyDown += value; }
            remove { eventKeyDown -= value; }
        }

        /// <summary>
        /// Raises the OnStateChanged event.
        /// </summary>
        internal void RaiseOnStateChanged(object sender, StateChangedEventArgs ea)
        {
            // With no subscribers, the event is dropped.
            if (eventStateChanged != null) eventStateChanged(sender, ea);
        }

        /// <summary>
        /// Raises the OnStatKeyUp event.
        /// </summary>
        internal void RaiseOnStatKeyUp(object sender, StateKeyEventArgs ea)
        {
            if (eventKeyUp != null) eventKeyUp(sender, ea);
        }

        /// <summary>
        /// Raises the OnStatKeyDown event.
        /// </summary>
        internal void RaiseOnStatKeyDown(object sender, StateKeyEventArgs ea)
        {
            if (eventKeyDown != null) eventKeyDown(sender, ea);
        }

        /// <summary>
        /// Raises the OnStatKeyClick event.
        /// </summary>
        internal void RaiseOnStatKeyClick(object sender, StateKeyEventArgs ea)
        {
            if (eventKeyClick != null) eventKeyClick(sender, ea);
        }

        bool IModeKey.SafetySwitch
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("SafetySwitch", AxHost.ActiveXInvokeKind.PropertyGet);
                return ocx.SafetySwitch;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("SafetySwitch", AxHost.ActiveXInvokeKind.PropertySet);
                ocx.SafetySwitch = value;
            }
        }

        bool IModeKey.MouseMove
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("MouseMove", AxHost.ActiveXInvokeKind.PropertyGet);
                return ocx.MouseMove;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("MouseMove", AxHost.ActiveXInvokeKind.PropertySet);
                ocx.MouseMove = value;
            }
        }

        bool IModeKey.KeyMove
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("KeyMove", AxHost.ActiveXInvokeKind.PropertyGet);
                return ocx.KeyMove;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("KeyMove", AxHost.ActiveXInvokeKind.PropertySet);
                ocx.KeyMove = value;
            }
        }

        bool IModeKey.AsyncMove
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AsyncMove", AxHost.ActiveXInvokeKind.PropertyGet);
                return ocx.AsyncMove;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("AsyncMove", AxHost.ActiveXInvokeKind.PropertySet);
                ocx.AsyncMove = value;
            }
        }

        bool IModeKey.UserKeys
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("UserKeys", AxHost.ActiveXInvokeKind.PropertyGet);
                return ocx.UserKeys;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("UserKeys", AxHost.ActiveXInvokeKind.PropertySet);
                ocx.UserKeys = value;
            }
        }

        short[] IModeKey.MoveKeyMappings
        {
            set
            {
                // Exactly six entries are required, one per SetKeyMove argument. A null array or
                // any other length throws before the ActiveX object is touched, so nothing is
                // buffered or applied.
                if (value == null || value.Length != 6) throw new ArgumentException("Array has wrong size!", "MoveKeyMappings");

                moveKeyMap = value;
                if (ocx != null)
                    ocx.SetKeyMove(value[0], value[1], value[2], value[3], value[4], value[5]);
            }
        }

        /// <summary>
        /// This property is write-only. The ActiveX object must exist, otherwise the setter throws.
        /// </summary>
        short IModeKey.IncState
        {
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("SetIncState", AxHost.ActiveXInvokeKind.MethodInvoke);
                ocx.SetIncState(value);
            }
        }

        event SafetySwitchChangedEventHandler IModeKey.SafetySwitchChanged
        {
            add { eventSafetySwitchChanged += value; }
            remove { eventSafetySwitchChanged -= value; }
        }

        event IncStateChangedEventHandler IModeKey.IncStateChanged
        {
            add { eventIncStateChanged += value; }
            remove { eventIncStateChanged -= value; }
        }

        /// <summary>
        /// Raises the OnNewIncState event.
        /// </summary>
        internal void RaiseOnNewIncState(object sender, IncStateChangedEventArgs ea)
        {
            // With no subscribers, the event is dropped.
            if (eventIncStateChanged != null) eventIncStateChanged(sender, ea);
        }

        /// <summary>
        /// Raises the OnNewSafetySwitch event.
        /// </summary>
        internal void RaiseOnSafetySwitchChanged(object sender, SafetySwitchChangedEventArgs ea)
        {
            // With no subscribers, the event is dropped.
            if (eventSafetySwitchChanged != null) eventSafetySwitchChanged(sender, ea);
        }
    }

    /// <summary>
    /// Represents the EventMulticaster class for the AxModeStatKey control.
    /// </summary>
    public class AxModeStatKeyEventMulticaster : MoveStatKey._DModeStatKeyEvents
    {
        private AxModeStatKey parent;

        public AxModeStatKeyEventMulticaster(AxModeStatKey parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Relay for the _DModeStatKeyEvents_Event::NewIncState event.
        /// </summary>
        public virtual void NewIncState(short nState)
        {
            this.parent.RaiseOnNewIncState(this.parent, new IncStateChangedEventArgs(nState));
        }

        /// <summary>
        /// Relay for the _DModeStatKeyEvents_Event::DrivesOkChanged event.
        /// </summary>
        public virtual void DrivesOkChanged(bool bOK)
        {
        }

        /// <summary>
        /// Relay for the _DModeStatKeyEvents_Event::SafetySwitchChanged event.
        /// </summary>
        public virtual void SafetySwitchChanged(bool bSafetySwitch)
        {
            this.parent.RaiseOnSafetySwitchChanged(this.parent, new SafetySwitchChangedEventArgs(bSafetySwitch));
        }

        /// <summary>
        /// Relay for the _DModeStatKeyEvents_Event::NewModeOP event.
        /// </summary>
        public virtual void NewModeOP(short nModeOP)
        {
        }

        /// <summary>
        /// Relay for the _DModeStatKeyEvents_Event::StateChanged event.
        /// </summary>
        public virtual void StateChanged(short nState)
        {
            // The sender is the wrapping control, not the ActiveX object, so subscribers can cast
            // it to the host type.
            this.parent.RaiseOnStateChanged(this.parent, new StateChangedEventArgs(nState));
        }

        /// <summary>
        /// Relay for the _DModeStatKeyEvents_Event::StatKeyUp event.
        /// </summary>
        public virtual void StatKeyUp(short nState, bool bPlus)
        {
            // The short state is widened to int for the managed event args. Every short value
            // fits, so nothing is lost.
            this.parent.RaiseOnStatKeyUp(this.parent, new StateKeyEventArgs(nState, bPlus));
        }

        /// <summary>
        /// Relay for the _DModeStatKeyEvents_Event::StatKeyDown event.
        /// </summary>
        public virtual void StatKeyDown(short nState, bool bPlus)
        {
            this.parent.RaiseOnStatKeyDown(this.parent, new StateKeyEventArgs(nState, bPlus));
        }

        /// <summary>
        /// Relay for the _DModeStatKeyEvents_Event::StatKeyClick event.
        /// </summary>
        public virtual void StatKeyClick(short nState, bool bPlus)
        {
            this.parent.RaiseOnStatKeyClick(this.parent, new StateKeyEventArgs(nState, bPlus));
        }

        /// <summary>
        /// Relay for the _DModeStatKeyEvents_Event::CheckModulProc event.
        /// </summary>
        public virtual void CheckModulProc(short nProcID, bool bCheck)
        {
        }

        /// <summary>
        /// Relay for the _DModeStatKeyEvents_Event::EnableModulProc event.
        /// </summary>
        public virtual void EnableModulProc(short nProcID, bool bEnable)
        {
        }

        /// <summary>
        /// Relay for the _DModeStatKeyEvents_Event::InitOK event.
        /// </summary>
        public virtual void InitOK(bool bOK)
        {
        }

        /// <summary>
        /// Relay for the _DModeStatKeyEvents_Event::Help event.
        /// </summary>
        public virtual void Help(string strModule, string strKey)
        {
        }
    }
}
