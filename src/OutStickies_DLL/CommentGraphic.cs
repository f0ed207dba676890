/*
 * Draws the comment slots attached to a list item and hit-tests that same layout in three view
 * modes read from a CommentOption: every slot; an omitted form that shows only the first and last
 * slots with a "..." marker when there are more than three comments; or only the first slot with a
 * count badge. The static Draw, GetCommentPoint and GetComment each repeat the same slot
 * placement, so a change to one layout has to be copied into the others and into the "..."
 * rectangle rebuilt by MouseClickToolTip. Instance methods rely on two tooltip windows and the
 * option that Init creates or takes from the parent, so Init must run before any of them. Hovering
 * a slot shows the single-comment tooltip, and clicking the "..." marker or the count badge shows
 * the list tooltip.
 */
using System;

using System.Windows.Forms;
using System.Drawing;

namespace OutStickies_DLL
{
    /**
     * @brief コメントを表示を行います.
     */
    public class CommentGraphic : IDisposable
    {

        /* 便利ツールクラス */
        CommentToolTip    m_hToolTip;       //コメントツールチップのインスタンス宣言
        /// <summary>
        /// Shows all comments of one item. Init creates it before m_hToolTip because it becomes
        /// that tooltip's Owner, while its own Owner is the form passed to Init.
        /// </summary>
        CommentListToolTip m_hListToolTip;    //コメントリストツールチップのインスタンス宣言

        /// <summary>
        /// View option taken from the parent in Init. It selects the layout used by the instance
        /// Draw and GetComment and by the two mouse handlers.
        /// </summary>
        CommentOption     m_hCommentOption;

        /*************************************************
		 * @fn
		 * コンストラクタ
		 * @brief  インスタンスを初期化します.
		 * @param (none)
		 * @return (none)
		 ************************************************/
        public CommentGraphic()
        {
        }

        /*************************************************
		 * @fn
		 * デストラクタ
		 * @brief  インスタンスを開放します.
		 * @param (none)
		 * @return (none)
		 ************************************************/
        private void DestroyInstance()
        {
        }

        /*************************************************
		 * @fn
		 * ファイナライザ
		 * @brief  ガベージコレクタから呼出し, インスタンスを破棄します.
		 * @param (none)
		 * @return (none)
		 ************************************************/
        private void FinalizeInstance()
        {

        }

        /*************************************************
		 * @fn
		 * 初期化
		 * @brief  使用するパラメータやその他クラスの参照情報を設定し, 実行に必要な初期設定を行います.
		 * @param (none)
		 * @return (true) 成功, (false) 失敗
		 ************************************************/
        public bool Init( OutStickiesFiler hParent, Form hToolTipOwner )
		{
            // The ownership chain runs form, then list tooltip, then comment tooltip, so the list
            // tooltip has to exist before the comment tooltip's Owner is set below.
            m_hListToolTip = new CommentListToolTip();
            m_hListToolTip.Init( hParent );
            m_hListToolTip.Owner = hToolTipOwner;

            //ツールチップのインスタンス生成
            m_hToolTip = new CommentToolTip();
            m_hToolTip.Init( hParent );
            m_hToolTip.Owner = m_hListToolTip;

            //参照をコピー
            m_hCommentOption = hParent.m_hCommentOption;
			
			// Nothing in this method reports a failure, so the result is always true.
			return true;
		}

        /*************************************************
		 * @fn
		 * コメントの描画
		 * @brief  コメントの描画を行います.
		 * @param  hGraphics 描画オブジェクト
		 * @return (none)
		 ************************************************/
        public void Draw( Graphics hGraphics, ListViewItemEx hFile )
        {
            // The item's whole comment rectangle is the outer area. Rectangles from
            // GetCommentRect(i) are offsets inside it.
            RectangleF rect = hFile.GetCommentRect();
            Draw( hGraphics, hFile, m_hCommentOption, rect );
        }

