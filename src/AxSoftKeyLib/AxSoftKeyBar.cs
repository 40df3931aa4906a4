/*
 * Hosts an ActiveX soft-key bar inside a Windows Forms control and passes nearly every property
 * and method straight through to the COM interface held in ocx. Most members throw
 * InvalidActiveXStateException while ocx is null. The AxHost lifecycle sets ocx in
 * AttachInterfaces and connects events in CreateSink. OnCreateControl then initializes the bar
 * once, and OnHandleCreated restarts it whenever the handle is recreated. Setting an ini file name
 * points a FileSystemWatcher at that file's directory. Writes to the configured ini files restart
 * a 500 ms timer, and its tick asks listeners whether to reload before calling InitOCX again.
 */
namespace BelneVel.AxSoftKeyLib
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Diagnostics;
	using System.Drawing;
	using System.Globalization;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;
	using System.IO;
	
	using PrimaryInterOp.SoftKey;
	using BelneVel.AxControls;
	
	[ DesignTimeVisible(true)]
	[ AxHost.ClsidAttribute("{09660d83-aca8-11cf-918d-0020af3c12ce}") ]
	public class AxSoftKeyBar : BelneVel.AxControls.BaseAxHost, BelneVel.AxControls.IKeyBar, BelneVel.AxControls.IKeyBarTest
	{
		/// <summary>
		/// Stays null until AttachInterfaces succeeds, and AttachInterfaces swallows failures.
		/// Members check it so a missing control raises InvalidActiveXStateException rather than a
		/// null dereference.
		/// </summary>
		_DSoftKeyBar ocx = null;
		AxSoftKeyBarEventMulticaster eventMulticaster = null;
		/// <summary>
		/// Kept so that DetachSink can disconnect the same connection point that CreateSink opened.
		/// </summary>
		AxHost.ConnectionPointCookie cookie = null;

		/// <summary>
		/// Its Path follows the directory of whichever ini name was set last. It only starts
		/// raising events once IKeyBar.Init finds a non-empty path.
		/// </summary>
		FileSystemWatcher     watcher = null;
		/// <summary>
		/// Debounce timer: every matching file event restarts it, so a burst of writes leads to a
		/// single reload.
		/// </summary>
		Timer                 timer   = null;

		/// <summary>
		/// Separates the first OnCreateControl from later handle re-creations, which
		/// OnHandleCreated handles.
		/// </summary>
		bool                  isInitialized = false;
		/// <summary>
		/// Holds the last user mode assigned, also while ocx is still null. OnCreateControl applies
		/// it on first creation.
		/// </summary>
		short                 userMode = 0;
		
		public AxSoftKeyBar() : base("09660d83-aca8-11cf-918d-0020af3c12ce")
		{
			// Keeps the bar from taking focus when the user tabs or clicks through the form.
			SetStyle(ControlStyles.Selectable, false);
			SetAboutBoxDelegate(new AboutBoxDelegate(AboutBox));

			timer = new Timer();
			// Example: writes at 0, 200 and 400 ms restart the timer each time, so it ticks once
			// at about 900 ms.
			timer.Interval = 500;
			timer.Tick += new EventHandler(OnTimerTick);

			watcher = new FileSystemWatcher();
			watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName;

			// This only narrows events to ini files. OnChanged then keeps just the two paths
			// configured on the control.
			watcher.Filter = "*.ini";
			// Marshals watcher callbacks onto this control's thread, so OnChanged can touch ocx
			// and the timer safely on the UI thread.
			watcher.SynchronizingObject = this;
			watcher.Changed += new FileSystemEventHandler(OnChanged);
			// A file that is newly created under a watched name triggers the same debounced reload
			// as an in-place write.
			watcher.Created += new FileSystemEventHandler(OnChanged);
		}

		/// <summary>
		/// The ini watcher and the debounce timer go with the bar, so no file event reaches a
		/// disposed control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				watcher.Dispose();
				timer.Dispose();
			}
			base.Dispose(disposing);
		}

		//--------------------------------------------
		// Props

		[ DispId(-501), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ComAliasName("System.UInt32"), Browsable(true) ]
		public override Color BackColor
		{
			get 
			{ 
				// Reads the live control value only when the base reports valid properties.
				// Otherwise it falls back to the value kept by the Forms base.
				if (ocx != null && PropsValid()) 
					return AxHost.GetColorFromOleColor(ocx.BackColor); 
				else
					return base.BackColor; 
			}
			set
			{
				// The base is set first so the fallback getter still returns this value while ocx
				// is absent.
				base.BackColor = value;
				if (ocx != null) ocx.BackColor = AxHost.GetOleColorFromColor(value);
			}
		}

		[ DispId(-512), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ComAliasName("stdole.StdFont"), Browsable(true) ]
		public override Font Font
		{
			get 
			{
				if (ocx != null && PropsValid()) 
					return AxHost.GetFontFromIFont(ocx.Font); 
				else
					return base.Font;
			}
			set
			{
				base.Font = value;
				// The OLE font from GetIFontFromFont is cast to StdFont because the control's Font
				// property is typed that way.
				if (ocx != null) ocx.Font = (stdole.StdFont)AxHost.GetIFontFromFont(value); 
			}
		}

		[DispId(-514), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(true)]
		public override bool Enabled
		{
			get
			{
				if (ocx != null && PropsValid()) 
					return ocx.Enabled;
				else
					return base.Enabled;
			}

			set
			{
				base.Enabled = value;
				if (ocx != null) ocx.Enabled = value;
			}
		}

		[ DispId(1021), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
		public virtual System.String Version
		{
			get 
			{
				if (ocx == null)
					throw new InvalidActiveXStateException("Version", ActiveXInvokeKind.PropertyGet);
				return ocx.Version; 
			}
		}

		//--------------------------------------------
		// Methods

		public virtual void AboutBox() 
		{
			if (ocx == null)
				throw new InvalidActiveXStateException("AboutBox", ActiveXInvokeKind.MethodInvoke);

			ocx.AboutBox(); 

		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();

			// The first creation initializes the bar and applies the last user mode set, also
			// before the ActiveX control existed. Later calls are skipped, and OnHandleCreated
			// handles re-creation.
			if (!isInitialized)
			{
				isInitialized = true;
				// InitOCX must come before UserMode is set, so the stored mode is applied to an
				// already initialized bar.
				ocx.InitOCX();
				ocx.UserMode = userMode;
			}
		}

		protected override void OnHandleCreated(EventArgs ea)
		{
			base.OnHandleCreated(ea);

			// A new handle after the first creation means the window was recreated. ExitOCX
			// followed by InitOCX restarts the bar against the new window.
			if (isInitialized)
			{
				if (TraceSwitches.General.TraceError) Trace.WriteLine("Recreated OnHandleCreated: " + this.Name);
				ocx.ExitOCX();
				ocx.InitOCX();
			}
		}

		protected override void OnHandleDestroyed(EventArgs ea)
		{
			base.OnHandleDestroyed(ea);

			if (TraceSwitches.General.TraceError) Trace.WriteLine(string.Format("OnHandleDestroyed: {0} - {1}", this.Name, this.GetType()));
		}

		protected override void CreateSink() 
		{
			try 
			{
				// The multicaster receives the COM callbacks and forwards SoftKey to this
				// control's SoftKey event.
				eventMulticaster = new AxSoftKeyBarEventMulticaster(this);

				// If connecting fails, the exception is swallowed and the bar simply raises no
				// events.
				cookie = new AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(_DSoftKeyBarEvents));

			} 
			catch(Exception)
			{
			}
		}

		protected override void DetachSink() 
		{
			try 
			{
				// The bar is shut down before its event sink is disconnected. A failure in either
				// step is ignored.
				ocx.ExitOCX();
				cookie.Disconnect();
			} 
			catch(Exception)
			{
			}
		}

		protected override void AttachInterfaces() 
		{
			try 
			{
				ocx = (_DSoftKeyBar)GetOcx();
			} 
			catch(Exception)
			{
			}
		}

		//--------------------------------------------
		// IKeyBar-Interfaces

		void IKeyBar.Init()
		{
			if (ocx == null)
				throw new InvalidActiveXStateException("InitOCX", ActiveXInvokeKind.MethodInvoke);

			ocx.InitOCX();

			// The default watcher path is empty, so watching starts only after IniFileName or
			// IniUserFileName has supplied a directory.
			if (watcher.Path != string.Empty) watcher.EnableRaisingEvents = true;

			// A manual Init raises the same AutoInitialized event as a file-triggered reload, so
			// listeners handle both the same way.
			RaiseAutoInitialized();
		}

		string IKeyBar.IniUserFileName
		{
			get 
			{
				if (ocx == null)
					throw new InvalidActiveXStateException("IniUserFileName", ActiveXInvokeKind.PropertyGet);
				return ocx.IniUserFileName;
			}
			set 
			{
				if (ocx == null)
					throw new InvalidActiveXStateException("IniUserFileName", ActiveXInvokeKind.PropertySet);
				// Only one directory is watched. If the user file and the main file sit in
				// different directories, the setter called last decides which one.
				watcher.Path = Path.GetDirectoryName(value);
				ocx.IniUserFileName = value; 
				
				// A missing file still gets assigned and only produces a trace failure when error
				// tracing is on.
				if (!File.Exists(value))
				{
					if (TraceSwitches.General.TraceError) Trace.Fail("Set IniFileName failed: " + this.Name);
				}
			}
		}

		string IKeyBar.IniFileName
		{
			get 
			{
				if (ocx == null)
					throw new InvalidActiveXStateException("IniFileName", ActiveXInvokeKind.PropertyGet);
				return ocx.IniFileName;
			}
			set 
			{
				if (ocx == null)
					throw new InvalidActiveXStateException("IniFileName", ActiveXInvokeKind.PropertySet);
				watcher.Path = Path.GetDirectoryName(value);
				ocx.IniFileName = value; 

				if (!File.Exists(value))
				{
					if (TraceSwitches.General.TraceError) Trace.Fail("Set IniFileName failed: " + this.Name);
				}
			}
		}

		short IKeyBar.Buttons
		{
			get 
			{
				if (ocx == null)
					throw new InvalidActiveXStateException("Buttons", ActiveXInvokeKind.PropertyGet);
				return ocx.Buttons;
			}
			set 
			{
				if (ocx == null)
					throw new InvalidActiveXStateException("Buttons", ActiveXInvokeKind.PropertySet);
				ocx.Buttons = value;
			}
		}

		short IKeyBar.Gap
		{
			get 
			{
				if (ocx == null)
					throw new InvalidActiveXStateException("Gap", ActiveXInvokeKind.PropertyGet);
				return ocx.Gap;
			}
			set 
			{
				if (ocx == null)
					throw new InvalidActiveXStateException("Gap", ActiveXInvokeKind.PropertySet);
				ocx.Gap = value;
			}
		}


		short IKeyBar.UserMode
		{
			get 
			{
				if (ocx == null)
					throw new InvalidActiveXStateException("UserMode", ActiveXInvokeKind.PropertyGet);
				return ocx.UserMode;
			}
			set 
			{
				// The value is kept and applied during OnCreateControl. Once a control exists, it
				// is also written straight to the bar.
				userMode = value;
				// Before the control exists, only the stored field changes, and OnCreateControl
				// applies it later.
				if (ocx != null)
				{
					ocx.UserMode = value;
				}
			}
		}

		short IKeyBar.SetSoftKeyBar(string strModul, string strEntry)
		{
			if (ocx == null)
				throw new InvalidActiveXStateException("SetSoftKeyBar", ActiveXInvokeKind.MethodInvoke);
			return ocx.SetSoftKeyBar(strModul, strEntry);
		}
		short IKeyBar.SetSoftKeyBtn(short nButton, string strCaption, string strModul, short nProcID, string strParam, short nUserMode)
		{
			if (ocx == null)
				throw new InvalidActiveXStateException("SetSoftKeyBtn", ActiveXInvokeKind.MethodInvoke);

			return ocx.SetSoftKeyBtn(nButton, strCaption, strModul, nProcID, strParam, nUserMode);
		}

		void IKeyBar.EnableModulProc(string strModul, short nProcID, bool bEnable)
		{
			if (ocx == null)
				throw new InvalidActiveXStateException("EnableModulProc", ActiveXInvokeKind.MethodInvoke);

			ocx.EnableModulProc(strModul, nProcID, bEnable);
		}

		void IKeyBar.CheckModulProc(string strModul, short nProcID, bool bCheck)
		{
			if (ocx == null)
				throw new InvalidActiveXStateException("CheckModulProc", ActiveXInvokeKind.MethodInvoke);

			ocx.CheckModulProc(strModul, nProcID, bCheck);
		}

		void BelneVel.AxControls.IKeyBar.EnableModulProcAll(string strModul, bool bEnable)
		{
			if (ocx == null)
				throw new InvalidActiveXStateException("EnableModulProcAll", ActiveXInvokeKind.MethodInvoke);

			ocx.EnableModulProcAll(strModul, bEnable);
		}


		void IKeyBar.EnableButton(string strButton, bool bEnable)
		{
			if (ocx == null)
				throw new InvalidActiveXStateException("EnableButton", ActiveXInvokeKind.MethodInvoke);

			ocx.EnableButton(strButton, bEnable);
		}

		void IKeyBar.KeyUp(short nIndex)
		{
			if (ocx == null)
				throw new InvalidActiveXStateException("CtlKeyUp", ActiveXInvokeKind.MethodInvoke);

			ocx.KeyUp(nIndex);
		}

		void IKeyBar.KeyDown(short nIndex)
		{
			if (ocx == null)
				throw new InvalidActiveXStateException("CtlKeyDown", ActiveXInvokeKind.MethodInvoke);

			ocx.KeyDown(nIndex);
		}

		void IKeyBar.ClosePopUpMenu()
		{
			if (ocx == null)
				throw new InvalidActiveXStateException("ClosePopUpMenu", ActiveXInvokeKind.MethodInvoke);

			ocx.ClosePopUpMenu();
		}

		void IKeyBar.NewLanguage()
		{
			if (ocx == null)
				throw new InvalidActiveXStateException("NewLanguage", ActiveXInvokeKind.MethodInvoke);

			ocx.NewLanguage();
		}


		/// <summary>
		/// A private backing event, exposed only through the explicit IKeyBar.SoftKey accessors.
		/// </summary>
		private event SoftKeyEventHandler evSoftKey;
		event SoftKeyEventHandler IKeyBar.SoftKey
		{
			add { evSoftKey += value; }
			remove { evSoftKey -= value; }
		}


		/// <summary>
		/// Called by the multicaster when the COM control reports a soft key.
		/// </summary>
		internal void RaiseOnSoftKey(object sender, SoftKeyEventArgs ea)
		{
			if (evSoftKey != null)
			{
				evSoftKey(sender, ea);
			}
		}





		void OnChanged(object source, FileSystemEventArgs e)
		{
			// A case-insensitive, culture-invariant match against both configured names. Other ini
			// files in the directory are ignored.
			if (string.Compare(e.FullPath, ocx.IniUserFileName, true, CultureInfo.InvariantCulture) == 0 ||
				string.Compare(e.FullPath, ocx.IniFileName, true, CultureInfo.InvariantCulture) == 0)
			{
				// Stop followed by Start resets the interval, so only the last event of a burst
				// counts.
				timer.Stop();
				timer.Start();
			}
		}

		void OnTimerTick(object sender, EventArgs ea)
		{
			// Stopping first makes the timer fire once per burst instead of repeating every 500
			// ms.
			timer.Stop();
			AutoInitializingEventArgs e = new AutoInitializingEventArgs();
			// Listeners decide through e.Ok whether the reload goes ahead.
			RaiseAutoInitializing(e);
			// InitOCX and AutoInitialized run only when Ok is true once the handlers have
			// returned.
			if (e.Ok)
			{
				ocx.InitOCX();
				RaiseAutoInitialized();
			}
		}


		private event AutoInitializingEventHandler evAutoInitializing;
		event AutoInitializingEventHandler IKeyBar.AutoInitializing
		{
			add { evAutoInitializing += value; }
			remove { evAutoInitializing -= value; }
		}

		internal void RaiseAutoInitializing(AutoInitializingEventArgs ea)
		{
			if (evAutoInitializing != null)
			{
				evAutoInitializing(this, ea);
			}
		}

		private event EventHandler evAutoInitialized;
		event EventHandler IKeyBar.AutoInitialized
		{
			add { evAutoInitialized += value; }
			remove { evAutoInitialized -= value; }
		}

		internal void RaiseAutoInitialized()
		{
			if (evAutoInitialized != null)
			{
				evAutoInitialized(this, EventArgs.Empty);
			}
		}

		// IKeyBarTest

		void IKeyBarTest.GetMenuInfo(string strMenuText, ref bool bExist, ref bool bEnabled, ref bool bChecked, ref bool bPopup, ref bool bHilited, ref short nShortCut, ref short nCount)
		{
			if (ocx == null)
				throw new InvalidActiveXStateException("GetMenuInfo", ActiveXInvokeKind.MethodInvoke);

			// The control fills each ref argument with the menu item's state.
			ocx.GetMenuInfo(strMenuText, ref bExist, ref bEnabled, ref bChecked, ref bPopup, ref bHilited, ref nShortCut, ref nCount);
		}

		string IKeyBarTest.ModulIdent
		{
			get 
			{
				if (ocx == null)
					throw new InvalidActiveXStateException("ModulIdent", ActiveXInvokeKind.PropertyGet);
				return ocx.ModulIdent;
			}
		}

		string IKeyBarTest.LineIdent
		{
			get 
			{
				if (ocx == null)
					throw new InvalidActiveXStateException("LineIdent", ActiveXInvokeKind.PropertyGet);
				return ocx.LineIdent;
			}
		}

		string IKeyBarTest.ButtonNames
		{
			get 
			{
				if (ocx == null)
					throw new InvalidActiveXStateException("ButtonNames", ActiveXInvokeKind.PropertyGet);
				return ocx.ButtonNames;
			}
		}

		string IKeyBarTest.ButtonKeys
		{
			get 
			{
				if (ocx == null)
					throw new InvalidActiveXStateException("ButtonKeys", ActiveXInvokeKind.PropertyGet);
				return ocx.ButtonKeys;
			}
		}

		bool IKeyBarTest.CheckState(short nButton)
		{
			if (ocx == null)
				throw new InvalidActiveXStateException("get_CheckState", ActiveXInvokeKind.MethodInvoke);
			// get_CheckState is the interop accessor for the control's indexed CheckState
			// property, with the button number as its index.
			return ocx.get_CheckState(nButton);
		}

		bool IKeyBarTest.EnableState(short nButton)
		{
			if (ocx == null)
				throw new InvalidActiveXStateException("get_EnableState", ActiveXInvokeKind.MethodInvoke);
			return ocx.get_EnableState(nButton);
		}
	}

	/// <summary>
	/// Implements the COM event interface for a connection point. Only SoftKey is forwarded, and
	/// the other callbacks are left empty.
	/// </summary>
	public class AxSoftKeyBarEventMulticaster : _DSoftKeyBarEvents
	{
		AxSoftKeyBar parent;

		public AxSoftKeyBarEventMulticaster(AxSoftKeyBar parent)
		{
			this.parent = parent;
		}

		public virtual void SoftKey(string strModul, short nProcID, string strParam)
		{
			// The parent bar is passed as the sender, so handlers see the control instead of the
			// multicaster.
			parent.RaiseOnSoftKey(parent, new BelneVel.AxControls.SoftKeyEventArgs(strModul, nProcID, strParam));
		}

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

	}
}
