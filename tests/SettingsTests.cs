/*
 * Checks that comment settings survive a save and a fresh load, what a new CommentOption holds
 * when its file does not exist, and that the comment list's columns follow the saved headers. The
 * fixture's option saves beside the test root, and a second CommentOption reads that file back.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OutStickies_DLL;
using Xunit;

namespace OutStickies.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedSettingsAreLoadedBack()
        {
            using (Browser browser = new Browser())
            {
                // The fixture's option saves to this path, next to the root folder.
                string settings = browser.Root + ".settings.xml";
                // A new browser starts with these three comment columns.
                Assert.Equal(new[] { "Comment", "Author", "FileName" }, browser.Comments.Columns.Cast<ColumnHeader>().Select(c => c.Text));

                CommentOption option = browser.Filer.m_hCommentOption;
                option.SetExeName("txt", "/usr/bin/editor", true, false);
                option.SetDefaultCommentColor(Color.Red.ToArgb());
                option.SetCommentView(COMMENTVIEW_OPTION.NUMBER);
                // Adding a header at index 3 takes the header list from three entries to four.
                option.SetHeader("Date", "Written", 3);
                Assert.True(option.Save());

                CommentOption loaded = new CommentOption();
                loaded.Init(settings);
                Assert.Equal("/usr/bin/editor", loaded.GetExeName("txt"));
                Assert.Null(loaded.GetExeName("md"));
                Assert.Equal(Color.Red.ToArgb(), ((Color)loaded.GetDefaultCommentColor()).ToArgb());
                Assert.Equal(COMMENTVIEW_OPTION.NUMBER, loaded.GetCommentView());
                Assert.Equal(4, loaded.GetHeaderListNum());
                Assert.Equal(1, loaded.GetExeListNum());
                // A freshly loaded option reports no pending changes.
                Assert.False(loaded.ChangeHeader() || loaded.ChangePG() || loaded.ChangeColor() || loaded.ChangeCommentView());
            }
        }

        [Fact]
        public void AMissingSettingsFileGivesEmptyListsYellowNotesAndTheListView()
        {
            CommentOption option = new CommentOption();
            // A random name in the temp folder does not exist, so every value comes from the
            // defaults.
            option.Init(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            Assert.Equal(0, option.GetHeaderListNum());
            Assert.Equal(0, option.GetExeListNum());
            Assert.Equal(Color.Yellow.ToArgb(), ((Color)option.GetDefaultCommentColor()).ToArgb());
            Assert.NotNull(option.GetDefaultCommentBrush());
            Assert.Equal(COMMENTVIEW_OPTION.LIST, option.GetCommentView());

            // Deleting entries that are not there still returns true.
            Assert.True(option.DeleteHeader("missing"));
            Assert.True(option.DeleteExeName("missing"));
            // Both change flags are raised after these calls.
            Assert.True(option.ChangeHeader() && option.ChangePG());
        }

        [Fact]
        public void SavingAChangedHeaderRebuildsTheCommentListsColumns()
        {
            using (Browser browser = new Browser())
            {
                CommentOption option = browser.Filer.m_hCommentOption;
                option.SetHeader("Author", "Who", 0);
                option.SetHeader("Comment", "Note", 1);
                option.DeleteHeader("FileName");
                // Changing headers alone leaves the columns as they were.
                Assert.Equal(new[] { "Comment", "Author", "FileName" }, browser.Comments.Columns.Cast<ColumnHeader>().Select(c => c.Text));

                option.Save();
                // After Save the columns are rebuilt: the name is the header key, the text is its
                // new label, the order follows the indexes given, and FileName is gone.
                Assert.Equal(new[] { "Author", "Comment" }, browser.Comments.Columns.Cast<ColumnHeader>().Select(c => c.Name));
                Assert.Equal(new[] { "Who", "Note" }, browser.Comments.Columns.Cast<ColumnHeader>().Select(c => c.Text));
            }
        }
    }
}
