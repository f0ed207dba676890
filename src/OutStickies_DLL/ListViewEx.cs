namespace OutStickies_DLL
{
	/// <summary>
	/// The application's file list, which remembers the view mode the filer set on it.
	/// </summary>
	public class ListViewEx : System.Windows.Forms.ListView
	{
		public LISTVIEW_OPTION m_ListViewOption;
	}
}
