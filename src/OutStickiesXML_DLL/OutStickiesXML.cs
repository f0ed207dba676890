using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace OutStickiesXML_DLL
{
    /// <summary>
    /// A document of files and their comments. One plain XML format serves the comment file of a
    /// folder and the message that a comment's program is handed on its standard input:
    /// &lt;Files&gt;&lt;File Path="a.txt" OpenPosition="0"&gt;&lt;Comment Position="12"&gt;
    /// &lt;Item Name="Comment"&gt;text&lt;/Item&gt;...&lt;/Comment&gt;&lt;/File&gt;&lt;/Files&gt;
    /// </summary>
    public class OutStickiesXML
    {
        /// <summary>
        /// Written on its own line after a message, so its reader knows the message is complete.
        /// </summary>
        public const string OutStikiesXML_END = "<!--END-->";

        /// <summary>
        /// The file in each folder that holds the comments of the folder's files.
        /// </summary>
        public const string SAVE_FILE_NAME = "comments.xml";

        private readonly List<OutStickiesFile> m_Files = new List<OutStickiesFile>();

        public void AddFile(OutStickiesFile hFile)
        {
            m_Files.Add(hFile);
        }

        /// <summary>
        /// The file whose Path is hFilePath, or null.
        /// </summary>
        public OutStickiesFile GetFile(string hFilePath)
        {
            return m_Files.Find(hFile => hFile.GetFilePath() == hFilePath);
        }

        /// <summary>
        /// The files with their paths and open positions, for a comment's program.
        /// </summary>
        public string CreateXMLString()
        {
            XmlDocument hDocument = new XmlDocument();
            XmlElement hFiles = hDocument.CreateElement("Files");
            hDocument.AppendChild(hFiles);
            foreach (OutStickiesFile hFile in m_Files)
            {
                XmlElement hFileElement = hDocument.CreateElement("File");
                hFileElement.SetAttribute("Path", hFile.GetFilePath());
                hFileElement.SetAttribute("OpenPosition", XmlConvert.ToString(hFile.GetOpenPosition()));
                hFiles.AppendChild(hFileElement);
            }
            return hDocument.OuterXml;
        }

        /// <summary>
        /// Reads the files of a saved document; a missing file gives none and false.
        /// </summary>
        public bool Load(string hFileName)
        {
            if (!File.Exists(hFileName))
            {
                return false;
            }
            XmlDocument hDocument = new XmlDocument();
            hDocument.Load(hFileName);
            foreach (XmlElement hFileElement in hDocument.SelectNodes("/Files/File"))
            {
                OutStickiesFile hFile = new OutStickiesFile();
                hFile.SetFilePath(hFileElement.GetAttribute("Path"));
                hFile.SetOpenPosition(XmlConvert.ToInt32(hFileElement.GetAttribute("OpenPosition")));
                foreach (XmlElement hCommentElement in hFileElement.SelectNodes("Comment"))
                {
                    OutStickiesComment hComment = new OutStickiesComment(XmlConvert.ToInt32(hCommentElement.GetAttribute("Position")));
                    foreach (XmlElement hItemElement in hCommentElement.SelectNodes("Item"))
                    {
                        hComment.SetItem(hItemElement.GetAttribute("Name"), hItemElement.InnerText);
                    }
                    hFile.AddComment(hComment);
                }
                AddFile(hFile);
            }
            return true;
        }
    }
}
