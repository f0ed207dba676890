using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualC.StlClr;

namespace OutStickies_DLL {

public partial class ListView
{
    /// <summary>
    /// The worker StartThread starts: the folder's items go to the list view on the UI thread,
    /// its comments to the stored comment list and the comment list view.
    /// </summary>
    private void ChangeFolder_MTfunc(object data)
    {
        THREAD_DATA thread_data = (THREAD_DATA)data;
        cliext.FileItemList item_vec = OutStickiesView.CreateItems(thread_data);
        thread_data.listview.Invoke(new SetNodeDelegate(SetNode), new object[] { thread_data.listview, item_vec });
        AddComment(thread_data.commentlistview, thread_data.commentlist);
    }

    private void ListView_MouseDown(object sender, MouseEventArgs e)
    {
        m_MouseDownPoint = e.Location;
    }

    private void ListView_MouseMove(object sender, MouseEventArgs e)
    {
        MouseMoveToolTip(e.Location);
    }

    /// <summary>
    /// A click, the button let go where it went down, opens the comment-list tooltip.
    /// </summary>
    private void ListView_MouseUp(object sender, MouseEventArgs e)
    {
        if(e.Location.Equals(m_MouseDownPoint))
            MouseClickToolTip(e.Location);
        m_MouseDownPoint = null;
    }

    private static void SetIcon(ListViewItemEx item)
    {
        OutStickiesView.SetIcon(item);
    }
}

public partial class CommentListView
{
    /// <summary>
    /// Rebuilds the columns from the header list in display order, so that each column's index is
    /// its display index: AddComment places the sub-items at the display index, and Search reads
    /// them by column index.
    /// </summary>
    public void ChangeHeader()
    {
        m_hCommentListView.Columns.Clear();
        foreach(OutStickiesHeader header in m_hParent.m_hCommentOption.GetHeaderList()
            .Cast<GenericPair<string, OutStickiesHeader>>().Select(pair => pair.second).OrderBy(header => header.m_DisplayIndex))
            m_hCommentListView.Columns.Add(header.m_hName, header.m_hDisplayName);
    }
}
}
