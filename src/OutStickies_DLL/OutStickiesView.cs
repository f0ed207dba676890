/*
 * Runs a folder browser on a WinForms list view. Navigation by double-click, mouse side buttons or
 * the public _MT methods records the folder in a back/forward history, then StartThread restarts a
 * background worker that fills the list view and m_FileList. The worker gets a THREAD_DATA bundle
 * built from the view's state. Item drawing, renaming, drag-and-drop and opening files are handled
 * through list view events, with the Win32 calls gathered in NativeMethods. Dispose releases the
 * file map, the comment list and the history together.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualC.StlClr;
using cliext;
using cliext.impl;

namespace OutStickies_DLL
{
    public partial class OutStickiesView : IDisposable
    {
        public ListViewEx m_hListView; // コンテナ
        public Control m_hFolderNameControl; // コンテナ
        public event AddCommentHandler CommentEvent;
        private IIdList m_hIIdlist;
        /// <summary>
        /// 1-based position of the current folder in m_hIIdlistHistory; 0 means the history is
        /// empty, and entries at this index and beyond are the forward entries.
        /// </summary>
        private Int32 m_IIdlistNumber;
        private readonly IIdListVector m_hIIdlistHistory;
        private readonly FileItemList m_CommentList;
        /// <summary>
        /// Groups listed items by file extension and is cleared before each load; the worker
        /// receives this same instance.
        /// </summary>
        private readonly FileListMap m_FileList;
        /// <summary>
        /// Holds the current worker, or null until the first load.
        /// </summary>
        System.Threading.Thread m_hThread = null;
        CommentOption m_hCommentOption;
        Error m_hError;

        /// <summary>
        /// These signatures match GetHWND, RefreshListView and SetNode, so those static methods can
        /// be passed around as delegates.
        /// </summary>
        delegate IntPtr GetHWNDDelegate(System.Windows.Forms.ListView hListView);
        delegate void RefreshListViewDelegate(System.Windows.Forms.ListView hListView);
        delegate void SetNodeDelegate(System.Windows.Forms.ListView hListView, FileItemList item_vec);

        /// <summary>
        /// The nested try/finally blocks make sure every container is disposed even if an earlier
        /// Dispose throws, in the order file map, comment list, history.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    m_FileList.Dispose();
                }
                finally
                {
                    try
                    {
                        m_CommentList.Dispose();
                    }
                    finally
                    {
                        m_hIIdlistHistory.Dispose();
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void raise_CommentEvent(object sender, FileItemList list)
        {
            // The handler is copied to a local first, so an unsubscribe between the null test and
            // the call cannot leave a null to invoke.
            AddCommentHandler handler = CommentEvent;
            if (handler != null)
            {
                handler(sender, list);
            }
        }

        public IIdList GetIIdList()
        {
            return m_hIIdlist;
        }
        /// <summary>
        /// The folder is recorded and made current through SetHistry only when histry is true;
        /// either way hIIdList is what the worker loads.
        /// </summary>
        public bool ChangeFolder_MT(IIdList hIIdList, CommentOption hCommentOption, Error hError, bool histry)
        {
            if (histry)
            {
                SetHistry(hIIdList);
            }
            ChangeFolderName(hIIdList);
            StartThread(hIIdList, hCommentOption, hError);

            return true;
        }
        /// <summary>
        /// Appends the folder when at the end of the history; otherwise the forward entries are cut
        /// first. Example: history [A,B,C] at position 2 (B), navigating to D erases C, appends D
        /// to give [A,B,D] and moves to position 3.
        /// </summary>
        public bool SetHistry(IIdList hIIdList)
        {
            m_hIIdlist = hIIdList;
            if (m_IIdlistNumber >= m_hIIdlistHistory.size())
            {
                m_hIIdlistHistory.insert_n(m_hIIdlistHistory.size(), 1, hIIdList);
                m_IIdlistNumber++;
            }
            else
            {
                IIdListIterator Next = m_hIIdlistHistory.begin();
                IIdListIterator Last = m_hIIdlistHistory.end();
                IIdListIterator Cur = Next;
                Cur.move(m_IIdlistNumber);

                m_hIIdlistHistory.erase(Cur, Last);

                m_hIIdlistHistory.insert_n(m_hIIdlistHistory.size(), 1, hIIdList);
                m_IIdlistNumber++;
            }
            
            return true;
        }
        /// <summary>
        /// Going back needs at least one earlier entry, so position 1 or 0 gives false.
        /// </summary>
        public bool CanBack()
        {
            if (m_IIdlistNumber > 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// True while forward entries remain; with history [A,B,C] at position 2, this is true.
        /// </summary>
        public bool CanForward()
        {
            if (m_IIdlistNumber < m_hIIdlistHistory.size())
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public bool ForwardFolder_MT(CommentOption hCommentOption, Error hError)
        {
            if (m_IIdlistNumber >= m_hIIdlistHistory.size())
            {
                return false;
            }
            // The position is 1-based, so after the increment the entry is read at index-1. With
            // position 2 of 3, the position becomes 3 and entry index 2 is loaded.
            Int32 index = ++(m_IIdlistNumber);
            IIdList hIIdList = m_hIIdlistHistory.at(index - 1);
            m_hIIdlist = hIIdList;
            ChangeFolderName(hIIdList);
            StartThread(m_hIIdlist, hCommentOption, hError);

            return true;
        }
        /// <summary>
        /// Reloads the current folder without touching the history.
        /// </summary>
        public bool ReloadFolder_MT(CommentOption hCommentOption, Error hError)
        {
            StartThread(m_hIIdlist, hCommentOption, hError);

            return true;
        }

        /// <summary>
        /// Adds one column with the heading shown, 100 pixels wide.
        /// </summary>
        private void SetHeader(System.Windows.Forms.ListView hListview)
        {
            ColumnHeader hHeader = new ColumnHeader();
            hHeader.Text = "名前";
            hHeader.Width = 100;
            hListview.Columns.Add(hHeader);
        }

        private static IntPtr GetHWND(System.Windows.Forms.ListView hListView)
        {
            return hListView.Handle;
        }

        private static void RefreshListView(System.Windows.Forms.ListView hListView)
        {
            hListView.Refresh();
        }

        /// <summary>
        /// The end iterator is fetched again on each pass and compared with the cursor.
        /// BeginUpdate/EndUpdate hold back repainting while the items are added, and the list is
        /// disposed in the finally block once its items are in the view.
        /// </summary>
        private static void SetNode(System.Windows.Forms.ListView hListView, FileItemList item_vec)
        {
            try
            {
                // 再描画を抑制する
                hListView.BeginUpdate();

                ListViewItemIterator _Next = item_vec.begin();
                while (true)
                {
                    ListViewItemIterator _Last = item_vec.end();
                    if (_Next.equal_to(ref _Last))
                    {
                        break;
                    }
                    ListViewItemEx hItem = _Next.get_ref();
                    hListView.Items.Add(hItem);
                    SetIcon(hItem);
                    _Next.next();
                }
                // 再描画を許可する。
                hListView.EndUpdate();
            }
            finally
            {
                if (item_vec != null)
                {
                    item_vec.Dispose();
                }
            }
        }

        private bool StartThread(IIdList hIIdList, CommentOption hCommentOption, Error hError)
        {
            // The view is cleared before the new worker starts, so no rows from the previous
            // folder remain.
            m_hListView.Items.Clear(); // 削除

            // A running load is aborted, and waited for, first, since two workers would fill the
            // same m_FileList and list view at once.
            if (m_hThread!= null && m_hThread.ThreadState != System.Threading.ThreadState.Stopped)
            {
                m_hThread.Abort();
                m_hThread.Join();
            }
            // The new thread runs ChangeFolder_MTfunc and takes the THREAD_DATA below as its
            // single object argument.
            m_hThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(ChangeFolder_MTfunc));

            // Cleared only after any previous worker has been joined, so the old worker can no
            // longer touch the map.
            m_FileList.clear();

            // 非同期処理
            THREAD_DATA hData = new THREAD_DATA();
            hData.OSView = this;
            hData.listview = m_hListView;
            hData.item = hIIdList;
            hData.filelist = m_FileList;
            hData.option = hCommentOption;
            hData.error = hError;
            // Each load gets a fresh comment list; commentlistview is not filled in here.
            hData.commentlist = new FileItemList();
            m_hThread.Start(hData);

            return true;
        }

        /// <summary>
        /// Files an item under its extension, meaning the last dot-separated part of its text.
        /// "a.b.txt" goes under "txt"; "readme", with no dot, splits into one part and is skipped.
        /// A missing extension gets a new FILE_LIST holding just this item, while an existing one
        /// has the item appended to its list.
        /// </summary>
        private static void SetFile(FileListMap file_list, ListViewItemEx item)
        {
            string[] sArr = item.Text.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            int iLeng = sArr.Length;
            if (iLeng >= 2)
            {
                FileTreeIterator found = file_list.find(sArr[iLeng - 1]);
                FileTreeIterator last = file_list.end();
                if (found.equal_to(ref last)) 
                {
                    FILE_LIST hFile = new FILE_LIST();
                    hFile.m_hExtName = sArr[sArr.Length - 1];


                    FileItemList hItem_Vec = new FileItemList();
                    hFile.m_hItemList = hItem_Vec;
                    hItem_Vec.insert_n(hItem_Vec.size(), 1, item);
                    GenericPair<FileTreeIterator, bool> result = null;
                    file_list.insert(ref result, FileMap.make_value(sArr[sArr.Length - 1], hFile));
                }
                else
                {
                    FileItemList hItem_Vec = found._Mynode._Value.second.m_hItemList;
                    hItem_Vec.insert_n(hItem_Vec.size(), 1, item);
                }
            }
        }

        /// <summary>
        /// XButton1 goes back and XButton2 goes forward, both using the option and error objects
        /// held by the view.
        /// </summary>
        private void ListView_UndoRedo(Object sender, MouseEventArgs e)
        {
            switch (e.Button)// マウスのボタン
            {
                case MouseButtons.XButton1: // 1番目のサイドボタン
                    BackFolder_MT(m_hCommentOption, m_hError);
                    break;
                case MouseButtons.XButton2: // 2番目のサイドボタン
                    ForwardFolder_MT(m_hCommentOption, m_hError);
                    break;
            }
        }

        private void DrawItem(Object sender, DrawListViewItemEventArgs e)
        {
            e.DrawBackground();

            if (e.Item.Selected)
            {
                e.Graphics.FillRectangle(Brushes.LightSkyBlue, e.Bounds);
            }
            // The label is drawn in the part of the item below its top 53 pixels, centred, and cut
            // with an ellipsis when too long.
            RectangleF rectangle = new RectangleF(e.Bounds.X, e.Bounds.Y + 53, e.Bounds.Width, e.Bounds.Height - 53);
            StringFormat stringformat = new StringFormat();
            stringformat.Alignment = StringAlignment.Center;
            stringformat.Trimming = StringTrimming.EllipsisCharacter;
            e.Graphics.DrawString(e.Item.Text, this.m_hListView.Font, Brushes.Black, rectangle, stringformat);
            stringformat.Dispose();

            ListViewItemEx item = (ListViewItemEx)e.Item;
            CommentGraphic.Draw(e.Graphics, item, m_hCommentOption);

            IntPtr hWnd = m_hListView.Handle;
            // Fetches the list view's normal-size image list so the item icon is drawn natively
            // over the custom drawing.
            IntPtr hImageList = NativeMethods.SendMessage(hWnd, NativeMethods.LVM_GETIMAGELIST, (IntPtr)NativeMethods.LVSIL_NORMAL, IntPtr.Zero);
            Rectangle rc = e.Bounds;
            IntPtr hdc = e.Graphics.GetHdc();
            // The overlay index is shifted into bits 8 and up of the style, where ImageList_Draw
            // reads an overlay image. The HDC taken from Graphics must be released before the
            // Graphics is used again.
            NativeMethods.ImageList_Draw(hImageList, item.ImageIndex, hdc, rc.Left, rc.Top, (uint)(item.overlayIndex << 8 | NativeMethods.ILD_TRANSPARENT));
            e.Graphics.ReleaseHdc(hdc);
        }

        // ダブルクリック処理
        private void File_DoubleClick(Object sender, MouseEventArgs e)
        {
            // Only the first selected item is acted on; a folder is navigated into with history,
            // while anything else is opened with its associated program through Process.Start.
            if (m_hListView.SelectedItems.Count > 0)
            {
                ListViewItemEx item = (ListViewItemEx)(m_hListView.SelectedItems[0]);
                if ((item.m_Attributes & NativeMethods.SFGAO_FOLDER) != 0)
                {
                    SetHistry(item);
                    ChangeFolderName(item);
                    StartThread(item, m_hCommentOption, m_hError);

                }
                else
                {
                    System.Diagnostics.Process.Start(item.GetFilePath());
                }
            }
        }

        private unsafe void AfterLabelEdit(Object sender, LabelEditEventArgs e)
        {
            // Label is null when the edit was cancelled, and then nothing is renamed.
            if (e.Label != null)
            {
                ListViewItemEx item = (ListViewItemEx)(m_hListView.Items[e.Item]);

                FileInfo file = new FileInfo(item.GetFilePath());
                // The new name stays in the same directory; only the file name part changes.
                String RenameTo = file.DirectoryName + "\\" + e.Label;
                file.MoveTo(RenameTo);

                
                // Both paths are copied to unmanaged UTF-16 buffers because SHChangeNotify takes
                // raw pointers; the buffers are freed right after the call.
                IntPtr hFrom = Marshal.StringToHGlobalUni(item.GetFilePath());
                char* pszPathFrom = (char*)hFrom.ToPointer();

                IntPtr hTo = Marshal.StringToHGlobalUni(RenameTo);
                char* pszPathTo = (char*)hTo.ToPointer();

                // Notifies the shell of the rename, as a folder's or an item's, so other views
                // update; both paths must be wide strings to match SHCNF_PATHW.
                NativeMethods.SHChangeNotify((item.m_Attributes & NativeMethods.SFGAO_FOLDER) != 0 ? NativeMethods.SHCNE_RENAMEFOLDER : NativeMethods.SHCNE_RENAMEITEM, NativeMethods.SHCNF_PATHW, pszPathFrom, pszPathTo);

                Marshal.FreeHGlobal(hFrom);
                Marshal.FreeHGlobal(hTo);

            }
        }

        private void ListView_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // Every drag is offered copy or move; ListView_DragDrop chooses between them.
            e.Effect = DragDropEffects.Copy | DragDropEffects.Move;
        }

        private void ListView_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Each dropped path goes into the current folder under the same name. A path that
                // is already there is skipped, one on the same root is moved and one from another
                // root is copied. The shell progress and conflict dialogs are shown, and
                // cancelling them does nothing.
                string[] sPathList = (string[])e.Data.GetData(DataFormats.FileDrop);
                for (int i = 0; i < sPathList.Length; i++)
                {
                    FileInfo file = new FileInfo(sPathList[i]);
                    string sTo = m_hIIdlist.GetFilePath() + "\\" + file.Name;

                    if (file.FullName.CompareTo(sTo) != 0)
                    {
                        if (Path.GetPathRoot(file.FullName).CompareTo(Path.GetPathRoot(sTo)) == 0)
                        {
                            Microsoft.VisualBasic.FileIO.FileSystem.MoveFile(file.FullName, sTo, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.DoNothing);
                        }
                        else
                        {
                            Microsoft.VisualBasic.FileIO.FileSystem.CopyFile(file.FullName, sTo, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.DoNothing);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Everything a worker needs, bundled into one object because ParameterizedThreadStart passes a
    /// single argument.
    /// </summary>
    public class THREAD_DATA
    {
        public OutStickiesView OSView;
        public System.Windows.Forms.ListView listview;
        public IIdList item;
        public FileListMap filelist;
        public System.Windows.Forms.ListView commentlistview;
        public FileItemList commentlist;
        public CommentOption option;
        public Error error;
    }

    /// <summary>
    /// P/Invoke declarations and Win32 constants used for icon drawing, shell change notices and
    /// folder tests on item attributes.
    /// </summary>
    internal static class NativeMethods
    {
        public const uint LVM_GETIMAGELIST = 0x1002;
        public const int LVSIL_NORMAL = 0;
        public const int ILD_TRANSPARENT = 0x0001;
        public const int SHCNE_RENAMEFOLDER = 0x00020000;
        public const int SHCNE_RENAMEITEM = 0x00000001;
        public const uint SHCNF_PATHW = 0x0005;
        public const uint SFGAO_FOLDER = 0x20000000;

        /// <summary>
        /// The wide-character entry point is bound explicitly, matching the Unicode message use
        /// here.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The native BOOL result is marshalled as a 4-byte Bool.
        /// </summary>
        [DllImport("comctl32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ImageList_Draw(IntPtr himl, int i, IntPtr hdcDst, int x, int y, uint fStyle);

        [DllImport("shell32.dll")]
        public static extern unsafe void SHChangeNotify(int wEventId, uint uFlags, void* dwItem1, void* dwItem2);
    }

}
