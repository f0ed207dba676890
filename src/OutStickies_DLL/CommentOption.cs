/*
 * Holds the comment options: a header map keyed by name, a program map keyed by extension, a
 * default comment colour with its matching brush, and a comment view setting. Init builds empty
 * maps, resolves the options file against the application's startup folder and then calls Load.
 * Until Init has run, the map setters return false and the count getters return 0. Each setter
 * raises its own change flag, and Load clears all four flags, so callers can ask which groups
 * changed since the last load. Dispose and Release drop the maps, brush and file name, and Release
 * can run twice without harm because every field is nulled.
 */
using System;
using System.Drawing;

using System.Windows.Forms;
using System.IO;

using stdcli = cliext;

namespace OutStickies_DLL
{
    public partial class CommentOption : IDisposable
    {
        /// <summary>
        /// Raised by Save, with the changed options object as sender.
        /// </summary>
        public delegate void ChangeOptions(CommentOption sender);
        public event ChangeOptions ChangeEvent;

        /// <summary>
        /// Full path built by Init. It is null before Init and after Release.
        /// </summary>
        private string m_hFileName;

        private static unsafe char* m_pcAppName;

        private stdcli.HeaderList m_hHeaderList;
        private stdcli.ExeList m_hExeList;

        /// <summary>
        /// Boxed Color. Null means no colour has been set yet, which a plain Color field could not
        /// express.
        /// </summary>
        private System.ValueType m_hDefaultCommentColor;
        /// <summary>
        /// Owned by this object and rebuilt on every colour change. A brush handed out earlier by
        /// GetDefaultCommentBrush is disposed when the colour changes.
        /// </summary>
        private System.Drawing.Brush m_hDefaultCommentBrush;

        private COMMENTVIEW_OPTION m_CommentView;

        /// <summary>
        /// Change flags. The setters raise them and Load clears them. None of them is ever cleared
        /// individually.
        /// </summary>
        private bool m_isChangePG;
        private bool m_isChangeHeader;
        private bool m_isChangeColor;
        private bool m_isChangeCommentView;

        /// <summary>
        /// Both branches end in Release, so cleanup is the same whether or not disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DisposeManaged();
            }
            else
            {
                this.FinalizeUnmanaged();
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            // Release has already freed everything, so finalization would have no work left.
            System.GC.SuppressFinalize(this);
        }
        public CommentOption()
        {
            m_hFileName = null;

            m_hHeaderList = null;
            m_hExeList = null;

            m_hDefaultCommentColor = null;
            m_hDefaultCommentBrush = null;
        }
        private void DisposeManaged()
        {
            Release();
        }
        private void FinalizeUnmanaged()
        {
            Release();
        }

        /// <summary>
        /// Must run before any header or program setter; they return false while the maps are null.
        /// </summary>
        public bool Init(string hFileName)
        {
            m_hHeaderList = new stdcli.HeaderList();
            m_hExeList = new stdcli.ExeList();

            // With "opt.xml" this gives the startup folder plus "opt.xml". An absolute hFileName
            // is returned unchanged by Path.Combine.
            m_hFileName = Path.Combine(Application.StartupPath, hFileName);

            // The shown Load always returns true, so Init does too.
            return Load();
        }

        /// <summary>
        /// Returns the live map, not a snapshot. Edits through it do not raise the header flag, and
        /// it is null before Init.
        /// </summary>
        public Microsoft.VisualC.StlClr.ITree<string, Microsoft.VisualC.StlClr.GenericPair<string, OutStickiesHeader>> GetHeaderList()
        {
            return m_hHeaderList;
        }
        public int GetHeaderListNum()
        {
            return ((null == m_hHeaderList)? 0 : m_hHeaderList.size());
        }
        public bool SetHeader(string hName, string hDisplayName, int hDisplayIndex)
        {
            if (null == m_hHeaderList)
            {
                return false;
            }

            // Note : List에 추가
            OutStickiesHeader hList = new OutStickiesHeader( hName, hDisplayName, hDisplayIndex );
            // The indexer adds the key or replaces the entry already stored under it, so a
            // repeated hName overwrites the earlier header.
            m_hHeaderList[ hName ] = hList;

            m_isChangeHeader = true;
            return true;
        }
        public bool DeleteHeader(string hName)
        {
            if (null == m_hHeaderList)
            {
                return false;
            }

            // List에서 제거
            m_hHeaderList.erase( hName );

            // Set even when hName was absent and erase removed nothing.
            m_isChangeHeader = true;
            return true;
        }

