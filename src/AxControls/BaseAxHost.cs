/*
 * Hosts an ActiveX control and sends left, right and middle button-down messages straight to
 * DefWndProc, skipping AxHost's own handling; other messages take the normal path.
 */
using System.Windows.Forms;

namespace BelneVel.AxControls
{
	public class BaseAxHost : AxHost
	{
		private const int WM_LBUTTONDOWN = 0x0201;
		private const int WM_RBUTTONDOWN = 0x0204;
		private const int WM_MBUTTONDOWN = 0x0207;

		protected BaseAxHost(string clsid) : base(clsid)
		{
		}

		protected override void WndProc(ref Message m)
		{
			switch(m.Msg)
			{
				case WM_LBUTTONDOWN:
				case WM_RBUTTONDOWN:
				case WM_MBUTTONDOWN:
					DefWndProc(ref m);
					break;
				default:
					base.WndProc(ref m);
					break;
			} 
		}
	}
}
