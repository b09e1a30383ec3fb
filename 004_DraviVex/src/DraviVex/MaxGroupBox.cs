/*
 * A GroupBox that paints its own frame and caption and stacks child controls downward using the
 * shared cursor posy. Add methods that take a height and a y gap place the child at posy + y and
 * then advance posy by y + height, so the order of calls sets the vertical layout. The other Add
 * methods place the child at the coordinates given and leave posy alone. Every Add method puts the
 * child into Controls and makes it visible.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DraviVex
{
    public class MaxGroupBox : GroupBox
    {
        /// <summary>
        /// Y offset where the next stacked child goes. It starts at 0 and is moved only by the
        /// stacking Add methods and by the two-argument AddCheckbox overloads.
        /// </summary>
        public int posy = 0;
        public MaxGroupBox(int width, int height)
        {
            this.Width = width;
            this.Height = height;
            this.Text = null;
            this.Paint += new PaintEventHandler(MaxGroupBox_Paint);
           
        }

        /// <summary>
        /// Only this constructor sets the dark background, white text and bold font; the sized
        /// constructor keeps the GroupBox defaults.
        /// </summary>
        public MaxGroupBox()
        {
            this.Text = null;
            this.Paint += new PaintEventHandler(MaxGroupBox_Paint);
            this.BackColor = Color.FromArgb(68, 68, 68);
            this.ForeColor = Color.White;
            this.Font = new Font("微软雅黑", 11f, FontStyle.Bold);
        }

        /// <summary>
        /// Replaces the standard frame: the border line runs at y = 7 and leaves a gap where the
        /// caption is drawn. A new pen and brush are made and disposed on every repaint.
        /// </summary>
        private void MaxGroupBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Pen _linePen = new Pen(Color.FromArgb(17, 17, 17));
            SolidBrush _textBrush = new SolidBrush(Color.Red);

             // Clearing first wipes whatever the base GroupBox drew, so only the custom frame
             // stays visible.
             e.Graphics.Clear(this.BackColor);
                    e.Graphics.DrawString(this.Text, this.Font, _textBrush, 10, 1);
                    e.Graphics.DrawLine(_linePen, 1, 7, 8, 7);

                    // The top line resumes after the measured caption width. For a caption 60 px
                    // wide it runs from x = 68 to Width - 2, leaving x 8 to 68 open for the text.
                    e.Graphics.DrawLine(_linePen, e.Graphics.MeasureString(this.Text, this.Font).Width + 8, 7, this.Width - 2, 7);

                    e.Graphics.DrawLine(_linePen, 1, 7, 1, this.Height - 2);
                    e.Graphics.DrawLine(_linePen, 1, this.Height - 2, this.Width - 2, this.Height - 2);
                    e.Graphics.DrawLine(_linePen, this.Width - 2, 7, this.Width - 2, this.Height - 2);
                    _linePen.Dispose();
                    _textBrush.Dispose();

        }

        public void AddGroupBox(GroupBox addGroupBox, int left, int height, int y)
        {
            // Example: with posy 0, y 10 and height 30, Top is 10 and posy becomes 40. A following
            // call with y 5 then lands at Top 45.
            addGroupBox.Top = posy + y;
            posy += y + height;
            addGroupBox.Left = left;
            this.Controls.Add(addGroupBox);
            addGroupBox.Visible = true;
            addGroupBox.Show();
        }

        public void AddFunctionButton(Button addFunctionButton, int left, int height, int y)
        {
            addFunctionButton.Top = posy + y;
            posy += y + height;
            addFunctionButton.Left = left;
            this.Controls.Add(addFunctionButton);
            addFunctionButton.Visible = true;
            addFunctionButton.Show();
        }

        /// <summary>
        /// Uses the same posy + y top but does not advance posy, so the next stacked control can
        /// share this row.
        /// </summary>
        public void AddFunctionButtonWithoutPosAdd(Button addFunctionButton, int left, int y)
        {
            addFunctionButton.Top = posy + y;
            addFunctionButton.Left = left;
            this.Controls.Add(addFunctionButton);
            addFunctionButton.Visible = true;
            addFunctionButton.Show();
        }

        public void AddListbox(ListBox addListBox, int left, int height, int y)
        {
            addListBox.Top = posy + y;
            posy += y + height;
            addListBox.Left = left;
            this.Controls.Add(addListBox);
            addListBox.Visible = true;
            addListBox.Show();
        }

        public void AddTextbox(TextBox addTextBox, int left, int height, int y)
        {
            addTextBox.Top = posy + y;
            posy += y + height;
            addTextBox.Left = left;
            this.Controls.Add(addTextBox);
            addTextBox.Visible = true;
            addTextBox.Show();
        }

        /// <summary>
        /// Takes top before left, the reverse of AddLabel, AddPanel and AddPicturebox;
        /// AddNumericUpDown also takes top first.
        /// </summary>
        public void AddRadioButton(RadioButton addRadioButton, int totop, int toleft)
        {
            addRadioButton.Top = totop;
            addRadioButton.Left = toleft;
            this.Controls.Add(addRadioButton);
            addRadioButton.Visible = true;
            addRadioButton.Show();
        }

        public void AddLabel(Label addLabel, int left, int top)
        {
            addLabel.Top = top;
            addLabel.Left = left;
            this.Controls.Add(addLabel);
            addLabel.Visible = true;
            addLabel.Show();
        }

        public void AddCheckboxWithNoPosAdd(CheckBox addCheckbox)
        {
            // Pins the checkbox at (7, -2) so it sits on the caption area of the top border line;
            // posy is unchanged.
            addCheckbox.Top = -2;
            addCheckbox.Left = 7;
            this.Controls.Add(addCheckbox);
            addCheckbox.BackColor = Color.Transparent;
            addCheckbox.ForeColor = Color.White;
            addCheckbox.Visible = true;
            addCheckbox.Show();
        }

        /// <summary>
        /// Two-column row: both columns use Top = posy + 25. The front column (left 15) does not
        /// advance posy, and the back column (left 120) advances it by 25. With posy 0, a front
        /// call then a back call both land at 25, and the next front call lands at 50.
        /// </summary>
        public void AddCheckbox(CheckBox addCheckbox, bool isfront)
        {
            addCheckbox.Top = posy + 25;
            addCheckbox.BackColor = Color.Transparent;
            addCheckbox.ForeColor = Color.White;
            if (isfront)
            {
                addCheckbox.Left = 15;
            }
            else
            {
                addCheckbox.Left = 120;
                posy += 25;
            }
            this.Controls.Add(addCheckbox);
            addCheckbox.Visible = true;
            addCheckbox.Show();
        }

        public void AddCheckbox(CheckBox addCheckbox, int posadd)
        {
            addCheckbox.Top = posy + posadd;
            addCheckbox.BackColor = Color.Transparent;
            addCheckbox.ForeColor = Color.White;
            addCheckbox.Left = 15;
            // Example: with posy 0 and posadd 10, the checkbox lands at Top 10 and posy becomes
            // 35.
            posy += 25 + posadd;
            this.Controls.Add(addCheckbox);
            addCheckbox.Visible = true;
            addCheckbox.Show();
        }

        public void AddCheckbox(CheckBox addCheckbox, int left, int top)
        {
            addCheckbox.Top = top;
            addCheckbox.BackColor = Color.Transparent;
            addCheckbox.ForeColor = Color.White;
            addCheckbox.Left = left;
            this.Controls.Add(addCheckbox);
            addCheckbox.Visible = true;
            addCheckbox.Show();
        }

        public void AddNumericUpDown(NumericUpDown addNumericUpDown, int top, int left)
        {
            addNumericUpDown.Top = top;
            addNumericUpDown.Left = left;
            this.Controls.Add(addNumericUpDown);
            addNumericUpDown.Visible = true;
            addNumericUpDown.Show();
        }

        public void AddPanel(Panel addPanel, int left, int top)
        {
            addPanel.Top = top;
            addPanel.BackColor = Color.Transparent;
            addPanel.ForeColor = Color.White;
            addPanel.Left = left;
            this.Controls.Add(addPanel);
            addPanel.Visible = true;
            addPanel.Show();
        }

        public void AddPicturebox(PictureBox addPictureBox, int left, int top)
        {
            addPictureBox.Top = top;
            addPictureBox.Left = left;
            this.Controls.Add(addPictureBox);
            addPictureBox.Visible = true;
            addPictureBox.Show();
        }
    }

}
