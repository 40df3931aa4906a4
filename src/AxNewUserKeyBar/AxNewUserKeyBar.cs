/*
 * Hosts a registered ActiveX key bar in Windows Forms and forwards its properties and methods
 * straight to the COM object. AttachInterfaces fetches that object into ocx, CreateSink connects
 * an AxNewUserKeyBarEventMulticaster to its event interface, and DetachSink disconnects it. The
 * multicaster wraps each of the three COM callbacks in a small event class and calls the matching
 * internal Raise method, which fires the public InitOK, EnableModulProc or CheckModulProc event.
 * Init happens once, through the public InitOCX or the first OnCreateControl, and a re-created
 * handle later triggers ExitOCX followed by InitOCX.
 */
namespace BelneVel.AxNewUserKeyBar
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Diagnostics;

    using InterOp.NewUserKeyBar;
    using BelneVel.AxControls;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// CheckModulProc is the event a forms designer picks by default for this control.
    /// </summary>
    [DesignTimeVisible(true), DefaultEvent("CheckModulProc"), AxHost.ClsidAttribute("{38268405-a2e2-404a-a56f-f7d153a5520b}")]
    public class AxNewUserKeyBar : BaseAxHost
    {
        /// <summary>
        /// COM interface of the key bar, null until AttachInterfaces succeeds; the public members
        /// forward to it.
        /// </summary>
        private _NewUserKeyBar ocx;
        private AxNewUserKeyBarEventMulticaster eventMulticaster;
        private ConnectionPointCookie cookie;
        /// <summary>
        /// Set by the public InitOCX or by the first OnCreateControl, whichever runs first; it
        /// stops OnCreateControl from initialising twice and lets OnHandleCreated recognise a
        /// re-created handle.
        /// </summary>
        private bool isInitialized = false;
        /// <summary>
        /// UserMode set before the COM object exists, handed over in OnCreateControl.
        /// </summary>
        private short userMode = 0;

        public AxNewUserKeyBar()
            : base("38268405-a2e2-404a-a56f-f7d153a5520b")
        {
            // With Selectable turned off, the bar does not take focus when selected.
            SetStyle(ControlStyles.Selectable, false);
        }

        [DispIdAttribute(0x6803000a), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string REG_KEY_PATH
        {
            get
            {
                // Read-only pass-through; each guarded member like this throws
                // InvalidActiveXStateException, naming itself, while ocx is null.
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("REG_KEY_PATH", AxHost.ActiveXInvokeKind.PropertyGet);
                return ocx.REG_KEY_PATH;
            }
        }

        /// <summary>
        /// Exposed as CtlFont and not as an override of Font; unlike AxIncStatKey.Font it has no
        /// managed fallback and throws while the COM object is missing.
        /// </summary>
        [ComAliasName("stdole.StdFont"), DispIdAttribute(0x68030005), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual Font CtlFont
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("CtlFont", AxHost.ActiveXInvokeKind.PropertyGet);
                return AxHost.GetFontFromIFont(ocx.Font);
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("CtlFont", AxHost.ActiveXInvokeKind.PropertySet);
                ocx.Font = (stdole.StdFont)AxHost.GetIFontFromFont(value);
            }
        }

        /// <summary>
        /// Nothing is cached here; reads and writes go straight to the COM object.
        /// </summary>
        [DispIdAttribute(0x68030004), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string DefaultKeyBar
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("DefaultKeyBar", AxHost.ActiveXInvokeKind.PropertyGet);
                return ocx.DefaultKeyBar;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("DefaultKeyBar", AxHost.ActiveXInvokeKind.PropertySet);
                ocx.DefaultKeyBar = value;
            }
        }

        [DispIdAttribute(0x68030003), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string LastRequestedKeyBar
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("LastRequestedKeyBar", AxHost.ActiveXInvokeKind.PropertyGet);
                return ocx.LastRequestedKeyBar;
            }
        }

        [DispIdAttribute(0x68030002), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string Version
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("Version", AxHost.ActiveXInvokeKind.PropertyGet);
                return ocx.Version;
            }
        }

        [DispIdAttribute(0x68030001), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short Spacing
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("Spacing", AxHost.ActiveXInvokeKind.PropertyGet);
                return ocx.Spacing;
            }
            set
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("Spacing", AxHost.ActiveXInvokeKind.PropertySet);
                ocx.Spacing = value;
            }
        }

        /// <summary>
        /// The setter stores the value even before the COM object exists, so OnCreateControl can
        /// hand it over, while the getter still needs the COM object.
        /// </summary>
        [DispIdAttribute(0x68030000), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short UserMode
        {
            get
            {
                if (ocx == null) throw new AxHost.InvalidActiveXStateException("UserMode", AxHost.ActiveXInvokeKind.PropertyGet);
                return ocx.UserMode;
            }
            set
            {
                userMode = value;
                if (ocx != null)
                    ocx.UserMode = value;
            }
        }

        /// <summary>
        /// Fired by the Raise methods below when the multicaster relays the matching COM callback.
        /// </summary>
        public event __NewUserKeyBar_InitOKEventHandler InitOK;
        public event __NewUserKeyBar_EnableModulProcEventHandler EnableModulProc;
        public event __NewUserKeyBar_CheckModulProcEventHandler CheckModulProc;

        /// <summary>
        /// nIndex goes to the COM control unchanged; no range check is done here.
        /// </summary>
        [DebuggerStepThrough]
        public virtual void DoKeyUp(short nIndex)
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("DoKeyUp", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.DoKeyUp(nIndex);
        }

        [DebuggerStepThrough]
        public virtual void DoKeyDown(short nIndex)
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("DoKeyDown", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.DoKeyDown(nIndex);
        }

        /// <summary>
        /// Returns the COM control's USKB_ERROR result as it is; this wrapper neither checks nor
        /// converts it.
        /// </summary>
        [DebuggerStepThrough]
        public virtual USKB_ERROR RequireKeyBar(string szModuleName, string szKeyBarName)
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("RequireKeyBar", AxHost.ActiveXInvokeKind.MethodInvoke);
            return ocx.RequireKeyBar(szModuleName, szKeyBarName);
        }

        [DebuggerStepThrough]
        public virtual USKB_ERROR RequireKey(string szModuleName, string szKeyName, short nIndex)
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("RequireKey", AxHost.ActiveXInvokeKind.MethodInvoke);
            return ocx.RequireKey(szModuleName, szKeyName, nIndex);
        }

        /// <summary>
        /// nProcID and strParaList are passed to the COM control unchanged.
        /// </summary>
        [DebuggerStepThrough]
        public virtual USKB_ERROR ModulProc(MODUL_PROC_ID nProcID, string strParaList)
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("ModulProc", AxHost.ActiveXInvokeKind.MethodInvoke);
            return ocx.ModulProc(nProcID, strParaList);
        }

        [DebuggerStepThrough]
        public virtual void SafetySwitchChanged(bool bOK)
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("SafetySwitchChanged", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.SafetySwitchChanged(bOK);
        }

        [DebuggerStepThrough]
        public virtual void NewLanguage()
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("NewLanguage", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.NewLanguage();
        }

        /// <summary>
        /// Calling this before the control is created sets isInitialized, so OnCreateControl later
        /// skips its own InitOCX and also does not send the cached userMode to the COM object.
        /// </summary>
        [DebuggerStepThrough]
        public virtual void InitOCX()
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("InitOCX", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.InitOCX();
            isInitialized = true;
        }

        /// <summary>
        /// Leaves isInitialized set, so a later OnCreateControl will not call InitOCX again.
        /// </summary>
        [DebuggerStepThrough]
        public virtual void ExitOCX()
        {
            if (ocx == null) throw new AxHost.InvalidActiveXStateException("ExitOCX", AxHost.ActiveXInvokeKind.MethodInvoke);
            ocx.ExitOCX();
        }

        [DebuggerStepThrough]
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // One-time init: InitOCX, then the cached userMode; skipped when InitOCX was already
            // called through the public method.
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

            // On first creation the handle exists before OnCreateControl runs, so unless InitOCX
            // was already called, this branch is taken only when the handle is re-created.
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
            // Any failure is swallowed, so the connection is not made and none of the three public
            // events is raised.
            try
            {
                // Create an event sink for the ActiveX control and tell the object to call its __NewUserKeyBar methods when it needs to raise events.
                eventMulticaster = new AxNewUserKeyBarEventMulticaster(this);
                cookie = new ConnectionPointCookie(ocx, eventMulticaster, typeof(__NewUserKeyBar));
            }
            catch (Exception)
            {
            }
        }

        [DebuggerStepThrough]
        protected override void DetachSink()
        {
            // Unlike AxIncStatKey.DetachSink, ExitOCX is not called here; only the event link is
            // broken.
            try
            {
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
                ocx = (_NewUserKeyBar)GetOcx();
            }
            catch (Exception)
            {
            }
        }

		#region "Die Multibaseevents vom ax"

        [DebuggerStepThrough]
        internal void RaiseOnInitOK(object sender, __NewUserKeyBar_InitOKEvent e)
        {
            // The event is copied to a local first, so a handler removed between the null check
            // and the call cannot make it null under it; the two Raise methods below do the same.
            __NewUserKeyBar_InitOKEventHandler handler = InitOK;
            if (handler != null) handler(sender, e);
        }

        [DebuggerStepThrough]
        internal void RaiseOnEnableModulProc(object sender, __NewUserKeyBar_EnableModulProcEvent e)
        {
            __NewUserKeyBar_EnableModulProcEventHandler handler = EnableModulProc;
            if (handler != null) handler(sender, e);
        }

        [DebuggerStepThrough]
        internal void RaiseOnCheckModulProc(object sender, __NewUserKeyBar_CheckModulProcEvent e)
        {
            __NewUserKeyBar_CheckModulProcEventHandler handler = CheckModulProc;
            if (handler != null) handler(sender, e);
        }
        #endregion "Die Multibaseevents vom ax"
	}

    #region "Delegates und die Eventklassen"
    /// <summary>
    /// Delegate types for the three public events; the sender is the host, and the second argument
    /// is one of the event classes below.
    /// </summary>
    public delegate void __NewUserKeyBar_InitOKEventHandler(object sender, __NewUserKeyBar_InitOKEvent e);
    public delegate void __NewUserKeyBar_EnableModulProcEventHandler(object sender, __NewUserKeyBar_EnableModulProcEvent e);
    public delegate void __NewUserKeyBar_CheckModulProcEventHandler(object sender, __NewUserKeyBar_CheckModulProcEvent e);

    /// <summary>
    /// Carries the bOK flag of the COM InitOK callback in a public field.
    /// </summary>
    public class __NewUserKeyBar_InitOKEvent
    {
        public bool bOK;
        public __NewUserKeyBar_InitOKEvent(bool bOK)
        {
            this.bOK = bOK;
        }
    }

    /// <summary>
    /// Carries the procedure id and enable flag of the COM EnableModulProc callback unchanged.
    /// </summary>
    public class __NewUserKeyBar_EnableModulProcEvent
    {
        public short nProcID;
        public bool bEnable;
        public __NewUserKeyBar_EnableModulProcEvent(short nProcID,bool bEnable)
        {
            this.nProcID = nProcID;
            this.bEnable = bEnable;
        }
    }

    /// <summary>
    /// Carries the procedure id and check flag of the COM CheckModulProc callback unchanged.
    /// </summary>
    public class __NewUserKeyBar_CheckModulProcEvent
    {
        public short nProcID;
        public bool bCheck;
        public __NewUserKeyBar_CheckModulProcEvent(short nProcID,bool bCheck)
        {
            this.nProcID = nProcID;
            this.bCheck = bCheck;
        }
    }
    #endregion

    /// <summary>
    /// Receives the COM event calls once CreateSink has connected it, and hands each one to the
    /// host as a managed event.
    /// </summary>
    public class AxNewUserKeyBarEventMulticaster : __NewUserKeyBar
    {
        /// <summary>
        /// Host whose Raise methods get every callback; set once in the constructor.
        /// </summary>
        private AxNewUserKeyBar parent;

        public AxNewUserKeyBarEventMulticaster(AxNewUserKeyBar parent)
        {
            this.parent = parent;
        }

        public virtual void InitOK(System.Boolean bOK)
        {
            // The host is passed as sender, so subscribers see the AxNewUserKeyBar and not the
            // multicaster.
            parent.RaiseOnInitOK(parent, new __NewUserKeyBar_InitOKEvent(bOK));
        }

        public virtual void EnableModulProc(System.Int16 nProcID, System.Boolean bEnable)
        {
            parent.RaiseOnEnableModulProc(parent, new __NewUserKeyBar_EnableModulProcEvent(nProcID, bEnable));
        }

        public virtual void CheckModulProc(System.Int16 nProcID, System.Boolean bCheck)
        {
            parent.RaiseOnCheckModulProc(parent, new __NewUserKeyBar_CheckModulProcEvent(nProcID, bCheck));
        }
    }
}
