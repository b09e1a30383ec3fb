/*
 * A borderless 20×20 flat button showing "×" on dark grey that turns red while the pointer is over
 * it and goes back to grey when the pointer leaves.
 */
using System;
using System.Timers;
using System.Windows.Forms;
using System.Drawing;

namespace DraviVex
{
    public class MaxCloseButton:Button
    {
        public MaxCloseButton()
        {
            this.BackColor = Color.FromArgb(45, 45, 45);
            this.ForeColor = Color.White;
            this.Text = "×";

            this.Width = 20;
            this.Height = 20;

            this.FlatStyle = FlatStyle.Flat;
            this.FlatAppearance.BorderColor = Color.FromArgb(45, 45, 45);
            this.FlatAppearance.BorderSize = 0;
            this.MouseMove += MaxCloseButton_MouseMove;
            this.MouseLeave += MaxCloseButton_MouseLeave;

        }

        /// <summary>
        /// MouseMove fires repeatedly while hovering, so red is reassigned on each move rather than
        /// once on enter.
        /// </summary>
        void MaxCloseButton_MouseMove(object sender, MouseEventArgs e)
        {
            this.BackColor = Color.Red;
        }

        /// <summary>
        /// This grey must match the constructor's BackColor and border colour, or the button keeps
        /// a different shade after the first hover.
        /// </summary>
        void MaxCloseButton_MouseLeave(object sender, EventArgs e)
        {
            this.BackColor = Color.FromArgb(45, 45, 45);
        }
    }
}
