/*
 * Reads and writes the options of CommentOption as one XML settings file at m_hFileName. Each Load
 * method queries the file afresh through LoadNodes and hands every entry to the matching setter,
 * so a missing file leaves headers and programs untouched and gives the default color and view.
 * Save rebuilds the whole document from the in-memory lists and values, overwrites the file and
 * only then raises ChangeEvent, so listeners see settings that are already stored.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml;
using Microsoft.VisualC.StlClr;

namespace OutStickies_DLL
{
    /// <summary>
    /// The settings file, plain XML:
    /// &lt;Settings&gt;&lt;Headers&gt;&lt;Header Name="Comment" DisplayName="Comment" DisplayIndex="0"/&gt;&lt;/Headers&gt;
    /// &lt;Programs&gt;&lt;Program Extension="txt" ExeName="..." Folder="false" SubFolder="false"/&gt;&lt;/Programs&gt;
    /// &lt;CommentColor&gt;ARGB&lt;/CommentColor&gt;&lt;CommentView&gt;COMMENTVIEW_OPTION value&lt;/CommentView&gt;&lt;/Settings&gt;
    /// </summary>
    public partial class CommentOption
    {
        /// <summary>
        /// Fallback used by LoadCommentColor when the file has no CommentColor element; from then
        /// on its ARGB value is what Save stores.
        /// </summary>
        private static readonly Color DEFAULT_COMMENT_COLOR = Color.Yellow;

        /// <summary>
        /// The settings file's nodes at hXPath; none when there is no file.
        /// </summary>
        private XmlNodeList LoadNodes(string hXPath)
        {
            XmlDocument hDocument = new XmlDocument();
            // Without the file the document stays empty, so SelectNodes returns an empty list
            // instead of throwing; a file that exists but is not well-formed XML makes Load throw.
            if (File.Exists(m_hFileName))
            {
                hDocument.Load(m_hFileName);
            }
            return hDocument.SelectNodes(hXPath);
        }

        private void LoadHeader()
        {
            // Each Header element goes through SetHeader in file order; an absent or non-numeric
            // DisplayIndex makes XmlConvert.ToInt32 throw and stops the loop.
            foreach (XmlElement hHeader in LoadNodes("/Settings/Headers/Header"))
            {
                SetHeader(hHeader.GetAttribute("Name"), hHeader.GetAttribute("DisplayName"),
                    XmlConvert.ToInt32(hHeader.GetAttribute("DisplayIndex")));
            }
        }

        private void LoadOSPG()
        {
            foreach (XmlElement hProgram in LoadNodes("/Settings/Programs/Program"))
            {
                // Folder and SubFolder go through XmlConvert.ToBoolean, which takes "true",
                // "false", "1" or "0"; Save writes them with XmlConvert.ToString, so a saved file
                // always reads back.
                SetExeName(hProgram.GetAttribute("Extension"), hProgram.GetAttribute("ExeName"),
                    XmlConvert.ToBoolean(hProgram.GetAttribute("Folder")), XmlConvert.ToBoolean(hProgram.GetAttribute("SubFolder")));
            }
        }

        private void LoadCommentColor()
        {
            XmlNodeList hColor = LoadNodes("/Settings/CommentColor");
            // Only the first CommentColor element counts; its text is a signed ARGB integer, e.g.
            // Color.Yellow is stored as -256 (0xFFFFFF00).
            SetDefaultCommentColor(hColor.Count == 0 ? DEFAULT_COMMENT_COLOR.ToArgb() : XmlConvert.ToInt32(hColor[0].InnerText));
        }

        private void LoadCommentView()
        {
            XmlNodeList hView = LoadNodes("/Settings/CommentView");
            // The stored integer is cast straight to COMMENTVIEW_OPTION; with no element the view
            // is LIST.
            SetCommentView(hView.Count == 0 ? COMMENTVIEW_OPTION.LIST : (COMMENTVIEW_OPTION)XmlConvert.ToInt32(hView[0].InnerText));
        }

        /// <summary>
        /// Writes the settings to the file, where they become final, then raises ChangeEvent with
        /// the change flags as they are.
        /// </summary>
        public bool Save()
        {
            // A new document each time, so entries no longer in the lists disappear from the file.
            XmlDocument hDocument = new XmlDocument();
            XmlElement hSettings = hDocument.CreateElement("Settings");
            hDocument.AppendChild(hSettings);

            XmlElement hHeaders = hDocument.CreateElement("Headers");
            hSettings.AppendChild(hHeaders);
            foreach (GenericPair<string, OutStickiesHeader> hPair in GetHeaderList())
            {
                XmlElement hHeader = hDocument.CreateElement("Header");
                hHeader.SetAttribute("Name", hPair.second.m_hName);
                hHeader.SetAttribute("DisplayName", hPair.second.m_hDisplayName);
                hHeader.SetAttribute("DisplayIndex", XmlConvert.ToString(hPair.second.m_DisplayIndex));
                hHeaders.AppendChild(hHeader);
            }

            XmlElement hPrograms = hDocument.CreateElement("Programs");
            hSettings.AppendChild(hPrograms);
            foreach (GenericPair<string, OutStickiesPG> hPair in GetExeList())
            {
                XmlElement hProgram = hDocument.CreateElement("Program");
                hProgram.SetAttribute("Extension", hPair.second.m_hExtName);
                hProgram.SetAttribute("ExeName", hPair.second.m_hExeName);
                hProgram.SetAttribute("Folder", XmlConvert.ToString(hPair.second.m_isFolder));
                hProgram.SetAttribute("SubFolder", XmlConvert.ToString(hPair.second.m_isSubFolder));
                hPrograms.AppendChild(hProgram);
            }

            XmlElement hColor = hDocument.CreateElement("CommentColor");
            hColor.InnerText = XmlConvert.ToString(((Color)m_hDefaultCommentColor).ToArgb());
            hSettings.AppendChild(hColor);

            XmlElement hView = hDocument.CreateElement("CommentView");
            hView.InnerText = XmlConvert.ToString((int)m_CommentView);
            hSettings.AppendChild(hView);

            // If writing fails the exception leaves Save before ChangeEvent is raised.
            hDocument.Save(m_hFileName);

            // Copying the delegate first keeps the call working if the last handler unsubscribes
            // between the check and the call.
            ChangeOptions handler = ChangeEvent;
            if (handler != null)
            {
                handler(this);
            }
            // Save never returns false; a failure only shows as an exception.
            return true;
        }
    }
}
