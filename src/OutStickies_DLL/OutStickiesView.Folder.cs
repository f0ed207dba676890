/*
 * Shows a folder in a ListViewEx: the constructor attaches the system image lists and wires the
 * list view's events, and folder loads run on a worker thread. The worker, ChangeFolder_MTfunc,
 * builds the items with CreateItems, passes them to SetNode on the UI thread through Invoke and
 * then raises the comment event with the collected comments. BackFolder_MT steps back through
 * m_hIIdlistHistory, whose count m_IIdlistNumber points one past the current folder. CreateItems
 * is static and works only on the THREAD_DATA it is given, so it shares no state with the view
 * while it runs.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using cliext;
using OutStickiesXML_DLL;

namespace OutStickies_DLL
{
    public unsafe partial class OutStickiesView
    {
        /// <summary>
        /// The list view message that attaches an image list; its wParam chooses which one,
        /// LVSIL_SMALL for small icons.
        /// </summary>
        private const uint LVM_SETIMAGELIST = 0x1003;
        private const int LVSIL_SMALL = 1;

        public OutStickiesView(ListViewEx hListView, Control hFolderNameControl, CommentOption hCommentOption, Error hError)
        {
            m_hListView = hListView;
            m_hFolderNameControl = hFolderNameControl;
            m_hCommentOption = hCommentOption;
            m_hError = hError;
            m_hIIdlistHistory = new IIdListVector();
            m_CommentList = new FileItemList();
            m_FileList = new FileListMap();

            SetHeader(m_hListView);
            // アイコンはシステムイメージリストから
            NativeMethods.SendMessage(m_hListView.Handle, LVM_SETIMAGELIST, (IntPtr)NativeMethods.LVSIL_NORMAL, Win32.GetSystemImageList(Win32.SHGFI_LARGEICON));
            // Both lists are the shell's system image lists, so an ImageIndex from
            // Win32.GetIconIndex (see SetIcon) points at the right icon in either view.
            NativeMethods.SendMessage(m_hListView.Handle, LVM_SETIMAGELIST, (IntPtr)LVSIL_SMALL, Win32.GetSystemImageList(Win32.SHGFI_SMALLICON));
            // 名前の変更とドロップを受け付けます
            m_hListView.LabelEdit = true;
            m_hListView.AllowDrop = true;
            m_hListView.MouseUp += new MouseEventHandler(ListView_UndoRedo);
            m_hListView.DrawItem += new DrawListViewItemEventHandler(DrawItem);
            m_hListView.MouseDoubleClick += new MouseEventHandler(File_DoubleClick);
            m_hListView.AfterLabelEdit += new LabelEditEventHandler(AfterLabelEdit);
            m_hListView.DragEnter += new DragEventHandler(ListView_DragEnter);
            m_hListView.DragDrop += new DragEventHandler(ListView_DragDrop);
        }

        public void ChangeFolderName(IIdList hIIdList)
        {
            m_hFolderNameControl.Text = hIIdList.GetFilePath();
        }

        public bool BackFolder_MT(CommentOption hCommentOption, Error hError)
        {
            // With one entry or none there is nothing to go back to, and nothing changes.
            if (m_IIdlistNumber <= 1)
            {
                return false;
            }
            // The current folder sits at index m_IIdlistNumber - 1, so the one before it is at
            // m_IIdlistNumber - 2.
            Int32 index = --(m_IIdlistNumber);
            // E.g. with three folders visited m_IIdlistNumber is 3, becomes 2, and the folder at
            // index 1 is loaded; this method leaves the entries after the new count in the
            // history.
            IIdList hIIdList = m_hIIdlistHistory.at(index - 1);
            m_hIIdlist = hIIdList;
            ChangeFolderName(hIIdList);
            // The list is refilled asynchronously; the method returns before the items appear.
            StartThread(m_hIIdlist, hCommentOption, hError);

            return true;
        }

        private void ChangeFolder_MTfunc(object data)
        {
            THREAD_DATA hData = (THREAD_DATA)data;
            // Runs on the worker thread, so no control is touched here.
            FileItemList item_vec = CreateItems(hData);
            // Invoke blocks until SetNode has run on the UI thread, so the items are shown before
            // the comment event is raised.
            hData.listview.Invoke(new SetNodeDelegate(SetNode), new object[] { hData.listview, item_vec });
            raise_CommentEvent(hData.OSView, hData.commentlist);
        }

        /// <summary>
        /// Runs on the worker: one item per entry of the folder (its comment file left out), each
        /// with the comments that file holds for it, grouped by extension into hData.filelist; the
        /// comments also go to hData.commentlist. An error goes to hData.error and ends the load
        /// with the items read so far.
        /// </summary>
        internal static FileItemList CreateItems(THREAD_DATA hData)
        {
            FileItemList item_vec = new FileItemList();
            try
            {
                // The path comes back in an unmanaged buffer, which is copied into a string and
                // freed at once.
                char* pSavePath = hData.item.CreateSavePath();
                string hSavePath = new string(pSavePath);
                Marshal.FreeHGlobal((IntPtr)pSavePath);
                OutStickiesXML hXML = new OutStickiesXML();
                // A folder without a comment file still lists its entries, just with no comments
                // (see FolderTests).
                hXML.Load(hSavePath);

                foreach (string hPath in Directory.GetFileSystemEntries(hData.item.GetFilePath()))
                {
                    // The comment file itself is not listed; the match is by exact string.
                    if (hPath == hSavePath)
                    {
                        continue;
                    }
                    ListViewItemEx hItem = CreateItem(hPath, Path.GetFileName(hPath));
                    if (Directory.Exists(hPath))
                    {
                        // Directories are flagged here; the OR keeps any attributes the item
                        // already has.
                        hItem.m_Attributes |= NativeMethods.SFGAO_FOLDER;
                    }
                    // Comments are looked up by the entry's name only, since one comment file
                    // covers this one folder.
                    OutStickiesFile hFile = hXML.GetFile(hItem.Text);
                    if (hFile != null)
                    {
                        foreach (OutStickiesComment hComment in hFile.GetComments())
                        {
                            // A comment item gets the entry's own path, so its GetFilePath names
                            // the file it belongs to, while its text is the comment's Comment
                            // field.
                            ListViewItemEx hCommentItem = CreateItem(hPath, hComment.GetItem("Comment"));
                            hCommentItem.m_hOutStickiesComment = hComment;
                            hItem.AddComment(hCommentItem);
                            // Appending at size() keeps the comments in file order, entry by entry
                            // in folder-listing order.
                            hData.commentlist.insert_n(hData.commentlist.size(), 1, hCommentItem);
                        }
                    }
                    SetFile(hData.filelist, hItem);
                    item_vec.insert_n(item_vec.size(), 1, hItem);
                }
            }
            catch (Exception e) when (!(e is ThreadAbortException))
            {
                hData.error.Add(e.Message);
            }
            return item_vec;
        }

        /// <summary>
        /// An item with its own ID list of hPath.
        /// </summary>
        private static ListViewItemEx CreateItem(string hPath, string hText)
        {
            ListViewItemEx hItem = new ListViewItemEx();
            hItem.Text = hText;
            // The full ID list is created for hPath, and Init gets it together with its last ID,
            // which ILFindLastID returns as a pointer into that same list.
            _ITEMIDLIST* pIdListAll = Win32.ILCreateFromPathW(hPath);
            hItem.Init(pIdListAll, Win32.ILFindLastID(pIdListAll));
            return hItem;
        }

        internal static void SetIcon(ListViewItemEx hItem)
        {
            // The index refers to the system image lists the constructor attached.
            hItem.ImageIndex = Win32.GetIconIndex(hItem.GetFilePath());
        }
    }
}
