/*
 * Shows a notification popup without taking focus. It sits 10 pixels inside the bottom-right
 * corner of the primary screen's working area, with an image on the left and a white panel on the
 * right holding the title, subtitle, optional tag, and settings and close buttons. The constructor
 * builds every control first and only then hooks a shared click handler onto each non-excluded
 * control, so clicking anywhere raises Action with "click" and closes the popup. The settings
 * button instead raises "setting", and the close button raises "close" and closes. WndProc and
 * OnMouseDown strip the system frame and let a left-drag move the window.
 */
using Common;
using static Common.Constants;
using Common.Extensions;
using Common.Utils;
using Serilog;
using System.Runtime.InteropServices;

namespace JalvoRo
{
    public class HNotificationForm : Form
    {
        public struct MARGINS
        {
            public int leftWidth; public int rightWidth; public int topHeight; public int bottomHeight;
        };
        [DllImport("dwmapi.dll")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMarInset);


        HashSet<Control> ExcludedControls = new HashSet<Control>(); // 不需要触发全局点击的控件

        public HNotificationForm(string title,string subtitle,string tag,string image)
        {
            _title = title;
            _subtitle = subtitle;
            _tag = tag;
            // Falls back to the bundled background image when IsNullOrEmpty holds for image.
            _image = image.IsNullOrEmpty() ? "Resources/Assets/background.jpg" : image;
            InitializeComponent();
            // Must follow InitializeComponent, which creates the child controls and fills
            // ExcludedControls; run earlier, there would be no children to hook, and the buttons
            // would not yet be excluded.
            SetupSelectiveClickHandling();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // With this style, showing or clicking the popup does not take activation from the
                // window the user is working in.
                cp.ExStyle |= 0x08000000;  // WS_EX_NOACTIVATE
                return cp;
            }
        }
        private string _subtitle;
        private string _title;
        private string _tag;
        private string _image;
        private System.Windows.Forms.Timer autoCloseTimer;
        public EventHandler<string> Action;
        private Action<object> GlobalClickAction; // 全局点击
        void SetupSelectiveClickHandling()
        {
            // 设置默认的全局点击处理
            GlobalClickAction = (sender) =>
            {
                Action?.Invoke(this, "click");
                Close();
            };

            // 为当前窗体及其所有子控件添加部分点击事件处理
            AddSelectiveClickEvents(this);
        }
        /// <summary>
        /// Detaching before attaching keeps a repeated walk from subscribing OnGlobalClick twice.
        /// The children of an excluded control are still visited.
        /// </summary>
        void AddSelectiveClickEvents(Control parent)
        {
            if (!ExcludedControls.Contains(parent))
            {
                parent.Click -= OnGlobalClick;
                parent.Click += OnGlobalClick;
            }

            foreach (Control c in parent.Controls)
            {
                AddSelectiveClickEvents(c);
            }
        }
        void OnGlobalClick(object sender, EventArgs e)
        {
            if (!ExcludedControls.Contains((Control)sender))
            {
                GlobalClickAction?.Invoke(sender);
            }
        }
        /// <summary>
        /// Returns all descendants depth-first, parent before its children, without the container
        /// itself.
        /// </summary>
        IEnumerable<Control> GetAllControls(Control container)
        {
            var controls = new List<Control>();
            foreach (Control control in container.Controls)
            {
                controls.Add(control);
                controls.AddRange(GetAllControls(control));
            }
            return controls;
        }
        /// <summary>
        /// The image is drawn 100 pixels high, with its width scaled by integer math plus one. For
        /// example, a 400x200 image gives 400*100/200+1 = 201, so the form is 201+178 = 379 wide.
        /// The arrow sits 5 pixels before the end of the measured subtitle text, capped at 144.
        /// </summary>
        void InitializeComponent()
        {
            var background_img = System.Drawing.Image.FromFile(_image);
            int imageHeight = 100;
            int imageWidth = background_img.Width * imageHeight / background_img.Height + 1;


            // 设置窗体样式
            this.FormBorderStyle = FormBorderStyle.Sizable;
            // 设置窗体不显示在任务栏
            this.ShowInTaskbar = false;
            // 设置窗体置顶
            this.TopMost = true; // 窗体置顶
            this.StartPosition = FormStartPosition.Manual;
            this.BackColor = Color.White;
            // 设置窗体大小和位置（右下角）
            this.Width = imageWidth + 178; // 宽度
            this.Height = imageHeight; // 高度
            this.Icon = new Icon("Resources/Assets/app.ico");
            // 添加点击事件
            this.Click += (s, e) => {
                Action?.Invoke(this, "click");
                this.Close();
            };
            // 获取主屏幕工作区域
            Rectangle screen = Screen.PrimaryScreen.WorkingArea;
            this.Location = new Point(screen.Right - this.Width - 10, screen.Bottom - this.Height - 10);


            // 创建标签
            var left_space = new Label
            {
                Cursor = Cursors.Hand, // 添加手形鼠标指针
                Font = new Font("Microsoft YaHei", 14, FontStyle.Regular, GraphicsUnit.Pixel),
                ForeColor = Color.FromArgb(100, 100, 100),
                Location = new Point(0, 0),
                Size = new Size(1, imageHeight),
                BackColor = Color.FromArgb(24, Color.Black)
            };
            var title = new Label
            {
                Cursor = Cursors.Hand, // 添加手形鼠标指针
                Text = _title,
                Location = new Point(10, 38),
                Font = new Font("Microsoft YaHei", 14, FontStyle.Regular, GraphicsUnit.Pixel),
                ForeColor = Color.FromArgb(27, 27, 27),
                AutoEllipsis = true,
                Size = new Size(158, 24),
                BackColor = Color.Transparent
            };

            var tag = new RoundedLabel
            {
                Cursor = Cursors.Hand, // 添加手形鼠标指针
                Location = new Point(8, 70), // 位置
                Padding = new Padding(10, 4, 10, 4), // 设置内边距
                AutoSize = true, // 自动调整大小
                MaximumSize = new Size(0, 25), // 宽度不限制，最大高度25像素
                Text = this._tag, // 设置文本
                Visible = !_tag.IsNullOrEmpty(), // 是否显示
                Font = new Font("Microsoft YaHei", 12, FontStyle.Regular, GraphicsUnit.Pixel),
                TextAlign = ContentAlignment.MiddleCenter, // 文本居中对齐
                BorderRadius = 12, // 圆角半径
                BackgroundColor = Color.FromArgb(154, Color.Black),
                BorderWidth = 0, // 边框宽度
                ForeColor = Color.White, // 文字颜色
            };

            var subtitle = new Label
            {
                Cursor = Cursors.Hand, // 添加手形鼠标指针
                Text = _subtitle,
                Font = new Font("Microsoft YaHei", 12, FontStyle.Regular, GraphicsUnit.Pixel),
                ForeColor = Color.FromArgb(100, 100, 100),
                Location = new Point(12, 64),
                Size = new Size(144, 16), // 缩小副标题区域避让箭头
                AutoEllipsis = true, // 启用自动省略
                BackColor = Color.Transparent
            };
            // 计算副标题的实际文字宽度
            var subtitleTextSize = System.Windows.Forms.TextRenderer.MeasureText(_subtitle, subtitle.Font);
            int subtitleActualWidth = Math.Min(subtitleTextSize.Width, 144); // 限制在标签可用宽度内

            // 设置按钮的初始位置（在图片的绝对位置）
            var arrow_icon = new PictureBox
            {
                Cursor = Cursors.Hand,
                Location = new Point(12 + subtitleActualWidth - 5, 66), // 绝对位置：在文字区域的右下角
                Size = new Size(14, 14),
                SizeMode = PictureBoxSizeMode.Zoom, // 设置图片缩放模式
                Image = System.Drawing.Image.FromFile("Resources/Assets/enter.png"), // 设置图片
                BackColor = Color.Transparent // 设置背景为透明
            };
            var close_btn = new AnimatedTransparentImageButton
            {
                Cursor = Cursors.Hand, // 添加手形鼠标指针
                Size = new Size(24, 24), // 设置按钮大小为 24x24 像素
                Location = new Point(150, 4),
                NormalImage = System.Drawing.Image.FromFile("Resources/Assets/close_black_normal.png"),
                HoverImage = System.Drawing.Image.FromFile("Resources/Assets/close_black_hover.png"),
                PressedImage = System.Drawing.Image.FromFile("Resources/Assets/close_black_pressed.png"),
                DisabledImage = System.Drawing.Image.FromFile("Resources/Assets/close_black_disable.png"),
                BackColor = Color.Transparent, // 背景透明
                EnableScaleAnimation = false,    // 禁用缩放动画
                EnableFadeAnimation = false      // 禁用渐变动画
            };
            close_btn.Click += (s, e) => {
                Action?.Invoke(this, "close");
                this.Close();
            };
            ExcludedControls.Add(close_btn); // 添加到不需要触发click的列表

            // 创建悬停提示容器
            var TooltipPanel = new AnimatedBackgroundPanel
            {
                Cursor = Cursors.Hand,
                Location = new Point(94, 30),
                Size = new Size(82, 46),
                BackgroundImage = System.Drawing.Image.FromFile("Resources/Assets/tooltip_bg.png"), // 设置提示背景图片
                BackgroundImageLayout = ImageLayout.Zoom, // 缩放背景图片以适应 Panel 大小
                Visible = false
            };

            var tooltip_label = new RoundedLabel()
            {
                Cursor = Cursors.Hand, // 添加手形鼠标指针
                Location = new Point(9, 5), // 相对于面板的位置
                Size = new Size(65, 29),
                Text = "管理通知", // 提示文本
                Font = new Font("Microsoft YaHei", 12, FontStyle.Regular, GraphicsUnit.Pixel),
                BackgroundColor = Color.Transparent,
                BorderWidth = 0,
                ForeColor = Color.FromArgb(27, 27, 27)
            };
            var setting_btn = new AnimatedTransparentImageButton
            {
                Cursor = Cursors.Hand, // 添加手形鼠标指针
                Size = new Size(24, 24), // 设置按钮大小为 24x24 像素
                Location = new Point(122, 4),
                NormalImage = System.Drawing.Image.FromFile("Resources/Assets/setting_black_normal.png"),
                HoverImage = System.Drawing.Image.FromFile("Resources/Assets/setting_black_hover.png"),
                PressedImage = System.Drawing.Image.FromFile("Resources/Assets/setting_black_pressed.png"),
                DisabledImage = System.Drawing.Image.FromFile("Resources/Assets/setting_white_disable.png"),
                BackColor = Color.Transparent, // 背景透明
                EnableScaleAnimation = false,    // 禁用缩放动画
                EnableFadeAnimation = false      // 禁用渐变动画
            };
            setting_btn.Click += (s, e) => {
                Action?.Invoke(this, "setting");
            };
            setting_btn.MouseEnter += (s, e) =>
            {
                TooltipPanel.Visible = true;
            };
            setting_btn.MouseLeave += (s, e) =>
            {
                TooltipPanel.Visible = false;
            };
            ExcludedControls.Add(setting_btn);

            var icon = new PictureBox
            {
                // 添加手形鼠标指针
                Cursor = Cursors.Hand,
                // 设置按钮大小和位置
                Size = new Size(24, 24),
                Location = new Point(3, 3),
                // 设置图片缩放模式
                SizeMode = PictureBoxSizeMode.Zoom,
                // 加载图片
                Image = System.Drawing.Image.FromFile("Resources/Assets/h_logo.png"),
                // 设置背景为透明
                BackColor = Color.Transparent
            };

            //图片左侧黑色半透明阴影
            var left_shadow_bg = new AnimatedBackgroundPanel
            {
                Cursor = Cursors.Hand,
                Location = new Point(1, 1),
                Size = new Size(178, 100),
                BackgroundImage = System.Drawing.Image.FromFile("Resources/Assets/h_title_shadow.png"),
                BackgroundImageLayout = ImageLayout.Zoom // 设置背景图片布局为缩放
            };
            // 启用双缓冲，这样可以减少闪烁
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            // 创建一个 TableLayoutPanel控件
            TableLayoutPanel tableLayoutPanel = new TableLayoutPanel
            {
                Cursor = Cursors.Hand,
                Dock = DockStyle.Fill, // 让 TableLayoutPanel 占满窗体
                ColumnCount = 0, // 设置列数为 0
                RowCount = 3,  // 设置行数为 3
                AutoSize = true,            // 启用自动调整大小
                BackColor = Color.Transparent,
                AutoSizeMode = AutoSizeMode.GrowAndShrink, // 自动增长和收缩
            };

            var background_img_panel = new AnimatedBackgroundPanel
            {
                Cursor = Cursors.Hand,
                Margin = new Padding(0),
                Size = new Size(imageWidth, imageHeight),
                BackgroundImageLayout = ImageLayout.Zoom,
                BackgroundGif = System.Drawing.Image.FromFile(_image), // 设置为 GIF 背景
                BackColor = Color.Transparent
            };
            left_shadow_bg.Controls.Add(icon);
            left_shadow_bg.Controls.Add(tag);
            background_img_panel.Controls.Add(left_shadow_bg);
            var normal_bg = new Panel
            {
                Margin = new Padding(0),
                Size = new Size(298, imageHeight),
                BackColor = Color.White,
            };
            TooltipPanel.Controls.Add(tooltip_label);
            normal_bg.Controls.Add(setting_btn);
            normal_bg.Controls.Add(TooltipPanel);
            normal_bg.Controls.Add(close_btn);
            normal_bg.Controls.Add(left_space);
            normal_bg.Controls.Add(title);
            normal_bg.Controls.Add(subtitle);
            normal_bg.Controls.Add(arrow_icon);
            arrow_icon.BringToFront();
            TooltipPanel.BringToFront();


            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tableLayoutPanel.Controls.Add(background_img_panel, 0, 0);
            tableLayoutPanel.Controls.Add(normal_bg, 1, 0);

            this.Controls.Add(tableLayoutPanel); // 添加 TableLayoutPanel 到窗体


        }