        /*************************************************
		 * @fn
		 * コメントの描画
		 * @brief  コメントの描画を行います.
		 * @param  hGraphics 描画オブジェクト
         * @param  rect      座標領域
		 * @return (none)
		 ************************************************/
        public static void Draw( Graphics hGraphics, ListViewItemEx hFile, CommentOption hOption, RectangleF rect )
        {
            // rcLine starts as rect only as a placeholder, and every branch overwrites it before
            // use. Slot rectangles are shifted by rect.Left and rect.Top before drawing, except
            // that the OMIT layout pins the last slot to the bottom-right corner.
            RectangleF    rcLine = rect;

            int i;

            switch ( hOption.GetCommentView() )
            {
                case COMMENTVIEW_OPTION.OMIT:
                    // Example: with 5 comments only slots 0 and 4 are drawn, with a "..." marker
                    // between them. With 3 or fewer comments every slot is drawn, the same as in
                    // the default branch.
                    if ( hFile.CommentCount() > 3 )
                    {
                        rcLine = hFile.GetCommentRect( 0 );
                        RectangleF rc = new RectangleF(
                                rect.Left + rcLine.Left
                              , rect.Top  + rcLine.Top
                              , rcLine.Width
                              , rcLine.Height );

                        CommentGraphic.DrawComment( hGraphics, hOption.GetDefaultCommentBrush(), rc );

                        // StringFormat and Font created here are disposed once the "..." is drawn.
                        StringFormat hStringFormat = new StringFormat();
                        // Centered both ways and laid out vertically, so the three dots run
                        // downward inside the gap under the first slot.
                        hStringFormat.Alignment = StringAlignment.Center;
                        hStringFormat.LineAlignment = StringAlignment.Center;
                        hStringFormat.FormatFlags = StringFormatFlags.DirectionVertical;

                        Font hFont = new Font(
                            hFile.Font.FontFamily
                          , 12
                          , FontStyle.Bold );

                        // The marker box sits directly under the first slot and has the same size.
                        // Its left edge is the outer rect's Left, not shifted by the slot's own
                        // Left. MouseClickToolTip rebuilds exactly this rectangle for its hit
                        // test, so the two must change together.
                        RectangleF rc2 = new RectangleF( rect.Left
                                      , rect.Top + rcLine.Top + rcLine.Height
                                      , rcLine.Width
                                      , rcLine.Height );

                        hGraphics.DrawString( "...", hFont, Brushes.Black, rc2, hStringFormat );
                        hFont.Dispose();
                        hStringFormat.Dispose();

                        // The last slot keeps its own size but is placed against the bottom-right
                        // corner of the outer rect instead of at its stored offset. Example: an
                        // outer rect at (100,200) sized 60x80 and a last slot of 40x14 put the
                        // slot at (120,266).
                        rcLine = hFile.GetCommentRect( hFile.CommentCount() - 1 );

                        rc = new RectangleF(
                            rect.Right  - rcLine.Width
                          , rect.Bottom - rcLine.Height
                          , rcLine.Width
                          , rcLine.Height );

                        CommentGraphic.DrawComment( hGraphics, hOption.GetDefaultCommentBrush(), rc );
                    } else
                    {
                        for ( i = 0; i < hFile.CommentCount(); i++ )
                        {
                            rcLine = hFile.GetCommentRect( i );
                            RectangleF rc = new RectangleF(
                                rect.Left + rcLine.Left
                              , rect.Top + rcLine.Top
                              , rcLine.Width
                              , rcLine.Height );

                            CommentGraphic.DrawComment( hGraphics, hOption.GetDefaultCommentBrush(), rc );
                        }
                    }
                    break;

                // Only the first slot is drawn, followed by a badge with the total count. Nothing
                // at all is drawn when there are no comments.
                case COMMENTVIEW_OPTION.NUMBER:
                    //アイテムコメント全数表示
                    if ( hFile.CommentCount() > 0 )
                    {
                        rcLine = hFile.GetCommentRect( 0 );
                        RectangleF rc = new RectangleF(
                            rect.Left + rcLine.Left
                          , rect.Top + rcLine.Top
                          , rcLine.Width
                          , rcLine.Height );
                        CommentGraphic.DrawComment( hGraphics, hOption.GetDefaultCommentBrush(), rc );

                        StringFormat hStringFormat = new StringFormat();
                        hStringFormat.Alignment = StringAlignment.Center;
                        hStringFormat.LineAlignment = StringAlignment.Center;

                        // The badge width follows the text: the count string is measured in the
                        // item font, and the ellipse starts at the horizontal middle of the first
                        // slot with that width and the slot's height. Example: a slot at offset 4
                        // and width 40 inside an outer rect at Left 100 puts the badge's left edge
                        // at 20 + 100 + 4 = 124.
                        SizeF hSize = hGraphics.MeasureString( hFile.CommentCount().ToString(), hFile.Font );
                        hGraphics.FillEllipse( Brushes.LightGreen, (float)( rcLine.Width * 0.5 ) + rect.Left + rcLine.Left, rect.Top + rcLine.Top, hSize.Width, rcLine.Height );
                        RectangleF rc2 = new RectangleF(
                            (float)( rcLine.Width * 0.5 ) + rect.Left + rcLine.Left
                            , rect.Top + rcLine.Top
                            , hSize.Width
                            , rcLine.Height );

                        // The count is centered inside the same rectangle as the ellipse, so text
                        // and badge stay aligned.
                        hGraphics.DrawString( hFile.CommentCount().ToString(), hFile.Font, Brushes.Black, rc2, hStringFormat );
                        hStringFormat.Dispose();
                    }
                    break;

                default:
                    // Every slot is drawn at its stored offset inside the outer rect.
                    for ( i = 0; i < hFile.CommentCount(); i++ )
                    {
                        rcLine = hFile.GetCommentRect( i );
                        RectangleF rc = new RectangleF(
                            rect.Left + rcLine.Left
                          , rect.Top + rcLine.Top
                          , rcLine.Width
                          , rcLine.Height );

                        CommentGraphic.DrawComment( hGraphics, hOption.GetDefaultCommentBrush(), rc );
                    }
                    break;

            }
        }

