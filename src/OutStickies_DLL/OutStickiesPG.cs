namespace OutStickies_DLL
{
	/// <summary>
	/// The program that runs the comments of files with one extension.
	/// </summary>
	public class OutStickiesPG
	{
		public string m_hExtName;
		public string m_hExeName;
		public bool m_isFolder;
		public bool m_isSubFolder;

		public OutStickiesPG(string hExtName, string hExeName, bool isFolder, bool isSubFolder)
		{
			m_hExtName = hExtName;
			m_hExeName = hExeName;
			m_isFolder = isFolder;
			m_isSubFolder = isSubFolder;
		}
	}
}
