/*
 * Hosts a white drawing surface inside a gray, auto-scrolling container, centres it with a margin
 * when there is room, and keeps keyboard focus on an invisible text box. Callers draw off-screen
 * through the lazily created Canvas graphics or CanvasImage bitmap, then pass a finished picture
 * to SetItemsImage. SetCanvasSize clamps the requested size and repositions the surface. Any
 * resize of the surface disposes the cached bitmap and graphics, so references obtained before a
 * resize must be fetched again afterwards.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Brisalin.LANLEVO.Basics.FlowSetting
{
    class CanvasBox : UserControl
    {
        private Canvas flowCanvas;
        private TextBox txtRBFocus;
        private Label lblLeftTop;

        /// <summary>
        /// Off-screen bitmap matching flowCanvas's size; null until first requested and again after
        /// each surface resize.
        /// </summary>
        private Bitmap _canvasImage = null;
        /// <summary>
        /// Drawing context over _canvasImage; it shares the bitmap's lifetime, so both are created
        /// and discarded together.
        /// </summary>
        private Graphics _canvasGraphics = null;

        private System.ComponentModel.IContainer components = null;

        public CanvasBox()
        {
            InitializeComponent();

            this.AutoScroll = true;
            flowCanvas.BackColor = Color.White;
            txtRBFocus.ReadOnly = true;
            // A zero-size read-only box can hold focus and receive keys without showing anything;
            // clicks and focus on this control or the surface are redirected to it.
            txtRBFocus.Size = Size.Empty;

            this.ClientSizeChanged += new EventHandler(CanvasBox_ClientSizeChanged);
            this.MouseDown += new MouseEventHandler(CanvasBox_MouseDown);
            this.GotFocus += new EventHandler(CanvasBox_GotFocus);
            flowCanvas.GotFocus += new EventHandler(CanvasBox_GotFocus);
            flowCanvas.MouseDown += new MouseEventHandler(CanvasBox_MouseDown);
            // When the canvas is resized, the cached bitmap and graphics are disposed and dropped
            // so the next access builds them at the new size.
            flowCanvas.SizeChanged += new EventHandler(flowCanvas_SizeChanged);
        }

        /// <summary>
        /// Exposed so callers can attach keyboard handlers to the control that actually keeps
        /// focus.
        /// </summary>
        public Control KeyControl
        {
            get
            {
                return txtRBFocus;
            }
        }

        public Control CanvasControl
        {
            get
            {
                return flowCanvas;
            }
        }

        public Size CanvasSize
        {
            get
            {
                return flowCanvas.Size;
            }
        }

        public Bitmap CanvasImage
        {
            get
            {
                // Created on demand at the surface's current size, so the bitmap always matches
                // the surface until the next resize.
                if (_canvasImage == null)
                {
                    _canvasImage = new Bitmap(flowCanvas.Size.Width, flowCanvas.Size.Height);
                }
                return _canvasImage;
            }
        }

        public Graphics Canvas
        {
            get
            {
                if (_canvasGraphics == null)
                {
                    // The bitmap is created here too, so Canvas and CanvasImage always refer to
                    // the same bitmap.
                    if (_canvasImage == null)
                    {
                        _canvasImage = new Bitmap(flowCanvas.Size.Width, flowCanvas.Size.Height);
                    }
                    _canvasGraphics = GetGraphicsFromImage(_canvasImage);
                }
                return _canvasGraphics;
            }
        }

        public Image CanvasBackgroundImage
        {
            get
            {
                return flowCanvas.BackgroundImage;
            }
            set
            {
                flowCanvas.BackgroundImage = value;
            }
        }

        private void flowCanvas_SizeChanged(object sender, EventArgs e)
        {
            if (_canvasGraphics != null)
            {
                // The graphics is disposed before the bitmap it draws into.
                _canvasGraphics.Dispose();
            }
            if (_canvasImage != null)
            {
                _canvasImage.Dispose();
            }
            _canvasImage = null;
            _canvasGraphics = null;
        }

        private void CanvasBox_ClientSizeChanged(object sender, EventArgs e)
        {
            SetCanvasLocation();
        }

        private void CanvasBox_MouseDown(object sender, MouseEventArgs e)
        {
            txtRBFocus.Focus();
        }

        private void CanvasBox_GotFocus(object sender, EventArgs e)
        {
            txtRBFocus.Focus();
        }

        public void SetCanvasSize(Size value)
        {
            if (value.IsEmpty)
            {
                // An empty size falls back to the minimum; otherwise each side is clamped on its
                // own, e.g. (50, 300) becomes (100, 300).
                flowCanvas.Size = Consts.CANVAS_SIZE_MIN;
            }
            else
            {
                flowCanvas.Size = new Size(
                    Math.Max(value.Width, Consts.CANVAS_SIZE_MIN.Width),
                    Math.Max(value.Height, Consts.CANVAS_SIZE_MIN.Height));
            }
            // Centring depends on the surface size, so it is repositioned after every size change.
            SetCanvasLocation();
        }

        internal void SetSmoothingMode(Graphics graphics)
        {
            graphics.SmoothingMode = SmoothingMode.HighQuality;
        }

        internal void SetItemsImage(Image image)
        {
            flowCanvas.Image = image;
        }

        protected override Point ScrollToControl(Control activeControl)
        {
            // Returning the current scroll position stops the view from jumping when the
            // off-canvas focus box gains focus.
            return this.DisplayRectangle.Location;
        }

        private void SetCanvasLocation()
        {
            int left = GetCanvasLeft();
            int top = GetCanvasTop();
            flowCanvas.Location = new Point(left, top);
            // Placing the focus box a margin beyond the surface's bottom-right corner extends the
            // scrollable area by that margin.
            txtRBFocus.Location = new Point(flowCanvas.Right + Consts.CANVAS_MARGIN, flowCanvas.Bottom + Consts.CANVAS_MARGIN);
        }

        private int GetCanvasTop()
        {
            // Spare height after margins on both sides; e.g. client 500, surface 390, margin 4
            // gives delta 102 and a top of 4 + 51 plus the anchor offset.
            int delta = this.ClientSize.Height - flowCanvas.Height - Consts.CANVAS_MARGIN - Consts.CANVAS_MARGIN;
            if (0 < delta)
            {
                // lblLeftTop sits at the origin of the scrolled content, so adding its position
                // keeps placement relative to the content rather than the visible area.
                return Consts.CANVAS_MARGIN + delta / 2 + lblLeftTop.Top;
            }
            // When there is no spare room, the surface stays at the margin and the rest is reached
            // by scrolling.
            return Consts.CANVAS_MARGIN + lblLeftTop.Top;
        }

        private int GetCanvasLeft()
        {
            int delta = this.ClientSize.Width - flowCanvas.Width - Consts.CANVAS_MARGIN - Consts.CANVAS_MARGIN;
            if (0 < delta)
            {
                return Consts.CANVAS_MARGIN + delta / 2 + lblLeftTop.Left;
            }
            return Consts.CANVAS_MARGIN + lblLeftTop.Left;
        }

        private Graphics GetGraphicsFromImage(Image image)
        {
            Graphics result = Graphics.FromImage(image);
            // Every graphics created here uses high-quality smoothing.
            SetSmoothingMode(result);
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 自动生成的代码
        
        private void InitializeComponent()
        {
            this.flowCanvas = new Canvas();
            this.txtRBFocus = new TextBox();
            this.lblLeftTop = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.flowCanvas)).BeginInit();
            this.SuspendLayout();
            // 
            // flowCanvas
            // 
            this.flowCanvas.BackColor = Color.White;
            this.flowCanvas.Cursor = Cursors.Default;
            this.flowCanvas.Location = new Point(4, 4);
            this.flowCanvas.Name = "flowCanvas";
            this.flowCanvas.Size = new Size(390, 390);
            this.flowCanvas.TabIndex = 0;
            this.flowCanvas.TabStop = false;
            this.txtRBFocus.Location = new Point(0, 0);
            this.txtRBFocus.Multiline = true;
            this.txtRBFocus.Name = "txtRBFocus";
            this.txtRBFocus.Size = new Size(100, 21);
            this.txtRBFocus.TabIndex = 1;
            //
            //lblLeftTop
            //
            this.lblLeftTop.AutoSize = true;
            this.lblLeftTop.Location = new Point(0, 0);
            this.lblLeftTop.Name = "lblLeftTop";
            this.lblLeftTop.Size = new Size(0, 12);
            this.lblLeftTop.TabIndex = 2;
            // 
            // CanvasBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = Color.Gray;
            this.Controls.Add(this.lblLeftTop);
            this.Controls.Add(this.txtRBFocus);
            this.Controls.Add(this.flowCanvas);
            this.Cursor = Cursors.No;
            this.Name = "CanvasBox";
            this.Size = new Size(398, 398);
            ((System.ComponentModel.ISupportInitialize)(this.flowCanvas)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
