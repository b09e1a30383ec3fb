/*
 * A CheckBox whose caption is built by appending localized text from MulitLanguage; its
 * constructors preset either the colors or a fixed 90×20 size and font.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DraviVex
{
    public class MaxNormalCheckbox : CheckBox
    {
        private MulitLanguage buttonInfo = new MulitLanguage();
        public MaxNormalCheckbox()
        {
            this.Text = null;
            this.BackColor = Color.FromArgb(93, 93, 93);
            this.ForeColor = Color.White;
        }

        public MaxNormalCheckbox(int size)
        {
            this.Text = null;
            this.BackColor = Color.Transparent;
            this.Width = 90;
            this.Height = 20;
            this.Font = new Font("微软雅黑", size);
        }
        public void SetText(string menuName)
        {
            // Appends rather than replaces, so repeated calls concatenate text. An unknown key
            // appends "error".
            this.Text = this.Text + buttonInfo.GetText(menuName); 
        }
        public void BringTop(Control control)
        {

            control.BringToFront();

        }
    }

}
