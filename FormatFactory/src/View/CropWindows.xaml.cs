/*
 * Lets the user draw a rectangle over a fixed 800 by 450 preview, move or resize it, and then
 * write that area of the source picture to disk. Mouse down, move and up on the canvas drive a
 * small state machine. isAutoCapturing allows drawing a new rectangle, isStarted marks a draw in
 * progress, and isCapturing, which is set on every mouse up, turns on edit mode. In edit mode,
 * hovering near an edge or corner sets one Is* flag and a resize cursor, and the move handler
 * picks its move or resize branch from the current Cursor value. Every change to the selection
 * runs ResizeMaskBorder, which refreshes the edge coordinates that the next press snaps to, and
 * RepositionSizeLabel. Clicking the label scales the selection to picture pixels, crops with
 * Magick.NET, saves under a name from CheckFileNames and opens Explorer on the result.
 */
using FormatFactoryModel;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FormatFactory.View
{
    /// <summary>
    /// CropWindows.xaml 的互動邏輯
    /// </summary>
    public partial class CropWindows : Window
    {
        /// <summary>
        /// The picture being cropped. The constructor reads its source path, and Button_Click reads
        /// its pixel size, file name parts, GIF flag and output format.
        /// </summary>
        private FormatFactoryModel.PictureInfo pictureInfo;

        public double AngleNW;
        public double AngleNE;
        public double AngleSE;
        public double AngleSW;

        /// <summary>
        /// Fixed corner of a newly drawn rectangle, in window coordinates; the opposite corner
        /// follows the pointer.
        /// </summary>
        Point startPoint;   //左鍵起始點
        Point endPoint;
        /// <summary>
        /// True only from the left press that starts a draw until the next button release; while it
        /// is true, MouseMove draws instead of editing.
        /// </summary>
        bool isStarted = false; //是不是出發前的狀態
        /// <summary>
        /// True until the first left press, and set again by a right press, so the next left press
        /// starts a fresh rectangle from the pointer.
        /// </summary>
        bool isAutoCapturing = true;    //是不是拉到各個點自動截圖
        /// <summary>
        /// Edit mode: gates hover detection and every move or resize branch in MouseMove. Any
        /// button release sets it, and a right press or the start of a new drawing clears it.
        /// </summary>
        bool isCapturing = false;
        Point startCapturing;
        /// <summary>
        /// Latest pointer position during an edit drag, clamped into the content area before it
        /// becomes the new anchor.
        /// </summary>
        Point endCapturing;
        /// <summary>
        /// Left and top of the selection as last set by drawing or moving; the move branch adds
        /// pointer deltas to these instead of reading the canvas position back.
        /// </summary>
        double originallyLeft;
        double originallyTop;
        /// <summary>
        /// Grab target chosen by hover. MouseDown and the resize branches test these flags in a
        /// fixed order, so the first true flag decides; MouseUp clears all of them.
        /// </summary>
        bool IsLeft = false;
        bool IsTop = false;
        bool IsRight = false;
        bool IsBottom = false;
        bool IsNW = false;
        bool IsSE = false;
        bool IsNE = false;
        bool IsSW = false;
        double widthAtPress;
        double rightAtPress;
        /// <summary>
        /// Drag anchor. A press sets it to the pointer snapped onto the grabbed edge, and each move
        /// step replaces it with the current pointer, so every step applies only the delta since
        /// the previous event.
        /// </summary>
        Point dragAnchor;
        /// <summary>
        /// Selection edges in content coordinates, refreshed by ResizeMaskBorder. MouseDown snaps
        /// the anchor to them so grabbing a few units outside an edge does not make the selection
        /// jump.
        /// </summary>
        double selectionLeft;
        double selectionRight;
        double selectionTop;
        double selectionBottom;
        /// <summary>
        /// Fixes the content area at 800 by 450. All clamping in the mouse handlers uses this area,
        /// and Button_Click scales against the window's actual size, which is the content's because
        /// the window has no frame and sizes to its content.
        /// </summary>
        public CropWindows(FormatFactoryModel.PictureInfo Picture)
        {
            InitializeComponent();
            pictureInfo = Picture;
            content.Width = 800;
            content.Height = 450;
            // FileSourcePath must be an absolute path or URI; otherwise the Uri constructor throws
            // before the window is shown.
            imagebox.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(Picture.FileSourcePath, UriKind.Absolute));
        }

        /// <summary>
        /// A left press either starts drawing the first rectangle or, in edit mode, records the
        /// drag anchor. A right press switches back to drawing mode.
        /// </summary>
        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("BUttto Down");
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    if (isAutoCapturing)
                    {
                        startPoint = e.GetPosition(this);
                        // A position one unit short of the content edge is pushed onto the edge,
                        // for example X = 799 with width 800 becomes 800, so a selection can reach
                        // the far border.
                        if (startPoint.X == (content.Width - 1)) startPoint.X = content.Width;
                        if (startPoint.Y == (content.Height - 1)) startPoint.Y = content.Height;
                        isStarted = true;
                        isAutoCapturing = false;
                        // Leaves edit mode, so this drag draws and does not also move the old
                        // selection.
                        isCapturing = false;
                        // Capturing the mouse keeps MouseMove and MouseUp coming to the canvas
                        // while the pointer is dragged outside it; MouseUp releases it.
                        Canvas1.CaptureMouse();
                    }
                    // After a right click the release sets isCapturing again; a draw that starts
                    // above clears it, so a press runs only one of the two branches.
                    if (isCapturing)
                    {
                        startCapturing = e.GetPosition(this);//開始截圖座標
                        if (startCapturing.X == (content.Width - 1)) startCapturing.X = content.Width;
                        if (startCapturing.Y == (content.Height - 1)) startCapturing.Y = content.Height;
                        widthAtPress = SelectGrid.Width;
                        rightAtPress = startCapturing.X + SelectGrid.Width;
                        // The anchor starts at the press point, then its coordinate along the
                        // grabbed edge is replaced by that edge's exact position. For example,
                        // with the left edge at 100 and a press at X = 95, dragAnchor.X becomes 100,
                        // and a first move to 90 widens the selection by 10. With no flag set, as
                        // for a move, the press point is kept because only deltas matter.
                        dragAnchor = startCapturing;
                        if (IsLeft)
                        {
                            dragAnchor.X = selectionLeft;
                        }
                        else if (IsRight)
                        {
                            dragAnchor.X = selectionRight;
                        }
                        else if (IsTop)
                        {
                            dragAnchor.Y = selectionTop;
                        }
                        else if (IsBottom)
                        {
                            dragAnchor.Y = selectionBottom;
                        }
                        else if (IsNW)
                        {
                            dragAnchor.X = selectionLeft;
                            dragAnchor.Y = selectionTop;
                        }
                        else if (IsSE)
                        {
                            dragAnchor.X = selectionRight;
                            dragAnchor.Y = selectionBottom;
                        }
                        else if (IsNE)
                        {
                            dragAnchor.X = selectionRight;
                            dragAnchor.Y = selectionTop;
                        }
                        else if (IsSW)
                        {
                            dragAnchor.X = selectionLeft;
                            dragAnchor.Y = selectionBottom;
                        }
                    }
                }
                else if (e.RightButton == MouseButtonState.Pressed)
                {
                    //反截圖 變為都不可截圖

                    isAutoCapturing = true;
                    // The current selection stays on screen; the next left press discards it by
                    // drawing a new one.
                    isCapturing = false;
                }
        }
        /// <summary>
        /// Does three jobs in order: drawing a new rectangle, hover detection that picks a grab
        /// target and cursor, and a drag step whose branch is chosen by the cursor that hover set.
        /// </summary>
        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            
            if (e.LeftButton == MouseButtonState.Pressed && isStarted)//正在截圖
            {
                // The rectangle spans the start point and the pointer in any direction: x and y
                // are the smaller coordinates clamped at zero, and the size is the absolute
                // difference.
                endPoint = e.GetPosition(this);//結束截圖座標
                if (endPoint.X == (content.Width - 1)) endPoint.X = content.Width;
                if (endPoint.Y == (content.Height - 1)) endPoint.Y = content.Height;
                var x = Math.Min(startPoint.X, endPoint.X)>=0 ? Math.Min(startPoint.X, endPoint.X) : 0 ;
                // The end point is held at the content's actual right and bottom borders, so the
                // width cannot run past them.
                if (endPoint.X >= content.ActualWidth)
                {
                    endPoint.X =  content.ActualWidth ;
                }
                    var y = Math.Min(startPoint.Y, endPoint.Y) >=0 ? Math.Min(startPoint.Y, endPoint.Y): 0;
                if (endPoint.Y >= content.ActualHeight)
                {
                    endPoint.Y = content.ActualHeight;
                }
                var width = Math.Abs(endPoint.X - startPoint.X);
                var height = Math.Abs(endPoint.Y - startPoint.Y);
                // Once the pointer passes the left or top border, x or y is 0 and the size becomes
                // the distance from that border to the start point. For example, start X = 120
                // with the pointer at -30 gives x = 0 and width = 120.
                if (x == 0)
                {
                    width = startPoint.X;
                }
                if (y == 0)
                {
                    height = startPoint.Y;
                }
                // A 3-unit minimum keeps the grid from collapsing when the pointer is back on the
                // press point.
                width = Math.Max(width, 3);
                height = Math.Max(height, 3);
                Canvas.SetLeft(SelectGrid, x);
                Canvas.SetTop(SelectGrid, y);
                // Stored so a later move starts from where the drawing left the rectangle.
                originallyLeft = x;
                originallyTop = y;
                SelectGrid.Width = width;
                SelectGrid.Height = height;
                ResizeMaskBorder();
                RepositionSizeLabel();
            }
            else//還沒開始截圖
            {
                var newPoint = e.GetPosition(this);
                // Hover classifies the pointer against the selection rectangle. A 30-unit band
                // outside each edge counts as a grab zone, and the inside counts as a move.
                var SelectGridleft = Canvas.GetLeft(SelectGrid);
                var SelectGridtop = Canvas.GetTop(SelectGrid);
                var SelectGridright = SelectGridleft + SelectGrid.Width;
                var SelectGridbottom = SelectGridtop + SelectGrid.Height;
                // Relative to the label, so coordinates between 0 and the label's actual size mean
                // the pointer is over it.
                var newPointSizeLabel = Mouse.GetPosition(SizeLabel);
                if (isCapturing)
                {
                    //游標在製作次數按鈕上
                    if (newPointSizeLabel.X >= 0 && newPointSizeLabel.Y >= 0 && newPointSizeLabel.X <= SizeLabel.ActualWidth && newPointSizeLabel.Y <= SizeLabel.ActualHeight)
                    {
                        // The arrow cursor matches no drag branch, so pressing on the label cannot
                        // start a move or resize.
                        Cursor = Cursors.Arrow;
                    }
                    else if (newPoint.X <= SelectGridleft)//        ↗↘
                    {
                            // Hover is re-evaluated only while no left button is held, so the
                            // target picked before a press stays fixed for the whole drag.
                            if (e.LeftButton != MouseButtonState.Pressed)
                            {
                                // Left band: the pointer is within 30 units left of the edge and
                                // not left of 0. Above the top it means the NW corner, below the
                                // bottom the SW corner, otherwise the left edge. For example, with
                                // the left edge at 100, X = 80 and Y inside the selection gives
                                // IsLeft.
                                if ((newPoint.X + 30) >= SelectGridleft && newPoint.X >= 0)
                                {
                                    if (newPoint.Y <= SelectGridtop)
                                    {
                                        IsNW = true;
                                        IsSE = false;
                                        IsNE = false;
                                        IsSW = false;
                                        IsLeft = false;
                                        IsRight = false;
                                        Cursor = Cursors.SizeNWSE;
                                    }
                                    else if (newPoint.Y >= SelectGridbottom)
                                    {
                                        IsSW = true;
                                        IsNW = false;
                                        IsNE = false;
                                        IsSE = false;
                                        IsLeft = false;
                                        IsRight = false;
                                        Cursor = Cursors.SizeNESW;
                                    }
                                    else
                                    {
                                        IsLeft = true;
                                        IsRight = false;
                                        IsSW = false;
                                        IsNW = false;
                                        IsNE = false;
                                        IsSE = false;
                                        Cursor = Cursors.SizeWE;
                                    }
                                }
                                else
                                {
                                    // Farther out the arrow cursor disables every drag branch.
                                    Cursor = Cursors.Arrow;
                                }
                            }
                    }
                    else if (newPoint.X >= SelectGridright)//          ↘↗
                    {
                            if (e.LeftButton != MouseButtonState.Pressed)
                            {
                                // Right band, mirroring the left: within 30 units right of the
                                // edge and inside the content width. Above the top it means NE,
                                // below the bottom SE, otherwise the right edge.
                                if ((newPoint.X - 30) <= SelectGridright && newPoint.X <= content.ActualWidth)
                                {
                                    if (newPoint.Y <= SelectGridtop)
                                    {
                                        IsNE = true;
                                        IsSW = false;
                                        IsNW = false;
                                        IsSE = false;
                                        IsLeft = false;
                                        IsRight = false;
                                        Cursor = Cursors.SizeNESW;
                                    }
                                    else if (newPoint.Y >= SelectGridbottom)
                                    {
                                        IsNE = false;
                                        IsSW = false;
                                        IsNW = false;
                                        IsSE = true;
                                        IsLeft = false;
                                        IsRight = false;
                                        Cursor = Cursors.SizeNWSE;
                                    }
                                    else
                                    {
                                        IsRight = true;
                                        IsLeft = false;
                                        IsNE = false;
                                        IsSW = false;
                                        IsNW = false;
                                        IsSE = false;
                                        Cursor = Cursors.SizeWE;
                                    }
                                }
                                else
                                {
                                    Cursor = Cursors.Arrow;
                                }
                            }
                    }
                    else//游標沒碰到左右兩側
                    {
                            if (e.LeftButton != MouseButtonState.Pressed)
                            {
                                // Between the side bands: within 30 units above the top means the
                                // top edge, within 30 below the bottom means the bottom edge, and
                                // inside the rectangle means a move.
                                if ((newPoint.Y + 30) >= SelectGridtop && newPoint.Y >= 0 && (newPoint.Y - 30) <= SelectGridbottom && newPoint.X <= content.ActualWidth)
                                {
                                    if (newPoint.Y <= SelectGridtop)
                                    {
                                        IsTop = true;
                                        IsBottom = false;
                                        IsNE = false;
                                        IsSW = false;
                                        IsNW = false;
                                        IsSE = false;
                                        Cursor = Cursors.SizeNS;
                                    }
                                    else if (newPoint.Y >= SelectGridbottom)
                                    {
                                        IsBottom = true;
                                        IsTop = false;
                                        IsNE = false;
                                        IsSW = false;
                                        IsNW = false;
                                        IsSE = false;
                                        Cursor = Cursors.SizeNS;
                                    }
                                    else
                                    {
                                        // Inside the rectangle every flag is cleared, so MouseDown
                                        // keeps the raw press point as the anchor for the move.
                                        IsLeft = false;
                                        IsTop = false;
                                        IsRight = false;
                                        IsBottom = false;
                                        IsNE = false;
                                        IsSW = false;
                                        IsNW = false;
                                        IsSE = false;
                                        Cursor = Cursors.SizeAll;
                                    }
                                }
                                else
                                {
                                    Cursor = Cursors.Arrow;
                                }
                            }
                    }
                }
            }

            //左鍵搬移
            if ((e.LeftButton == MouseButtonState.Pressed) && isCapturing && this.Cursor == Cursors.SizeAll)
            {
                // The new position is the last position plus the pointer delta since the previous
                // event, then clamped so the whole rectangle stays in the content. For example,
                // left 100, anchor X 150 and pointer 170 give x1 = 120.
                endCapturing = e.GetPosition(this);
                 var x1 = originallyLeft + (endCapturing.X - dragAnchor.X);
                var y1 = originallyTop + (endCapturing.Y - dragAnchor.Y);
                if (x1 <= 0)
                {
                    x1 = 0;
                }
                if (y1 <= 0)
                {
                    y1 = 0;
                }
                // Keeps the far edges inside: with content 800 wide and a 300-wide selection, x1
                // is capped at 500.
                if ((content.ActualWidth - SelectGrid.Width) <= x1)
                {
                    x1 = content.ActualWidth - SelectGrid.Width;
                }
                if ((content.ActualHeight - SelectGrid.Height) <= y1)
                {
                    y1 = content.ActualHeight - SelectGrid.Height;
                }
                // The pointer is clamped before it becomes the anchor, so movement outside the
                // content adds no delta, and the rectangle follows again only once the pointer
                // comes back inside.
                if (endCapturing.X <= 0)
                {
                    endCapturing.X = 0;
                }
                if (endCapturing.X >= content.ActualWidth)
                {
                    endCapturing.X = content.ActualWidth;
                }
                if (endCapturing.Y <= 0)
                {
                    endCapturing.Y = 0;
                }
                if (endCapturing.Y >= content.ActualHeight)
                {
                    endCapturing.Y = content.ActualHeight;
                }
                Canvas.SetLeft(SelectGrid, x1);
                Canvas.SetTop(SelectGrid, y1);
                originallyLeft = x1;
                originallyTop = y1;
                dragAnchor = endCapturing;
                ResizeMaskBorder();
                RepositionSizeLabel();
            }

            //左鍵縮放 水平
            if ((e.LeftButton == MouseButtonState.Pressed) && isCapturing && this.Cursor == Cursors.SizeWE)
            {
                // Each resize step compares the pointer with the anchor, changes size and position
                // by that delta, then makes the pointer the new anchor.
                endCapturing = e.GetPosition(this);
                if (IsLeft)//左鍵縮放左側
                {
                    try
                    {
                        // Left edge: the pointer is clamped at 0 and the width grows by how far it
                        // moved left. The new left is the anchor minus that delta, which is the
                        // pointer, so the right edge stays put. For example, left 100, width 200
                        // and pointer 100 to 90 give x1 = 10, width 210 and left 90.
                        if (endCapturing.X <= 0)
                        {
                            endCapturing.X = 0;
                        }
                        var x1 = dragAnchor.X - endCapturing.X;
                        if (endCapturing.X > content.ActualWidth)
                        {
                            x1 = SelectGrid.Width - content.ActualWidth;
                            endCapturing.X = content.ActualWidth;
                        }
                        // The width never drops below 1 unit, however far the edge is dragged.
                        SelectGrid.Width = SelectGrid.Width + x1 > 0 ? SelectGrid.Width + x1 : 1;
                        Canvas.SetLeft(SelectGrid, dragAnchor.X - x1 <= content.ActualWidth ? dragAnchor.X - x1 : content.ActualWidth);
                        dragAnchor = endCapturing;
                        ResizeMaskBorder();
                        RepositionSizeLabel();
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged to the console and rethrown unchanged.
                        Console.WriteLine(ex.Message);
                        throw;
                    }

                }
                else if (IsRight)//左鍵縮放右側
                {
                    // Right edge: the width grows by the pointer's move to the right. At or past
                    // the right border, the width is set to reach exactly that border and the
                    // pointer is held there.
                    var x1 = endCapturing.X - dragAnchor.X;
                    if (endCapturing.X >= content.ActualWidth)
                    {
                        x1 = 0;
                        SelectGrid.Width = content.ActualWidth - Canvas.GetLeft(SelectGrid);
                        endCapturing.X = content.ActualWidth;
                    }
                    // When the anchor is at or left of the selection's left side, the step is
                    // ignored, so dragging the right edge across the left one leaves the width
                    // unchanged.
                    if (Canvas.GetLeft(SelectGrid) >= dragAnchor.X)
                    {
                        x1 = 0;
                    }
                    // The grid's left is already set, and a Canvas lays a child out by Left when
                    // both Left and Right are set, so the visible change comes from Width.
                    Canvas.SetRight(SelectGrid, dragAnchor.X + x1 <= content.ActualWidth ? dragAnchor.X + x1 : content.ActualWidth);
                    SelectGrid.Width = SelectGrid.Width + x1 > 0 ? SelectGrid.Width + x1 : 1;
                    dragAnchor = endCapturing;
                    ResizeMaskBorder();
                    RepositionSizeLabel();
                }
            }
            //左鍵縮放 垂直
            else if (e.LeftButton == MouseButtonState.Pressed && isCapturing && this.Cursor == Cursors.SizeNS)
            {
                endCapturing = e.GetPosition(this);
                if (IsTop)//左鍵縮放上方
                {
                    if (endCapturing.Y <= 0)
                    {
                        endCapturing.Y = 0;
                    }
                    // Top edge works like the left edge on the Y axis. For example, top 50, height
                    // 100 and pointer 50 to 40 give y1 = 10, height 110 and top 40.
                    var y1 = dragAnchor.Y - endCapturing.Y;
                    if (endCapturing.Y > content.ActualHeight)
                    {
                        y1 = SelectGrid.Height - content.ActualHeight;
                        endCapturing.Y = content.ActualHeight;
                    }
                    SelectGrid.Height = SelectGrid.Height + y1 > 0 ? SelectGrid.Height + y1 : 1;
                    Canvas.SetTop(SelectGrid, dragAnchor.Y - y1 <= content.ActualHeight ? dragAnchor.Y - y1 : content.ActualHeight);
                    dragAnchor = endCapturing;
                    ResizeMaskBorder();
                    RepositionSizeLabel();
                }
                else if (IsBottom)//左鍵縮放下方
                {
                    // Bottom edge works like the right edge on the Y axis: the height grows by the
                    // pointer's downward move and, at the bottom border, is set to reach exactly
                    // that border.
                    var y1 = endCapturing.Y - dragAnchor.Y;
                    if (endCapturing.Y >= content.ActualHeight)
                    {
                        y1 = 0;
                        SelectGrid.Height = content.ActualHeight - Canvas.GetTop(SelectGrid);
                        endCapturing.Y = content.ActualHeight;
                    }
                    // An anchor at or above the selection's top makes the step a no-op, so the
                    // bottom edge cannot be dragged across the top.
                    if (Canvas.GetTop(SelectGrid) >= dragAnchor.Y)
                    {
                        y1 = 0;
                    }
                    Canvas.SetRight(SelectGrid, dragAnchor.Y + y1 <= content.ActualHeight ? dragAnchor.Y + y1 : content.ActualHeight);
                    SelectGrid.Height = SelectGrid.Height + y1 > 0 ? SelectGrid.Height + y1 : 1;
                    dragAnchor = endCapturing;
                    ResizeMaskBorder();
                    RepositionSizeLabel();
                }
            }
            //左鍵縮放 左上/右下
            else if (e.LeftButton == MouseButtonState.Pressed && isCapturing && this.Cursor == Cursors.SizeNWSE)
            {
                // NW corner applies the left-edge rule to X and the top-edge rule to Y in the same
                // step.
                endCapturing = e.GetPosition(this);
                if (IsNW) //左鍵縮放左上角
                {
                    if (endCapturing.Y <= 0)
                    {
                        endCapturing.Y = 0;
                    }
                    if (endCapturing.X <= 0)
                    {
                        endCapturing.X = 0;
                    }
                    var x1 = dragAnchor.X - endCapturing.X;
                    var y1 = dragAnchor.Y - endCapturing.Y;
                    if (endCapturing.X > content.ActualWidth)
                    {
                        x1 = SelectGrid.Width - content.ActualWidth;
                        endCapturing.X = content.ActualWidth;
                    }
                    if (endCapturing.Y > content.ActualHeight)
                    {
                        y1 = SelectGrid.Height - content.ActualHeight;
                        endCapturing.Y = content.ActualHeight;
                    }
                    SelectGrid.Width = SelectGrid.Width + x1 > 0 ? SelectGrid.Width + x1 : 1;
                    Canvas.SetLeft(SelectGrid, dragAnchor.X - x1 <= content.ActualWidth ? dragAnchor.X - x1 : content.ActualWidth);
                    SelectGrid.Height = SelectGrid.Height + y1 > 0 ? SelectGrid.Height + y1 : 1;
                    Canvas.SetTop(SelectGrid, dragAnchor.Y - y1 <= content.ActualHeight ? dragAnchor.Y - y1 : content.ActualHeight);
                    dragAnchor = endCapturing;
                    ResizeMaskBorder();
                    RepositionSizeLabel();
                }
                else if (IsSE) //左鍵縮放右下角
                {
                    // SE corner applies the right-edge rule to X and the bottom-edge rule to Y,
                    // each with its own no-op check.
                    var x1 = endCapturing.X - dragAnchor.X;
                    var y1 = endCapturing.Y - dragAnchor.Y;
                    if (endCapturing.X >= content.ActualWidth)
                    {
                        x1 = 0;
                        SelectGrid.Width = content.ActualWidth - Canvas.GetLeft(SelectGrid);
                        endCapturing.X = content.ActualWidth;
                    }
                    if (Canvas.GetLeft(SelectGrid) >= dragAnchor.X)
                    {
                        x1 = 0;
                    }
                    if (endCapturing.Y >= content.ActualHeight)
                    {
                        y1 = 0;
                        SelectGrid.Height = content.ActualHeight - Canvas.GetTop(SelectGrid);
                        endCapturing.Y = content.ActualHeight;
                    }
                    if (Canvas.GetTop(SelectGrid) >= dragAnchor.Y)
                    {
                        y1 = 0;
                    }
                    Canvas.SetRight(SelectGrid, dragAnchor.X + x1 <= content.ActualWidth ? dragAnchor.X + x1 : content.ActualWidth);
                    SelectGrid.Width = SelectGrid.Width + x1 > 0 ? SelectGrid.Width + x1 : 1;
                    Canvas.SetBottom(SelectGrid, dragAnchor.Y + y1 <= content.ActualHeight ? dragAnchor.Y + y1 : content.ActualHeight);
                    SelectGrid.Height = SelectGrid.Height + y1 > 0 ? SelectGrid.Height + y1 : 1;
                    dragAnchor = endCapturing;
                    ResizeMaskBorder();
                    RepositionSizeLabel();
                }
            }
            //左鍵縮放 右上/左下
            else if (e.LeftButton == MouseButtonState.Pressed && isCapturing && this.Cursor == Cursors.SizeNESW)
            {
                // NE corner combines the right-edge rule on X with the top-edge rule on Y.
                endCapturing = e.GetPosition(this);
                if (IsNE) //左鍵縮放右上角
                {
                    if (endCapturing.Y <= 0)
                    {
                        endCapturing.Y = 0;
                    }
                    var y1 = dragAnchor.Y - endCapturing.Y;
                    var x1 = endCapturing.X - dragAnchor.X;
                    if (endCapturing.X >= content.ActualWidth)
                    {
                        x1 = 0;
                        SelectGrid.Width = content.ActualWidth - Canvas.GetLeft(SelectGrid);
                        endCapturing.X = content.ActualWidth;
                    }
                    if (endCapturing.Y > content.ActualHeight)
                    {
                        y1 = SelectGrid.Height - content.ActualHeight;
                        endCapturing.Y = content.ActualHeight;
                    }
                    if (Canvas.GetLeft(SelectGrid) >= dragAnchor.X)
                    {
                        x1 = 0;
                    }
                    Canvas.SetRight(SelectGrid, dragAnchor.X + x1 <= content.ActualWidth ? dragAnchor.X + x1 : content.ActualWidth);
                    SelectGrid.Width = SelectGrid.Width + x1 > 0 ? SelectGrid.Width + x1 : 1;
                    SelectGrid.Height = SelectGrid.Height + y1 > 0 ? SelectGrid.Height + y1 : 1;
                    Canvas.SetTop(SelectGrid, dragAnchor.Y - y1 <= content.ActualHeight ? dragAnchor.Y - y1 : content.ActualHeight);
                    dragAnchor = endCapturing;
                    ResizeMaskBorder();
                    RepositionSizeLabel();
                }
                else if (IsSW) //左鍵縮放左下角
                {
                    // SW corner combines the left-edge rule on X with the bottom-edge rule on Y.
                    if(endCapturing.X <= 0)
                    {
                        endCapturing.X = 0;
                    }
                    var x1 = dragAnchor.X - endCapturing.X;
                    if (endCapturing.X > content.ActualWidth)
                    {
                        x1 = SelectGrid.Width - content.ActualWidth;
                        endCapturing.X = content.ActualWidth;
                    }
                    var y1 = endCapturing.Y - dragAnchor.Y;
                    if (endCapturing.Y >= content.ActualHeight)
                    {
                        y1 = 0;
                        SelectGrid.Height = content.ActualHeight - Canvas.GetTop(SelectGrid);
                        endCapturing.Y = content.ActualHeight;
                    }
                    if (Canvas.GetTop(SelectGrid) >= dragAnchor.Y)
                    {
                        y1 = 0;
                    }
                    SelectGrid.Width = SelectGrid.Width + x1 > 0 ? SelectGrid.Width + x1 : 1;
                    Canvas.SetLeft(SelectGrid, dragAnchor.X - x1 <= content.ActualWidth ? dragAnchor.X - x1 : content.ActualWidth);
                    Canvas.SetBottom(SelectGrid, dragAnchor.Y + y1 <= content.ActualHeight ? dragAnchor.Y + y1 : content.ActualHeight);
                    SelectGrid.Height = SelectGrid.Height + y1 > 0 ? SelectGrid.Height + y1 : 1;
                    dragAnchor = endCapturing;
                    ResizeMaskBorder();
                    RepositionSizeLabel();
                }
            }
        }
        /// <summary>
        /// Any button release, including a right one, ends drawing and enters edit mode. Clearing
        /// the flags makes the next hover pick a fresh target, and releasing capture returns mouse
        /// routing to normal.
        /// </summary>
        private void Canvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            isStarted = false;//截圖結束
            isCapturing = true;
            IsLeft = false;
            IsRight = false;
            IsBottom = false;
            IsTop = false;
            IsNW = false;
            IsSE = false;
            IsNE = false;
            IsSW = false;
            Canvas1.ReleaseMouseCapture();
        }

        /// <summary>
        /// The mask covers the whole content area, and each border side is as thick as the space
        /// outside the selection on that side. For example, with content 800 by 450 and a selection
        /// at 100,50 sized 200 by 100, the thickness is 100,50,500,300 and selectionRight is 300.
        /// </summary>
        private void ResizeMaskBorder()
        {
            // The Mask is basically a huge border with a hole in the middle
            var left = Math.Max(Canvas.GetLeft(SelectGrid), 0);
            var top = Math.Max(Canvas.GetTop(SelectGrid), 0);
            // Clamping at 0 keeps every thickness non-negative when the selection reaches or
            // passes a border.
            var right = Math.Max(content.Width - left - SelectGrid.Width, 0);
            var bottom = Math.Max(content.Height - top - SelectGrid.Height, 0);
            // These edge coordinates are what MouseDown snaps the anchor to on the next press.
            selectionLeft = left;
            selectionRight = content.ActualWidth - right;
            selectionTop = top;
            selectionBottom = content.ActualHeight - bottom;
            MaskBorder.BorderThickness = new Thickness(left, top, right, bottom);
        }

        private void MobileCanvas()
        {

        }
        /// <summary>
        /// Runs on every size change of the selection grid. Its Ellipse children are visible only
        /// while the selection is at least 80 by 80 and collapsed otherwise.
        /// </summary>
        private void SelectGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var visibility = SelectGrid.Width >= 80 && SelectGrid.Height >= 80
                ? Visibility.Visible
                : Visibility.Collapsed;

            foreach (var ellipse in SelectGrid.Children.OfType<System.Windows.Shapes.Ellipse>())
            {
                ellipse.Visibility = visibility;
            }
        }
        /// <summary>
        /// Tries label positions in a fixed order and takes the first that fits, using the label's
        /// size from the last layout pass. For example, with the selection top at 10 and a label 25
        /// high, above is -16, so the left side is tried next.
        /// </summary>
        private void RepositionSizeLabel()
        {
            const double spacing = 1;
            var newLeft = 0.0;
            var newTop = 0.0;
            var newOpacity = 1.0;

            var selectionLeft = Canvas.GetLeft(SelectGrid);
            var selectionTop = Canvas.GetTop(SelectGrid);

            // 1st choice - above selection, left aligned with selection
            var above = selectionTop - SizeLabel.ActualHeight - spacing;
            // The test is strictly greater than 0, so a label that would touch the top border
            // falls through to the next choice.
            if (above > 0)
            {
                newLeft = selectionLeft;
                newTop = above;
            }
            else
            {
                // 2nd choice - to left of selection, top aligned with selection
                var left = selectionLeft - SizeLabel.ActualWidth - spacing;
                if (left > 0)
                {
                    newLeft = left;
                    newTop = selectionTop;
                }
                else
                {
                    // 3rd choice - to right of selection, top aligned with selection
                    var right = selectionLeft + SelectGrid.Width + spacing;
                    if (right + SizeLabel.ActualWidth < this.Width)
                    {
                        newLeft = right;
                        newTop = selectionTop;
                    }
                    else
                    {
                        // 4th choice - below selection, left aligned with selection
                        var below = selectionTop + SelectGrid.Height + spacing;
                        if (below + SizeLabel.ActualHeight < this.Height)
                        {
                            newLeft = selectionLeft;
                            newTop = below;
                        }
                        else
                        {
                            // 5th choice - no room around selection, put it in the 
                            // top-left corner and make it semi-transparent
                            newOpacity = 0.8;
                        }
                    }

                }
            }
            // If no choice fits, newLeft and newTop are still 0 here.
            Canvas.SetLeft(SizeLabel, newLeft);
            Canvas.SetTop(SizeLabel, newTop);
            SizeLabel.Opacity = newOpacity;

        }
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //按ecs離開
            switch (e.Key)
            {
                //按鍵盤ESC
                case Key.Escape:
                    // Hide keeps the instance and its selection, so the caller can show the same
                    // window again; Button_Click closes it instead.
                    this.Hide();
                    break;
            }
        }

        /// <summary>
        /// Scale factors are picture pixels per window unit, taken against the window's actual
        /// size. For example, a 1600-pixel-wide picture in an 800-wide window gives 2, so a
        /// selection at left 100 and 200 wide crops from pixel 200 with width 400.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var scaleWidth = pictureInfo.PictureWidth / ActualWidth;
                var scaleHeight = pictureInfo.PictureHeight / ActualHeight;
                // Replace removes every occurrence of the extension text from the name, so
                // "photo.png" becomes "photo".
                var filename = pictureInfo.FileInfo.Name.Replace(pictureInfo.FileInfo.Extension, "");
                var directory = pictureInfo.FileInfo.DirectoryName;
                if (!pictureInfo.IsGifFile)
                {
                    using (var Picture = new ImageMagick.MagickImage(pictureInfo.FileSourcePath))
                    {
                        // The int casts truncate toward zero, so the crop can be up to one pixel
                        // smaller than the scaled selection.
                        Picture.Crop(new ImageMagick.MagickGeometry((int)(Canvas.GetLeft(SelectGrid) * scaleWidth), (int)(Canvas.GetTop(SelectGrid) * scaleHeight), (uint)(SelectGrid.ActualWidth * scaleWidth), (uint)(SelectGrid.ActualHeight * scaleHeight)));
                        // Trailing underscores are trimmed before "_" plus the crop size is
                        // appended, so "photo_" yields "photo_400x200" and not a doubled
                        // underscore.
                        var onlyFileName = filename.TrimEnd('_');
                        // Still images take the extension of the chosen conversion format, and
                        // Magick.NET picks the encoder from the written file's extension.
                        var finalName = CheckFileNames(directory, onlyFileName + "_" + ((int)(SelectGrid.ActualWidth * scaleWidth)).ToString() + "x" + ((int)(SelectGrid.ActualHeight * scaleHeight)).ToString(), pictureInfo.ConvertPictureFormat.Name);
                        Picture.Write(finalName);
                        Process process = new Process();
                        process.StartInfo.FileName = "explorer";
                        // explorer with /select opens the containing folder with the new file
                        // highlighted; the quotes keep paths with spaces intact.
                        process.StartInfo.Arguments = @"/select,""" + finalName + @"""";
                        process.Start();
                        process.Dispose();
                    }
                }
                else
                {
                    using (var Gif = new ImageMagick.MagickImageCollection(pictureInfo.FileSourcePath))
                    {
                        // Coalesce expands every frame to the full canvas size, so the same crop
                        // rectangle lands at the same place in each frame.
                        Gif.Coalesce();
                        foreach (var Picture in Gif)
                        {
                            Picture.Crop(new ImageMagick.MagickGeometry((int)(Canvas.GetLeft(SelectGrid) * scaleWidth), (int)(Canvas.GetTop(SelectGrid) * scaleHeight), (uint)(SelectGrid.ActualWidth * scaleWidth), (uint)(SelectGrid.ActualHeight * scaleHeight)));
                            Picture.ResetPage();
                        }
                        var onlyFileName = filename.TrimEnd('_');
                        // Animated output keeps the source file's extension.
                        var finalName = CheckFileNames(directory, onlyFileName + "_" + ((int)(SelectGrid.ActualWidth * scaleWidth)).ToString() + "x" + ((int)(SelectGrid.ActualHeight * scaleHeight)).ToString(), pictureInfo.FileExtension);
                        Gif.Write(finalName);
                        Process process = new Process();
                        process.StartInfo.FileName = "explorer";
                        process.StartInfo.Arguments = @"/select,""" + finalName + @"""";
                        process.Start();
                        process.Dispose();
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs after every click, so the window closes whether the save succeeded or
                // threw.
                this.Close();
            }


        }

        /// <summary>
        /// Returns the first free path: index 0 adds no suffix, then "-1", "-2" and so on are
        /// tried. For example, if photo_400x200.png and photo_400x200-1.png exist, the result is
        /// photo_400x200-2.png. suffixName is expected without a leading dot, and the recursion
        /// goes one level deeper for each existing file.
        /// </summary>
        public string CheckFileNames(string directory, string fileName, string suffixName, int index = 0)
        {
            var stringIndex = index == 0 ? "" : "-" + index.ToString();
            var exportFullPath = Path.Combine(directory, fileName + stringIndex + "." + suffixName);
            //如果存在，名称对数字+1，在依次判断。
            if (File.Exists(exportFullPath))
            {
                return CheckFileNames(directory, fileName, suffixName, index + 1);
            }
            return exportFullPath;
        }

        /// <summary>
        /// Writes a console marker and does nothing else.
        /// </summary>
        private void Button_Click(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("??");
        }
    }
}
