/*
 * A fixed-size dark ListBox with green text and helpers to add items, read a selection and place a
 * button inside the list. The selection helpers read whichever ListBox they are given, not
 * necessarily this one.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DraviVex
{
    public class MaxListbox:ListBox
    {
        public MaxListbox(int width,int height)
        {
            this.Width = width;
            this.Height = height;
            this.BackColor = Color.FromArgb(51, 51, 51);
            this.ForeColor = Color.FromArgb(105, 157, 28);
            this.BorderStyle = BorderStyle.FixedSingle;
        }
        public void AddItem(string item)
        {
            this.Items.Add(item);
        }

        /// <summary>
        /// Returns the text "NoSelectedItem" when nothing is selected, so an item with that exact
        /// text cannot be told apart from no selection.
        /// </summary>
        public string GetSelectedItem(ListBox listBox)
        {
            if (listBox.SelectedIndex != -1)
            {
                return listBox.SelectedItem.ToString();
            }
            else
                return "NoSelectedItem";
        }
        
        /// <summary>
        /// -1 means no item is selected.
        /// </summary>
        public int GetSelectedIndex(ListBox listBox)
        {
            return listBox.SelectedIndex;
        }

        /// <summary>
        /// The button becomes a child of the list, so left and top are measured from the list's
        /// client area, not from the form.
        /// </summary>
        public void AddFunctionButton(Button addFunctionButton, int left, int top)
        {
            addFunctionButton.Top = top;
            addFunctionButton.Left = left;
            this.Controls.Add(addFunctionButton);
            addFunctionButton.Visible = true;
            addFunctionButton.Show();

        }

    }
}
