/*
 * Wraps an ActiveX key control in a Windows Forms host and exposes it through IStatusKey and
 * IMoveKey. AttachInterfaces fetches the COM object, and CreateSink connects an
 * AxMoveStatKeyEventMulticaster to that object's event connection point. The sink forwards key and
 * state events to the host's Raise methods, which call the handlers subscribed through the
 * explicit interface events. UserMode and KeyIndex are held in fields so that values set early are
 * applied once OnCreateControl first runs InitOCX, and DetachSink calls ExitOCX and clears the
 * init flag. While the COM object is absent, most other members throw
 * InvalidActiveXStateException.
 */
namespace BelneVel.AxMoveStatKeyLib
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	using BelneVel.AxControls;
	using BelneVel.KRCModel.Commands;

	[
		AxHost.ClsidAttribute("{fa45f623-6d1a-11cf-918d-0020af3c12ce}"),
		DesignTimeVisible(true),
	]
	public class AxMoveStatKey : BaseAxHost, IMoveKey, IStatusKey
	{
		/// <summary>
		/// Stays null until AttachInterfaces succeeds. Because AttachInterfaces swallows a failed
		/// cast, a null here is the signal every guard below checks.
		/// </summary>
		PrimaryInterOp.MoveStatKey._DMoveStatKey ocx = null;
		AxMoveStatKeyEventMulticaster eventMulticaster;
		/// <summary>
		/// Links the sink to the COM object. Only DetachSink disconnects it.
		/// </summary>
		ConnectionPointCookie cookie;
		/// <summary>
		/// Guards the one-time InitOCX in OnCreateControl. DetachSink resets it, so a later
		/// OnCreateControl starts the control again and pushes the held UserMode and KeyIndex
		/// again.
		/// </summary>
		bool	isInitialized = false;
		/// <summary>
		/// Buffered UserMode and KeyIndex, kept by every set, also before the control exists.
		/// OnCreateControl pushes them after InitOCX.
		/// </summary>
		short	userMode = 0;
		short	keyIndex = 0;
		/// <summary>
		/// Cached copies of the last strings passed to SetText and SetValue. The getters return
		/// these and never read the control, so they are null until first set.
		/// </summary>
		string	strKeyText;
		string	strKeyValue;


		/// <summary>
		/// Turning off Selectable keeps the key from taking input focus when it is clicked.
		/// </summary>
		public AxMoveStatKey() 
			: base("fa45f623-6d1a-11cf-918d-0020af3c12ce") 
		{
			SetStyle(ControlStyles.Selectable, false);
			SetAboutBoxDelegate(new AboutBoxDelegate(AboutBox));
		}

		/// <summary>
		/// When the COM object is absent or PropsValid is false, the getter falls back to the
		/// host's own Enabled. The setter always updates the host and also updates the control when
		/// it exists.
		/// </summary>
		bool IStatusKey.Enabled
		{
			get
			{
				return (ocx == null || !PropsValid()) ? base.Enabled : ocx.Enabled;
			}
			set
			{
				base.Enabled = value;
				if(ocx != null) ocx.Enabled = value;
			}
		}

		/// <summary>
		/// Converts between the managed Font and the COM IFont in both directions, keeping the
		/// host's Font in step.
		/// </summary>
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(-512), ComAliasName("stdole.StdFont")]
		public override Font Font
		{
			get
			{
				return (ocx == null || !PropsValid()) ? base.Font : GetFontFromIFont(ocx.Font);
			}
			set
			{
				base.Font = value;
				if(ocx != null) ocx.Font = (stdole.StdFont)GetIFontFromFont(value);
			}
		}

		[DispId(1021), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string Version
		{
			get
			{
				if(ocx == null)
					throw new InvalidActiveXStateException("Version", ActiveXInvokeKind.PropertyGet);
				return ocx.Version;
			}
		}

		public virtual void AboutBox()
		{
			if(ocx == null)
				throw new InvalidActiveXStateException("AboutBox", ActiveXInvokeKind.MethodInvoke);
			ocx.AboutBox();
		}

		/// <summary>
		/// InitOCX must run before the held values are pushed. A UserMode or KeyIndex set before
		/// creation reaches the control only here.
		/// </summary>
		protected override void OnCreateControl()
		{
			base.OnCreateControl();

			if(!isInitialized)
			{
				isInitialized = true;
				ocx.InitOCX();
				ocx.UserMode = userMode;
				ocx.KeyIndex = keyIndex;
			}
		}

		/// <summary>
		/// This runs when the handle is created again after the first start. The control is stopped
		/// and started again, but the held UserMode and KeyIndex are not pushed again here.
		/// </summary>
		protected override void OnHandleCreated(EventArgs ea)
		{
			base.OnHandleCreated(ea);

			if(isInitialized)
			{
				//Make sure we correctly initialise the control when the handle has been recreated
				if(TraceSwitches.General.TraceError) Trace.WriteLine("Recreated OnHandleCreated: " + this.Name);
				ocx.ExitOCX();
				ocx.InitOCX();
				return;
			}

		}

		protected override void OnHandleDestroyed(EventArgs ea)
		{
			base.OnHandleDestroyed(ea);

			if(TraceSwitches.General.TraceError) Trace.WriteLine(String.Format("OnHandleDestroyed: {0} - {1}", this.Name, this.GetType()));
		}

		/// <summary>
		/// If the connection fails, the exception is swallowed and none of the four interface
		/// events will ever fire.
		/// </summary>
		protected override void CreateSink()
		{
			try 
			{
				eventMulticaster = new AxMoveStatKeyEventMulticaster(this);
				cookie = new ConnectionPointCookie(ocx, eventMulticaster, typeof(PrimaryInterOp.MoveStatKey._DMoveStatKeyEvents));
			}
			catch(Exception) {}
		}

		/// <summary>
		/// The steps run in order inside one try. If ExitOCX throws, isInitialized stays true and
		/// the cookie stays connected.
		/// </summary>
		protected override void DetachSink()
		{
			try 
			{
				ocx.ExitOCX();
				isInitialized = false;
				cookie.Disconnect();
			}
			catch(Exception) {}
		}

		/// <summary>
		/// A failed cast leaves ocx null, and the guarded members then throw.
		/// </summary>
		protected override void AttachInterfaces()
		{
			try 
			{
				ocx = (PrimaryInterOp.MoveStatKey._DMoveStatKey)GetOcx();
			}
			catch(Exception) {}
		}

#region IStatusKey interface members

		void IStatusKey.DoKeyDown(bool bSecond)
		{
			if(ocx == null)
				throw new InvalidActiveXStateException("DoKeyDown", ActiveXInvokeKind.MethodInvoke);
			// The ActiveX key press needs a live window and a started control, so keys that have
			// never been shown get their handle and their first OnCreateControl on demand.
			if(!this.IsHandleCreated){CreateHandle(); OnCreateControl();}
			ocx.KeyDown(bSecond);
		}

		void IStatusKey.DoKeyUp(bool bSecond)
		{
			if(ocx == null)
				throw new InvalidActiveXStateException("DoKeyUp", ActiveXInvokeKind.MethodInvoke);
			// Same on-demand start as DoKeyDown, so a key-up can also reach a key that was never
			// shown.
			if(!this.IsHandleCreated){CreateHandle(); OnCreateControl();}
			ocx.KeyUp(bSecond);
		}

		/// <summary>
		/// The cache is written only after SetText returns. A throwing call therefore leaves the
		/// old text in place.
		/// </summary>
		string IStatusKey.Text
		{
			get
			{
				return strKeyText;
			}
			set
			{
				if(ocx == null)
					throw new InvalidActiveXStateException("SetText", ActiveXInvokeKind.MethodInvoke);
				ocx.SetText(value);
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
				if(ocx == null)
					throw new InvalidActiveXStateException("SetValue", ActiveXInvokeKind.MethodInvoke);
				ocx.SetValue(value);
				strKeyValue = value;
			}
		}

		short IStatusKey.NumStates
		{
			get
			{
				if(ocx == null)
					throw new InvalidActiveXStateException("NumStates", ActiveXInvokeKind.PropertyGet);
				return ocx.NumStates;
			}
		}

		/// <summary>
		/// The exception reports the member name "CtlState", not "State".
		/// </summary>
		short IStatusKey.State
		{
			get
			{
				if(ocx == null)
					throw new InvalidActiveXStateException("CtlState", ActiveXInvokeKind.PropertyGet);
				return ocx.State;
			}
			set
			{
				if(ocx == null)
					throw new InvalidActiveXStateException("CtlState", ActiveXInvokeKind.PropertySet);
				ocx.State = value;
			}
		}

		short IStatusKey.UserMode
		{
			get
			{
				if(ocx == null)
					throw new InvalidActiveXStateException("UserMode", ActiveXInvokeKind.PropertyGet);
				return ocx.UserMode;
			}
			set
			{
				// The value is always held and applied in OnCreateControl. Reading it still throws
				// until the control exists.
				userMode = value;
				if(ocx != null)
					ocx.UserMode = value;
			}
		}

		short IStatusKey.LogLevel
		{
			get
			{
				if(ocx == null)
					throw new InvalidActiveXStateException("LogLevel", ActiveXInvokeKind.PropertyGet);
				return ocx.LogLevel;
			}
			set
			{
				if(ocx == null)
					throw new InvalidActiveXStateException("LogLevel", ActiveXInvokeKind.PropertySet);
				ocx.LogLevel = value;
			}
		}
		/// <summary>
		/// Handler lists behind the explicit interface events. Only the Raise methods below invoke
		/// them.
		/// </summary>
		private StateChangedEventHandler stateChanged;
		private StateKeyEventHandler keyClick;
		private StateKeyEventHandler keyUp;
		private StateKeyEventHandler keyDown;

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
		/// Called by the multicaster with this host as sender. With no subscribers the event is
		/// dropped.
		/// </summary>
		internal void RaiseOnStateChanged(object sender, StateChangedEventArgs ea)
		{
			if(stateChanged != null)
				stateChanged(sender, ea);
		}

		internal void RaiseOnStatKeyUp(object sender, StateKeyEventArgs ea)
		{
			if(keyUp != null)
				keyUp(sender, ea);
		}

		internal void RaiseOnStatKeyDown(object sender, StateKeyEventArgs ea)
		{
			if(keyDown != null)
				keyDown(sender, ea);
		}

		internal void RaiseOnStatKeyClick(object sender, StateKeyEventArgs ea)
		{
			if(keyClick != null)
				keyClick(sender, ea);
		}
#endregion

#region IMoveKey interface members

		/// <summary>
		/// Maps to the control's Achse property. Unlike KeyIndex, it is not held, so setting it
		/// before the control exists throws.
		/// </summary>
		short IMoveKey.Axis
		{
			get
			{
				if(ocx == null)
					throw new InvalidActiveXStateException("Achse", ActiveXInvokeKind.PropertyGet);
				return ocx.Achse;
			}
			set
			{
				if(ocx == null)
					throw new InvalidActiveXStateException("Achse", ActiveXInvokeKind.PropertySet);
				ocx.Achse = value;
			}
		}

		/// <summary>
		/// Maps to the control's Cart property, with the same throw-before-creation rule as Axis.
		/// </summary>
		bool IMoveKey.Cartesian
		{
			get
			{
				if(ocx == null)
					throw new InvalidActiveXStateException("Cart", ActiveXInvokeKind.PropertyGet);
				return ocx.Cart;
			}
			set
			{
				if(ocx == null)
					throw new InvalidActiveXStateException("Cart", ActiveXInvokeKind.PropertySet);
				ocx.Cart = value;
			}
		}

		/// <summary>
		/// The setter always stores the value for OnCreateControl and forwards it when possible.
		/// The getter still throws until the control exists.
		/// </summary>
		short IMoveKey.KeyIndex
		{
			get
			{
				if(ocx == null)
					throw new InvalidActiveXStateException("KeyIndex", ActiveXInvokeKind.PropertyGet);
				return ocx.KeyIndex;
			}
			set
			{
				keyIndex = value;
				if(ocx != null)
					ocx.KeyIndex = value;
			}
		}

#endregion

	}

	/// <summary>
	/// Sink that the COM object calls through the connection point. Only the four state and key
	/// events reach the host, each wrapped in a new event-args object with the host as sender.
	/// </summary>
	public class AxMoveStatKeyEventMulticaster : PrimaryInterOp.MoveStatKey._DMoveStatKeyEvents
	{
		private AxMoveStatKey parent;

		public AxMoveStatKeyEventMulticaster(AxMoveStatKey parent)
		{
			this.parent = parent;
		}

		public virtual void StateChanged(short nState)
		{
			parent.RaiseOnStateChanged(parent, new StateChangedEventArgs(nState));
		}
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
		/// These events are accepted from the control but ignored.
		/// </summary>
		public virtual void CheckModulProc(short nProcID, bool bCheck){}
		public virtual void EnableModulProc(short nProcID, bool bEnable){}
		public virtual void InitOK(bool bOK){}
		public virtual void Help(string strModule, string strKey){}
	}
}
