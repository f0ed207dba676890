/*
 * A form that owns a filer, registers itself with it for change notifications, hands it each
 * window message before normal handling, and unregisters and disposes it when the form is
 * disposed.
 */
using System.Windows.Forms;
namespace OutStickies_DLL
{
	public class FilerForm : System.Windows.Forms.Form
	{
		protected OutStickiesFiler m_hFiler;

		public FilerForm() : base()
		{
			bool initialized = false;
			try
			{
				m_hFiler = new OutStickiesFiler();

				m_hFiler.SetChangeNotify(this);

				initialized = true;
			}
			finally
			{
				// If the filer cannot be created or registered, the base form is disposed before
				// the exception leaves the constructor.
				if (!initialized)
					base.Dispose(true);
			}
		}

		private void Release()
		{
			// The null check and reset make a second call do nothing.
			if (m_hFiler != null)
			{
				m_hFiler.ClearChangeNotify();
				m_hFiler.Dispose();
				m_hFiler = null;
			}
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			if (!DesignMode && m_hFiler != null)
				m_hFiler.ChangeNotifyWndProc(ref m);
			base.WndProc(ref m);
		}

		protected override void Dispose(bool disposing)
		{
			try {
				if (disposing)
				{
					Release();
				}
				else
				{
					Release();
				}
			
			} finally {
				base.Dispose(disposing);
			}
		}
	}
}
