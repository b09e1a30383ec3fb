/*
 * Applies a form's culture-specific .resx resources to the form and to every nested control and
 * menu item, matching entries by each component's Name. SetDefaultLanguage sets the current
 * thread's UI culture, which ComponentResourceManager uses to choose the resource set, so it must
 * run before LoadLanguage for the switch to take effect. DefaultLanguage only records the last
 * string passed in.
 */
using System;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;

namespace DraviVex
{
    public class SwitchLanguage
    {
        public static string DefaultLanguage = "zh_cn";

        public static void SetDefaultLanguage(string lang)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
            DefaultLanguage = lang;
        }

        /// <summary>
        /// 加载语言包到窗体
        /// </summary>
        /// <param name="form">窗体</param>
        /// <param name="formType">窗体类型</param>
        public static void LoadLanguage(Form form, Type formType)
        {
            if (form != null)
            {
                //资源文件
                ComponentResourceManager resources = new ComponentResourceManager(formType);
                // "$this" is the resource name the designer uses for the form itself.
                resources.ApplyResources(form, "$this");
                Loading(form, resources);
            }
        }

        /// <summary>
        /// 加载窗体资源文件
        /// </summary>
        /// <param name="control">控件</param>
        /// <param name="resources">资源文件</param>
        private static void Loading(Control control, ComponentResourceManager resources)
        {
            // Menu items are not part of the Controls collection, so a MenuStrip's items are
            // walked separately. The Controls loop below still runs afterward.
            if (control is MenuStrip)
            {
                resources.ApplyResources(control, control.Name);
                MenuStrip ms = (MenuStrip)control;
                if (ms.Items.Count > 0)
                {
                    foreach (ToolStripItem tsmi in ms.Items)
                    {
                        Loading(tsmi as ToolStripMenuItem, resources);
                    }
                }
            }
            foreach (Control con in control.Controls)
            {
                // Resources are matched by Name, so renaming a control detaches it from its
                // localized entries. The recursion then reaches controls nested in panels and
                // group boxes.
                resources.ApplyResources(con, con.Name);
                Loading(con, resources);
            }
        }

        /// <summary>
        /// 加载菜单里具体子项的资源文件
        /// </summary>
        /// <param name="item">子菜单</param>
        /// <param name="resources">资源文件</param>
        private static void Loading(ToolStripMenuItem item, ComponentResourceManager resources)
        {
            if (item != null)
            {
                resources.ApplyResources(item, item.Name);
                // Recursing into DropDownItems reaches submenus at any depth.
                if (item.DropDownItems.Count > 0)
                {
                    foreach (ToolStripItem subItem in item.DropDownItems)
                    {
                        Loading(subItem as ToolStripMenuItem, resources);    //分隔符等非菜单项为null，跳过
                    }
                }
            }
        }
    }
}
