/*
 * Builds a three-by-three TableLayoutPanel that fills the form: a title label across the top row,
 * a multiline text box across the middle row and three buttons in the bottom row. Sizes come from
 * row and column rules rather than fixed positions, so the layout follows the window as it is
 * resized.
 */
using System.Windows.Forms;

namespace JalvoRo
{

    public class ResponsiveForm : Form
    {
        private TableLayoutPanel mainLayout;
        private Button button1, button2, button3;
        private TextBox textBox1;
        private Label label1;

        public ResponsiveForm()
        {
            CreateResponsiveLayout();
        }

        private void CreateResponsiveLayout()
        {
            // 主布局面板
            mainLayout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 3,
                RowCount = 3,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };

            // 设置列宽百分比
            mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30));
            // Columns share the width 30/40/30, so on a 500 px wide panel the buttons get about
            // 150, 200 and 150 px.
            mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40));
            mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30));

            // 设置行高
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            // The first row fits the label, the last row is a fixed 50 px for the buttons, and the
            // middle row takes all the remaining height.
            mainLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            mainLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 50));

            // 创建控件
            label1 = new Label { Text = "标题", Anchor = AnchorStyles.Left | AnchorStyles.Right, TextAlign = System.Drawing.ContentAlignment.MiddleCenter, AutoSize = true };
            // Anchored top, left and right, the text box stretches across its row but keeps its
            // own height instead of filling the middle row.
            textBox1 = new TextBox { Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, Multiline = true, ScrollBars = ScrollBars.Vertical };
            // Left and right anchors stretch each button to its column width, and the bottom
            // anchor places it at the bottom of the 50 px row.
            button1 = new Button { Text = "按钮1", Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, AutoSize = true };
            button2 = new Button { Text = "按钮2", Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, AutoSize = true };
            button3 = new Button { Text = "按钮3", Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, AutoSize = true };

            // 添加到布局
            mainLayout.Controls.Add(label1, 0, 0);
            // Spanning all three columns lets the centered title use the full width.
            mainLayout.SetColumnSpan(label1, 3);

            mainLayout.Controls.Add(textBox1, 0, 1);
            mainLayout.SetColumnSpan(textBox1, 3);

            mainLayout.Controls.Add(button1, 0, 2);
            mainLayout.Controls.Add(button2, 1, 2);
            mainLayout.Controls.Add(button3, 2, 2);

            Controls.Add(mainLayout);
        }
    }
}
