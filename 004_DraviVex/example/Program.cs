// Does what 3ds Max's MaxScript does with the plugin, and no more: loads DraviVex and builds
// a dark panel from its controls.
using System;
using System.Drawing;
using System.Windows.Forms;
using DraviVex;

/// <summary>
/// Builds a borderless 300×340 dark panel with a close button at its top right. A group on the
/// panel holds four checkboxes, a list of three sample object names and a Fix button; the second
/// AddCheckbox argument is true only for Model and Light. The group caption and the button text
/// come from MulitLanguage.GetTextInMax. Clicking Fix passes FileOptions.ExcuteMaxscript a select
/// command for the chosen item, for example "select $Box001". Closing the panel ends
/// Application.Run.
/// </summary>
static class Program
{
    [STAThread]
    static void Main()
    {
        Form panel = new Form();
        panel.Text = "DraviVex";
        panel.FormBorderStyle = FormBorderStyle.None;
        panel.BackColor = Color.FromArgb(45, 45, 45);
        panel.ClientSize = new Size(300, 340);

        MaxCloseButton closeButton = new MaxCloseButton();
        closeButton.Location = new Point(275, 5);
        closeButton.Click += (sender, e) => panel.Close();
        panel.Controls.Add(closeButton);

        MaxGroupBox group = new MaxGroupBox();
        group.Text = MulitLanguage.GetTextInMax("Tools");
        group.SetBounds(10, 30, 280, 300);
        panel.Controls.Add(group);

        foreach (string key in new[] { "Model", "Material", "Light", "Camera" })
        {
            MaxNormalCheckbox checkbox = new MaxNormalCheckbox();
            checkbox.SetText(key);
            group.AddCheckbox(checkbox, key == "Model" || key == "Light");
        }

        MaxListbox listbox = new MaxListbox(250, 80);
        foreach (string item in new[] { "Teapot001", "Box001", "Sphere001" })
            listbox.AddItem(item);
        group.AddListbox(listbox, 15, 80, 35);

        Button runButton = new Button();
        runButton.Text = MulitLanguage.GetTextInMax("Fix");
        runButton.ForeColor = Color.White;
        runButton.Click += (sender, e) =>
            FileOptions.ExcuteMaxscript("select $" + listbox.GetSelectedItem(listbox));
        group.AddFunctionButton(runButton, 15, 25, 10);

        Application.Run(panel);
    }
}
