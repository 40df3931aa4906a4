/*
 * Wraps a COM status-key control as a Windows Forms control that implements IStatusKey.
 * AttachInterfaces stores the control's interface in ocx, and CreateSink connects an event
 * multicaster that forwards COM events to the Raise methods, which call the subscribed delegates.
 * OnCreateControl runs InitOCX once and then applies the buffered user mode. A recreated handle
 * triggers ExitOCX followed by InitOCX, and DetachSink calls ExitOCX and then disconnects the
 * sink. Many members throw InvalidActiveXStateException while ocx is null, while Enabled and Font
 * fall back to the base values.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using BelneVel.AxControls;
using BelneVel.KRCModel.Commands;

namespace BelneVel.AxMoveStatKeyLib
{

	[
		AxHost.ClsidAttribute("{fa45f628-6d1a-11cf-918d-0020af3c12ce}"),
		DesignTimeVisible(true),
	]
	public class AxDomStatKey : BaseAxHost, IStatusKey
	{
		/// <summary>
		/// Stays null until AttachInterfaces succeeds, and stays null if its cast throws, because
		/// that exception is swallowed.
		/// </summary>
		PrimaryInterOp.MoveStatKey._DDomStatKey ocx = null;
		AxDomStatKeyEventMulticaster eventMulticaster;
		ConnectionPointCookie cookie;
		/// <summary>
		/// Set by the first OnCreateControl, so OnHandleCreated can tell a recreated handle from
		/// the first one.
		/// </summary>
		bool	isInitialized = false;
		/// <summary>
		/// Buffered UserMode, kept by every set, also before the control exists. It is applied
		/// after InitOCX in OnCreateControl.
		/// </summary>
		short	userMode = 0;

		/// <summary>
		/// Caches the last strings passed to SetText and SetValue; the getters return these caches,
		/// which are null until a setter succeeds.
		/// </summary>
		string	strKeyText;
		string	strKeyValue;

		public AxDomStatKey() 
			: base("fa45f628-6d1a-11cf-918d-0020af3c12ce") 
		{
			// Marked non-selectable, so the host control does not take focus through selection.
			SetStyle(ControlStyles.Selectable, false);
			// AboutBox throws while ocx is null.
			SetAboutBoxDelegate(new AboutBoxDelegate(AboutBox));
		}

		bool IStatusKey.Enabled
		{
			get
			{
				// Until the control exists, or while PropsValid is false, the value comes from the
				// base control.
				return (ocx == null || !PropsValid()) ? base.Enabled : ocx.Enabled;
			}
			set
			{
				// A value set before the control exists stays only on the base control, because
				// OnCreateControl pushes only userMode.
				base.Enabled = value;
				if(ocx != null) ocx.Enabled = value;
			}
		}

		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(-512), ComAliasName("stdole.StdFont")]
		public override Font Font
		{
			get
			{
				// The COM IFont is converted with AxHost's font helpers in both directions.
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

		/// <summary>
		/// Passes the procedure id and parameter string through and returns the control's short
		/// result.
		/// </summary>
		public virtual short ModulProc(short nProcID, string strParaList)
		{
			if(ocx == null)
				throw new InvalidActiveXStateException("ModulProc", ActiveXInvokeKind.MethodInvoke);
			return ocx.ModulProc(nProcID, strParaList);
		}

		public virtual void AboutBox()
		{
			if(ocx == null)
				throw new InvalidActiveXStateException("AboutBox", ActiveXInvokeKind.MethodInvoke);
			ocx.AboutBox();
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();

			// ocx is dereferenced without a check, so AttachInterfaces must already have set it
			// when the control is first created.
			if(!isInitialized)
			{
				isInitialized = true;
				ocx.InitOCX();
				// InitOCX runs before the buffered mode is written to the control.
				ocx.UserMode = userMode;
			}
		}

		protected override void OnHandleCreated(EventArgs ea)
		{
			base.OnHandleCreated(ea);

			// On the first creation, isInitialized is still false and OnCreateControl does the
			// setup. Only a recreated handle reaches this block, and it does not reapply userMode.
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

		protected override void CreateSink()
		{
			try 
			{
				// The multicaster keeps a reference to this control. The cookie subscribes it to
				// the _DDomStatKeyEvents connection point, and any failure is swallowed, which
				// leaves the control without events.
				eventMulticaster = new AxDomStatKeyEventMulticaster(this);
				cookie = new ConnectionPointCookie(ocx, eventMulticaster, typeof(PrimaryInterOp.MoveStatKey._DDomStatKeyEvents));
			}
			catch(Exception) {}
		}

		protected override void DetachSink()
		{
			try 
			{
				// Both calls share one try block, so an exception from ExitOCX also skips
				// Disconnect.
				ocx.ExitOCX();
				cookie.Disconnect();
			}
			catch(Exception) {}
		}

		protected override void AttachInterfaces()
		{
			try 
			{
				ocx = (PrimaryInterOp.MoveStatKey._DDomStatKey)GetOcx();
			}
			catch(Exception) {}
		}

#region IStatusKey interface members

		void IStatusKey.DoKeyDown(bool bSecond)
		{
			if(ocx == null)
				throw new InvalidActiveXStateException("DoKeyDown", ActiveXInvokeKind.MethodInvoke);
			ocx.KeyDown(bSecond);
		}

		void IStatusKey.DoKeyUp(bool bSecond)
		{
			if(ocx == null)
				throw new InvalidActiveXStateException("DoKeyUp", ActiveXInvokeKind.MethodInvoke);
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
				if(ocx == null)
					throw new InvalidActiveXStateException("SetText", ActiveXInvokeKind.MethodInvoke);
				// The cache is updated only after SetText returns, so a throwing call leaves the
				// previous text cached.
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
				// The value is always buffered for OnCreateControl. The getter still throws until
				// the control exists.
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
		/// These delegate fields back the explicit interface events and are null while nothing is
		/// subscribed.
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
		/// Called by the multicaster; the null check skips the call when there are no handlers.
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

	}

	/// <summary>
	/// Receives the COM control's events. Four of them become .NET events on the parent, with the
	/// parent as sender, and the remaining callbacks do nothing.
	/// </summary>
	public class AxDomStatKeyEventMulticaster : PrimaryInterOp.MoveStatKey._DDomStatKeyEvents
	{
		private AxDomStatKey parent;

		public AxDomStatKeyEventMulticaster(AxDomStatKey parent)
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
		/// CheckModulProc, EnableModulProc, InitOK and Help are accepted and ignored.
		/// </summary>
		public virtual void CheckModulProc(short nProcID, bool bCheck){}
		public virtual void EnableModulProc(short nProcID, bool bEnable){}
		public virtual void InitOK(bool bOK){}
		public virtual void Help(string strModule, string strKey){}
	}
}
