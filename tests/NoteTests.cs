/*
 * Tests how sticky notes on a file are drawn, hit and shown. Fixture tests write comments for
 * files and then drive the file list with the mouse, waiting on the tooltip and comment list forms
 * that the browser owns. The other tests call ListViewItemEx and CommentGraphic directly on notes
 * built in memory. This pins down the note rectangles, the hit testing for each comment view, and
 * the point where a tooltip is placed. Tooltips grow with an animation, so each one is shown,
 * waited on and settled before the next step.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using OutStickies_DLL;
using Xunit;

namespace OutStickies.Tests
{
    public class NoteTests
    {
        /// <summary>
        /// Lets a tooltip's growing animation run to its end.
        /// </summary>
        private static void Settle()
        {
            // A fixed 400 ms from now; Browser.WaitFor polls until the clock passes it.
            System.DateTime end = System.DateTime.Now.AddMilliseconds(400);
            Browser.WaitFor(() => System.DateTime.Now > end);
        }

        [Fact]
        public void NotesShowTheirTooltipsAndSelectionMarksTheirComments()
        {
            using (Browser browser = new Browser("a.txt", "b.txt"))
            {
                // a.txt gets five notes and b.txt one, so a.txt has more notes than the views draw
                // one by one.
                Browser.WriteComments(browser.Root, ("a.txt", "one", "x"), ("a.txt", "two", "x"), ("a.txt", "three", "x"),
                    ("a.txt", "four", "x"), ("a.txt", "five", "x"), ("b.txt", "lone", "x"));
                browser.Open(browser.RootNode);
                CommentOption option = browser.Filer.m_hCommentOption;
                // The comment list is owned by the browser and the single-note tooltip by the
                // list; Single fails if either form exists twice.
                CommentListToolTip list = browser.OwnedForms.OfType<CommentListToolTip>().Single();
                CommentToolTip tip = list.OwnedForms.OfType<CommentToolTip>().Single();
                ListViewItemEx a = browser.Item("a.txt");
                // Two pixels in from the corner of a.txt's comment area is inside its first note.
                Point first = Point.Truncate(a.GetCommentRect().Location + new Size(2, 2));
                Assert.Equal(LISTVIEW_OPTION.COMMENTICON, browser.Files.m_ListViewOption);
                Assert.True(browser.Files.OwnerDraw);

                browser.Files.Hover(first.X, first.Y);
                Browser.WaitFor(() => tip.Visible);
                Settle();
                Assert.Equal(0, tip.GetCommentIndex());
                // Forty pixels lower is outside the notes, so moving there hides the tooltip.
                browser.Files.Hover(first.X, first.Y + 40);
                Assert.False(tip.Visible);

                // In the number view a click opens the comment list, and a second click on the
                // same spot closes it.
                option.SetCommentView(COMMENTVIEW_OPTION.NUMBER);
                browser.Files.Press(MouseButtons.Left, first.X, first.Y);
                Browser.WaitFor(() => list.Visible);
                Settle();
                browser.Files.Press(MouseButtons.Left, first.X, first.Y);
                Assert.False(list.Visible);

                // The "..." sits right under the first note.
                option.SetCommentView(COMMENTVIEW_OPTION.OMIT);
                browser.Files.Press(MouseButtons.Left, first.X, first.Y + 16);
                Browser.WaitFor(() => list.Visible);
                Settle();

                a.Selected = true;
                // While the file is selected, all five of its notes turn light green; deselecting
                // returns them to the comment list's back colour.
                Assert.All(Enumerable.Range(0, 5), i => Assert.Equal(Color.LightGreen, a.GetComment(i).BackColor));
                a.Selected = false;
                Assert.All(Enumerable.Range(0, 5), i => Assert.Equal(browser.Comments.BackColor, a.GetComment(i).BackColor));

                // Choosing the comment-icon view again must not leave its handlers on in another view.
                browser.Filer.m_hListView.ChangeListViewOption(LISTVIEW_OPTION.COMMENTICON);
                browser.Filer.m_hListView.ChangeListViewOption(LISTVIEW_OPTION.LARGEICON);
                browser.Files.Hover(first.X, first.Y);
                // With the large-icon view active, hovering over the old note spot selects no
                // note, so the index stays -1.
                Assert.Equal(-1, tip.GetCommentIndex());
                browser.Filer.m_hListView.ChangeListViewOption(LISTVIEW_OPTION.DETAILS);
                Assert.Equal(View.Details, browser.Files.View);
                // The details view turns owner drawing off, which the comment-icon view had on.
                Assert.False(browser.Files.OwnerDraw);
            }
        }

        [Fact]
        public void TheCommentListScrollsByRowsOfTwoAndPutsANotesTooltipOnItsCell()
        {
            using (Browser browser = new Browser("a.txt"))
            {
                // Ten notes make five rows of two in the comment list.
                Browser.WriteComments(browser.Root, Enumerable.Range(0, 10).Select(i => ("a.txt", "c" + i, "x")).ToArray());
                browser.Open(browser.RootNode);
                browser.Filer.m_hCommentOption.SetCommentView(COMMENTVIEW_OPTION.NUMBER);
                CommentListToolTip list = browser.OwnedForms.OfType<CommentListToolTip>().Single();
                CommentToolTip tip = list.OwnedForms.OfType<CommentToolTip>().Single();
                VScrollBar bar = list.Controls.OfType<VScrollBar>().Single();
                Point first = Point.Truncate(browser.Item("a.txt").GetCommentRect().Location + new Size(2, 2));
                // Hidden while it still grows: the rest of the animation must not draw it.
                browser.Files.Press(MouseButtons.Left, first.X, first.Y);
                Browser.WaitFor(() => list.Visible);
                browser.Files.Press(MouseButtons.Left, first.X, first.Y);
                Settle();

                browser.Files.Press(MouseButtons.Left, first.X, first.Y);
                Browser.WaitFor(() => list.Visible);
                Settle();
                // Five rows, four shown: one row to scroll.
                Assert.Equal(1, bar.Maximum);
                // Scrolling one row makes the second row the top one, so the first cell there
                // holds note index 2.
                bar.Value = 1;
                // OnMouseMove is protected on Control, so reflection calls it to move the mouse
                // inside the list at (30, 30).
                typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(list, new object[] { new MouseEventArgs(MouseButtons.None, 0, 30, 30, 0) });
                Assert.Equal(2, tip.GetCommentIndex());
                // The tooltip is placed on the hit cell, at list point (20, 16) turned into screen
                // coordinates.
                Assert.Equal(list.PointToScreen(new Point(20, 16)), tip.Location);
                Browser.WaitFor(() => tip.Visible);
                Settle();
            }
        }

        /// <summary>
        /// A file item with the given number of notes, named c0, c1 and so on, for the tests that
        /// need no browser.
        /// </summary>
        private static ListViewItemEx File(int comments)
        {
            ListViewItemEx file = new ListViewItemEx();
            for (int i = 0; i < comments; i++)
                file.AddComment(new ListViewItemEx { Text = "c" + i });
            return file;
        }

        /// <summary>
        /// Init on a random temp path that has no file gives default settings, and then only the
        /// comment view is set.
        /// </summary>
        private static CommentOption Option(COMMENTVIEW_OPTION view)
        {
            CommentOption option = new CommentOption();
            option.Init(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            option.SetCommentView(view);
            return option;
        }

        /// <summary>
        /// The note under the point, and where the tooltip for it goes, in a comment area at (100, 200).
        /// </summary>
        private static (string, Point) Hit(ListViewItemEx file, COMMENTVIEW_OPTION view, int x, int y)
        {
            // An 80 by 48 comment area at (100, 200); a hit outside every note gives a null text
            // and Point.Empty.
            RectangleF area = new RectangleF(100, 200, 80, 48);
            CommentOption option = Option(view);
            ListViewItemEx comment = CommentGraphic.GetComment(new Point(x, y), file, option, area);
            return (comment == null ? null : comment.Text, CommentGraphic.GetCommentPoint(new Point(x, y), file, option, area));
        }

        [Fact]
        public void NotesAreStaggeredDownAndAcrossTheCommentArea()
        {
            // A note is 64 by 16 with the first at the origin; with four notes the third is offset
            // (8, 20), and with two the second drops to (8, 32); an index out of range gives an
            // empty rectangle.
            Assert.Equal(new RectangleF(0, 0, 64, 16), File(4).GetCommentRect(0));
            Assert.Equal(new RectangleF(8, 20, 64, 16), File(4).GetCommentRect(2));
            Assert.Equal(new RectangleF(8, 32, 64, 16), File(2).GetCommentRect(1));
            Assert.Equal(default(RectangleF), File(4).GetCommentRect(4));
            Assert.Equal(default(RectangleF), File(4).GetCommentRect(-1));
        }

        [Fact]
        public void InTheListViewTheLowestNoteUnderThePointIsHit()
        {
            ListViewItemEx file = File(4);
            Assert.Equal(("c0", new Point(100, 200)), Hit(file, COMMENTVIEW_OPTION.LIST, 110, 210));
            // With four notes c3 sits at (112, 230) and spans x from 112 to 176, so x 175 hits it
            // and x 176 does not.
            Assert.Equal(("c3", new Point(112, 230)), Hit(file, COMMENTVIEW_OPTION.LIST, 175, 245));
            Assert.Equal(((string)null, Point.Empty), Hit(file, COMMENTVIEW_OPTION.LIST, 176, 245));
            // The number view hits no single note, even on the first one.
            Assert.Equal(((string)null, Point.Empty), Hit(file, COMMENTVIEW_OPTION.NUMBER, 110, 210));
        }

        [Fact]
        public void InTheOmitViewOnlyTheFirstNoteAndTheLastAtTheBottomRightAreHit()
        {
            ListViewItemEx file = File(5);
            Assert.Equal(("c0", new Point(100, 200)), Hit(file, COMMENTVIEW_OPTION.OMIT, 101, 201));
            // With five notes the last is placed at (116, 232), so it ends at (180, 248), the
            // area's bottom-right corner.
            Assert.Equal(("c4", new Point(116, 232)), Hit(file, COMMENTVIEW_OPTION.OMIT, 179, 247));
            // A point in the middle of the stack hits nothing in this view.
            Assert.Equal(((string)null, Point.Empty), Hit(file, COMMENTVIEW_OPTION.OMIT, 107, 217));
            // With three notes the last sits at (110, 232) rather than in the corner.
            Assert.Equal(("c2", new Point(110, 232)), Hit(File(3), COMMENTVIEW_OPTION.OMIT, 117, 233));
        }
    }
}
