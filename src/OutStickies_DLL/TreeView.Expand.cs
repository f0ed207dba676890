using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace OutStickies_DLL
{
public unsafe partial class TreeView
{
	private const uint TVM_SETIMAGELIST = 0x1109;
	private const int TVSIL_NORMAL = 0;

//-------------------------
//　システムイメージリストをセット
//-------------------------
	private void SetSystemImage()
	{
		Win32.SendMessageW(m_hTreeView.Handle, TVM_SETIMAGELIST, (IntPtr)TVSIL_NORMAL, Win32.GetSystemImageList(Win32.SHGFI_SMALLICON));
	}

//-------------------------
//　展開イベント
//-------------------------
	private void BeforeExpand(Object sender, TreeViewCancelEventArgs e)
	{
		SetNode_MT((TreeNodeEx)e.Node, null);
	}

	/// <summary>
	/// The worker SetNode_MT starts: each subfolder becomes a child node on the UI thread, and the
	/// node is opened once they are all there. An error goes to the filer's error sink.
	/// </summary>
	private void SetNode_MTfunc(Object data)
	{
		TreeNodeEx ex = (TreeNodeEx)data;
		try
		{
			foreach( string hPath in Directory.GetDirectories( ex.GetFilePath() ) )
			{
				TreeNodeEx node = new TreeNodeEx( Path.GetFileName( hPath ), Win32.ILCreateFromPathW( hPath ) );
				ex.TreeView.Invoke( new SetTreeNodeDelegate( SetTreeNode ), new object[] { ex, node } );
			}
			ex.TreeView.Invoke( new OpenTreeNodeDelegate( OpenTreeNode_MT ), new object[] { ex } );
		}
		catch( Exception e ) when( !(e is ThreadAbortException) )
		{
			m_hParent.m_hError.Add( e.Message );
		}
	}

	private static void SetIcon(TreeNodeEx node)
	{
		node.ImageIndex = Win32.GetIconIndex( node.GetFilePath() );
		node.SelectedImageIndex = node.ImageIndex;
	}

	/// <summary>
	/// A folder that has subfolders gets a dummy child, so that it can be expanded.
	/// </summary>
	private static void SarchHasFolder(TreeNodeEx node)
	{
		if( Directory.EnumerateDirectories( node.GetFilePath() ).Any() )
			node.Nodes.Add( new TreeNodeEx( "ダミー" ) );
	}
}
}