        /*************************************************
		 * @fn
		 * コメントの描画
		 * @brief  コメントの描画を行います.
		 * @param  hGraphics 描画オブジェクト
		 * @return (none)
		 ************************************************/
        public static void Draw( Graphics hGraphics, ListViewItemEx hFile, CommentOption hOption )
        {
            RectangleF rect = hFile.GetCommentRect();
            Draw( hGraphics, hFile, hOption, rect );
        }

        /// <summary>
        /// Fills the whole slot with WhiteSmoke, then paints a 10-pixel strip along the right edge
        /// with the given brush. Example: a slot from x 100 with width 50 gets its strip from x 140
        /// to x 150. A slot narrower than 10 gets a strip that starts left of the slot.
        /// </summary>
        public static void DrawComment(Graphics hGraphics, Brush hBrush, RectangleF rect )
        {
            hGraphics.FillRectangle( Brushes.WhiteSmoke
                                   , rect );

            hGraphics.FillRectangle( hBrush
                                   , rect.Right - 10
                                   , rect.Y
                                   , 10
                                   , rect.Height );
        }

        /*************************************************
		 * @fn
		 * コメントの描画座標取得
		 * @brief  コメントの描画座標を取得します.
		 * @param  point 指定座標
		 * @return コメントの描画座標
		 ************************************************/
        public static Point GetCommentPoint( Point point, ListViewItemEx hFile, CommentOption hOption, RectangleF rect )
        {
            // Mirrors the static Draw layout to find the slot under point. It returns that slot's
            // top-left corner, truncated to int and in the same coordinates as rect. When no slot
            // is hit it returns an empty Point at (0,0). Containment is half-open: the left and
            // top edges count as inside, the right and bottom edges do not.
            int i;

            if ( rect.Left > point.X && rect.Right < point.X && rect.Top > point.Y && rect.Bottom < point.Y ) { return new Point(); }

            RectangleF rc = rect;

            switch ( hOption.GetCommentView() )
            {
                case COMMENTVIEW_OPTION.OMIT:
                    // Only the first and last slots are tested here. A point over the "..." marker
                    // matches neither and falls through to the empty result.
                    if ( hFile.CommentCount() > 3 )
                    {
                        rc = hFile.GetCommentRect( 0 );
                        rc.X    = rect.X + rc.X;
                        rc.Y    = rect.Y + rc.Y;

                        if ( point.X >= rc.Left && point.X < rc.Right && point.Y >= rc.Top && point.Y < rc.Bottom )
                        {
                            return new Point( (int)( rc.Location.X ), (int)( rc.Location.Y ) );
                        }

                        rc      = hFile.GetCommentRect( hFile.CommentCount() - 1 );
                        // Same bottom-right placement that Draw uses for the last slot, so the hit
                        // area matches what is painted.
                        rc.X    = rect.Right  - rc.Width;
                        rc.Y    = rect.Bottom - rc.Height;

                        if ( point.X >= rc.Left && point.X < rc.Right && point.Y >= rc.Top && point.Y < rc.Bottom )
                        {
                            return new Point( (int)( rc.Location.X ), (int)( rc.Location.Y ) );
                        }
                    }
                    else
                    {
                        // Breaking out of the loop leaves i at the hit slot. If the loop runs to
                        // the end, i equals CommentCount(), and the check below uses that to tell
                        // a hit from a miss.
                        for ( i = 0; i < hFile.CommentCount(); i++ )
                        {
                            rc = hFile.GetCommentRect( i );
                            rc.X = rect.X + rc.X;
                            rc.Y = rect.Y + rc.Y;

                            if ( point.X >= rc.Left && point.X < rc.Right && point.Y >= rc.Top && point.Y < rc.Bottom ) { break; }
                        }

                        if ( i < hFile.CommentCount() )
                        {
                            return new Point( (int)( rc.Location.X ), (int)( rc.Location.Y ) );
                        }
                    }
                    break;

                // NUMBER mode has no per-slot hit test, so the result here is always the empty
                // Point.
                case COMMENTVIEW_OPTION.NUMBER:
                    break;

                default:
                    for ( i = 0; i < hFile.CommentCount(); i++ )
                    {
                        rc   = hFile.GetCommentRect( i );
                        rc.X = rect.X + rc.X;
                        rc.Y = rect.Y + rc.Y;

                            if ( point.X >= rc.Left && point.X < rc.Right && point.Y >= rc.Top && point.Y < rc.Bottom ) { break; }
                    }

                    if ( i < hFile.CommentCount() )
                    {
                        return new Point( (int)( rc.Location.X ), (int)( rc.Location.Y ) );
                    }
                    break;
            }

            return new Point();
        }

