/*
 * Hosts the soft-key menu bar ActiveX control inside Windows Forms and exposes it through the
 * IKeyBar and IKeyBarTest interfaces, where almost all members forward to the attached control
 * object and throw InvalidActiveXStateException while none is attached. AxHost calls
 * AttachInterfaces to fetch that object and CreateSink to connect AxMenuBarEventMulticaster, which
 * turns the control's SoftKey event into this class's SoftKey event. The control is started on
 * first creation, restarted when the window handle is recreated, and stopped when the sink is
 * detached. Setting either ini file name points a file watcher at that file's directory. After
 * Init enables the watcher, writes to either file restart a half-second timer. When the timer
 * fires, AutoInitializing subscribers decide whether the control is restarted, and AutoInitialized
 * follows a restart.
 */
namespace BelneVel.AxSoftKeyLib
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;
    using System.Windows.Forms;
    using System.Drawing;
    using System.IO;
    using System.Security.Permissions;

    using BelneVel.AxControls;
    using BelneVel.KRCModel.Commands;

    /// <summary>
    /// This class wraps the ActiveX control BelneVel.AxSoftKeyLib.AxMenuBar and makes it available as a Windows Forms control.
    /// This new Windows Forms control is built in the assembly 'AxControls.dll'.
    /// If this DLL resides in the 'Bin' subdirectory of your project, then no extra steps are required by you to use this Windows 
    /// Forms control in your project.
    /// </summary>
    [ClsidAttribute(@"{09660d88-aca8-11cf-918d-0020af3c12ce}"), DesignTimeVisible(true)]
    public class AxMenuBar : BaseAxHost, IKeyBar, IKeyBarTest
    {
        /// <summary>
        /// Attached control object, set by AttachInterfaces. It stays null if GetOcx or the cast
        /// fails, and the wrappers' null checks then throw InvalidActiveXStateException instead of
        /// calling into a missing control.
        /// </summary>
        private PrimaryInterOp.SoftKey._DMenuBar ocx = null;

        /// <summary>
        /// Sink created in CreateSink. It holds a reference back to this control so that incoming
        /// ActiveX events can be raised here.
        /// </summary>
        private AxMenuBarEventMulticaster eventMulticaster = null;

        /// <summary>
        /// Connection between the control's event interface and the sink; DetachSink disconnects
        /// it. It stays null if CreateSink failed.
        /// </summary>
        private AxHost.ConnectionPointCookie cookie = null;

        /// <summary>
        /// Watches the directory of whichever ini file name was set last. It raises events only
        /// after Init has enabled it, and Init does that only when its Path is not empty.
        /// </summary>
        private FileSystemWatcher watcher;

        /// <summary>
        /// Debounce timer shared by OnChanged and OnTimerTick. It is a Windows Forms timer, so Tick
        /// runs on the UI thread together with the ActiveX calls.
        /// </summary>
        private Timer timer;

        public AxMenuBar() : base("09660d88-aca8-11cf-918d-0020af3c12ce")
        {
            // The menu bar cannot be selected, so it never takes keyboard focus from the other
            // controls on the form.
            this.SetStyle(ControlStyles.Selectable, false);
            // Lets AxHost open the control's about box through AboutBox, which throws while no
            // control is attached.
            SetAboutBoxDelegate(new AxHost.AboutBoxDelegate(AboutBox));

            timer = new Timer();
            // 500 ms quiet period. A single save can raise several Changed events, and each one
            // restarts the countdown, so only one restart happens, half a second after the last
            // event.
            timer.Interval = 500;
            timer.Tick += new EventHandler(OnTimerTick);

            watcher = new FileSystemWatcher();
            // Reports files that appear and files that are written to. Renamed and Deleted have no
            // handler, so only Changed and Created reach OnChanged.
            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
            // Only ini files pass this filter; OnChanged then narrows them to the two configured
            // file names.
            watcher.Filter = "*.ini";
            // Marshals watcher events onto this control's thread, so OnChanged may restart the
            // timer and read the ActiveX control directly.
            watcher.SynchronizingObject = this;
            watcher.Changed += new FileSystemEventHandler(OnChanged);
            // A file that is replaced by a new one raises Created rather than Changed; both events
            // take the same path.
            watcher.Created += new FileSystemEventHandler(OnChanged);
        }

        /// <summary>
        /// The ini watcher and the debounce timer go with the menu bar, so no file event reaches a
        /// disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only on explicit disposal; during finalization the managed watcher and timer are
            // left untouched.
            if (disposing)
            {
                watcher.Dispose();
                timer.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(-501), ComAliasName(@"System.UInt32"), Browsable(true)]
        public override Color BackColor
        {
            get
            {
                // The value is read from the control only when it is attached and PropsValid
                // reports that AxHost can supply properties; otherwise the Windows Forms value is
                // returned.
                if ((ocx != null) && PropsValid())
                {
                    return AxHost.GetColorFromOleColor(ocx.BackColor);
                }
                else
                {
                    return base.BackColor;
                }
            }
            set
            {
                // The base value is set first, so the getter has a current answer while the
                // control is missing or PropsValid is false. The control receives the color
                // converted to an OLE color.
                base.BackColor = value;
                if (ocx != null)
                {
                    ocx.BackColor = AxHost.GetOleColorFromColor(value);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(-512), Browsable(true), ComAliasName(@"stdole.StdFont")]
        public override Font Font
        {
            get
            {
                if ((ocx != null) && PropsValid())
                {
                    // The control's OLE font is converted into a new Windows Forms Font on each
                    // read.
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
                    // The Windows Forms font is converted to an OLE font and cast to the StdFont
                    // type that the control's property expects.
                    ocx.Font = (stdole.StdFont)AxHost.GetIFontFromFont(value);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(-514), Browsable(true)]
        public override bool Enabled
        {
            get
            {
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
                // This follows the same pattern as BackColor: the Windows Forms value is always
                // updated, and the control is updated only when it is attached.
                base.Enabled = value;
                if (ocx != null)
                {
                    ocx.Enabled = value;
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
                    // Version and AboutBox require an attached control and throw rather than
                    // return a default.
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
        /// Set on the first OnCreateControl. Later OnHandleCreated calls use it to tell a recreated
        /// handle from the first one.
        /// </summary>
        private bool isInitialized = false;

        /// <summary>
        /// The UserMode value written last through IKeyBar.UserMode, or 0 if it was never set.
        /// </summary>
        private short userMode = 0;

        /// <summary>
        /// Starts the ActiveX control only once, on first creation, and applies the UserMode value
        /// set last, also while no control was attached.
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
                // UserMode is written after InitOCX, so the stored value reaches the started
                // control.
                ocx.UserMode = userMode;
            }
        }

        protected override void OnHandleCreated(EventArgs ea)
        {
            base.OnHandleCreated(ea);
            // On the first creation, OnHandleCreated runs before OnCreateControl, so the flag is
            // still false and nothing happens here. When Windows Forms later recreates the handle,
            // the control is stopped and started again with the new handle.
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
            // Only traces the event; the control itself is stopped in DetachSink.
            base.OnHandleDestroyed(ea);
            if (TraceSwitches.General.TraceError)
                Trace.WriteLine(string.Format("OnHandleDestroyed: {0} - {1}", this.Name, this.GetType()));
        }

        protected override void CreateSink()
        {
            try
            {
                // The cookie subscribes the multicaster to the control's _DMenuBarEvents
                // interface. Any exception is swallowed, which leaves the event connection absent,
                // so no SoftKey events arrive.
                eventMulticaster = new AxMenuBarEventMulticaster(this);
                cookie = new AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(PrimaryInterOp.SoftKey._DMenuBarEvents));
            }
            catch (Exception)
            {
            }
        }

        protected override void DetachSink()
        {
            try
            {
                // ExitOCX runs before the events are disconnected. Both calls share one try block,
                // so an exception from ExitOCX skips Disconnect and is then swallowed.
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
                // If GetOcx or the cast throws, ocx stays null, and later wrapper calls throw
                // InvalidActiveXStateException.
                ocx = (PrimaryInterOp.SoftKey._DMenuBar)this.GetOcx();
            }
            catch (Exception)
            {
            }
        }

        #region AutoProperties

        string IKeyBar.IniUserFileName
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("IniUserFileName", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.IniUserFileName;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("IniUserFileName", AxHost.ActiveXInvokeKind.PropertySet);
                }
                // The watcher moves to the new file's directory before the control receives the
                // name. FileSystemWatcher rejects a directory that does not exist with
                // ArgumentException, and in that case the control keeps its previous name.
                // IniFileName uses the same watcher, so the name set last decides which directory
                // is watched.
                watcher.Path = Path.GetDirectoryName(value);
                ocx.IniUserFileName = value;
                // The name is kept even when the file is missing. A missing file only produces a
                // trace failure when error tracing is on.
                if (!File.Exists(value))
                    if (TraceSwitches.General.TraceError)
                        Trace.Fail("Set IniFileName failed: " + this.Name);
            }
        }

        string IKeyBar.IniFileName
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("IniFileName", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.IniFileName;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("IniFileName", AxHost.ActiveXInvokeKind.PropertySet);
                }
                // Same order as in IniUserFileName. The watcher moves to this file's directory and
                // replaces any directory that the other setter chose.
                watcher.Path = Path.GetDirectoryName(value);
                ocx.IniFileName = value;
                if (!File.Exists(value))
                    if (TraceSwitches.General.TraceError)
                        Trace.Fail("Set IniFileName failed: " + this.Name);
            }
        }
    
        short IKeyBar.Buttons
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Buttons", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Buttons;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Buttons", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.Buttons = value;
            }
        }

        short IKeyBar.Gap
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Gap", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Gap;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Gap", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.Gap = value;
            }
        }

        /// <summary>
        /// Unlike the other setters, this one never throws. The value is always kept and applied
        /// on first creation.
        /// </summary>
        short IKeyBar.UserMode
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("UserMode", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.UserMode;
            }
            set
            {
                // Stored first, so that a value set before the control was attached still reaches
                // it in OnCreateControl.
                userMode = value;
                if (ocx != null)
                {
                    ocx.UserMode = value;
                }
            }
        }

        #endregion

        #region AutoMethods

        void IKeyBar.Init()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("InitOCX", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // This starts the control again on request, in addition to the start made in
            // OnCreateControl.
            ocx.InitOCX();
            // FileSystemWatcher.Path is an empty string until one of the ini name setters assigns
            // a directory, so watching starts only after a name has been set.
            if (watcher.Path != string.Empty)
                watcher.EnableRaisingEvents = true;
            // Subscribers receive AutoInitialized both here and after a file-triggered restart in
            // OnTimerTick.
            RaiseAutoInitialized();
        }

        short IKeyBar.SetSoftKeyBar(string strModul, string strEntry)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetSoftKeyBar", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The control's short result is returned unchanged; this wrapper does not interpret
            // it.
            return ocx.SetSoftKeyBar(strModul, strEntry);
        }

        short IKeyBar.SetSoftKeyBtn(short nButton, string strCaption, string strModul, short nProcID, string strParam, short nUserMode)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetSoftKeyBtn", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SetSoftKeyBtn(nButton, strCaption, strModul, nProcID, strParam, nUserMode);
        }

        void IKeyBar.EnableModulProc(string strModul, short nProcID, bool bEnable)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("EnableModulProc", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.EnableModulProc(strModul, nProcID, bEnable);
        }

        void IKeyBar.CheckModulProc(string strModul, short nProcID, bool bCheck)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("CheckModulProc", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.CheckModulProc(strModul, nProcID, bCheck);
        }

        void IKeyBar.EnableModulProcAll(string strModul, bool bEnable)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("EnableModulProcAll", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.EnableModulProcAll(strModul, bEnable);
        }

        void IKeyBar.EnableButton(string strButton, bool bEnable)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("EnableButton", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.EnableButton(strButton, bEnable);
        }

        void IKeyBar.KeyUp(short nIndex)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("CtlKeyUp", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.KeyUp(nIndex);
        }

        void IKeyBar.KeyDown(short nIndex)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("CtlKeyDown", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.KeyDown(nIndex);
        }

        void IKeyBar.ClosePopUpMenu()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("ClosePopUpMenu", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ClosePopUpMenu();
        }

        void IKeyBar.NewLanguage()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("NewLanguage", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.NewLanguage();
        }

        #endregion

        #region Events

        /// <summary>
        /// Backing field for the explicit IKeyBar.SoftKey event, which makes the event reachable
        /// only through the interface.
        /// </summary>
        private event SoftKeyEventHandler evSoftKey;

        event SoftKeyEventHandler IKeyBar.SoftKey
        {
            add
            {
                evSoftKey += value;
            }
            remove
            {
                evSoftKey -= value;
            }
        }

        /// <summary>
        /// Called by AxMenuBarEventMulticaster, with this menu bar as sender. With no subscribers,
        /// the call does nothing.
        /// </summary>
        internal void RaiseOnSoftKey(object sender, SoftKeyEventArgs ea)
        {
            if (evSoftKey != null)
            {
                evSoftKey(sender, ea);
            }
        }

        private void OnChanged(object source, FileSystemEventArgs e)
        {
            // Full paths are compared case-insensitively with the invariant culture against both
            // configured names, so USER.INI matches user.ini, while any other ini file in the
            // directory is ignored.
            if (string.Compare(e.FullPath, ocx.IniUserFileName, true, System.Globalization.CultureInfo.InvariantCulture) == 0 ||
                string.Compare(e.FullPath, ocx.IniFileName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                // Stop followed by Start restarts the 500 ms interval. For example, events at 0,
                // 100 and 300 ms produce a single tick at 800 ms.
                timer.Stop();
                timer.Start();
            }

        }

        private void OnTimerTick(object sender, EventArgs ea)
        {
            // Stopped first, so each burst of changes leads to one restart rather than one every
            // 500 ms.
            timer.Stop();
            AutoInitializingEventArgs e = new AutoInitializingEventArgs();
            RaiseAutoInitializing(e);
            // The same args object passed to the subscribers is read back here. If Ok is false
            // after the event, the control is not restarted and AutoInitialized is not raised.
            if (e.Ok)
            {
                // Restarted with InitOCX alone. Unlike OnHandleCreated, no ExitOCX call comes
                // first.
                ocx.InitOCX();
                RaiseAutoInitialized();
            }
        }


		private event AutoInitializingEventHandler evAutoInitializing;

        event AutoInitializingEventHandler IKeyBar.AutoInitializing
		{
			add
				{
                evAutoInitializing += value;
				}
			remove
				{
                evAutoInitializing -= value;
				}
		}

		internal void RaiseAutoInitializing(AutoInitializingEventArgs ea)
		{
            if (evAutoInitializing != null)
			{
                // Raised with this control as sender. Subscribers answer through the Ok flag of
                // the shared args object.
                evAutoInitializing(this, ea);
			}
		}

        private event EventHandler evAutoInitialized;

        event EventHandler IKeyBar.AutoInitialized
        {
            add
            {
                evAutoInitialized += value;
            }
            remove
            {
                evAutoInitialized -= value;
            }
        }

        internal void RaiseAutoInitialized()
        {
            if (evAutoInitialized != null)
            {
                evAutoInitialized(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Test

        #region Получить свойства MenuBar-а

        /// <summary>
        /// ModulIdent
        /// </summary>
        string IKeyBarTest.ModulIdent
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ModulIdent", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // The read-only test accessors pass the control's strings through unchanged and,
                // like the other wrappers, throw while no control is attached.
                return ocx.ModulIdent;
            }
        }
        /// <summary>
        /// LineIdent
        /// </summary>
        string IKeyBarTest.LineIdent
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LineIdent", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.LineIdent;
            }
        }
        /// <summary>
        /// ButtonNames
        /// </summary>
        string IKeyBarTest.ButtonNames
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ButtonNames", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.ButtonNames;
            }
        }
        /// <summary>
        /// ButtonKeys
        /// </summary>
        string IKeyBarTest.ButtonKeys
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ButtonKeys", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.ButtonKeys;
            }
        }
        /// <summary>
        /// CheckState
        /// </summary>
        bool IKeyBarTest.CheckState(short nButton)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("get_CheckState", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The check state is read per button through the control's get_CheckState accessor,
            // using the given button number.
            return ocx.get_CheckState(nButton);
        }
        /// <summary>
        /// EnableState
        /// </summary>
        bool IKeyBarTest.EnableState(short nButton)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("get_EnableState", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.get_EnableState(nButton);
        }

        //===================
        //методы
        void IKeyBarTest.GetMenuInfo(string strMenuText,
                                  ref bool bExist,
                                  ref bool bEnabled,
                                  ref bool bChecked,
                                  ref bool bPopup,
                                  ref bool bHilited,
                                  ref short nShortCut,
                                  ref short nCount)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetMenuInfo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The ref arguments are passed straight to the control, which may overwrite them with
            // the state of the entry named by strMenuText. Callers must initialize them first, as
            // C# requires for ref.
            ocx.GetMenuInfo(strMenuText,
                            ref bExist,
                            ref bEnabled,
                            ref bChecked,
                            ref bPopup,
                            ref bHilited,
                            ref nShortCut,
                            ref nCount);
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// This class implements the strongly typed Event Multicaster custom class for the ActiveX control BelneVel.AxSoftKeyLib.AxMenuBar.
    /// If you want to handle the ActiveX events of the control in your application, then you should use 'AxMenuBarEventMulticaster' instead
    /// of the AxHost's 'eventMulticaster'. In any user control that hosts this control, you should add an event handler for the event.
    /// Every time an ActiveX event is bubbled, the user control's delegate will be invoked.
    /// </summary>
    public class AxMenuBarEventMulticaster : PrimaryInterOp.SoftKey._DMenuBarEvents
    {
        /// <summary>
        /// The menu bar whose events this sink raises. Of the five handlers below, only SoftKey
        /// uses it; the other four have empty bodies, so those control events end here.
        /// </summary>
        private AxMenuBar parent;

        public AxMenuBarEventMulticaster(AxMenuBar parent)
        {
            this.parent = parent;
        }

        #region Event Multipliers

        //
        // handles event SoftKey
        //

        public virtual void SoftKey(string strModul, short nProcID, string strParam)
        {
            // The sender is the menu bar, not this sink, so subscribers see the control that
            // fired. The module, procedure id and parameter are passed on unchanged in
            // SoftKeyEventArgs.
            parent.RaiseOnSoftKey(parent, new SoftKeyEventArgs(strModul, nProcID, strParam));
        }

        //
        // handles event CheckModulProc
        //

        public virtual void CheckModulProc(short nProcID, bool bCheck)
        {
          
        }

        //
        // handles event EnableModulProc
        //

        public virtual void EnableModulProc(short nProcID, bool bEnable)
        {
          
        }

        //
        // handles event InitOK
        //

        public virtual void InitOK(bool bOK)
        {
		   
        }

        //
        // handles event Help
        //
        public virtual void Help(string strModule, string strKey)
        {
		   
        }
        #endregion
    }
}
