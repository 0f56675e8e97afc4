/*
 * A fixed-size dialog with no title-bar buttons and no taskbar entry that shows a centred prompt
 * and an optional cancel button. Both properties read and write those two controls directly, and
 * clicking cancel simply closes the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuateRel.UI
{
    /// <summary>
    /// 异步命令执行时的等待窗体
    /// </summary>
    public class Form_ProcessingEx : Form
    {
        private readonly Label _labelText;
        private readonly Button _buttonCancel;

        public Form_ProcessingEx()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 90);
            _labelText = new Label
            {
                Location = new Point(12, 12),
                Size = new Size(296, 36),
                TextAlign = ContentAlignment.MiddleCenter,
            };
            // Hidden by default, so no cancel is offered until IsShowCancelButton is set to true.
            _buttonCancel = new Button
            {
                Text = "取消",
                Location = new Point(122, 56),
                Size = new Size(75, 23),
                Visible = false,
            };
            //取消即关闭等待窗体
            _buttonCancel.Click += (sender, e) => Close();
            Controls.Add(_labelText);
            Controls.Add(_buttonCancel);
        }

        /// <summary>
        /// 是否显示取消按钮
        /// </summary>
        public bool IsShowCancelButton
        {
            // Control.Visible reports actual on-screen visibility, so this reads false before the
            // dialog is shown, even after being set to true.
            get { return _buttonCancel.Visible; }
            set { _buttonCancel.Visible = value; }
        }

        /// <summary>
        /// 显示的提示文本
        /// </summary>
        public string ProcessText
        {
            get { return _labelText.Text; }
            set { _labelText.Text = value; }
        }
    }
}
