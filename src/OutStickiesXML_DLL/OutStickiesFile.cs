using System.Collections.Generic;

namespace OutStickiesXML_DLL
{
    /// <summary>
    /// A commented file: its path (in a folder's comment file, its name in that folder), the
    /// position to open it at, and its comments.
    /// </summary>
    public class OutStickiesFile
    {
        private string m_hFilePath;
        private int m_OpenPosition;
        private readonly List<OutStickiesComment> m_Comments = new List<OutStickiesComment>();

        public void SetFilePath(string hFilePath)
        {
            m_hFilePath = hFilePath;
        }

        public string GetFilePath()
        {
            return m_hFilePath;
        }

        public void SetOpenPosition(int position)
        {
            m_OpenPosition = position;
        }

        public int GetOpenPosition()
        {
            return m_OpenPosition;
        }

        public void AddComment(OutStickiesComment hComment)
        {
            m_Comments.Add(hComment);
        }

        public List<OutStickiesComment> GetComments()
        {
            return m_Comments;
        }
    }
}
