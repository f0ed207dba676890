/*
 * Checks what loading a folder puts into the view: entries with folder flags and comment counts,
 * comment rows with their columns, and the errors list. The theory runs the same checks after the
 * synchronous load and after StartThread, which fills the lists on a worker, so both paths must
 * agree. The remaining facts cover a folder without a comment file, a folder that cannot be read,
 * grouping of files by extension in SetFile, and reading the comment file directly through
 * OutStickiesXML.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using cliext;
using OutStickies_DLL;
using OutStickiesXML_DLL;
using Xunit;

namespace OutStickies.Tests
{
    public class FolderTests
    {
        /// <summary>
        /// Both loads, the view's (OutStickiesFiler.ChangeFolder) and ListView.StartThread, show the
        /// same folder the same way and leave its comments where Search finds them.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OpeningAFolderListsItsEntriesAndTheirComments(bool startThread)
        {
            using (Browser browser = new Browser("a.txt", "b.txt", "c.md", "sub/"))
            {
                Browser.WriteComments(browser.Root, ("a.txt", "one", "ann"), ("a.txt", "two", "bob"),
                    ("a.txt", "three", "ann"), ("a.txt", "four", "cid"), ("b.txt", "five", "dan"));
                if (startThread)
                {
                    browser.Filer.m_hListView.StartThread(browser.RootNode);
                    // The threaded load finishes later, so the test waits until all five comments
                    // are shown.
                    Browser.WaitFor(() => browser.Comments.Items.Count == 5);
                }
                else
                {
                    browser.Open(browser.RootNode);
                    // The folder name control is checked only on the synchronous path.
                    Assert.Equal(browser.Root, browser.FolderName.Text);
                }

                // The comment file is not among the entries, and "sub" appears without its
                // trailing slash.
                Assert.Equal(new[] { "a.txt", "b.txt", "c.md", "sub" }, browser.Names());
                // The folder flag set in CreateItems (SFGAO_FOLDER); plain files keep 0.
                Assert.Equal(0x20000000u, browser.Item("sub").m_Attributes);
                Assert.Equal(0u, browser.Item("c.md").m_Attributes);
                Assert.Equal(new[] { 4, 1, 0 }, new[] { "a.txt", "b.txt", "c.md" }.Select(name => browser.Item(name).CommentCount()));
                Assert.Equal(Path.Combine(browser.Root, "sub"), browser.Item("sub").GetFilePath());

                // Index 3 is the fourth comment written for a.txt; its path is the file's, not one
                // of its own.
                ListViewItemEx four = browser.Item("a.txt").GetComment(3);
                Assert.Equal("four", four.Text);
                Assert.Equal(Path.Combine(browser.Root, "a.txt"), four.GetFilePath());
                Assert.Equal(new[] { "Comment", "Author", "FileName" }, browser.Comments.Columns.Cast<ColumnHeader>().Select(c => c.Name));
                // Each comment row carries the comment text, the author and the file's name in its
                // first three columns.
                Assert.Contains(browser.Comments.Items.Cast<ListViewItem>(),
                    row => row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).Take(3).SequenceEqual(new[] { "five", "dan", "b.txt" }));

                // An empty text with ALL brings back all five rows.
                browser.Filer.m_hCommentListView.Search("", 0, SEARCH_OPTION.ALL);
                Assert.Equal(5, browser.Comments.Items.Count);
                Assert.Empty(browser.Errors);
            }
        }

        [Fact]
        public void AFolderWithoutACommentFileOpensWithNoComments()
        {
            using (Browser browser = new Browser("a.txt"))
            {
                browser.Open(browser.RootNode);
                Assert.Equal(new[] { "a.txt" }, browser.Names());
                Assert.Equal(0, browser.Item("a.txt").CommentCount());
                Assert.Empty(browser.Comments.Items);
                Assert.Empty(browser.Errors);
            }
        }

        [Fact]
        public void AFolderThatCannotBeReadReportsAnError()
        {
            using (Browser browser = new Browser())
            {
                // The folder is deleted just for the load and put back afterwards; the load alone
                // yields no items and one error.
                Directory.Delete(browser.Root);
                browser.Open(browser.RootNode);
                Directory.CreateDirectory(browser.Root);
                Assert.Empty(browser.Files.Items);
                Assert.Single(browser.Errors);
            }
        }

        [Fact]
        public void FilesAreGroupedByTheTextAfterTheirLastDot()
        {
            FileListMap map = new FileListMap();
            // Grouping uses the text after the last dot: a.tar.gz joins b.gz under gz, while noext
            // and .hidden go into no group.
            foreach (string name in new[] { "a.tar.gz", "b.gz", "noext", ".hidden", "c.txt" })
                OutStickies_DLL.ListView.SetFile(map, new ListViewItemEx { Text = name });

            Assert.Equal(new[] { "gz", "txt" }, ((System.Collections.Generic.IDictionary<string, FILE_LIST>)map).Keys);
            FILE_LIST gz = ((System.Collections.Generic.IDictionary<string, FILE_LIST>)map)["gz"];
            Assert.Equal("gz", gz.m_hExtName);
            // Within a group the items keep the order they were added in.
            Assert.Equal(new[] { "a.tar.gz", "b.gz" }, new[] { gz.m_hItemList.at(0).Text, gz.m_hItemList.at(1).Text });
        }

        [Fact]
        public void TheCommentFileIsReadBackFileByFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                OutStickiesXML missing = new OutStickiesXML();
                // Load reports false for a comment file that does not exist.
                Assert.False(missing.Load(Path.Combine(folder, OutStickiesXML.SAVE_FILE_NAME)));

                Browser.WriteComments(folder, ("a.txt", "first", "ann"), ("a.txt", "second", "bob"));
                OutStickiesXML xml = new OutStickiesXML();
                Assert.True(xml.Load(Path.Combine(folder, OutStickiesXML.SAVE_FILE_NAME)));
                // A file with no comments written gives null, not an empty entry.
                Assert.Null(xml.GetFile("b.txt"));
                OutStickiesComment second = xml.GetFile("a.txt").GetComments()[1];
                // Items that were not written, such as Date, read back as null.
                Assert.Equal(new[] { "second", "bob", null }, new[] { second.GetItem("Comment"), second.GetItem("Author"), second.GetItem("Date") });
                // Positions count from 1, so the second comment is at 2.
                Assert.Equal(2, second.GetCommentPosition());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
