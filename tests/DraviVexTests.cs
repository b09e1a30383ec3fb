/*
 * Tests the DraviVex client library: file helpers for the project drive, text lookup by language,
 * form localization and several custom controls. Home holds the shared setup: GUID-named temporary
 * folders, the language value in the current user's registry, and the project-drive binding
 * written to start.ini. These settings outlive each test, so a test that depends on one sets it
 * itself first.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DraviVex;
using Microsoft.Win32;
using FileOptions = DraviVex.FileOptions;
using Xunit;

// The tests share the user's settings (start.ini, the registry) under the temporary HOME of the test command.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Home
    {
        public static string NewFolder()
        {
            // Named by a new GUID, so each call gives an empty folder of its own.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static void SetLanguage(string language)
        {
            // The key exactly as MulitLanguage names it: Mono's registry caches a key under the name it was opened by.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\\Valroro\\dravivexs\\Settings"))
                key.SetValue("Language", language);
        }

        public static void BindProjectDrive(string path)
        {
            IniOptions ini = new IniOptions();
            // The bind flag and the work path are written through IniOptions into start.ini, where
            // GetProjectDrive reads them back.
            ini.SetProjectDrive((int)IniOptions.ToolBoxStruct.bindproject, "1");
            ini.SetProjectDrive((int)IniOptions.ToolBoxStruct.workPath, path);
        }
    }

    public class LocalizedForm : Form { }

    public class FileOptionsTests
    {
        [Fact]
        public void DelectDirKeepsOnlyMatFiles()
        {
            string dir = Home.NewFolder();
            File.WriteAllText(Path.Combine(dir, "wood.mat"), "");
            File.WriteAllText(Path.Combine(dir, "scene.txt"), "");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));

            // Subfolders are removed as well, not only files other than .mat.
            FileOptions.DelectDir(dir);

            Assert.Equal(new[] { Path.Combine(dir, "wood.mat") }, Directory.GetFileSystemEntries(dir));
        }

        [Fact]
        public void RenameFileMovesToNewRpsNameUnlessTaken()
        {
            string dir = Home.NewFolder();
            string source = Path.Combine(dir, "a.rps");
            File.WriteAllText(source, "");
            File.WriteAllText(Path.Combine(dir, "taken.rps"), "");

            // A name already taken by an .rps file in the same folder gives 1 and leaves the
            // source in place; a free name gives 0 and moves a.rps to b.rps.
            Assert.Equal(1, FileOptions.RenameFile(source, "taken"));
            Assert.Equal(0, FileOptions.RenameFile(source, "b"));
            Assert.True(File.Exists(Path.Combine(dir, "b.rps")));
            Assert.False(File.Exists(source));
        }

        [Fact]
        public void CpoyFileSortsMapsAndProxiesUnderTheProjectDrive()
        {
            string project = Home.NewFolder();
            Home.BindProjectDrive(project + "/");
            string map = Path.Combine(Home.NewFolder(), "wood.png");
            File.WriteAllText(map, "map");

            // Kind 1 copies into Maps and kind 2 into Proxies, both under the bound work path and
            // the project name Chair.
            FileOptions.cpoyFile(1, map, "Chair");
            FileOptions.cpoyFile(2, map, "Chair");

            Assert.Equal("map", File.ReadAllText(Path.Combine(project, "Chair", "Maps", "wood.png")));
            Assert.True(File.Exists(Path.Combine(project, "Chair", "Proxies", "wood.png")));
        }

        [Fact]
        public void GetProjectDriveReadsStartIniAndIsNullWhenUnbound()
        {
            Home.BindProjectDrive("/projects/");
            // A line the test adds itself, to check that rewriting the binding keeps the other
            // lines of start.ini.
            File.AppendAllText(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/ToolBoxClient/start.ini", "server=1\n");
            Assert.Equal("/projects/", FileOptions.GetProjectDrive());

            new IniOptions().SetProjectDrive((int)IniOptions.ToolBoxStruct.bindproject, "0");
            // With the bind flag at 0, the saved path is ignored and null comes back.
            Assert.Null(FileOptions.GetProjectDrive());
            Assert.Contains("server=1", File.ReadAllText(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/ToolBoxClient/start.ini"));
        }
    }

    public class LanguageTests
    {
        [Fact]
        public void MulitLanguageFollowsTheRegistry()
        {
            Home.SetLanguage("en_us");
            // In English, the key Tools gives its own text; the static GetTextInMax follows the
            // same registry value, and an unknown key gives error.
            Assert.Equal("Tools", new MulitLanguage().GetText("Tools"));
            Home.SetLanguage("zh_cn");
            Assert.Equal("小工具", MulitLanguage.GetTextInMax("Tools"));
            Assert.Equal("error", new MulitLanguage().GetText("NoSuchKey"));

            // Before the installer writes the value: Chinese, and no message box.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\\Valroro\\dravivexs\\Settings", true))
                key.DeleteValue("Language");
            Assert.Equal(0, Client.AnswerMessageBoxes(() => Assert.Equal("小工具", new MulitLanguage().GetText("Tools"))));
        }

        [Fact]
        public void SwitchLanguageSetsUiCultureAndAppliesFormResources()
        {
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // Sets the current thread's UI culture as well as DefaultLanguage; the finally
                // puts the culture back for later tests on this thread.
                SwitchLanguage.SetDefaultLanguage("en-US");
                Assert.Equal("en-US", Thread.CurrentThread.CurrentUICulture.Name);
                Assert.Equal("en-US", SwitchLanguage.DefaultLanguage);

                // A form with a control and a menu whose submenu holds a separator.
                LocalizedForm form = new LocalizedForm();
                Label label = new Label { Name = "label" };
                ToolStripMenuItem file = new ToolStripMenuItem { Name = "file" }, open = new ToolStripMenuItem { Name = "open" };
                // The separator in the submenu has no text to localize, and LoadLanguage has to
                // pass over it without raising a message box.
                file.DropDownItems.AddRange(new ToolStripItem[] { open, new ToolStripSeparator() });
                MenuStrip menu = new MenuStrip { Name = "menu" };
                menu.Items.Add(file);
                form.Controls.AddRange(new Control[] { label, menu });

                Assert.Equal(0, Client.AnswerMessageBoxes(() => SwitchLanguage.LoadLanguage(form, typeof(LocalizedForm))));
                Assert.Equal(new[] { "Localized title", "Localized label", "Localized open" }, new[] { form.Text, label.Text, open.Text });
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }
    }

    public class ControlTests
    {
        class HoveredCloseButton : MaxCloseButton
        {
            /// <summary>
            /// Exposes the protected mouse handlers; the move carries no button, no clicks,
            /// position 1,1 and no wheel delta.
            /// </summary>
            public void Hover() { OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, 1, 1, 0)); }
            public void Leave() { OnMouseLeave(EventArgs.Empty); }
        }

        [Fact]
        public void MaxNormalCheckboxAppendsTheTextOfItsKey()
        {
            Home.SetLanguage("en_us");
            MaxNormalCheckbox checkbox = new MaxNormalCheckbox();
            checkbox.SetText("Model");
            // Each call appends the text for its key rather than replacing it; in English both
            // keys map to themselves, giving ModelLight.
            checkbox.SetText("Light");
            Assert.Equal("ModelLight", checkbox.Text);
        }

        [Fact]
        public void MaxGroupBoxStacksAddedControls()
        {
            MaxGroupBox group = new MaxGroupBox(200, 300);
            CheckBox left = new CheckBox(), right = new CheckBox();
            Button button = new Button();
            group.AddCheckbox(left, true);
            group.AddCheckbox(right, false);
            group.AddFunctionButton(button, 15, 30, 10);

            // Added with true, a checkbox sits at left 15; added with false, it shares that row at
            // left 120, both at top 25. The button goes below at 35, and posy ends at 65.
            Assert.Equal(new[] { 25, 25, 35 }, new[] { left.Top, right.Top, button.Top });
            Assert.Equal(new[] { 15, 120 }, new[] { left.Left, right.Left });
            Assert.Equal(65, group.posy);
            Assert.Equal(3, group.Controls.Count);
        }

        [Fact]
        public void MaxListboxAnswersNoSelectedItem()
        {
            MaxListbox listbox = new MaxListbox(100, 50);
            listbox.AddItem("Box001");
            // With no selection, the list answers the fixed text NoSelectedItem rather than null
            // or an empty string.
            Assert.Equal("NoSelectedItem", listbox.GetSelectedItem(listbox));
            listbox.SelectedIndex = 0;
            Assert.Equal("Box001", listbox.GetSelectedItem(listbox));
        }

        [Fact]
        public void MaxCloseButtonTurnsRedWhileHovered()
        {
            HoveredCloseButton button = new HoveredCloseButton();
            button.Hover();
            Assert.Equal(Color.Red, button.BackColor);
            button.Leave();
            // Leaving restores the dark gray of RGB 45, 45, 45.
            Assert.Equal(Color.FromArgb(45, 45, 45), button.BackColor);
        }
    }
}