        /// <summary>
        /// A 5000 ms timer whose only tick action is stopping itself, so it fires once.
        /// </summary>
        void SetupAutoClose()
        {
            autoCloseTimer = new System.Windows.Forms.Timer();
            autoCloseTimer.Interval = 5000; // 5秒后触发
            autoCloseTimer.Tick += (sender, e) =>
            {
                autoCloseTimer.Stop();
            };
            autoCloseTimer.Start();
        }
        // 添加阴影效果
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // The shadow rectangle is offset by 2 pixels, so after the white rectangle is painted
            // over it, a translucent strip remains along the right and bottom edges.
            Rectangle shadowRect = new Rectangle(2, 2, this.Width - 2, this.Height - 2);
            using (SolidBrush shadowBrush = new SolidBrush(Color.FromArgb(50, 0, 0, 0)))
            {
                g.FillRectangle(shadowBrush, shadowRect);
            }

            Rectangle mainRect = new Rectangle(0, 0, this.Width - 2, this.Height - 2);
            using (SolidBrush mainBrush = new SolidBrush(Color.White))
            {
                g.FillRectangle(mainBrush, mainRect);
            }

            using (Pen pen = new Pen(Color.FromArgb(200, 200, 200), 1))
            {
                g.DrawRectangle(pen, mainRect);
            }
        }


        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left) // 检查是否是左侧按键
            {
                this.Capture = false;
                // Posing as a caption press (wParam 2, HTCAPTION) makes Windows run its own move
                // loop, which is why mouse capture is released first.
                var msg = Message.Create(Handle, 0xA1, new IntPtr(0x2), IntPtr.Zero); // 0xA1 是 WM_NCLBUTTONDOWN 消息
                WndProc(ref msg);
            }
            // 忽略其他按键
        }


        // 扩展边框到客户端区
        protected override void WndProc(ref Message m)
        {
            const int WM_NCCALCSIZE = 0x83;

            if (m.Msg == 0x0006) // WM_ACTIVATE
            {
                MARGINS margin
                = new MARGINS()
                {
                    leftWidth = 0,
                    rightWidth = 0,
                    topHeight = 0,
                    bottomHeight = 1
                };
                // Extends the DWM frame one pixel into the bottom of the client area. The message
                // still falls through to base.WndProc below.
                DwmExtendFrameIntoClientArea(base.Handle, ref margin);

                m.Result = (nint)0;
            }
            // 禁用非客户端区绘制
            if (m.Msg == WM_NCCALCSIZE && m.WParam == new IntPtr(1))
            {
                // 防止绘制非客户端区域
                m.Result = IntPtr.Zero;
                // Skipping base handling keeps the default frame from being subtracted, so the
                // client area fills the whole Sizable window.
                return;
            }

            base.WndProc(ref m);
        }

    }
}
