/*
 * Wraps a native ActiveX key control as a Windows Forms control that acts as both a status key and
 * a parameter key. AttachInterfaces stores the native object in ocx. CreateSink then connects an
 * AxParaStatKeyEventMulticaster to the control's event interface, and the multicaster turns native
 * callbacks into calls to the Raise methods, which fire the .NET events with the control as
 * sender. OnCreateControl initializes the native control once, OnHandleCreated reinitializes it
 * after a handle is recreated, and DetachSink shuts it down. While ocx is null, most members throw
 * InvalidActiveXStateException, but the Enabled, Font and UserMode setters keep the value on the
 * managed side.
 */
namespace BelneVel.AxParaStatKeyLib
{
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Drawing;
    using System.ComponentModel;
    using BelneVel.AxControls;
	
    using BelneVel.KRCModel.Commands;

    /// <summary>
    /// Summary description for AxParaStatKey.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(true),
        System.ComponentModel.DefaultEvent("IncParam"), System.Windows.Forms.AxHost.ClsidAttribute("{d21a53a3-77f4-11cf-918d-0020af3c12ce}")]
    public class AxParaStatKey : BaseAxHost, IParameterKey, IStatusKey
   {
        /// <summary>
        /// Native control interface; it stays null until AttachInterfaces succeeds, and every null
        /// check in this class depends on it.
        /// </summary>
        private PrimaryInterOp.ParaStatKey._DParaStatKey ocx = null;
        /// <summary>
        /// Event sink handed to the connection point; it holds a back reference to this control and
        /// forwards callbacks to the Raise methods.
        /// </summary>
        private AxParaStatKeyEventMulticaster eventMulticaster;
        /// <summary>
        /// Connection to the native event interface, created in CreateSink and disconnected in
        /// DetachSink.
        /// </summary>
        private System.Windows.Forms.AxHost.ConnectionPointCookie cookie;

        /// <summary>
        /// Cache for the text written through IStatusKey.Text; the getter returns this value and
        /// never asks the native control, so it is null until the first set.
        /// </summary>
        private string strKeyText;
        /// <summary>
        /// Cache for the value written through IStatusKey.Value, with the same null-until-set
        /// behaviour as strKeyText.
        /// </summary>
        private string strKeyValue;
        /// <summary>
        /// Set by OnCreateControl once InitOCX has run; OnCreateControl checks it so initialization
        /// happens once, and OnHandleCreated checks it to tell a recreated handle from the first
        /// one.
        /// </summary>
        private bool isInitialized = false;
        /// <summary>
        /// Buffered UserMode; if it is never set, OnCreateControl sends this default of 0 to the
        /// native control.
        /// </summary>
        private short userMode = 0;
        #region event declarations

        /// <summary>
        /// Handler lists for the explicit interface events below; each is null until a handler is
        /// added, which is why every Raise method checks for null first.
        /// </summary>
        event StateChangedEventHandler stateChanged;
        event BelneVel.KRCModel.Commands.StateKeyEventHandler keyClick;
        event BelneVel.KRCModel.Commands.StateKeyEventHandler keyUp;
        event BelneVel.KRCModel.Commands.StateKeyEventHandler keyDown;

        /// <summary>
        /// Handlers for IParameterKey.Increment, fired through RaiseOnIncParam when the native
        /// control reports a parameter step.
        /// </summary>
        event BelneVel.KRCModel.Commands.IncrementEventHandler increment;

        #endregion

        /// <summary>
        /// Passes the control's CLSID to the base host so it can create the native object.
        /// </summary>
        public AxParaStatKey() : base("d21a53a3-77f4-11cf-918d-0020af3c12ce")
        {
            // Disable the Selectable Style that is set in the ActiveX control's constructor.
            this.SetStyle(ControlStyles.Selectable, false);
            // Registers AboutBox with the host so that an about-box request reaches the native
            // control.
            SetAboutBoxDelegate(new AboutBoxDelegate(AboutBox));
        }
 
        #region IStatusKey Members

        bool IStatusKey.Enabled
        {
            get
            {
                // The native value is only read once ocx exists and PropsValid reports usable
                // properties; until then the managed base value is returned.
                if ((ocx != null) && PropsValid())
                {
                    return ocx.Enabled;
                }
                return base.Enabled;
            }
            set
            {
                // The base value is always set first, so the state is kept even while ocx is null,
                // and the native control is updated only if it already exists.
                base.Enabled = value;
                if (ocx != null)
                {
                    ocx.Enabled = value;
                }
            }
        }
        [DispId(-512),
        ComAliasName("stdole.StdFont")]
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override System.Drawing.Font Font
        {
            get
            {
                // Converts the native OLE font to a System.Drawing.Font only when the native
                // properties are valid; otherwise the managed base font is returned.
                if ((ocx != null) && PropsValid())
                {
                    return GetFontFromIFont(ocx.Font);
                }
                return base.Font;
            }
            set
            {
                base.Font = value;
                if (ocx != null)
                {
                    // The managed font is converted to an OLE font and cast to stdole.StdFont, the
                    // type the native property expects.
                    ocx.Font = (stdole.StdFont)GetIFontFromFont(value);
                }
            }
        }




        [DispId(1021), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.String Version
        {
            get
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Version", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Version;
            }    
        }

        public virtual void AboutBox()
        {
            if (ocx == null)
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AboutBox", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.AboutBox();
        }


        protected override void OnCreateControl()
		{
			base.OnCreateControl();
            if (! isInitialized)
			{
                // Workaround: Control does not attach to its toplevel window
                //             when initialized to soon
                isInitialized = true;
                // Runs before the UserMode push below, so the buffered value reaches an
                // initialized native control.
                ocx.InitOCX();
                // Applies the last UserMode value set, also while ocx was still null, so a value
                // set before creation is not lost. Without this line the native control would keep
                // its own default.
                ocx.UserMode = userMode;
            }
		}

        protected override void OnHandleCreated(EventArgs ea)
        {
            base.OnHandleCreated(ea);
            // On first creation this flag is still false, so this block is skipped and
            // OnCreateControl does the initialization. It runs only when a handle is created again
            // later.
            if (isInitialized)
            {
                // Logging only happens when the General switch enables error-level tracing.
                if (TraceSwitches.General.TraceError)
                {
                    Trace.WriteLine("Recreated OnHandleCreated: " + this.Name);
                }
                // Shuts the native control down and starts it again so it binds to the new window
                // handle. The buffered UserMode is not reapplied here.
                ocx.ExitOCX();
                ocx.InitOCX();
            }   
        }
        
        protected override void OnHandleDestroyed(EventArgs ea)
        {
            base.OnHandleDestroyed( ea );
            // Only traces; the native control is not shut down when the handle is destroyed.
            if (TraceSwitches.General.TraceError)
            {
                Trace.WriteLine( String.Format("OnHandleDestroyed: {0} - {1}", this.Name, this.GetType()) );
            }
        }
   
        /// <summary>
        /// Uppon initialisation, this function is called. It sets up the
        /// underlying AX dynamic link library connection points. These call-
        /// backs let us create events in .NET which are raised by the AX-DLL.
        /// </summary>

        protected override void CreateSink()
		{
			try
			{
				// The multicaster gets this control so its callbacks can call the internal Raise
				// methods. This needs ocx from AttachInterfaces, because the cookie connects to
				// that object.
				eventMulticaster = new AxParaStatKeyEventMulticaster(this);
                cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(PrimaryInterOp.ParaStatKey._DParaStatKeyEvents));
			}
			catch(Exception ex)
			{
				// Any failure is written to debug output and swallowed, so the control still works
				// but receives no native events.
				Debug.Write(ex.Message);
			}
		}
        /// <summary>
        /// Is called when .NET control is removed from memory and 
        /// releases Call-Backs on underlying AX-DLL.
        /// </summary>
		
        protected override void DetachSink()
		{
			try
			{
				// Both steps share one try block, so if ExitOCX throws, Disconnect is skipped and
				// the exception only appears in debug output.
				ocx.ExitOCX();
				cookie.Disconnect();
			}
			catch(Exception ex)
			{
				Debug.Write(ex.Message);
			}
		}
        /// <summary>
        /// Attaches underlying AX-DLL to control.
        /// </summary>

        protected override void AttachInterfaces()
		{
			try
			{
                // A failed GetOcx or cast is swallowed, leaving ocx null; members that check ocx
                // then throw InvalidActiveXStateException.
                ocx = (PrimaryInterOp.ParaStatKey._DParaStatKey)GetOcx();
			}
			catch(Exception ex)
			{
				Debug.Write(ex.Message);
			}
        }
		
        void IStatusKey.DoKeyDown(bool bSecond)
		{
			if (ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DoKeyDown", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// The flag is forwarded unchanged to the native KeyDown; any resulting events come
			// back through the multicaster.
			ocx.KeyDown(bSecond);
		}

        void IStatusKey.DoKeyUp(bool bSecond)
		{
			if (ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DoKeyUp", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			ocx.KeyUp(bSecond);
		}

        string IStatusKey.Text
        {
            get
            {
                return strKeyText;
            }
            set
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetText", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
                }
                // The native call comes first, so if it throws, the cached strKeyText keeps its
                // old value.
                ocx.SetText(value);
                strKeyText = value;
            }
        }

        String IStatusKey.Value
        {
            get
            {
                return strKeyValue;
            }
            set
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetValue", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
                }
                // Same order as Text: native SetValue first, then the cache, so a failing call
                // leaves strKeyValue unchanged.
                ocx.SetValue(value);
                strKeyValue = value;
            }
        }

        short IStatusKey.NumStates
        {
            get
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("NumStates", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Read straight from the native control each time, with nothing cached on the
                // managed side.
                return ocx.NumStates;
            }
        }

        short IStatusKey.State
        {
            get
            {
                // The exception reports the name CtlState rather than the property name.
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CtlState", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.State;
            }
            set
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CtlState", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.State = value;
            }
        }

        short IStatusKey.UserMode
        {
            get
            {
                // The getter does not fall back to the buffered value, so it throws before
                // AttachInterfaces even if a value was already set.
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("UserMode", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.UserMode;
            }
            set
            {
                // The value is always buffered. OnCreateControl pushes it across once InitOCX has
                // run, and the getter throws until the native control exists.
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
                // LogLevel has no buffering, unlike UserMode, so both get and set need the native
                // control to exist.
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LogLevel", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.LogLevel;
            }
            set
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LogLevel", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.LogLevel = value;
            }
        }

        event BelneVel.AxControls.StateChangedEventHandler IStatusKey.StateChanged
        {
            add
            {
                // Handlers go into the private field that RaiseOnStateChanged invokes.
                this.stateChanged += value;
            }
            remove
            {
                this.stateChanged -= value;
            }
        }

        event BelneVel.KRCModel.Commands.StateKeyEventHandler IStatusKey.KeyClick
        {
            add
            {
                this.keyClick += value;
            }
            remove
            {
                this.keyClick -= value;
            }
        }

        event BelneVel.KRCModel.Commands.StateKeyEventHandler IStatusKey.KeyUp
        {
            add
            {
                this.keyUp += value;
            }
            remove
            {
                this.keyUp -= value;
            }
        }

        event BelneVel.KRCModel.Commands.StateKeyEventHandler IStatusKey.KeyDown
        {
            add
            {
                this.keyDown += value;
            }
            remove
            {
                this.keyDown -= value;
            }
        }
        internal void RaiseOnStateChanged(object sender, StateChangedEventArgs ea)
        {
            // The null check skips the call when no handler is attached. Handlers run in the order
            // they were added, on the thread that delivers the native callback.
            if(stateChanged != null)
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

        #region IParameterKey Members

        /// <summary>
        /// Repeat, Delay, Delay1 and Delay2 pass straight through to the native control and throw
        /// while ocx is null; none of them is cached.
        /// </summary>
        short IParameterKey.Repeat
        {
            get
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Repeat", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Repeat;
            }
            set
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Repeat", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.Repeat = value;
            }
        }

        short IParameterKey.Delay
        {
            get
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Delay", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Delay;
            }
            set
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Delay", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.Delay = value;
            }
        }

        short IParameterKey.Delay1
        {
            get
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Delay1", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Delay1;
            }
            set
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Delay1", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.Delay1 = value;
            }
        }

        short IParameterKey.Delay2
        {
            get
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Delay2", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Delay2;
            }
            set
            {
                if (ocx == null)
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Delay2", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.Delay2 = value;
            }
        }

        private event BelneVel.KRCModel.Commands.IncrementEventHandler evIncrement
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                increment = (BelneVel.KRCModel.Commands.IncrementEventHandler)Delegate.Combine(increment, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                increment = (BelneVel.KRCModel.Commands.IncrementEventHandler)Delegate.Remove(increment, value);
            }
        }

        event BelneVel.KRCModel.Commands.IncrementEventHandler IParameterKey.Increment
        {
            add
            {
                // Adds to the same increment field that RaiseOnIncParam invokes.
                this.increment += value;
            }
            remove
            {
                this.increment -= value;
            }
        }

        /// <summary>
        /// Example: a native IncParam(true, 5) becomes IncrementEventArgs(true, 5), and every
        /// handler added through IParameterKey.Increment receives it with this control as sender.
        /// </summary>
        internal void RaiseOnIncParam(object sender, IncrementEventArgs ea)
        {
            if (increment != null)
            {
                increment(sender, ea);
            }
        }

        #endregion
    }
    /// <summary>
    /// Underlying ActiveX-Controll Event Multicaster
    /// It translates the callback events into "NET-Events
    /// </summary>

    public class AxParaStatKeyEventMulticaster : PrimaryInterOp.ParaStatKey._DParaStatKeyEvents
    {
        /// <summary>
        /// The wrapping control; every forwarded event uses it as the sender, not this multicaster.
        /// </summary>
        private AxParaStatKey parent;

        public AxParaStatKeyEventMulticaster(AxParaStatKey parent)
        {
            this.parent = parent;
        }

        #region _DParaStatKeyEvents Members



        /// <summary>
        /// Translates the native step callback into an IncrementEventArgs carrying the direction
        /// flag and step count.
        /// </summary>
        public virtual void IncParam(bool bPlus, short nStep)
        {
            parent.RaiseOnIncParam(parent, new IncrementEventArgs(bPlus, nStep));
        }

        /// <summary>
        /// Wraps the new native state number in StateChangedEventArgs for IStatusKey.StateChanged
        /// handlers.
        /// </summary>
        public virtual void StateChanged(short nState)
        {
            parent.RaiseOnStateChanged(parent, new StateChangedEventArgs(nState));
        }

        /// <summary>
        /// StatKeyUp, StatKeyDown and StatKeyClick each pass the state and flag on unchanged in a
        /// StateKeyEventArgs, to the KeyUp, KeyDown and KeyClick events respectively.
        /// </summary>
        public virtual void StatKeyUp(short nState, bool bPlus)
        {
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

        /// <summary>
        /// This callback and the three below are accepted from the native control but raise no .NET
        /// event.
        /// </summary>
        public virtual void CheckModulProc(short nProcID, bool bCheck)
        {
        }

        public virtual void EnableModulProc(short nProcID, bool bEnable)
        {
        }

        public virtual void InitOK(bool bOK)
        {
        }

        public virtual void Help(string strModule, string strKey)
        {
        }

        #endregion
    }
}
