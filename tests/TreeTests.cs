/*
 * Tests the folder tree: expanding a node, opening a folder by selecting its node, and updating
 * the tree and the list from shell change messages. The tree fills on a worker, so Expand waits
 * for the node to take its final children. Notify builds the two shell ID lists a change message
 * points at, delivers the message to the form, and frees the lists again.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OutStickies_DLL;
using Xunit;

namespace OutStickies.Tests
{
    public class TreeTests
    {
        private static TreeNodeEx Child(TreeNode parent, string name)
        {
            // Single throws unless exactly one child has that text.
            return parent.Nodes.Cast<TreeNodeEx>().Single(node => node.Text == name);
        }

        /// <summary>
        /// Expands the node and waits for the worker to put its subfolders in.
        /// </summary>
        private static void Expand(TreeNode node, int subfolders)
        {
            node.Expand();
            // Children named ダミー mean the worker has not filled the node yet, so the wait ends
            // only when none remain and the count matches.
            Browser.WaitFor(() => node.IsExpanded && node.Nodes.Count == subfolders
                && node.Nodes.Cast<TreeNode>().All(child => child.Text != "ダミー"));
        }

        [Fact]
        public void ExpandingAFolderShowsItsSubfoldersAndSelectingOneOpensIt()
        {
            using (Browser browser = new Browser("sub1/", "sub1/deep/", "sub2/", "sub2/file.txt", "file.txt"))
            {
                Expand(browser.RootNode, 2);
                Assert.Equal(new[] { "sub1", "sub2" }, browser.RootNode.Nodes.Cast<TreeNode>().Select(node => node.Text).OrderBy(text => text));
                TreeNodeEx sub1 = Child(browser.RootNode, "sub1");
                Assert.Equal(Path.Combine(browser.Root, "sub1"), sub1.Name);
                // Before sub1 is expanded it already holds one child, while sub2, which has no
                // subfolder, holds none.
                Assert.Equal(1, sub1.Nodes.Count);
                Assert.Empty(Child(browser.RootNode, "sub2").Nodes);

                Expand(sub1, 1);
                Assert.Equal("deep", sub1.Nodes.Cast<TreeNode>().Single().Text);

                browser.LoadFolder(() => browser.Tree.SelectedNode = Child(browser.RootNode, "sub2"));
                Assert.Equal(new[] { "file.txt" }, browser.Names());
            }
        }

        /// <summary>
        /// Hands the form the shell's message: WParam points at the two ID lists, LParam is the event.
        /// </summary>
        private static unsafe void Notify(Browser browser, int msg, int shellEvent, string path1, string path2)
        {
            // The two pointers live on the stack, and WParam points at them, so the message must
            // be handled before this method returns.
            IntPtr* pIdLists = stackalloc IntPtr[2];
            pIdLists[0] = (IntPtr)Win32.ILCreateFromPathW(path1);
            pIdLists[1] = (IntPtr)Win32.ILCreateFromPathW(path2);
            browser.Deliver(Message.Create(browser.Handle, msg, (IntPtr)pIdLists, (IntPtr)shellEvent));
            // Both ID lists are freed only after Deliver has finished with them.
            Win32.ILFree((_ITEMIDLIST*)pIdLists[0]);
            Win32.ILFree((_ITEMIDLIST*)pIdLists[1]);
        }

        [Fact]
        public void ChangeNotificationsUpdateTheTreeAndTheList()
        {
            // Standard shell change-event codes for deleting a file, removing a folder and
            // renaming a folder.
            const int SHCNE_DELETE = 0x4, SHCNE_RMDIR = 0x10, SHCNE_RENAMEFOLDER = 0x20000;
            using (Browser browser = new Browser("sub1/", "sub1/deep/", "sub2/", "file.txt"))
            {
                Expand(browser.RootNode, 2);
                browser.Open(browser.RootNode);
                string sub1 = Path.Combine(browser.Root, "sub1"), sub2 = Path.Combine(browser.Root, "sub2");
                string file = Path.Combine(browser.Root, "file.txt"), renamed = Path.Combine(browser.Root, "renamed");

                // One above WM_CHANGENOTIFY is not the change message, so the tree and the list
                // stay as they were.
                Notify(browser, OutStickiesFiler.WM_CHANGENOTIFY + 1, SHCNE_RMDIR, sub2, "");
                Assert.Equal(2, browser.RootNode.Nodes.Count);
                Assert.Equal(new[] { "file.txt", "sub1", "sub2" }, browser.Names());

                Notify(browser, OutStickiesFiler.WM_CHANGENOTIFY, SHCNE_RMDIR, sub2, "");
                Assert.Equal("sub1", browser.RootNode.Nodes.Cast<TreeNode>().Single().Text);
                Assert.Equal(new[] { "file.txt", "sub1" }, browser.Names());

                // A deleted file leaves the list but not the tree, since the tree shows folders
                // only.
                Notify(browser, OutStickiesFiler.WM_CHANGENOTIFY, SHCNE_DELETE, file, "");
                Assert.Equal(new[] { "sub1" }, browser.Names());

                // A rename updates the node's text, its file path and its Name, which holds the
                // full path.
                Notify(browser, OutStickiesFiler.WM_CHANGENOTIFY, SHCNE_RENAMEFOLDER, sub1, renamed);
                TreeNodeEx node = (TreeNodeEx)browser.RootNode.Nodes[0];
                Assert.Equal("renamed", node.Text);
                Assert.Equal(renamed, node.GetFilePath());
                Assert.Equal(renamed, node.Name);
            }
        }
    }
}
