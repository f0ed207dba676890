/*
 * A borderless popup that does not take focus and shows a list item's comment text after a short
 * delay, then grows step by step toward the size of that text. Show records the item and starts a
 * 200 ms delay timer. OnTimer measures the text, sizes and shows the form, paints it, and starts a
 * 10 ms animation timer. Each animation tick enlarges the form and repaints it until it fits the
 * text. Init must supply the parent before the first tick, because painting reads the parent's
 * comment option and a double-click passes the tracked item to the parent's comment list view.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace OutStickies_DLL
{
    public class CommentToolTip: Form
    {
        /// <summary>
        /// Win32 values for the extended-style index, the no-activate style and the SetWindowPos
        /// flags used in the constructor, plus the mouse-activation message and its reply.
        /// </summary>
        internal const int GWL_EXSTYLE = -20;
        internal const uint WS_EX_NOACTIVATE = 0x08000000;
        internal const uint SWP_NOSIZE = 0x0001;
        internal const uint SWP_NOMOVE = 0x0002;
        internal const uint SWP_NOZORDER = 0x0004;
        internal const uint SWP_FRAMECHANGED = 0x0020;
        private const int WM_MOUSEACTIVATE = 0x0021;
        private const int MA_NOACTIVATE = 3;

        [DllImport("user32.dll")]
        private static extern int GetWindowLongW(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLongW(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        private OutStickiesFiler m_hParent = null;

        private String m_hText = null;

        private SizeF m_TextSize;
        private SizeF m_InitSize;

        private ListViewItemEx m_hComment = null;
        /// <summary>
        /// Is -1 while no comment is tracked; Hide resets it to -1.
        /// </summary>
        private int m_CommentIndex = -1;

        private System.Windows.Forms.Timer timer = null;
        private System.Windows.Forms.Timer animationtimer = null;

        public CommentToolTip()
        {

            m_CommentIndex = -1;
            m_hComment = null;
            FormBorderStyle = FormBorderStyle.None;
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.ToolTip;
            ShowInTaskbar = false;
            // Reading Handle here creates the window. WS_EX_NOACTIVATE is then OR-ed into the
            // existing extended style, and SetWindowPos with SWP_FRAMECHANGED applies the change
            // without moving, resizing or reordering the window.
            uint winstyle = (uint)GetWindowLongW(Handle, GWL_EXSTYLE);
            SetWindowLongW(Handle, GWL_EXSTYLE, (int)(winstyle | WS_EX_NOACTIVATE));
            SetWindowPos(Handle, IntPtr.Zero, 0, 0, 0, 0,
                SWP_FRAMECHANGED | SWP_NOZORDER | SWP_NOMOVE | SWP_NOSIZE);

            timer = new System.Windows.Forms.Timer();
            timer.Tick += new System.EventHandler(this.OnTimer);

            animationtimer = new System.Windows.Forms.Timer();
            animationtimer.Tick += new System.EventHandler(this.OnTimerAnimation);

            MouseLeave += new System.EventHandler(this.CommentToolTip_MouseLeave);
            MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.CommentToolTip_DoubleClick);
        }

        public bool Init(OutStickiesFiler hParent)
        {
            m_hParent = hParent;
            return true;
        }

        public void Show(ListViewItemEx ex, SizeF size)
        {
            // Stopping first restarts the delay, so when Show is called several times in quick
            // succession only the last item is displayed.
            timer.Stop();

            m_hText = ex.Text;
            m_InitSize = size;
            m_CommentIndex = ex.GetCommentIndex();
            m_hComment = ex;

            timer.Interval = 200;
            timer.Start();
        }

        public new void Hide()
        {
            m_CommentIndex = -1;
            m_hComment = null;
            base.Hide();
            timer.Stop();
        }

        public int GetCommentIndex()
        {
            return m_CommentIndex;
        }

        public bool Compare(ListViewItemEx ex)
        {
            return ex == m_hComment;
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == WM_MOUSEACTIVATE)
            {
                // Answering MA_NOACTIVATE keeps a click on the tip from pulling focus away from
                // the window underneath; the base handler is skipped for this message.
                m.Result = new IntPtr(MA_NOACTIVATE);
                return;
            }

            base.WndProc(ref m);
        }

        protected override bool ShowWithoutActivation
        {
            get
            {
                return true;
            }
        }

        private void CommentToolTip_MouseLeave(object sender, System.EventArgs e)
        {
            Hide();
        }

        private void OnTimer(object sender, System.EventArgs e)
        {
            timer.Stop();

            // Paints straight onto the window handle instead of through OnPaint; the Graphics is
            // disposed after drawing.
            Graphics g = Graphics.FromHwnd(Handle);
            m_TextSize = g.MeasureString(m_hText, Font);

            this.Width = (int)m_InitSize.Width;
            this.Height = (int)m_InitSize.Height;

            // Only the last digit of the excess is added. For example, with text width 57 and
            // initial width 40, the excess is 57-40+10=27, and 27%10=7, so Width becomes
            // 40+7+1=48.
            if (m_TextSize.Width - m_InitSize.Width + 10 > 0)
            {
                Width = (int)(m_TextSize.Width - m_InitSize.Width + 10) % 10 + Width + 1;
            }
            if (m_TextSize.Height - m_InitSize.Height > 0)
            {
                Height = (int)(m_TextSize.Height - m_InitSize.Height) % 10 + Height + 1;
            }

            // The form is shown before painting, so the drawing lands on a visible window.
            base.Show();

            RectangleF r = new RectangleF(0, 0, Size.Width, Size.Height);
            CommentGraphic.DrawComment(g, m_hParent.m_hCommentOption.GetDefaultCommentBrush(), r);
            RectangleF rect = new RectangleF(0, 0, m_TextSize.Width, m_TextSize.Height);
            g.DrawString(m_hText, this.Font, Brushes.Black, rect);
            g.Dispose();

            animationtimer.Stop();
            animationtimer.Interval = 10; 

            animationtimer.Start();
        }

        private void OnTimerAnimation(object sender, System.EventArgs e)
        {
            if (m_TextSize.Width - m_InitSize.Width + 10 > 0)
            {
                // Subtracting the excess divided by -10.0 adds about a tenth of it, truncated, on
                // each tick. With an excess of 27, (int)(-2.7) is -2, so Width grows by 2.
                this.Width = Width - (int)((m_TextSize.Width - m_InitSize.Width + 10) / -10.0);
            }

            if (m_TextSize.Height - m_InitSize.Height > 0)
            {
                this.Height = Height - (int)((m_TextSize.Height - m_InitSize.Height) / -10.0);
            }

            // Animation ends once Height reaches the text height and the width either had no
            // excess or has reached the text width plus 10.
            if (Height >= m_TextSize.Height &&
                (m_TextSize.Width - m_InitSize.Width + 10 <= 0 || Width >= (m_TextSize.Width + 10)))
            {
                animationtimer.Stop();
            }

            Graphics g = Graphics.FromHwnd(Handle);

            RectangleF r = new RectangleF(0, 0, Size.Width, Size.Height);
            CommentGraphic.DrawComment(g, m_hParent.m_hCommentOption.GetDefaultCommentBrush(), r);
            RectangleF rect = new RectangleF(0, 0, m_TextSize.Width, m_TextSize.Height);
            g.DrawString(m_hText, this.Font, Brushes.Black, rect);
            g.Dispose();
        }

        private void CommentToolTip_DoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // m_hComment is null after Hide, so this passes whatever item is currently tracked.
            m_hParent.m_hCommentListView.RunComment(m_hComment);
        }
    }
}
