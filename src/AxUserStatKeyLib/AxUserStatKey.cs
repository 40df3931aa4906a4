/*
 * Hosts the user/status key ActiveX control inside Windows Forms and exposes it through IStatusKey
 * and IUserKey. Most members forward to the attached control object and throw
 * InvalidActiveXStateException while none is attached. AxHost fetches that object in
 * AttachInterfaces and connects an event sink in CreateSink. The control is started on first
 * creation, restarted when the window handle is recreated, and stopped when the sink is detached.
 * Text and Value are write-through caches: the setters pass the string to the control and keep a
 * copy, which the getters return. Key and state events live in private fields and are fired
 * through internal Raise methods.
 */
namespace BelneVel.AxUserStatKeyLib
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;
    using System.Windows.Forms;
    using System.Drawing;

    using BelneVel.AxControls;
    using BelneVel.KRCModel.Commands;

    /// <summary>
    /// This class wraps the ActiveX control BelneVel.AxUserStatKeyLib.AxUserStatKey and makes it available as a Windows Forms control.
    /// This new Windows Forms control is built in the assembly 'AxControls.dll'.
    /// If this DLL resides in the 'Bin' subdirectory of your project, then no extra steps are required by you to use this Windows 
    /// Forms control in your project.
    /// </summary>
    [ClsidAttribute(@"{846e82a3-6d06-11cf-918d-0020af3c12ce}"), DesignTimeVisible(true)]
    public class AxUserStatKey : BaseAxHost, IUserKey, IStatusKey
    {
        /// <summary>
        /// Attached control object, assigned in AttachInterfaces. It is null until then, and also
        /// if attaching failed.
        /// </summary>
        private PrimaryInterOp.UserStatKey._DUserStatKey ocx = null;

        /// <summary>
        /// Sink created in CreateSink with a reference back to this control.
        /// </summary>
        private AxUserStatKeyEventMulticaster eventMulticaster = null;

        private AxHost.ConnectionPointCookie cookie = null;

        /// <summary>
        /// The text passed last to the control through IStatusKey.Text. It is null until the first
        /// set, and the control is never asked for it.
        /// </summary>
        private string strKeyText;

        /// <summary>
        /// The value passed last to the control through IStatusKey.Value. It is null until the
        /// first set.
        /// </summary>
        private string strKeyValue;

        public AxUserStatKey() : base("846e82a3-6d06-11cf-918d-0020af3c12ce")
        {
            // The key cannot be selected, so it never takes keyboard focus from other controls.
            this.SetStyle(ControlStyles.Selectable, false);
            SetAboutBoxDelegate(new AxHost.AboutBoxDelegate(AboutBox));
        }

        #region Properties

        bool IStatusKey.Enabled
        {
            get
            {
                // The state is read from the control only when it is attached and PropsValid
                // holds; otherwise the Windows Forms Enabled value is returned.
                if ((ocx != null) && PropsValid())
                {
                    return ocx.Enabled;
                }
                else
                {
                    return base.Enabled;
                }
            }
            set
            {
                // Setting Enabled through the interface also sets the Windows Forms Enabled, so
                // that both stay in step when the control is attached.
                base.Enabled = value;
                if (ocx != null)
                {
                    ocx.Enabled = value;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(-512), Browsable(true), ComAliasName(@"stdole.StdFont")]
        public override Font Font
        {
            get
            {
                // Same fallback as Enabled: the control's font is converted to a Windows Forms
                // Font only when the control is attached and its properties are valid.
                if ((ocx != null) && PropsValid())
                {
                    return AxHost.GetFontFromIFont(ocx.Font);
                }
                else
                {
                    return base.Font;
                }
            }
            set
            {
                base.Font = value;
                if (ocx != null)
                {
                    // Converted to an OLE font and cast to the StdFont type that the control's
                    // property expects.
                    ocx.Font = (stdole.StdFont)AxHost.GetIFontFromFont(value);
                }
            }
        }

        #endregion

        #region Methods

        [DispId(0x3f5), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string Version
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Version", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Version;
            }
        }

        public virtual void AboutBox()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("AboutBox", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.AboutBox();
        }

        #endregion

        /// <summary>
        /// Set on the first OnCreateControl. OnHandleCreated uses it to recognize a recreated
        /// handle.
        /// </summary>
        private bool isInitialized = false;

        /// <summary>
        /// The UserMode value written last through IStatusKey.UserMode, or 0 if it was never set.
        /// </summary>
        private short userMode = 0;

        /// <summary>
        /// Starts the control once and applies the UserMode set last, also before the control was
        /// attached. Throws NullReferenceException if attaching failed.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            if (!isInitialized)
            {
                // The flag is set before InitOCX, so if InitOCX throws, a later creation does not
                // try again.
                isInitialized = true;
                ocx.InitOCX();
                ocx.UserMode = userMode;
            }
        }

        protected override void OnHandleCreated(EventArgs ea)
        {
            base.OnHandleCreated(ea);
            // False on the very first handle, because OnCreateControl has not run yet. After that,
            // a new handle stops and restarts the control.
            if (isInitialized)
            {
                if (TraceSwitches.General.TraceError)
                   Trace.WriteLine("Recreated OnHandleCreated: " + this.Name);
                ocx.ExitOCX();
                ocx.InitOCX();
            }
        }

        protected override void OnHandleDestroyed(EventArgs ea)
        {
            base.OnHandleDestroyed(ea);
            if (TraceSwitches.General.TraceError)
                Trace.WriteLine(string.Format("OnHandleDestroyed: {0} - {1}", this.Name, this.GetType()));
        }

        protected override void CreateSink()
        {
            try
            {
                // The cookie subscribes the sink to the control's _DUserStatKeyEvents interface.
                // Any exception is swallowed, so the control then raises no events here.
                eventMulticaster = new AxUserStatKeyEventMulticaster(this);
                cookie = new AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(PrimaryInterOp.UserStatKey._DUserStatKeyEvents));
            }
            catch (Exception)
            {
            }
        }

        protected override void DetachSink()
        {
            try
            {
                // ExitOCX runs before the events are disconnected. An exception from ExitOCX skips
                // Disconnect and is swallowed.
                ocx.ExitOCX();
                cookie.Disconnect();
            }
            catch (Exception)
            {
            }
        }

        protected override void AttachInterfaces()
        {
            try
            {
                // If GetOcx or the cast throws, ocx stays null, and the wrappers throw
                // InvalidActiveXStateException.
                ocx = (PrimaryInterOp.UserStatKey._DUserStatKey)this.GetOcx();
            }
            catch (Exception)
            {
            }
        }

        #region AutoMethods

        void IStatusKey.DoKeyDown(bool bSecond)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("DoKeyDown", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // bSecond is passed unchanged to the control's KeyDown; DoKeyUp does the same for
            // KeyUp.
            ocx.KeyDown(bSecond);
        }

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
            get 
            { 
                // Returns the cached copy, so a text that the control changes by itself is not
                // reflected here.
                return strKeyText; 
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SetText", AxHost.ActiveXInvokeKind.MethodInvoke);
                }
                ocx.SetText(value);
                // The cache is updated after the control call, so if SetText throws, the getter
                // still returns the previous text.
                strKeyText = value;
            }
        }

        string IStatusKey.Value
        {
            get 
            { 
                return strKeyValue; 
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SetValue", AxHost.ActiveXInvokeKind.MethodInvoke);
                }
                ocx.SetValue(value);
                // The cache is updated after the control call, so if SetValue throws, the getter
                // still returns the previous value.
                strKeyValue = value;
            }
        }

        #endregion

        #region AutoProperties

        short IStatusKey.NumStates
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("NumStates", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Read-only; the number of states comes from the control.
                return ocx.NumStates;
            }
        }

        short IStatusKey.State
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("CtlState", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.State;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("CtlState", AxHost.ActiveXInvokeKind.PropertySet);
                }
                // The state is written straight to the control without any range check here.
                ocx.State = value;
            }
        }

        short IStatusKey.UserMode
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("UserMode", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.UserMode;
            }
            // Never throws. The value is always kept and applied in OnCreateControl.
            set
            {
                userMode = value;
                if (ocx != null)
                {
                    ocx.UserMode = value;
                }
            }
        }

        short IStatusKey.LogLevel
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LogLevel", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.LogLevel;
            }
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
        /// Backing fields for the explicit IStatusKey events, which makes the events reachable only
        /// through the interface.
        /// </summary>
        private event StateChangedEventHandler stateChanged;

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

        private event StateKeyEventHandler keyClick;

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

        private event StateKeyEventHandler keyUp;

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

        private event StateKeyEventHandler keyDown;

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
        /// Each internal raiser invokes its handlers with the sender it is given. With no
        /// subscribers, it does nothing.
        /// </summary>
        internal void RaiseOnStateChanged(object sender, StateChangedEventArgs ea)
        {
            if (stateChanged != null)
            {
                stateChanged(sender, ea);
            }
        }

        internal void RaiseOnStatKeyUp(object sender, StateKeyEventArgs ea)
        {
            if (keyUp != null)
            {
                keyUp(sender, ea);
            }
        }

        internal void RaiseOnStatKeyDown(object sender, StateKeyEventArgs ea)
        {
            if (keyDown != null)
            {
                keyDown(sender, ea);
            }
        }

        internal void RaiseOnStatKeyClick(object sender, StateKeyEventArgs ea)
        {
            if (keyClick != null)
            {
                keyClick(sender, ea);
            }
        }
        #endregion

        #region Test
        
        #region Получить/установить данные USER кнопки

        /// <summary>
        /// UserText
        /// </summary>
        string IUserKey.UserText
        {
            get 
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("UserText", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Unlike Text and Value, UserText is read from and written to the control
                // directly, with no cached copy.
                return ocx.UserText; 
            }
            set 
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("UserText", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.UserText = value;
            }
        }

        #endregion

        #endregion
    }
}