        public Microsoft.VisualC.StlClr.ITree<string, Microsoft.VisualC.StlClr.GenericPair<string, OutStickiesPG>> GetExeList()
        {
            return m_hExeList;
        }
        public int GetExeListNum()
        {
            return ((null == m_hExeList) ? 0 : m_hExeList.size());
        }
        public bool SetExeName(string hExtName, string hExeName, bool isFolder, bool isSubFolder )
        {
            if (null == m_hExeList)
            {
                return false;
            }

            // Note : List에 추가
            OutStickiesPG hList = new OutStickiesPG( hExtName, hExeName, isFolder, isSubFolder );
            // Keyed by extension name, so a second call with the same hExtName replaces the
            // earlier program.
            m_hExeList[hExtName] = hList;

            m_isChangePG = true;
            return true;
        }
        public bool DeleteExeName(string hExtName)
        {
            if (null == m_hExeList)
            {
                return false;
            }

            // List에서 제거
            m_hExeList.erase(hExtName);
            
            m_isChangePG = true;
            return true;
        }
        public string GetExeName(string hExtName)
        {
            if (null == m_hExeList)
            {
                return null;
            }

            // find returns an iterator on the head sentinel when the key is missing. Comparing
            // against an iterator built on _Myhead detects that case without a separate end()
            // call.
            stdcli.impl.PgTreeIterator hIt = m_hExeList.find(hExtName);
            stdcli.impl.PgTreeIterator hEnd = new stdcli.impl.PgTreeIterator();
            hEnd._Mynode = m_hExeList._Myhead;
            if (hIt.equal_to(ref hEnd))
            {
                return null;
            }

            // second is the OutStickiesPG stored for the extension.
            return hIt._Mynode._Value.second.m_hExeName;
        }

        public System.ValueType GetDefaultCommentColor()
        {
            return m_hDefaultCommentColor;
        }
        /// <summary>
        /// Replaces the brush, disposing the old one, and marks colours as changed even when the
        /// value is the same.
        /// </summary>
        public void SetDefaultCommentColor(Int32 argb)
        {
            // The top byte is alpha. For example, unchecked((int)0xFFFF0000) gives opaque red.
            System.ValueType hColor = Color.FromArgb( argb );

            m_hDefaultCommentColor = hColor;
            // The new brush is installed before the old one is disposed, so the field never refers
            // to a disposed brush.
            System.Drawing.Brush hOldBrush = m_hDefaultCommentBrush;
            m_hDefaultCommentBrush = new SolidBrush( (Color)hColor );
            if ( null != hOldBrush ) hOldBrush.Dispose();

            m_isChangeColor = true;
        }
        public void SetDefaultCommentColor(System.ValueType color)
        {
            m_hDefaultCommentColor = color;
            System.Drawing.Brush hOldBrush = m_hDefaultCommentBrush;
            // The unboxing cast throws if color is null or is not a Color.
            m_hDefaultCommentBrush = new SolidBrush( (Color)color );
            if ( null != hOldBrush ) hOldBrush.Dispose();

            m_isChangeColor = true;
        }
        public System.Drawing.Brush GetDefaultCommentBrush()
        {
            return m_hDefaultCommentBrush;
        }

        public COMMENTVIEW_OPTION GetCommentView()
        {
            return m_CommentView;
        }
        public void SetCommentView(COMMENTVIEW_OPTION CommentViewOption)
        {
            m_CommentView = CommentViewOption;
            m_isChangeCommentView = true;
        }

        /// <summary>
        /// Clearing the flags after all four loaders discards any flag raised while loading, so
        /// freshly loaded values never count as changes.
        /// </summary>
        public bool Load()
        {
            LoadHeader();
            LoadOSPG();
            LoadCommentColor();
            LoadCommentView();

            m_isChangePG = false;
            m_isChangeHeader = false;
            m_isChangeColor = false;
            m_isChangeCommentView = false;

            return true;
        }

        public bool ChangePG()
        {
            return m_isChangePG;
        }

        public bool ChangeHeader()
        {
            return m_isChangeHeader;
        }

        public bool ChangeColor()
        {
            return m_isChangeColor;
        }
        public bool ChangeCommentView()
        {
            return m_isChangeCommentView;
        }

        /// <summary>
        /// Each field is nulled after release, so a second call does nothing.
        /// </summary>
        private void Release()
        {
            if (null != m_hFileName)
            {
                m_hFileName = null;
            }
            if (null != m_hHeaderList)
            {
                m_hHeaderList.Dispose();

                m_hHeaderList = null;
            }
            if (null != m_hExeList)
            {
                m_hExeList.Dispose();

                m_hExeList = null;
            }

            if (null != m_hDefaultCommentColor)
            {
                // System.Drawing.Color does not implement IDisposable, so for a colour this cast
                // yields null and the field is simply cleared.
                IDisposable hDispose = m_hDefaultCommentColor as IDisposable;
                if ( null != hDispose )
                {
                    hDispose.Dispose();
                }
                m_hDefaultCommentColor = null;
            }
            if (null != m_hDefaultCommentBrush)
            {
                // Disposes the brush even if a caller still holds it from GetDefaultCommentBrush.
                m_hDefaultCommentBrush.Dispose();

                m_hDefaultCommentBrush = null;
            }
        }
    }
}