        /*************************************************
		 * @fn
		 * コメントの指定座標取得
		 * @brief  指定した座標にあるコメントを取得します.
		 * @param  point 指定座標
		 * @return 指定座標のコメント, 無い場合は null
		 ************************************************/
        public ListViewItemEx GetComment( Point point, ListViewItemEx hFile )
        {
            RectangleF rect = hFile.GetCommentRect();
            return GetComment( point, hFile, m_hCommentOption, rect );
        }

        /*************************************************
		 * @fn
		 * コメントの指定座標取得
		 * @brief  指定した座標にあるコメントを取得します.
		 * @param  point 指定座標
		 * @return 指定座標のコメント, 無い場合は null
		 ************************************************/
        public static ListViewItemEx GetComment( Point point, ListViewItemEx hFile, CommentOption hOption, RectangleF rect )
        {
            // Uses the same layout and half-open containment as GetCommentPoint, but returns the
            // comment item at the hit slot through hFile.GetComment, or null when nothing is hit.
            // The two must keep identical placement, because MouseMoveToolTip uses this one to
            // pick the comment and GetCommentPoint to position the tooltip.
            int i;

            if ( rect.Left > point.X && rect.Right < point.X && rect.Top > point.Y && rect.Bottom < point.Y ) { return null; }

            RectangleF rc = rect;

            switch ( hOption.GetCommentView() )
            {
                case COMMENTVIEW_OPTION.OMIT:
                    if ( hFile.CommentCount() > 3 )
                    {
                        rc   = hFile.GetCommentRect( 0 );
                        rc.X = rect.X + rc.X;
                        rc.Y = rect.Y + rc.Y;

                        if ( point.X >= rc.Left && point.X < rc.Right && point.Y >= rc.Top && point.Y < rc.Bottom )
                        {
                            return hFile.GetComment( 0 );    
                        }

                        // The last slot is anchored to the outer rect's bottom-right corner,
                        // matching Draw.
                        rc      = hFile.GetCommentRect( hFile.CommentCount() - 1 );
                        rc.X    = rect.Right  - rc.Width;
                        rc.Y    = rect.Bottom - rc.Height;

                        if ( point.X >= rc.Left && point.X < rc.Right && point.Y >= rc.Top && point.Y < rc.Bottom )
                        {
                            return hFile.GetComment( hFile.CommentCount() - 1 );
                        }
                    }
                    else
                    {
                        for ( i = 0; i < hFile.CommentCount(); i++ )
                        {
                            rc   = hFile.GetCommentRect( i );
                            rc.X = rect.X + rc.X;
                            rc.Y = rect.Y + rc.Y;

                            if ( point.X >= rc.Left && point.X < rc.Right && point.Y >= rc.Top && point.Y < rc.Bottom ) { break; }
                        }

                        // An index below the count means the loop stopped on a hit.
                        if ( i < hFile.CommentCount() )
                        {
                            return hFile.GetComment( i );
                        }
                    }
                    break;

                case COMMENTVIEW_OPTION.NUMBER:
                    // Returning null here means hovering never opens the single-comment tooltip in
                    // NUMBER mode; only a click on the badge opens the list tooltip.
                    break;

                default:
                    for ( i = 0; i < hFile.CommentCount(); i++ )
                    {
                        rc   = hFile.GetCommentRect( i );
                        rc.X = rect.X + rc.X;
                        rc.Y = rect.Y + rc.Y;

                        if ( point.X >= rc.Left && point.X < rc.Right && point.Y >= rc.Top && point.Y < rc.Bottom ) { break; }
                    }

                    if ( i < hFile.CommentCount() )
                    {
                        return hFile.GetComment( i );
                    }
                    break;

            }

            return null;
        }

