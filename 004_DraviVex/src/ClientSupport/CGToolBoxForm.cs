/*
 * Shows a borderless message box near a corner of the primary screen's working area, each on its
 * own STA thread with its own message loop, so the caller is not blocked. Show builds the form,
 * places it with GetBoxLocation, stores it in the shared ClientMainPanelValue.tbMessageBox and
 * runs it. Closing goes through that shared reference, from either the one-shot timer or the close
 * button, and both paths set messageboxshowstate to true first.
 */
using Microsoft.Win32;
using System;
using System.Threading;
using System.Windows.Forms;

namespace ClientSupport
{
    public class CGToolBoxForm : Form
    {
        public System.Timers.Timer aliveTimer;
        private Panel paneltitle;
        private Button buttonclose;
        private System.ComponentModel.IContainer components = null;
        private TextBox textBoxMessage;
        public CGToolBoxForm(bool autoclose)
        {
            InitializeComponent();
            // Fires once, 5000 ms after being enabled, and is enabled only when autoclose is true.
            aliveTimer = new System.Timers.Timer(5000);
            aliveTimer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Tick);
            aliveTimer.AutoReset = false; //只执行一次
            aliveTimer.Enabled = autoclose;

        }
        private void timer_Tick(object sender, EventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so the close is marshalled onto the thread
            // that owns the box.
            ClientMainPanelValue.tbMessageBox.Invoke(new EventHandler(delegate
            {
                ClientMainPanelValue.messageboxshowstate = true;
                ClientMainPanelValue.tbMessageBox.Close();
            }));
        }

        private void buttonclose_Click(object sender, EventArgs e)
        {
            ClientMainPanelValue.tbMessageBox.Invoke(new EventHandler(delegate
            {
                ClientMainPanelValue.messageboxshowstate = true;
                ClientMainPanelValue.tbMessageBox.Close();
                ClientMainPanelValue.tbMessageBox.aliveTimer.Enabled = false;//这一步很关键   ，考虑下双击信任后弹出窗口不自动关闭是因为该计
                //时器没有关闭
            }));
        }

        /// <summary>
        /// 定位右上角、左下角或者右下角
        /// </summary>
        private static System.Drawing.Point GetBoxLocation(System.Drawing.Size boxsize)
        {
            System.Drawing.Point location = new System.Drawing.Point();
            // Equal widths mean the taskbar is horizontal, and a Top above zero puts it at the
            // top. Otherwise the taskbar is vertical, and a Left above zero puts it on the left.
            // The box takes the corner away from the taskbar, defaulting to bottom-right. For a
            // 1920x1040 area and a 284x162 box, bottom-right gives X = 1920-1-284 = 1635 and Y =
            // 1040-1-162 = 877.
            if (Screen.PrimaryScreen.WorkingArea.Width == Screen.PrimaryScreen.Bounds.Width)
            {

                if (Screen.PrimaryScreen.WorkingArea.Top > 0)
                {
                    location.X = Screen.PrimaryScreen.WorkingArea.Right - 1 - boxsize.Width;
                    location.Y = Screen.PrimaryScreen.WorkingArea.Top + 1;
                }
                else
                {
                    location.X = Screen.PrimaryScreen.WorkingArea.Right - 1 - boxsize.Width;
                    location.Y = Screen.PrimaryScreen.WorkingArea.Bottom - 1 - boxsize.Height;
                }

            }
            else
            {
                if (Screen.PrimaryScreen.WorkingArea.Left > 0)
                {
                    location.X = Screen.PrimaryScreen.WorkingArea.Left + 1;
                    location.Y = Screen.PrimaryScreen.WorkingArea.Bottom - 1 - boxsize.Height;
                }
                else
                {
                    location.X = Screen.PrimaryScreen.WorkingArea.Right - 1 - boxsize.Width;
                    location.Y = Screen.PrimaryScreen.WorkingArea.Bottom - 1 - boxsize.Height;
                }

            }

            return location;
        }

        public static void Show(string text)
        {
            //提示框在自己的界面线程中显示，不阻塞调用它的计时器线程
            Thread thread = new Thread(() =>
            {
                CGToolBoxForm t = new CGToolBoxForm(true);
                System.Drawing.Point pointlocation = GetBoxLocation(t.Size);
                t.StartPosition = FormStartPosition.Manual;
                t.Location = pointlocation;
                t.SetTextMessage(text);
                ClientMainPanelValue.tbMessageBox = t;
                t.Show();
                t.BringToFront();
                // Starts this thread's message loop, which returns when the form closes and lets
                // the thread end.
                Application.Run(t);
            });
            // WinForms needs an STA thread. Marking it as a background thread lets the process
            // exit without waiting for an open box.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }
        public void SetTextMessage(string messageinfo)
        {
            textBoxMessage.Text = messageinfo;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CGToolBoxForm));
            this.paneltitle = new System.Windows.Forms.Panel();
            this.buttonclose = new System.Windows.Forms.Button();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.paneltitle.SuspendLayout();
            this.SuspendLayout();
            // 
            // paneltitle
            // 
            this.paneltitle.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.paneltitle.Controls.Add(this.buttonclose);
            this.paneltitle.Location = new System.Drawing.Point(1, 0);
            this.paneltitle.Name = "paneltitle";
            this.paneltitle.Size = new System.Drawing.Size(298, 27);
            this.paneltitle.TabIndex = 0;
            // 
            // buttonclose
            // 
            this.buttonclose.BackColor = System.Drawing.Color.Transparent;
            this.buttonclose.FlatAppearance.BorderSize = 0;
            this.buttonclose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonclose.Location = new System.Drawing.Point(250, 1);
            this.buttonclose.Name = "buttonclose";
            this.buttonclose.Size = new System.Drawing.Size(30, 30);
            this.buttonclose.TabIndex = 0;
            this.buttonclose.Text = "×";
            this.buttonclose.UseVisualStyleBackColor = false;
            this.buttonclose.Click += new System.EventHandler(this.buttonclose_Click);
            // 
            // textBoxMessage
            // 
            this.textBoxMessage.BackColor = System.Drawing.Color.White;
            this.textBoxMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxMessage.Location = new System.Drawing.Point(34, 73);
            this.textBoxMessage.Multiline = true;
            this.textBoxMessage.Name = "textBoxMessage";
            this.textBoxMessage.Size = new System.Drawing.Size(209, 56);
            this.textBoxMessage.TabIndex = 1;
            // 
            // CGToolBoxForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(284, 162);
            this.Controls.Add(this.textBoxMessage);
            this.Controls.Add(this.paneltitle);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "CGToolBoxForm";
            this.Text = "CGToolBoxForm";
            this.paneltitle.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

}
