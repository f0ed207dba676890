/*
 * Checks the file list's navigation against real folders that a Browser fixture builds. The back
 * and forward history, double-clicking a folder, renaming a file by editing its label, and
 * dropping a file from outside are each tested. The tests drive the view through its public calls,
 * the mouse, and raised events. Every folder load is wrapped in browser.LoadFolder, and the tests
 * then read the names listed and the folder shown.
 */
using System.IO;
using System.Windows.Forms;
using OutStickies_DLL;
using Xunit;

namespace OutStickies.Tests
{
    public class NavigationTests
    {
        /// <summary>
        /// Builds a tree node for a folder from its shell ID list, with the last part of the path
        /// as its text; unsafe because ILCreateFromPathW returns a pointer.
        /// </summary>
        private static unsafe IIdList Folder(string path)
        {
            return new TreeNodeEx(Path.GetFileName(path), Win32.ILCreateFromPathW(path));
        }

        [Fact]
        public void HistoryGoesBackAndForwardAndDropsTheForwardEntriesOnANewFolder()
        {
            using (Browser browser = new Browser("A/", "A/a1", "B/", "B/b1", "C/", "C/c1", "D/", "D/d1"))
            {
                // The view, option and error are taken once and reused, so every back, forward and
                // reload call below acts on the same history.
                OutStickiesView view = browser.ActiveView;
                CommentOption option = browser.Filer.m_hCommentOption;
                Error error = browser.Filer.m_hError;
                // Opening A, B and C in turn leaves C current with two entries behind it and
                // nothing ahead.
                foreach (string name in new[] { "A", "B", "C" })
                    browser.Open(Folder(Path.Combine(browser.Root, name)));
                Assert.True(view.CanBack());
                Assert.False(view.CanForward());

                // The mouse's first side button goes back.
                browser.LoadFolder(() => browser.Files.Press(MouseButtons.XButton1, 1, 1));
                Assert.Equal(new[] { "b1" }, browser.Names());
                Assert.Equal(Path.Combine(browser.Root, "B"), browser.FolderName.Text);
                browser.LoadFolder(() => view.BackFolder_MT(option, error));
                Assert.Equal(new[] { "a1" }, browser.Names());
                Assert.False(view.CanBack());
                // At the oldest entry a further back step returns false instead of moving.
                Assert.False(view.BackFolder_MT(option, error));
                browser.LoadFolder(() => view.ForwardFolder_MT(option, error));
                Assert.Equal(new[] { "b1" }, browser.Names());
                // Forward from A lands on B, and C is still ahead, so forward stays possible.
                Assert.True(view.CanForward());

                // Opening a new folder from B drops C from the forward entries, so history now
                // reads A, B, D.
                browser.Open(Folder(Path.Combine(browser.Root, "D")));
                Assert.False(view.CanForward());
                browser.Make("D/added");
                // The reload re-reads D from disk, so the file made after D was opened appears,
                // sorted before d1.
                browser.LoadFolder(() => view.ReloadFolder_MT(option, error));
                Assert.Equal(new[] { "added", "d1" }, browser.Names());
                // Two back steps from D pass through B and then A, proving C was removed and never
                // revisited.
                browser.LoadFolder(() => view.BackFolder_MT(option, error));
                Assert.Equal(new[] { "b1" }, browser.Names());
                browser.LoadFolder(() => view.BackFolder_MT(option, error));
                Assert.Equal(new[] { "a1" }, browser.Names());
            }
        }

        [Fact]
        public void DoubleClickingAFolderOpensItAndAddsItToHistory()
        {
            using (Browser browser = new Browser("sub/", "sub/inner.txt"))
            {
                browser.Open(browser.RootNode);
                // The double-click goes through the list itself, which must both load sub and
                // record the root as a back entry.
                browser.LoadFolder(() => browser.Files.Open(browser.Item("sub")));
                Assert.Equal(new[] { "inner.txt" }, browser.Names());
                Assert.True(browser.ActiveView.CanBack());
            }
        }

        [Fact]
        public void EditingALabelRenamesTheFile()
        {
            using (Browser browser = new Browser("old.txt"))
            {
                browser.Open(browser.RootNode);
                // The label edit event carries the item's index and the new name, and handling it
                // renames the file on disk.
                browser.Files.Raise(new LabelEditEventArgs(browser.Item("old.txt").Index, "new.txt"));
                Assert.False(File.Exists(Path.Combine(browser.Root, "old.txt")));
                // The renamed file still holds its old text, so the content moved with the name.
                Assert.Equal("old.txt", File.ReadAllText(Path.Combine(browser.Root, "new.txt")));
            }
        }

        [Fact]
        public void DroppingAFileMovesItIn()
        {
            using (Browser browser = new Browser())
            {
                // The source sits in a sibling folder outside the root, so the drop comes from
                // elsewhere.
                string source = Path.Combine(Directory.CreateDirectory(browser.Root + "-from").FullName, "dropped.txt");
                File.WriteAllText(source, "dropped");
                browser.Open(browser.RootNode);
                DataObject data = new DataObject(DataFormats.FileDrop, new[] { source });
                // With key state 0 and every effect allowed, the handler picks the effect itself.
                DragEventArgs drag = new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
                browser.Files.Raise(drag);
                Assert.Equal(DragDropEffects.Copy | DragDropEffects.Move, drag.Effect);
                Assert.False(File.Exists(source));
                Assert.Equal("dropped", File.ReadAllText(Path.Combine(browser.Root, "dropped.txt")));
                // Non-recursive delete; it succeeds because the move left the folder empty.
                Directory.Delete(browser.Root + "-from");
            }
        }
    }
}
