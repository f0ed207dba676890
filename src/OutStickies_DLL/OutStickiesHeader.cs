namespace OutStickies_DLL
{
	/// <summary>
	/// A column of the comment list: the comment item it shows, its title and its place.
	/// </summary>
	public class OutStickiesHeader
	{
		public string m_hName;
		public string m_hDisplayName;
		public int m_DisplayIndex;

		public OutStickiesHeader(string hName, string hDisplayName, int hDisplayIndex)
		{
			m_hName = hName;
			m_hDisplayName = hDisplayName;
			m_DisplayIndex = hDisplayIndex;
		}
	}
}
