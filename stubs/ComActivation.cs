// Stand-in for COM activation, which these machines do not have: on Windows COM creates a
// control's ActiveX object and AxHost then calls the control's AttachInterfaces, CreateSink and
// OnCreateControl. Here the caller creates the object (a stand-in of this folder) and hands it
// over. CreateSink is not run: Mono's ConnectionPointCookie throws, and its finalizer then ends
// the process. The caller gives the object the control's own multicaster instead, as the
// connection point would.
using System.Reflection;
using System.Windows.Forms;

namespace Stubs
{
	public static class ComActivation
	{
		/// <summary>
		/// Gives the control its ActiveX object, as CoCreateInstance would, then runs the
		/// control's own AttachInterfaces and OnCreateControl.
		/// </summary>
		public static void Activate(AxHost control, object ocx)
		{
			Attach(control, ocx);
			Create(control);
		}

		/// <summary>
		/// The first half of Activate: the object is attached, as when it starts running after the
		/// form's setup, but the control is not yet created.
		/// </summary>
		public static void Attach(AxHost control, object ocx)
		{
			typeof(AxHost).GetField("instance", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(control, ocx);
			Invoke(control, "AttachInterfaces");
		}

		/// <summary>
		/// The second half of Activate: the control's first creation runs its OnCreateControl.
		/// </summary>
		public static void Create(AxHost control)
		{
			Invoke(control, "OnCreateControl");
		}

		static void Invoke(AxHost control, string method)
		{
			typeof(AxHost).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, null);
		}
	}
}
