/*
 * Extends a list view item with a shell item's ID lists, the path built from the full list, and an
 * ordered list of child ListViewItemEx comments, each told its position when added. Init takes the
 * ID list pointers and derives path and name. Release frees the full ID list and resets that
 * state, and disposal runs Release before disposing the comment list.
 */
using cliext;
using OutStickiesXML_DLL;
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace OutStickies_DLL
{
	public class ListViewItemEx : ListViewItem, IIdList, IDisposable
	{
		private int m_OverlayIndex;

		private int m_Scroll;

		private OutStickiesComment m_OutStickiesCommentValue;

		public uint m_Attributes;

		public string m_CommentAttr;

		private string m_hFilePath;

		/// <summary>
		/// Owned by the item: Release frees it with ILFree, while m_pIdList is only cleared there,
		/// never freed.
		/// </summary>
		private unsafe _ITEMIDLIST* m_pIdListAll;

		private unsafe _ITEMIDLIST* m_pIdList;

		private readonly FileItemList m_Comments = new FileItemList();

		private string m_hFileName;

		private long m_Size;

		private ValueType m_hCreationTime;

		private unsafe _WIN32_FIND_DATAW* m_FileData;

		private Image m_hIcon;

		/// <summary>
		/// Position of this item in its parent's comment list; -1 after Init or Release until
		/// AddComment assigns it.
		/// </summary>
		private int m_CommentIndex;

		public int overlayIndex
		{
			get
			{
				return this.m_OverlayIndex;
			}
			set
			{
				this.m_OverlayIndex = value;
			}
		}

		/// <summary>
		/// Set by the comment list popup from its scrollbar value.
		/// </summary>
		public int scroll
		{
			get
			{
				return this.m_Scroll;
			}
			set
			{
				this.m_Scroll = value;
			}
		}

		public OutStickiesComment m_hOutStickiesComment
		{
			get
			{
				return this.m_OutStickiesCommentValue;
			}
			set
			{
				this.m_OutStickiesCommentValue = value;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// The comment list is disposed even if Release throws; the other path only releases.
			if (disposing)
			{
				try
				{
					this.DisposeManaged();
				}
				finally
				{
					this.m_Comments.Dispose();
				}
				return;
			}
			this.FinalizeUnmanaged();
		}

		public unsafe void Init(_ITEMIDLIST* pIdListAll, _ITEMIDLIST* pIdList)
		{
			this.m_Attributes = 0u;
			this.m_pIdListAll = pIdListAll;
			this.m_pIdList = pIdList;
			this.scroll = 0;
			this.m_CommentIndex = -1;
			string name = OutStickiesFiler.CreateFilePath(this.m_pIdListAll);
			this.m_hFilePath = name;
			this.Name = name;
		}

		private void DisposeManaged()
		{
			this.Release();
		}

		private void FinalizeUnmanaged()
		{
			this.Release();
		}

		public unsafe void Release()
		{
			this.m_Attributes = 0u;
			this.scroll = 0;
			this.m_CommentIndex = -1;
			this.m_hFilePath = null;
			this.Name = null;
			if (this.m_pIdListAll != null)
			{
				Win32.ILFree(this.m_pIdListAll);
				this.m_pIdListAll = null;
			}
			this.m_pIdList = null;
		}

		public virtual string GetFilePath()
		{
			return this.m_hFilePath;
		}

		public virtual unsafe _ITEMIDLIST* GetIdList()
		{
			return this.m_pIdList;
		}

		public virtual unsafe _ITEMIDLIST* GetIdListAll()
		{
			return this.m_pIdListAll;
		}

		public string GetFileName()
		{
			return this.m_hFileName;
		}

		public long GetSize()
		{
			return this.m_Size;
		}

		public ValueType CreationTime()
		{
			return this.m_hCreationTime;
		}

		public void SetIcon(Image hImage)
		{
			this.m_hIcon = hImage;
		}

		public Image GetIcon()
		{
			return this.m_hIcon;
		}

		public void AddComment(ListViewItemEx comment)
		{
			// The index is set to the current count before appending there, so it equals the
			// comment's place in the list; the first comment gets 0.
			comment.SetCommentIndex(this.m_Comments._Mysize);
			this.m_Comments.insert_n(this.m_Comments._Mysize, 1, comment);
		}

		public RectangleF GetCommentRect(int i)
		{
			// Out-of-range indexes give an empty rectangle. Steps use integer division: with 3
			// comments the x step is 16 / 3 = 5 and the y step 32 / 2 = 16, so comment 2 sits at
			// (10, 32); with 20 comments the x step is 0.
			if (i < 0 || i >= this.CommentCount())
			{
				return default(RectangleF);
			}
			int divisor;
			if (this.CommentCount() - 1 > 1)
			{
				divisor = this.CommentCount() - 1;
			}
			else
			{
				divisor = 1;
			}
			return new RectangleF(16 / this.CommentCount() * i, 32 / divisor * i, 64f, 16f);
		}

		public RectangleF GetCommentRect()
		{
			// An 80 by 48 area 50 pixels right of the item's left edge, level with its top.
			return new RectangleF(this.Bounds.Left + 50, this.Bounds.Top, 80f, 48f);
		}

		public ListViewItemEx GetComment(int i)
		{
			return this.m_Comments.at(i);
		}

		/// <summary>
		/// The comment file of this item's folder, as a new string that the caller frees with
		/// Marshal.FreeHGlobal.
		/// </summary>
		public unsafe char* CreateSavePath()
		{
			return (char*)Marshal.StringToHGlobalUni(System.IO.Path.Combine(this.m_hFilePath, OutStickiesXML.SAVE_FILE_NAME)).ToPointer();
		}

		public int CommentCount()
		{
			return this.m_Comments._Mysize;
		}

		public int GetCommentIndex()
		{
			return this.m_CommentIndex;
		}

		public void SetCommentIndex(int index)
		{
			this.m_CommentIndex = index;
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
