/*
 * Receives the user status key's callbacks through _DUserStatKeyEvents and re-raises them as
 * events on the owning AxUserStatKey. Each forwarded callback wraps its arguments in the matching
 * argument class and passes the parent itself as sender. Subscribers therefore see the wrapper
 * control and not this object. Only the state-change and key callbacks are forwarded.
 */
using System;

namespace BelneVel.AxUserStatKeyLib
{
	public class AxUserStatKeyEventMulticaster
		:PrimaryInterOp.UserStatKey._DUserStatKeyEvents {

		#region Instanzvariablen

		/// <summary>
		/// This is the target of every forwarded event and also the sender handed to subscribers.
		/// </summary>
		private AxUserStatKey parent;

		#endregion

		/// <summary>
		/// Konstruktor, der ein AxUserStatKey-Element braucht, um auf dessen
		/// Fenster zu verweisen.
		/// </summary>
		/// <param name="parent">AxUserStatKey-Element</param>
		public AxUserStatKeyEventMulticaster(AxUserStatKey parent){
			this.parent=parent;
		}

		#region _DUserStatKeyEvents-Members

		public virtual void StateChanged(System.Int16 nState) {
			// The 16-bit nState widens into the int field of StateChangedEventArgs.
			parent.RaiseOnStateChanged(parent,new BelneVel.AxControls.StateChangedEventArgs(nState));}
		public virtual void StatKeyUp(System.Int16 nState, bool bPlus) {
			parent.RaiseOnStatKeyUp(parent,new BelneVel.KRCModel.Commands.StateKeyEventArgs(nState,bPlus));}
		public virtual void StatKeyDown(System.Int16 nState, bool bPlus) {
			parent.RaiseOnStatKeyDown(parent,new BelneVel.KRCModel.Commands.StateKeyEventArgs(nState,bPlus));}
		public virtual void StatKeyClick(System.Int16 nState, bool bPlus) {
			parent.RaiseOnStatKeyClick(parent,new BelneVel.KRCModel.Commands.StateKeyEventArgs(nState,bPlus));}
		/// <summary>
		/// These four callbacks are accepted and do nothing. Since they are virtual, a subclass can
		/// override them.
		/// </summary>
		public virtual void CheckModulProc(System.Int16 nProcID, bool bCheck) {}
		public virtual void EnableModulProc(System.Int16 nProcID, bool bEnable) {}
		public virtual void InitOK(bool bOK) {}
		public virtual void Help(string strModule, string strKey) {}
		#endregion
	}
}
