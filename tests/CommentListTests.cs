/*
 * Exercises the comment list on a folder of two files with four comments: filtering by text on a
 * column with each SEARCH_OPTION, launching the program set for a file's extension, and the error
 * reported when none is set. Open writes the comments with their authors through
 * Browser.WriteComments and loads the folder before each test.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OutStickies_DLL;
using Xunit;

namespace OutStickies.Tests
{
    public class CommentListTests
    {
        private static Browser Open()
        {
            Browser browser = new Browser("a.txt", "b.md");
            Browser.WriteComments(browser.Root, ("a.txt", "apple pie", "ann smith"), ("a.txt", "apple tart", "bob"),
                ("b.md", "green apple", "ann"), ("b.md", "banana", "joe ann"));
            browser.Open(browser.RootNode);
            return browser;
        }

        /// <summary>
        /// Runs Search on the comment list view and returns the remaining rows' texts sorted, so
        /// the asserts don't depend on row order.
        /// </summary>
        private static string[] Search(Browser browser, string text, int column, SEARCH_OPTION option)
        {
            browser.Filer.m_hCommentListView.Search(text, column, option);
            return browser.Comments.Items.Cast<ListViewItem>().Select(row => row.Text).OrderBy(t => t).ToArray();
        }

        [Fact]
        public void SearchFiltersTheFoldersCommentsOnAColumn()
        {
            using (Browser browser = Open())
            {
                // Column 0 is the comment text; ALL keeps every comment whatever the text.
                Assert.Equal(new[] { "apple pie" }, Search(browser, "apple pie", 0, SEARCH_OPTION.PERFECT_MATCHING));
                Assert.Equal(new[] { "apple pie", "apple tart" }, Search(browser, "apple", 0, SEARCH_OPTION.BEGINS_WITH_MATCHING));
                Assert.Equal(new[] { "green apple" }, Search(browser, "apple", 0, SEARCH_OPTION.ENDS_WITH_MATCHING));
                Assert.Equal(new[] { "apple pie", "apple tart", "green apple" }, Search(browser, "apple", 0, SEARCH_OPTION.PARTIAL_MATCHING));
                Assert.Equal(new[] { "apple pie", "apple tart", "banana", "green apple" }, Search(browser, "apple", 0, SEARCH_OPTION.ALL));

                // Column 1 is the author: exact "ann" matches only green apple, "ann smith" and
                // "ann" begin with it, "ann" and "joe ann" end with it, and only bob lacks it.
                Assert.Equal(new[] { "green apple" }, Search(browser, "ann", 1, SEARCH_OPTION.PERFECT_MATCHING));
                Assert.Equal(new[] { "apple pie", "green apple" }, Search(browser, "ann", 1, SEARCH_OPTION.BEGINS_WITH_MATCHING));
                Assert.Equal(new[] { "banana", "green apple" }, Search(browser, "ann", 1, SEARCH_OPTION.ENDS_WITH_MATCHING));
                Assert.Equal(new[] { "apple pie", "banana", "green apple" }, Search(browser, "ann", 1, SEARCH_OPTION.PARTIAL_MATCHING));
            }
        }

        [Fact]
        public void RunningACommentHandsItsProgramTheFileAndPosition()
        {
            using (Browser browser = Open())
            {
                string output = browser.Root + ".out", program = browser.Root + ".sh";
                // The script exits unless its first argument is exec, then copies its input lines
                // to the output file until the END marker.
                File.WriteAllText(program, "#!/bin/sh\n[ \"$1\" = exec ] || exit 1\nwhile read -r line; do echo \"$line\" >> '" + output
                    + "'; [ \"$line\" = '<!--END-->' ] && break; done\n");
                // Needs a system with chmod and /bin/sh.
                System.Diagnostics.Process.Start("chmod", "+x " + program).WaitForExit();
                // Registers the script for .txt with neither the folder nor the subfolder option.
                browser.Filer.m_hCommentOption.SetExeName("txt", program, false, false);

                // Comment 1 of a.txt is "apple tart", its second comment, so the program is sent
                // OpenPosition 2, as positions count from 1.
                browser.Comments.Open(browser.Item("a.txt").GetComment(1));
                // The program runs on its own, so the test polls for the marker instead of waiting
                // on the process.
                Browser.WaitFor(() => File.Exists(output) && File.ReadAllText(output).Contains("<!--END-->"));
                Assert.Equal(new[] { "<Files><File Path=\"" + Path.Combine(browser.Root, "a.txt") + "\" OpenPosition=\"2\" /></Files>", "<!--END-->" },
                    File.ReadAllLines(output));
                Assert.Empty(browser.Errors);
                File.Delete(output);
                File.Delete(program);
            }
        }

        [Fact]
        public void ACommentWithNoProgramRaisesTheErrorEvent()
        {
            using (Browser browser = Open())
            {
                // b.md has no program set, so launching one of its comments produces a single
                // error message and no process.
                browser.Filer.m_hCommentListView.RunComment(browser.Item("b.md").GetComment(0));
                Assert.Equal(new[] { "の起動に失敗しました" }, browser.Errors);
            }
        }
    }
}