        /// <summary>
        /// point is in hView client coordinates. When a comment lies under it, the tooltip is
        /// placed at that slot's top-left corner converted to screen coordinates, not at the
        /// cursor, with a starting size of 64 by 16. Returns true whenever a comment is under the
        /// point, even when ShowToolTip did nothing because that comment was already shown.
        /// </summary>
        public bool MouseMoveToolTip( Point point, ListViewItemEx hFile, Control hView )
        {
            RectangleF rect = hFile.GetCommentRect();
            ListViewItemEx hComment = GetComment( point, hFile, m_hCommentOption, rect );
            if ( hComment != null )
            {
                RectangleF rc     = hFile.GetCommentRect();
                Point      point2 = GetCommentPoint( point, hFile, m_hCommentOption, rc );
                Point      point3 = hView.PointToScreen( point2 );

				System.Drawing.SizeF initSize = new System.Drawing.SizeF( 64, 16 );

				this.ShowToolTip( hComment, point3, initSize );
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only two targets open the list tooltip: the "..." marker in OMIT mode with more than
        /// three comments, and the first slot in NUMBER mode with at least one comment. Any other
        /// mode or count returns false without a hit test.
        /// </summary>
        public bool MouseClickToolTip( Point point, ListViewItemEx hFile, Control hView )
        {

            RectangleF rect = hFile.GetCommentRect();
            switch ( m_hCommentOption.GetCommentView() )
            {
                case COMMENTVIEW_OPTION.OMIT:
                    if ( hFile.CommentCount() > 3 )
                    {
                        rect = hFile.GetCommentRect( 0 );
                        // Rebuilds Draw's marker rectangle: outer Left, just below the first slot,
                        // same size. Example: an outer rect at (100,200) and a first slot at (2,3)
                        // sized 40x14 give (100,217,40,14), so a click at (110,220) hits it.
                        RectangleF rc = new RectangleF(
                                hFile.GetCommentRect().Left
                              , hFile.GetCommentRect().Top  + rect.Top + rect.Height
                              , rect.Width
                              , rect.Height );

                        rect = rc;
                    } else
                    {
                        return false;
                    }
                    break;

                case COMMENTVIEW_OPTION.NUMBER:
                    //アイテムコメント全数表示
                    if ( hFile.CommentCount() > 0 )
                    {
                        rect = hFile.GetCommentRect( 0 );
                        // The badge target is the whole first slot, shifted into the outer rect
                        // the same way Draw shifts it, not only the ellipse.
                        RectangleF rc = new RectangleF(
                            hFile.GetCommentRect().Left + rect.Left
                          , hFile.GetCommentRect().Top  + rect.Top
                          , rect.Width
                          , rect.Height );

                        rect = rc;
                    }
                    else
                    {
                        return false;
                    }
                    break;

                default:
                    return false;
            }

            // Half-open like the hit tests above: a click exactly on the right or bottom edge
            // misses.
            if ( rect.Left > point.X || rect.Right <= point.X || rect.Top > point.Y || rect.Bottom <= point.Y ) { return false; }

            // The list tooltip is anchored at the outer comment area's top-left, converted to
            // screen coordinates, whichever target was clicked.
            Point  point2 = new Point( (int)hFile.GetCommentRect().Left, (int)hFile.GetCommentRect().Top );
            Point  point3 = hView.PointToScreen( point2 );

            ShowListToolTip( hFile, point3 );

            return true;
        }

        /*************************************************
		 * @fn
		 * コメントツールチップの表示
		 * @brief  コメントツールチップを表示します.
		 * @param  hComment  表示するコメント
		 * @param  point     表示座標
         * @param  initSize  初期サイズ
		 * @return (none)
		 ************************************************/
        public bool ShowToolTip( ListViewItemEx hComment, Point point, SizeF initSize )
        {
            //ツールチップがアイテムを参照していなければ
            if ( !m_hToolTip.Compare( hComment ) )
            {
                //ツールチップを一度消す
                m_hToolTip.Hide();

                //表示情報の設定
                m_hToolTip.Left = point.X;
                // Position is set while the tooltip is hidden and before Show, so it reappears at
                // the new place. When Compare says the tooltip already refers to hComment, none of
                // this runs, and repeated mouse moves over one comment leave it where it is.
                m_hToolTip.Top  = point.Y;

                //ツールチップの表示
                m_hToolTip.Show( hComment, initSize );
                // True means the tooltip was newly shown. False means it already held hComment and
                // was left untouched, position included.
                return true;
            }
            return false;
        }

        /*************************************************
		 * @fn
		 * コメントツールチップの表示
		 * @brief  コメントツールチップを表示します.
		 * @param  hComment  表示するコメント
		 * @param  point     表示座標
		 * @return (none)
		 ************************************************/
        public bool ShowToolTip( ListViewItemEx hComment, Point point )
        {
			// Default starting size, the same 64 by 16 that MouseMoveToolTip passes.
			System.Drawing.SizeF initSize = new System.Drawing.SizeF( 64, 16 );

			return ShowToolTip( hComment, point, initSize );
        }

        /*************************************************
		 * @fn
		 * コメントツールチップの隠し
		 * @brief  コメントツールチップを隠します.
		 * @param  (none)
		 * @return (none)
		 ************************************************/
        public void HideToolTip()
        {
            m_hToolTip.Hide();
        }

        public bool IsActiveToolTip()
        {
            // Reflects visibility only, not which comment the tooltip currently holds.
            return m_hToolTip.Visible;
        }

        /*************************************************
		 * @fn
		 * コメントリストツールチップの表示
		 * @brief  コメントリストツールチップを表示します.
		 * @param  hFile     表示するアイテム
		 * @param  point     表示座標
		 * @return (none)
		 ************************************************/
        public bool ShowListToolTip( ListViewItemEx hFile, Point point )
        {
            //リストアイテムの参照が異なる場合に, ツールチップを表示する
            if ( !m_hListToolTip.Compare( hFile ) )
            {
                //ツールチップを一度消す
                m_hListToolTip.Hide();

                //表示情報の設定
                m_hListToolTip.Left = point.X;
                // Follows the same pattern as ShowToolTip: hide, move, then show, and only when
                // Compare reports that the tooltip does not already refer to hFile.
                m_hListToolTip.Top  = point.Y;

                // Starting size for the list tooltip, taller than the 64 by 16 used for a single
                // comment.
                SizeF   size = new SizeF(64, 82);

                //ツールチップの表示
                m_hListToolTip.Show(hFile, size);
                return true;
            }
            // False when the list tooltip already refers to this item, in which case it is neither
            // moved nor shown again.
            return false;
        }

        /*************************************************
		 * @fn
		 * コメントリストツールチップの隠し
		 * @brief  コメントリストツールチップを隠します.
		 * @param  (none)
		 * @return (none)
		 ************************************************/
        public void HideListToolTip()
        {
            m_hListToolTip.Hide();
        }

        public bool IsActiveListToolTip()
        {
            return m_hListToolTip.Visible;
        }

        /// <summary>
        /// True routes to DestroyInstance and false to FinalizeInstance. Being virtual, this lets a
        /// derived class add its own cleanup for either path.
        /// </summary>
        protected virtual void Dispose( bool bDisposing )
        {
            if ( bDisposing )
            {
                DestroyInstance();
            }
            else
            {
                FinalizeInstance();
            }
        }

        public void Dispose()
        {
            Dispose( true );
            // Called after the explicit Dispose so the runtime skips finalization for this object.
            GC.SuppressFinalize( this );
        }
    }
}
