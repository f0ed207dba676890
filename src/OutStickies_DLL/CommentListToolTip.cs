/*
 * Shows a borderless, non-activating popup that lays out the comments of one ListViewItemEx as
 * notes in two columns and four visible rows, with a scrollbar for further rows. Show stores the
 * item and a starting size and arms a 200 ms timer. When it fires, OnTimer shows the window and
 * starts a 10 ms animation that grows it towards m_WindowSize, plus 17 pixels of width. Draw
 * repaints from the scrollbar position, and moving over a note asks the parent's comment graphic
 * to show it.
 */
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace OutStickies_DLL
{
	public class CommentListToolTip : Form
	{
		private VScrollBar m_hVScrollBar;

		private OutStickiesFiler m_hParent;

		/// <summary>
		/// Size the popup grows to, set to 400 by 400 in the constructor; the width target adds 17
		/// pixels to it.
		/// </summary>
		private SizeF m_WindowSize;

		private SizeF m_InitSize;

		private static SizeF m_CommentSize = new SizeF(170f, 80f);

		private ListViewItemEx m_hFile;

		private Timer timer;

		private Timer animationtimer;

		public unsafe CommentListToolTip()
		{
			bool initialized = false;
			try
			{
				this.m_hFile = null;
				this.m_WindowSize = new SizeF(400f, 400f);
				this.m_hVScrollBar = new VScrollBar();
				base.SuspendLayout();
				this.m_hVScrollBar.Dock = DockStyle.Right;
				this.m_hVScrollBar.TabIndex = 0;
				this.m_hVScrollBar.MouseLeave += new EventHandler(this.CommentToolTip_MouseLeave);
				this.m_hVScrollBar.Scroll += new ScrollEventHandler(this.CommentToolTip_Scroll);
				base.Controls.Add(this.m_hVScrollBar);
				base.FormBorderStyle = FormBorderStyle.None;
				base.AccessibleRole = AccessibleRole.ToolTip;
				base.ShowInTaskbar = false;
				// Reading Handle creates the window, so the no-activate flag can be OR-ed into its
				// extended style and the popup does not take focus.
				uint winstyle = (uint)(Win32.GetWindowLongW((HWND__*)this.Handle.ToPointer(), CommentToolTip.GWL_EXSTYLE) | CommentToolTip.WS_EX_NOACTIVATE);
				Win32.SetWindowLongW((HWND__*)this.Handle.ToPointer(), CommentToolTip.GWL_EXSTYLE, (int)winstyle);
				// SWP_FRAMECHANGED applies the changed style, while the other flags keep position,
				// size and z-order.
				Win32.SetWindowPos((HWND__*)this.Handle.ToPointer(), 0, 0, 0, 0, 0,
					CommentToolTip.SWP_FRAMECHANGED | CommentToolTip.SWP_NOZORDER | CommentToolTip.SWP_NOMOVE | CommentToolTip.SWP_NOSIZE);
				this.timer = new System.Windows.Forms.Timer();
				this.timer.Tick += new EventHandler(this.OnTimer);
				this.animationtimer = new System.Windows.Forms.Timer();
				this.animationtimer.Tick += new EventHandler(this.OnTimerAnimation);
				this.MouseLeave += new EventHandler(this.CommentToolTip_MouseLeave);
				this.MouseMove += new MouseEventHandler(this.CommentToolTip_MouseMove);
				base.ResumeLayout(false);
				initialized = true;
			}
			finally
			{
				// If any step above threw, the half-built form is disposed before the exception
				// leaves the constructor.
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.DisposeManaged();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			try
			{
				this.FinalizeUnmanaged();
			}
			finally
			{
				base.Dispose(false);
			}
		}

		private void DisposeManaged()
		{
		}

		private void FinalizeUnmanaged()
		{
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Init(OutStickiesFiler hParent)
		{
			this.m_hParent = hParent;
			return true;
		}

		/// <summary>
		/// Calling Show again before the timer fires restarts the 200 ms delay for the new item;
		/// the window becomes visible only in OnTimer.
		/// </summary>
		public void Show(ListViewItemEx ex, SizeF size)
		{
			this.timer.Stop();
			this.m_InitSize = size;
			this.m_hFile = ex;
			this.m_hVScrollBar.Value = 0;
			int maximum;
			// Maximum is the rows of two notes minus the 4 shown, never below 0; with 10 comments,
			// 5 rows, values run from 0 to 1.
			if ((this.m_hFile.CommentCount() + 1) / 2 - 4 > 0)
			{
				maximum = (this.m_hFile.CommentCount() + 1) / 2 - 4;
			}
			else
			{
				maximum = 0;
			}
			this.m_hVScrollBar.Maximum = maximum;
			this.m_hVScrollBar.LargeChange = 1;
			this.timer.Interval = 200;
			this.timer.Start();
		}

		/// <summary>
		/// Declared with new, so this runs only when called through a CommentListToolTip reference,
		/// not through Form or Control.
		/// </summary>
		public new void Hide()
		{
			// Cleared before hiding; the handlers below read m_hFile without a null check, so both
			// timers stop here.
			this.m_hFile = null;
			base.Hide();
			this.timer.Stop();
			this.animationtimer.Stop();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Compare(ListViewItemEx ex)
		{
			// Reference comparison; true only for the item from the last Show, and false after
			// Hide.
			return ex == this.m_hFile;
		}

		/// <summary>
		/// The scrollbar's MouseLeave is routed here too; the bounds check keeps the popup open
		/// while the cursor only moves between form and scrollbar.
		/// </summary>
		private void CommentToolTip_MouseLeave(object sender, EventArgs e)
		{
			Point point = this.PointToClient(Cursor.Position);
			if (point.X < 0 || point.Y < 0 || point.X >= base.Width || point.Y >= base.Height)
			{
				this.Hide();
				this.m_hParent.m_hCommentGraphic.HideToolTip();
			}
		}

		/// <summary>
		/// Rows are a quarter of the height and columns half the width. In a 417 by 401 window with
		/// scroll value 1, the cursor at (250, 150) is row 1 and column 1, giving index (1 + 1) * 2
		/// + 1 = 5.
		/// </summary>
		private void CommentToolTip_MouseMove(object sender, MouseEventArgs e)
		{
			int height = base.Size.Height / 4;
			int rowFirstIndex = (this.m_hVScrollBar.Value + e.Y / height) * 2;
			int width = base.Size.Width / 2;
			int index = e.X / width + rowFirstIndex;
			if (index >= 0 && index < this.m_hFile.CommentCount())
			{
				ListViewItemEx comment = this.m_hFile.GetComment(index);
				// Same cell layout as Draw: columns are 190 pixels apart starting at x 20, rows 96
				// apart starting at y 16, counted from the first row shown.
				Point point = new Point((int)(((double)m_CommentSize.Width + 20.0) * (index % 2) + 20.0), (int)(((double)m_CommentSize.Height + 16.0) * (index / 2 - this.m_hVScrollBar.Value) + 16.0));
				Point point2 = base.PointToScreen(point);
				this.m_hParent.m_hCommentGraphic.ShowToolTip(comment, point2, m_CommentSize);
			}
		}

		private void OnTimer(object sender, EventArgs e)
		{
			this.timer.Stop();
			Graphics graphics = Graphics.FromHwnd(base.Handle);
			// Starting at the initial size plus the gap modulo 10 plus one makes the whole tenths
			// added later land at or past the target. For 200 by 150 towards 400 by 400, the width
			// gap is 217 and the start width 208; the height gap 250 gives 151.
			this.Width = (int)this.m_InitSize.Width;
			this.Height = (int)this.m_InitSize.Height;
			if ((double)this.m_WindowSize.Width - (double)this.m_InitSize.Width + 17.0 > 0.0)
			{
				int remainder = (int)((double)this.m_WindowSize.Width - (double)this.m_InitSize.Width + 17.0) % 10;
				this.Width = remainder + base.Width + 1;
			}
			if ((double)this.m_WindowSize.Height - (double)this.m_InitSize.Height > 0.0)
			{
				int remainder = (int)((double)this.m_WindowSize.Height - (double)this.m_InitSize.Height) % 10;
				this.Height = remainder + base.Height + 1;
			}
			base.Show();
			this.Draw();
			graphics.Dispose();
			this.animationtimer.Stop();
			this.animationtimer.Interval = 10;
			this.animationtimer.Start();
		}

		private void OnTimerAnimation(object sender, EventArgs e)
		{
			if ((double)this.m_WindowSize.Width - (double)this.m_InitSize.Width + 17.0 > 0.0)
			{
				// Dividing by -10 makes step negative, so subtracting it grows the window by a
				// tenth of the gap each tick.
				int step = (int)(((double)this.m_WindowSize.Width - (double)this.m_InitSize.Width + 17.0) / -10.0);
				this.Width -= step;
			}
			if ((double)this.m_WindowSize.Height - (double)this.m_InitSize.Height > 0.0)
			{
				int step = (int)(((double)this.m_WindowSize.Height - (double)this.m_InitSize.Height) / -10.0);
				this.Height -= step;
			}
			// In the example above this stops after ten ticks: width 208 + 10 * 21 = 418 and
			// height 151 + 10 * 25 = 401.
			if (base.Height >= this.m_WindowSize.Height && ((double)this.m_WindowSize.Width - (double)this.m_InitSize.Width + 17.0 <= 0.0 || base.Width >= this.m_WindowSize.Width + 17f))
			{
				this.animationtimer.Stop();
			}
			Graphics.FromHwnd(base.Handle).Dispose();
			this.Draw();
		}

		private void CommentToolTip_Scroll(object sender, ScrollEventArgs e)
		{
			this.m_hFile.scroll = e.NewValue;
			this.Draw();
		}

		private void Draw()
		{
			Graphics graphics = Graphics.FromHwnd(base.Handle);
			graphics.Clear(base.BackColor);
			int index = 0;
			// Draws up to eight notes starting with comment Value * 2, stopping after the last
			// one; with 5 comments and Value 1 it draws comments 2, 3 and 4.
			if (this.m_hVScrollBar.Value * 2 < this.m_hFile.CommentCount())
			{
				while (index < 8)
				{
					float row = index / 2;
					float column = index % 2;
					RectangleF rect = new RectangleF((float)((double)m_CommentSize.Width + 20.0) * column + 20f, (float)((double)m_CommentSize.Height + 16.0) * row + 16f, m_CommentSize.Width, m_CommentSize.Height);
					CommentGraphic.DrawComment(graphics, this.m_hParent.m_hCommentOption.GetDefaultCommentBrush(), rect);
					RectangleF layoutRectangle = new RectangleF((float)((double)m_CommentSize.Width + 20.0) * column + 20f, (float)((double)m_CommentSize.Height + 16.0) * row + 16f, m_CommentSize.Width - 10f, m_CommentSize.Height);
					graphics.DrawString(this.m_hFile.GetComment(this.m_hVScrollBar.Value * 2 + index).Text, this.Font, Brushes.Black, layoutRectangle);
					index++;
					if (this.m_hVScrollBar.Value * 2 + index >= this.m_hFile.CommentCount())
					{
						break;
					}
				}
			}
			graphics.Dispose();
		}
	}
}
