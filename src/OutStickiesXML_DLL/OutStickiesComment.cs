using System.Collections.Generic;

namespace OutStickiesXML_DLL
{
    /// <summary>
    /// One note on a file: where in the file it sits, and its items by header name ("Comment" is
    /// the note's text).
    /// </summary>
    public class OutStickiesComment
    {
        private readonly int m_CommentPosition;
        private readonly Dictionary<string, string> m_Items = new Dictionary<string, string>();

        public OutStickiesComment(int position)
        {
            m_CommentPosition = position;
        }

        public int GetCommentPosition()
        {
            return m_CommentPosition;
        }

        public void SetItem(string hName, string hValue)
        {
            m_Items[hName] = hValue;
        }

        /// <summary>
        /// The value of the item with that header name, or null when the comment has none.
        /// </summary>
        public string GetItem(string hName)
        {
            string hValue;
            return m_Items.TryGetValue(hName, out hValue) ? hValue : null;
        }
    }
}
