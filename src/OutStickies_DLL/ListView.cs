/*
 * Keeps folder file list views and the comment list view of a sticky-note filer in step.
 * `ListView` holds every registered view but drives only the active one, switches their display
 * mode, and runs `ChangeFolder_MTfunc` on a worker thread to fill a folder's items. `StartThread`
 * first clears the per-extension file map and the comment lists that worker writes to.
 * `AddComment` is the active view's `CommentEvent` handler; it rebuilds the comment list view and
 * `CommentListView.m_CommentList` on the UI thread. `CommentListView` filters that stored list
 * into its view by a subitem's text and launches an external program for a comment that is
 * double-clicked.
 */
#pragma warning disable 1591
#pragma warning disable 109

namespace OutStickies_DLL {
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualC.StlClr;

public partial class ListView : IDisposable
{
    /// <summary>
    /// List-view message that sets icon spacing; its lParam carries the horizontal spacing in the
    /// low word and the vertical spacing in the high word.
    /// </summary>
    private const uint LVM_SETICONSPACING = 0x1035;
    /// <summary>
    /// (100 &lt;&lt; 16) | 150 = 0x00640096, so items in comment-icon mode are spaced 150 pixels
    /// across and 100 pixels down.
    /// </summary>
    private const int COMMENT_ICON_SPACING = (100 << 16) | 150;

    /// <summary>
    /// Writes the file-system path for an item id list into the caller's buffer as a NUL-terminated
    /// UTF-16 string.
    /// </summary>
    [DllImport("shell32.dll")]
    private static extern unsafe bool SHGetPathFromIDListW(_ITEMIDLIST* pidl, char* pszPath);

