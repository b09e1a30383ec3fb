// Stand-in for the Unity editor's members that Cylafen calls, and the few an example needs to
// play the editor (open scenes, load the project's code, run a menu item): Unity is not rebuilt here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class)]
    public class InitializeOnLoadAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class MenuItemAttribute : Attribute
    {
        public string menuItem;

        /// <summary>
        /// In this stub isValidateFunction and priority are ignored, so LoadAssembly registers a
        /// validate method under its path like any other and the last one found wins; in Unity a
        /// validate method only decides whether the item is enabled.
        /// </summary>
        public MenuItemAttribute(string itemName, bool isValidateFunction, int priority)
        {
            menuItem = itemName;
        }
    }

    public class AssetPostprocessor
    {
    }

    public enum MessageType
    {
        None,
        Info,
        Warning,
        Error
    }

    public static class EditorStyles
    {
        public static GUIStyle boldLabel = new GUIStyle();
    }

    public static class EditorGUILayout
    {
        internal static int openGroups;    // layout groups begun and not yet ended in this draw

        public static void BeginVertical()
        {
            openGroups++;
        }

        public static void EndVertical()
        {
            openGroups--;
        }

        public static void HelpBox(string message, MessageType type)
        {
            Console.WriteLine(type + ": " + message);
        }

        public static void LabelField(string label)
        {
            Console.WriteLine(label);
        }

        public static void LabelField(string label, string label2)
        {
            Console.WriteLine(label + " " + label2);
        }
    }

    public class EditorWindow : ScriptableObject
    {
        private static readonly Dictionary<Type, EditorWindow> windows = new Dictionary<Type, EditorWindow>();

        public static EditorWindow GetWindow(Type type)
        {
            EditorWindow window;
            if (!windows.TryGetValue(type, out window))
            {
                window = (EditorWindow)Activator.CreateInstance(type, true);
                windows.Add(type, window);
                EditorApplication.SendMessage(window, "OnEnable");
            }
            return window;
        }

        // Draws the window now: its OnGUI writes what it draws to standard output; a layout group
        // left open or ended twice is logged as an error, as the editor does.
        public void Repaint()
        {
            // Unity's Repaint only requests a later redraw, but this stub calls OnGUI at once, so
            // OnGUI's output is written before Repaint returns.
            GUILayout.NewDraw();
            EditorGUILayout.openGroups = 0;
            EditorApplication.SendMessage(this, "OnGUI");
            if (EditorGUILayout.openGroups != 0)
                Debug.LogError("GUI layout mismatch in " + GetType().Name + ": every Begin needs its End");
        }
    }

    public static class EditorApplication
    {
        private static readonly Dictionary<string, MethodInfo> menuItems = new Dictionary<string, MethodInfo>();
        private static readonly List<Type> postprocessors = new List<Type>();

        // Stand-in only: loads the project's code as the editor does: [InitializeOnLoad] classes
        // are initialized, menu items and asset postprocessors registered.
        public static void LoadAssembly(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes())
            {
                if (type.IsDefined(typeof(InitializeOnLoadAttribute), false))
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                if (type.IsSubclassOf(typeof(AssetPostprocessor)))
                    postprocessors.Add(type);
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    MenuItemAttribute item = method.GetCustomAttribute<MenuItemAttribute>();
                    if (item != null)
                        menuItems[item.menuItem] = method;
                }
            }
        }

        public static bool ExecuteMenuItem(string menuItemPath)
        {
            MethodInfo method;
            if (!menuItems.TryGetValue(menuItemPath, out method))
                return false;
            method.Invoke(null, null);
            return true;
        }

        internal static void SendMessage(object target, string message, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
                method.Invoke(method.IsStatic ? null : target, args);
        }

        internal static void PostprocessAllAssets()
        {
            string[] none = new string[0];
            foreach (Type type in postprocessors)
                SendMessage(type, "OnPostprocessAllAssets", none, none, none, none);
        }
    }

    public static class AssetDatabase
    {
        private static readonly Regex guidReference = new Regex("guid: ([0-9a-f]{32})");

        public static string GetTextMetaFilePathFromAssetPath(string path)
        {
            return path + ".meta";
        }

        // The given assets and, with recursive, every asset whose .meta guid they reference.
        public static string[] GetDependencies(string[] pathNames, bool recursive)
        {
            Dictionary<string, string> assetOfGuid = new Dictionary<string, string>();
            foreach (string meta in Directory.GetFiles("Assets", "*.meta", SearchOption.AllDirectories))
            {
                Match guid = guidReference.Match(File.ReadAllText(meta));
                if (guid.Success)
                    assetOfGuid[guid.Groups[1].Value] = meta.Substring(0, meta.Length - ".meta".Length).Replace('\\', '/');
            }

            List<string> found = new List<string>();
            Queue<string> toRead = new Queue<string>(pathNames);
            while (toRead.Count > 0)
            {
                string path = toRead.Dequeue();
                if (found.Contains(path))
                    continue;
                found.Add(path);
                if (!recursive || !File.Exists(path))
                    continue;
                foreach (Match reference in guidReference.Matches(File.ReadAllText(path)))
                {
                    string asset;
                    if (assetOfGuid.TryGetValue(reference.Groups[1].Value, out asset))
                        toRead.Enqueue(asset);
                }
            }
            return found.ToArray();
        }

        // Imports what changed on disk; the project's asset postprocessors are told.
        public static void Refresh()
        {
            // Unity imports changed files and calls OnPostprocessAllAssets only with the assets
            // imported, deleted or moved. This stub imports nothing and calls every registered
            // postprocessor on each Refresh with four empty arrays.
            EditorApplication.PostprocessAllAssets();
        }
    }
}

namespace UnityEditor.SceneManagement
{
    public enum OpenSceneMode
    {
        Single,
        Additive,
        AdditiveWithoutLoading
    }

    public static class EditorSceneManager
    {
        public delegate void SceneOpenedCallback(Scene scene, OpenSceneMode mode);

        public static event SceneOpenedCallback sceneOpened;

        public static int loadedSceneCount
        {
            get { return SceneManager.scenes.Count(scene => scene.isLoaded); }
        }

        // A scene whose file does not exist opens as an unsaved Untitled scene.
        public static Scene OpenScene(string scenePath, OpenSceneMode mode)
        {
            if (mode == OpenSceneMode.Single)
                SceneManager.scenes.Clear();
            bool saved = File.Exists(scenePath);
            Scene scene = new Scene();
            scene.state = new SceneState
            {
                path = saved ? scenePath : "",
                name = saved ? Path.GetFileNameWithoutExtension(scenePath) : "Untitled",
                isLoaded = mode != OpenSceneMode.AdditiveWithoutLoading
            };
            SceneManager.scenes.Add(scene);
            if (sceneOpened != null)
                sceneOpened(scene, mode);
            return scene;
        }

        public static bool MarkSceneDirty(Scene scene)
        {
            scene.state.isDirty = true;
            return true;
        }
    }
}
