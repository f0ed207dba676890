using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using OutStickies_DLL;

namespace OutStickies.Tests
{
    /// <summary>
    /// The application's part, as the example does it: a FilerForm with a tree, a file list, a
    /// folder-name box and a comment list, joined by the filer's Init over a folder of its own.
    /// </summary>
    internal sealed class Browser : FilerForm
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "browser-" + Guid.NewGuid().ToString("N"));
        public readonly System.Windows.Forms.TreeView Tree = new System.Windows.Forms.TreeView();
        public readonly TestListView Files = new TestListView();
        public readonly TextBox FolderName = new TextBox();
        public readonly TestCommentList Comments = new TestCommentList { View = View.Details };
        public readonly List<string> Errors = new List<string>();
        private int m_Loads;

        /// <summary>
        /// Makes the entries under Root first: a name ending in "/" is a folder, any other a file.
        /// </summary>
        public Browser(params string[] entries)
        {
            Directory.CreateDirectory(Root);
            foreach (string entry in entries)
                Make(entry);
            Width = 800;
            Height = 600;
            Controls.AddRange(new Control[] { Tree, Files, FolderName, Comments });
            Files.SetBounds(200, 30, 600, 300);
            Comments.SetBounds(200, 330, 600, 200);
            Show();
            Filer.Init(Tree, Files, FolderName, Comments, this, Root + ".settings.xml", Root);
            Filer.m_hError.ErrorEvent += (sender, error) => Errors.Add(error);
            // Raised on the worker once the file list and the comment list hold the folder.
            ActiveView.CommentEvent += (sender, list) => Interlocked.Increment(ref m_Loads);
        }

        public OutStickiesFiler Filer
        {
            get { return m_hFiler; }
        }

        public OutStickiesView ActiveView
        {
            get { return Filer.m_hListView.GetActiveView(); }
        }

        public TreeNodeEx RootNode
        {
            get { return (TreeNodeEx)Tree.Nodes[0]; }
        }

        public string Make(string entry)
        {
            string path = Path.Combine(Root, entry);
            if (entry.EndsWith("/"))
                Directory.CreateDirectory(path);
            else
                File.WriteAllText(path, entry);
            return path.TrimEnd('/');
        }

        /// <summary>
        /// Writes a folder's comment file: per file name, its comments as (Comment, Author) pairs.
        /// </summary>
        public static void WriteComments(string folder, params (string file, string comment, string author)[] comments)
        {
            new XElement("Files", comments.GroupBy(c => c.file).Select(file => new XElement("File",
                new XAttribute("Path", file.Key), new XAttribute("OpenPosition", 0),
                file.Select((c, i) => new XElement("Comment", new XAttribute("Position", i + 1),
                    new XElement("Item", new XAttribute("Name", "Comment"), c.comment),
                    new XElement("Item", new XAttribute("Name", "Author"), c.author),
                    new XElement("Item", new XAttribute("Name", "FileName"), file.Key))))))
                .Save(Path.Combine(folder, "comments.xml"));
        }

        public void Deliver(Message m)
        {
            WndProc(ref m);
        }

        /// <summary>
        /// Runs start, then waits until the view's worker has loaded a folder.
        /// </summary>
        public void LoadFolder(Action start)
        {
            int loads = m_Loads;
            start();
            WaitFor(() => m_Loads > loads);
        }

        public void Open(IIdList folder)
        {
            LoadFolder(() => Filer.ChangeFolder(folder));
        }

        public ListViewItemEx Item(string name)
        {
            return Files.Items.Cast<ListViewItemEx>().Single(item => item.Text == name);
        }

        public string[] Names()
        {
            return Files.Items.Cast<ListViewItem>().Select(item => item.Text).OrderBy(name => name).ToArray();
        }

        /// <summary>
        /// Lets the UI thread run until the condition holds, for ten seconds at most.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(10))
                    throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            Directory.Delete(Root, true);
            File.Delete(Root + ".settings.xml");
        }
    }

    /// <summary>
    /// The file list, with the events that a user's actions raise.
    /// </summary>
    internal sealed class TestListView : ListViewEx
    {
        public void Raise(LabelEditEventArgs e) { OnAfterLabelEdit(e); }
        public void Raise(DragEventArgs e) { OnDragEnter(e); OnDragDrop(e); }
        public void Open(ListViewItem item) { item.Selected = true; OnMouseDoubleClick(new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0)); }
        public void Press(MouseButtons button, int x, int y) { OnMouseDown(new MouseEventArgs(button, 1, x, y, 0)); OnMouseUp(new MouseEventArgs(button, 1, x, y, 0)); }
        public void Hover(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0)); }
    }

    /// <summary>
    /// The comment list, with the double-click that a user's action raises.
    /// </summary>
    internal sealed class TestCommentList : System.Windows.Forms.ListView
    {
        public void Open(ListViewItem row) { row.Selected = true; OnDoubleClick(EventArgs.Empty); }
    }
}