    [DllImport("user32.dll")]
    private static extern IntPtr SendMessageW(IntPtr hWnd, uint msg, UIntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Used with `Control.Invoke` to rerun `AddComment` on the comment list view's thread.
    /// </summary>
    private delegate void AddCommentDelegate(object sender,
        cliext.FileItemList commentlist);
    /// <summary>
    /// These delegates match the signatures of the static helpers `GetHWND`, `RefreshListView` and
    /// `SetNode`, so they can be marshalled onto a control's thread.
    /// </summary>
    private delegate IntPtr GetHWNDDelegate(System.Windows.Forms.ListView hListView);
    private delegate void RefreshListViewDelegate(System.Windows.Forms.ListView hListView);
    private delegate void SetNodeDelegate(System.Windows.Forms.ListView hListView,
        cliext.FileItemList item_vec);

    private OutStickiesFiler m_hParent;
    /// <summary>
    /// Every view added by `AddListView`, in order of addition; `ChangeListViewOption` applies the
    /// display mode to all of them.
    /// </summary>
    private readonly cliext.OutStickiesViewList m_OutStickiesViewList = new cliext.OutStickiesViewList();
    /// <summary>
    /// The first view added; the folder, deletion, tooltip and refresh calls below act only on this
    /// view.
    /// </summary>
    private OutStickiesView m_hActiveView;
    private LISTVIEW_OPTION m_ViewOption;
    private Thread m_hThread;
    /// <summary>
    /// Files of the current folder grouped by extension, filled through `SetFile` and emptied by
    /// `StartThread`.
    /// </summary>
    private readonly cliext.FileListMap m_file_list = new cliext.FileListMap();
    private Image m_hCommentImg;
    private ValueType m_MouseDownPoint;

    private void AbortThread() {
        if(m_hThread != null && m_hThread.ThreadState != System.Threading.ThreadState.Stopped)
        {
            // Waits for the worker to end, as it writes to the lists that the caller clears next.
            m_hThread.Abort();
            m_hThread.Join();
        }
    }

    /// <summary>
    /// Aborts without waiting for the thread to end; only the finalizer path of `Dispose` calls it.
    /// </summary>
    private void AbortThread_() {
        if(m_hThread != null && m_hThread.ThreadState != System.Threading.ThreadState.Stopped)
            m_hThread.Abort();
    }

    /// <summary>
    /// `ChangeListViewOption` touches only views already registered, so views added after `Init`
    /// keep their own `View` until the mode is changed again.
    /// </summary>
    public bool Init(OutStickiesFiler hParent)
    {
        m_hParent = hParent;
        m_hParent.m_hCommentOption.ChangeEvent += new CommentOption.ChangeOptions(ListView_ChangeOption);
        ChangeListViewOption(LISTVIEW_OPTION.COMMENTICON);
        return true;
    }

    public bool AddListView(ListViewEx hListView,
        Control hFolderNameControl,
        CommentOption hCommentOption,
        Error hError)
    {
        OutStickiesView hOutStickiesView = new OutStickiesView(hListView,
            hFolderNameControl,
            hCommentOption,
            hError);
        // Every view gets these handlers, but only the active one gets `CommentEvent` below.
        hOutStickiesView.m_hListView.MouseUp += new MouseEventHandler(ListView_MouseUp);
        hOutStickiesView.m_hListView.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(ListView_ItemSelectionChanged);
        // `insert_n` at `_Mysize` with a count of 1 appends the view to the end of the list.
        m_OutStickiesViewList.insert_n(m_OutStickiesViewList._Mysize, 1, hOutStickiesView);
        if(m_hActiveView == null)
        {
            m_hActiveView = hOutStickiesView;
            m_hActiveView.CommentEvent += new AddCommentHandler(AddComment);
        }

        return true;
    }

    /// <summary>
    /// Throws `NullReferenceException` if no view has been added yet, as `m_hActiveView` is still
    /// null.
    /// </summary>
    public System.Windows.Forms.ListView GetListView()
    {
        return m_hActiveView.m_hListView;
    }

    public unsafe bool DeleteNode(_ITEMIDLIST* pidl)
    {
        // 131070 bytes hold 65535 UTF-16 characters.
        IntPtr path_buffer = Marshal.AllocHGlobal(131070);
        *(char*)path_buffer = '\0';
        SHGetPathFromIDListW(pidl,
            (char*)path_buffer);
        string pidl_string = new string((char*)path_buffer);
        Marshal.FreeHGlobal(path_buffer);
        // Searches item keys only (`searchAllSubItems` is false), so items must be keyed by their
        // full path to be found.
        ListViewItem[] item = m_hActiveView.m_hListView.Items.Find(pidl_string,
            false);
        bool return_value = false;
        // Removes every item with that key; the result is true if at least one was removed.
        for(int index_value = 0;index_value < item.Length;++index_value)
        {
            return_value = true;
            m_hActiveView.m_hListView.Items.Remove(item[index_value]);
        }

        return return_value;
    }

    public bool ChangeFolder_MT(IIdList hIIdList,
        CommentOption hCommentOption,
        Error hError,
        bool isHistry)
    {
        // Always returns true; the active view does the work.
        m_hActiveView.ChangeFolder_MT(hIIdList,
            hCommentOption,
            hError,
            isHistry);
        return true;
    }

    /// <summary>
    /// The order matters: the old worker is stopped before the lists it writes to are emptied, and
    /// the new thread starts only after they are cleared.
    /// </summary>
    public bool StartThread(IIdList hIIdList)
    {
        m_hActiveView.m_hListView.Items.Clear();
        AbortThread();
        m_hThread = new Thread(new ParameterizedThreadStart(ChangeFolder_MTfunc));
        m_file_list.clear();
        m_hParent.GetCommentListView().Items.Clear();
        // `erase_n` from 0 to `_Mysize` empties the stored comment list that `Search` filters.
        cliext.impl.ListViewItemVector comment_list = m_hParent.m_hCommentListView.m_CommentList;
        comment_list.erase_n(0, comment_list._Mysize);
        // Hands the worker the active list view, the folder id list, `m_file_list`, the comment
        // list view and stored list, and the parent's options and error sink.
        THREAD_DATA thread_data = new THREAD_DATA();
        thread_data.listview = m_hActiveView.m_hListView;
        thread_data.item = hIIdList;
        thread_data.filelist = m_file_list;
        thread_data.commentlistview = m_hParent.GetCommentListView();
        thread_data.commentlist = m_hParent.m_hCommentListView.m_CommentList;
        thread_data.option = m_hParent.m_hCommentOption;
        thread_data.error = m_hParent.m_hError;
        m_hThread.Start(thread_data);
        return true;
    }

    /// <summary>
    /// Groups an item under the text after its last dot, e.g. "report.final.txt" splits into
    /// ["report","final","txt"] and is filed under "txt".
    /// </summary>
    public static void SetFile(cliext.FileListMap file_list,
        ListViewItemEx item)
    {
        // Empty pieces are dropped, so "a..b" gives ["a","b"].
        string[] filename = item.Text.Split(new string[] { "." },
            StringSplitOptions.RemoveEmptyEntries);
        int part_count = filename.Length;
        // Names with no dot, or only a leading one such as ".bashrc" (one piece), are not filed at
        // all.
        if(part_count >= 2)
        {
            cliext.impl.FileTreeIterator found = file_list.find(filename[part_count - 1]);
            cliext.impl.FileTreeIterator iter_end = default(cliext.impl.FileTreeIterator);
            // The map's head node stands for its end, so `found` equal to this iterator means the
            // extension is not present yet.
            iter_end._Mynode = file_list._Myhead;
            if(found.equal_to(ref iter_end))
            {
                // First file with this extension: a new `FILE_LIST` holding just this item is
                // inserted under the extension.
                FILE_LIST new_file_list = new FILE_LIST();
                new_file_list.m_hExtName = filename[filename.Length - 1];
                cliext.FileItemList item_list = new cliext.FileItemList();
                new_file_list.m_hItemList = item_list;
                item_list.insert_n(item_list._Mysize, 1, item);
                GenericPair<cliext.impl.FileTreeIterator, bool> inserted = default(GenericPair<cliext.impl.FileTreeIterator, bool>);
                file_list.insert(ref inserted,
                    cliext.impl.FileMap.make_value(filename[filename.Length - 1],
                        new_file_list));
            }
            else
            {
                // Known extension: the item is appended to that extension's existing list.
                cliext.FileItemList item_list = found._Mynode._Value.second.m_hItemList;
                item_list.insert_n(item_list._Mysize, 1, item);
            }
        }
    }

    public void MouseMoveToolTip(Point pos)
    {
        ListViewItemEx ex;
        // `NearestIndex` returns -1 when there is no item to mark, and then nothing happens.
        int nearestindex = m_hActiveView.m_hListView.InsertionMark.NearestIndex(pos);
        if(nearestindex >= 0)
        {
            ex = (ListViewItemEx)m_hActiveView.m_hListView.Items[nearestindex];
            m_hActiveView.m_hListView.PointToScreen(pos);
            if(!m_hParent.m_hCommentGraphic.MouseMoveToolTip(pos,
                ex,
                m_hActiveView.m_hListView))
            {
                // If the nearest item does not handle the point, the item before it gets a try; at
                // index 0 there is none.
                if(nearestindex >= 1)
                {
                    ex = (ListViewItemEx)m_hActiveView.m_hListView.Items[nearestindex - 1];
                    m_hParent.m_hCommentGraphic.MouseMoveToolTip(pos,
                        ex,
                        m_hActiveView.m_hListView);
                }
            }

            // `ex` is the last item tried, so the tooltip is hidden when that item has no comment
            // under the pointer.
            if(m_hParent.m_hCommentGraphic.IsActiveToolTip()
                && m_hParent.m_hCommentGraphic.GetComment(pos,
                    ex) == null)
                m_hParent.m_hCommentGraphic.HideToolTip();
        }
    }

    public void MouseClickToolTip(Point pos)
    {
        int nearestindex = m_hActiveView.m_hListView.InsertionMark.NearestIndex(pos);
        if(nearestindex >= 0)
        {
            ListViewItemEx ex = (ListViewItemEx)m_hActiveView.m_hListView.Items[nearestindex];
            m_hActiveView.m_hListView.PointToScreen(pos);
            // Same nearest-then-previous search as `MouseMoveToolTip`, but for clicks.
            if(!m_hParent.m_hCommentGraphic.MouseClickToolTip(pos,
                ex,
                m_hActiveView.m_hListView))
            {
                if(nearestindex >= 1)
                {
                    ex = (ListViewItemEx)m_hActiveView.m_hListView.Items[nearestindex - 1];
                    m_hParent.m_hCommentGraphic.MouseClickToolTip(pos,
                        ex,
                        m_hActiveView.m_hListView);
                }
            }

            // Any active list tooltip is hidden after the click is handled, whichever item handled
            // it.
            if(m_hParent.m_hCommentGraphic.IsActiveListToolTip())
                m_hParent.m_hCommentGraphic.HideListToolTip();
        }
    }

    public unsafe _ITEMIDLIST* GetIdListAll(OutStickiesView hOSView)
    {
        return hOSView.GetIIdList().GetIdListAll();
    }

    public OutStickiesView GetActiveView()
    {
        return m_hActiveView;
    }

    public ListViewItemEx GetComment(Point point,
        ListViewItemEx ex)
    {
        if(ex.Bounds.Left > point.X && ex.Bounds.Right < point.X && ex.Bounds.Top > point.Y && ex.Bounds.Bottom < point.Y)
            return null;

        // Tests the comment rectangles in order and returns the first that holds the point. The
        // test is half-open: with Left 10 and Right 20, X = 10 hits and X = 20 does not.
        for(int comment_index = 0;comment_index < ex.CommentCount();++comment_index)
        {
            RectangleF commentrect = ex.GetCommentRect(comment_index);
            if(point.X >= commentrect.Left
                && point.X < commentrect.Right
                && point.Y >= commentrect.Top
                && point.Y < commentrect.Bottom)
                return ex.GetComment(comment_index);
        }

        return null;
    }

    public bool ChangeListViewOption(LISTVIEW_OPTION option)
    {
        // Stored before the switch, so an unlisted value is still what `GetListViewOption` returns
        // even though false is returned.
        m_ViewOption = option;
        var iter = m_OutStickiesViewList.begin();
        var iter_end = m_OutStickiesViewList.end();
        switch(option)
        {
        case LISTVIEW_OPTION.LARGEICON:
            for(;!iter.equal_to(ref iter_end);iter.next())
            {
                OutStickiesView hOSView = iter.get_ref();
                hOSView.m_hListView.View = View.LargeIcon;
                hOSView.m_hListView.m_ListViewOption = LISTVIEW_OPTION.LARGEICON;
                DeleteCommentIconEvent(hOSView);
            }

            break;
        case LISTVIEW_OPTION.DETAILS:
            for(;!iter.equal_to(ref iter_end);iter.next())
            {
                OutStickiesView hOSView = iter.get_ref();
                hOSView.m_hListView.View = View.Details;
                hOSView.m_hListView.m_ListViewOption = LISTVIEW_OPTION.DETAILS;
                DeleteCommentIconEvent(hOSView);
            }

            break;
        case LISTVIEW_OPTION.SMALLICON:
            for(;!iter.equal_to(ref iter_end);iter.next())
            {
                OutStickiesView hOSView = iter.get_ref();
                hOSView.m_hListView.View = View.SmallIcon;
                hOSView.m_hListView.m_ListViewOption = LISTVIEW_OPTION.SMALLICON;
                DeleteCommentIconEvent(hOSView);
            }

            break;
        case LISTVIEW_OPTION.LIST:
            for(;!iter.equal_to(ref iter_end);iter.next())
            {
                OutStickiesView hOSView = iter.get_ref();
                hOSView.m_hListView.View = View.List;
                hOSView.m_hListView.m_ListViewOption = LISTVIEW_OPTION.LIST;
                DeleteCommentIconEvent(hOSView);
            }

            break;
        case LISTVIEW_OPTION.TILE:
            for(;!iter.equal_to(ref iter_end);iter.next())
            {
                OutStickiesView hOSView = iter.get_ref();
                hOSView.m_hListView.View = View.Tile;
                hOSView.m_hListView.m_ListViewOption = LISTVIEW_OPTION.TILE;
                DeleteCommentIconEvent(hOSView);
            }

            break;
        // Comment-icon mode reuses the large-icon layout but adds owner drawing, wider spacing and
        // the mouse handlers. Every other mode removes these.
        case LISTVIEW_OPTION.COMMENTICON:
            for(;!iter.equal_to(ref iter_end);iter.next())
            {
                OutStickiesView hOSView = iter.get_ref();
                hOSView.m_hListView.View = View.LargeIcon;
                hOSView.m_hListView.m_ListViewOption = LISTVIEW_OPTION.COMMENTICON;
                SetCommentIconEvent(hOSView);
            }

            break;
        default:
            return false;
        }

        return true;
    }

    public LISTVIEW_OPTION GetListViewOption()
    {
        return m_ViewOption;
    }

    private static IntPtr GetHWND(System.Windows.Forms.ListView hListView)
    {
        return hListView.Handle;
    }

    /// <summary>
    /// Adds every item in one `BeginUpdate` batch and sets its icon. `item_vec` is disposed in all
    /// cases, so the caller must not use it afterwards.
    /// </summary>
    private static void SetNode(System.Windows.Forms.ListView hListView,
        cliext.FileItemList item_vec)
    {
        try
        {
            hListView.BeginUpdate();
            cliext.ListViewItemIterator iter_end = item_vec.end();
            for(cliext.ListViewItemIterator iter = item_vec.begin();!iter.equal_to(ref iter_end);iter.next())
            {
                ListViewItemEx item = iter.get_ref();
                hListView.Items.Add(item);
                SetIcon(item);
            }

            hListView.EndUpdate();
        }
        finally
        {
            if(item_vec != null)
                item_vec.Dispose();
        }
    }

    private static void RefreshListView(System.Windows.Forms.ListView hListView)
    {
        hListView.Refresh();
    }

    private void AddComment(object sender,
        cliext.FileItemList commentlist)
    {
        // When called from the worker, reruns itself on the UI thread through the blocking
        // `Invoke`, then returns.
        if(m_hParent.GetCommentListView().InvokeRequired)
        {
            object[] args = new object[2];
            args[0] = sender;
            args[1] = commentlist;
            m_hParent.GetCommentListView().Invoke(new AddCommentDelegate(AddComment),
                args);
            return;
        }

        m_hParent.GetCommentListView().Items.Clear();
        // The comments shown are the ones Search filters: a load that did not fill the stored
        // list hands its own here, and it takes the stored list's place.
        cliext.FileItemList comment_list = m_hParent.m_hCommentListView.m_CommentList;
        // When the list passed in is the stored list itself, it is neither erased nor appended to,
        // so its items are not doubled.
        if(commentlist != comment_list)
            comment_list.erase_n(0, comment_list._Mysize);
        // A null list leaves both the comment view and the stored list empty.
        if(commentlist != null)
        {
            cliext.ListViewItemIterator iter_end = commentlist.end();
            for(cliext.ListViewItemIterator iter = commentlist.begin();!iter.equal_to(ref iter_end);iter.next())
            {
                ListViewItemEx ex = iter.get_ref();
                // Subitems are rebuilt from the comment, one per column: each column's `Name`
                // picks the field, placed at the column's `DisplayIndex`.
                ex.SubItems.Clear();
                foreach(ColumnHeader column in m_hParent.GetCommentListView().Columns)
                {
                    string item_name = ex.m_hOutStickiesComment.GetItem(column.Name);
                    ex.SubItems.Insert(column.DisplayIndex,
                        new ListViewItem.ListViewSubItem(ex,
                            item_name));
                }

                m_hParent.GetCommentListView().Items.Add(ex);
                if(commentlist != comment_list)
                    comment_list.insert_n(comment_list._Mysize, 1, ex);
            }
        }
    }

    private void SetCommentIconEvent(OutStickiesView hOSView)
    {
        // Reading `Handle` creates the native window if it does not exist yet, so the message has
        // a target.
        IntPtr hwnd = hOSView.m_hListView.Handle;
        SendMessageW(hwnd,
            LVM_SETICONSPACING,
            UIntPtr.Zero,
            new IntPtr(COMMENT_ICON_SPACING));
        hOSView.m_hListView.OwnerDraw = true;
        // Taken off first, so choosing this mode again attaches each handler once.
        hOSView.m_hListView.MouseMove -= new MouseEventHandler(ListView_MouseMove);
        hOSView.m_hListView.MouseDown -= new MouseEventHandler(ListView_MouseDown);
        hOSView.m_hListView.MouseMove += new MouseEventHandler(ListView_MouseMove);
        hOSView.m_hListView.MouseDown += new MouseEventHandler(ListView_MouseDown);
    }

    private void DeleteCommentIconEvent(OutStickiesView hOSView)
    {
        IntPtr hwnd = hOSView.m_hListView.Handle;
        SendMessageW(hwnd,
            LVM_SETICONSPACING,
            UIntPtr.Zero,
            new IntPtr(-1));
        hOSView.m_hListView.OwnerDraw = false;
        // Removing a handler that was never attached does nothing, so this is harmless outside
        // comment-icon mode.
        hOSView.m_hListView.MouseMove -= new MouseEventHandler(ListView_MouseMove);
        hOSView.m_hListView.MouseDown -= new MouseEventHandler(ListView_MouseDown);
    }

    private void ListView_ItemSelectionChanged(object sender,
        ListViewItemSelectionChangedEventArgs e)
    {
        // A sender of another type throws on this cast; the null check only catches a null sender.
        ListViewEx sender_listview = (ListViewEx)sender;
        if(sender_listview != null)
        {
            // Scans every item rather than only `e.Item`, so all selection changes are reflected
            // at once.
            foreach(ListViewItem item in sender_listview.Items)
            {
                if(item.Selected)
                {
                    ListViewItemEx ex = (ListViewItemEx)item;
                    for(int comment_index = 0;comment_index < ex.CommentCount();++comment_index)
                        ex.GetComment(comment_index).BackColor = Color.LightGreen;
                    continue;
                }

                ListViewItemEx unselected = (ListViewItemEx)item;
                // Only the first comment's color is checked, to skip items whose comments are
                // already reset.
                if(unselected.CommentCount() >= 1)
                {
                    Color commentlist_backcolor = m_hParent.GetCommentListView().BackColor;
                    if(!(unselected.GetComment(0).BackColor == commentlist_backcolor))
                    {
                        for(int comment_index = 0;comment_index < unselected.CommentCount();++comment_index)
                            unselected.GetComment(comment_index).BackColor = m_hParent.GetCommentListView().BackColor;
                    }
                }
            }
        }
    }

    private void ListView_ChangeOption(CommentOption sender)
    {
        // A header change rebuilds the comment list columns; a color change repaints only the
        // active view.
        if(sender.ChangeHeader())
            m_hParent.m_hCommentListView.ChangeHeader();
        if(sender.ChangeColor())
            m_hActiveView.m_hListView.Refresh();
    }

    protected virtual void Dispose(bool disposing)
    {
        if(disposing)
        {
            // Nested `finally` blocks let each list still be disposed if an earlier step throws;
            // the thread is stopped and joined before the lists it uses are freed.
            try
            {
                AbortThread();
            }
            finally
            {
                try
                {
                    m_file_list.Dispose();
                }
                finally
                {
                    m_OutStickiesViewList.Dispose();
                }
            }

            return;
        }

        // The finalizer path only aborts the thread and leaves the managed lists alone, as the
        // dispose pattern requires.
        AbortThread_();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~ListView()
    {
        Dispose(false);
    }
}

public partial class CommentListView : IDisposable
{
    /// <summary>
    /// All comments of the current folder. The view shows a filtered subset of them, and
    /// `ListView.StartThread` and `ListView.AddComment` rewrite this list.
    /// </summary>
    public readonly cliext.FileItemList m_CommentList = new cliext.FileItemList();
    private OutStickiesFiler m_hParent;
    private System.Windows.Forms.ListView m_hCommentListView;

    public bool Init(OutStickiesFiler hParent, System.Windows.Forms.ListView hCommentListView)
    {
        // `m_hParent` must be set before `SetHeader`, which reads its comment options.
        m_hParent = hParent;
        m_hCommentListView = hCommentListView;
        m_hCommentListView.DoubleClick += new EventHandler(Comment_DoubleClick);
        SetHeader();
        return true;
    }

    public System.Windows.Forms.ListView GetCommentListView()
    {
        return m_hCommentListView;
    }

    /// <summary>
    /// Clears the view, then adds the stored comments whose subitem at `subitem_index` matches; an
    /// unlisted option shows them all. An index past an item's subitems throws.
    /// </summary>
    public bool Search(string search_str,
        int subitem_index,
        SEARCH_OPTION search_option)
    {
        m_hCommentListView.Items.Clear();
        switch(search_option)
        {
        case SEARCH_OPTION.PERFECT_MATCHING:
            PerfectSearch(search_str,
                subitem_index);
            break;
        case SEARCH_OPTION.BEGINS_WITH_MATCHING:
            BeginsWithSearch(search_str,
                subitem_index);
            break;
        case SEARCH_OPTION.ENDS_WITH_MATCHING:
            EndsWithSearch(search_str,
                subitem_index);
            break;
        case SEARCH_OPTION.PARTIAL_MATCHING:
            PartialSearch(search_str,
                subitem_index);
            break;
        default:
            AllComment();
            break;
        }

        return true;
    }

    /// <summary>
    /// Picks the program from the text after the last dot of the comment's file path. It starts
    /// that program with "exec" and writes an XML request to its standard input: file path, open
    /// position, then the end marker. An empty path splits into no pieces and indexing it throws.
    /// </summary>
    public void RunComment(ListViewItemEx ex)
    {
        CommentOption option = m_hParent.m_hCommentOption;
        ProcessStartInfo processStartInfo = new ProcessStartInfo();
        processStartInfo.CreateNoWindow = true;
        processStartInfo.RedirectStandardInput = true;
        processStartInfo.RedirectStandardOutput = true;
        processStartInfo.UseShellExecute = false;
        processStartInfo.Arguments = "exec";
        string[] filename = ex.GetFilePath().Split(new string[] { "." },
            StringSplitOptions.RemoveEmptyEntries);
        string exe_path = option.GetExeName(filename[filename.Length - 1]);
        processStartInfo.FileName = exe_path;
        Process process = new Process();
        process.StartInfo = processStartInfo;
        OutStickiesXML_DLL.OutStickiesXML script = new OutStickiesXML_DLL.OutStickiesXML();
        OutStickiesXML_DLL.OutStickiesFile file_script = new OutStickiesXML_DLL.OutStickiesFile();
        file_script.SetFilePath(ex.GetFilePath());
        file_script.SetOpenPosition(ex.m_hOutStickiesComment.GetCommentPosition());
        script.AddFile(file_script);
        script.CreateXMLString();
        // A failure to start the program or to write to it is reported through the parent's error
        // list instead of being thrown.
        try
        {
            process.Start();
            process.StandardInput.WriteLine(script.CreateXMLString());
            process.StandardInput.WriteLine(OutStickiesXML_DLL.OutStickiesXML.OutStikiesXML_END);
            process.StandardInput.Close();
        }
        catch(Exception)
        {
            m_hParent.m_hError.Add(exe_path + "の起動に失敗しました");
        }
        // Disposing releases the handle only; the started program keeps running.
        process.Dispose();
    }

    private void SetHeader()
    {
        // With no headers configured, three defaults are stored at positions 0–2, each using its
        // name as its text, and saved; `ChangeHeader` then builds the columns either way.
        if(m_hParent.m_hCommentOption.GetHeaderListNum() == 0)
        {
            string title = "Comment";
            m_hParent.m_hCommentOption.SetHeader(title,
                title,
                0);
            string author = "Author";
            m_hParent.m_hCommentOption.SetHeader(author,
                author,
                1);
            string filename = "FileName";
            m_hParent.m_hCommentOption.SetHeader(filename,
                filename,
                2);
            m_hParent.m_hCommentOption.Save();
        }

        ChangeHeader();
    }

    private static void SetNode(System.Windows.Forms.ListView hListView,
        ListViewItemEx node)
    {
        hListView.Items.Add(node);
    }

    private bool PerfectSearch(string search_str,
        int subitem_index)
    {
        cliext.ListViewItemIterator iter_end = m_CommentList.end();
        for(cliext.ListViewItemIterator iter = m_CommentList.begin();!iter.equal_to(ref iter_end);iter.next())
        {
            ListViewItemEx ex = iter.get_ref();
            // `CompareTo` compares by culture and is case-sensitive; an empty `search_str` matches
            // only empty text.
            if(ex.SubItems[subitem_index].Text.CompareTo(search_str) == 0)
                m_hCommentListView.Items.Add(ex);
        }

        return true;
    }

    private bool BeginsWithSearch(string search_str,
        int subitem_index)
    {
        cliext.ListViewItemIterator iter_end = m_CommentList.end();
        for(cliext.ListViewItemIterator iter = m_CommentList.begin();!iter.equal_to(ref iter_end);iter.next())
        {
            ListViewItemEx ex = iter.get_ref();
            // Culture-sensitive prefix test; an empty `search_str` matches every comment.
            if(ex.SubItems[subitem_index].Text.StartsWith(search_str))
                m_hCommentListView.Items.Add(ex);
        }

        return true;
    }

    private bool EndsWithSearch(string search_str,
        int subitem_index)
    {
        cliext.ListViewItemIterator iter_end = m_CommentList.end();
        for(cliext.ListViewItemIterator iter = m_CommentList.begin();!iter.equal_to(ref iter_end);iter.next())
        {
            ListViewItemEx ex = iter.get_ref();
            // Culture-sensitive suffix test; an empty `search_str` matches every comment.
            if(ex.SubItems[subitem_index].Text.EndsWith(search_str))
                m_hCommentListView.Items.Add(ex);
        }

        return true;
    }

    private bool PartialSearch(string search_str,
        int subitem_index)
    {
        cliext.ListViewItemIterator iter_end = m_CommentList.end();
        for(cliext.ListViewItemIterator iter = m_CommentList.begin();!iter.equal_to(ref iter_end);iter.next())
        {
            ListViewItemEx ex = iter.get_ref();
            // Ordinal substring test, e.g. "ab" matches "cabd"; an empty `search_str` matches
            // every comment.
            if(ex.SubItems[subitem_index].Text.Contains(search_str))
                m_hCommentListView.Items.Add(ex);
        }

        return true;
    }

    private bool AllComment()
    {
        cliext.ListViewItemIterator iter_end = m_CommentList.end();
        for(cliext.ListViewItemIterator iter = m_CommentList.begin();!iter.equal_to(ref iter_end);iter.next())
        {
            ListViewItemEx ex = iter.get_ref();
            m_hCommentListView.Items.Add(ex);
        }

        return true;
    }

    private void Comment_DoubleClick(object sender,
        EventArgs e)
    {
        // Runs only the first selected item; with nothing selected, the indexer throws.
        ListViewItemEx item = (ListViewItemEx)m_hCommentListView.SelectedItems[0];
        RunComment(item);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Only the stored comment list is freed; this class has no finalizer.
        if(disposing)
            m_CommentList.Dispose();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
}

#pragma warning restore 109
#pragma warning restore 1591
