// The application's part: a window with the folder tree, the file list, the folder's name and the
// comment list, joined by the filer and opened on the folder given on the command line.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using OutStickies_DLL;

namespace Example
{
    public class ExampleForm : FilerForm
    {
        public ExampleForm(string folder)
        {
            Text = folder;
            Size = new Size(1000, 700);
            TextBox folderName = new TextBox { Dock = DockStyle.Top, ReadOnly = true };
            System.Windows.Forms.TreeView tree = new System.Windows.Forms.TreeView { Dock = DockStyle.Left, Width = 200 };
            // The library draws each name below a 53-pixel icon band and sizes the cells through
            // native messages, which Mono's list view ignores; a large-image list as tall as that
            // band makes its cells tall enough. On Windows the library's own image list replaces it.
            ListViewEx files = new ListViewEx
            {
                Dock = DockStyle.Fill, LargeImageList = new ImageList { ImageSize = new Size(53, 53) }
            };
            System.Windows.Forms.ListView comments = new System.Windows.Forms.ListView
            {
                Dock = DockStyle.Bottom, Height = 160, View = View.Details, FullRowSelect = true
            };
            Controls.Add(files);
            Controls.Add(comments);
            Controls.Add(tree);
            Controls.Add(folderName);

            m_hFiler.Init(tree, files, folderName, comments, this, "settings.xml", folder);
            m_hFiler.m_hError.ErrorEvent += (sender, error) => Console.Error.WriteLine(error);
            tree.SelectedNode = tree.Nodes[0];
        }

        [STAThread]
        private static void Main(string[] args)
        {
            Application.Run(new ExampleForm(Path.GetFullPath(args[0])));
        }
    }
}
