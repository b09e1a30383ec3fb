// Stand-in for the Unity engine's members that Cylafen calls: Unity is not rebuilt here.
// Logs go to standard output and error; what the GUI draws is written as text lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Only a null reference gives false in this stub, whereas Unity's operator also gives
        /// false for an object whose native side has been destroyed.
        /// </summary>
        public static implicit operator bool(Object exists)
        {
            return !ReferenceEquals(exists, null);
        }
    }

    public class ScriptableObject : Object
    {
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Application
    {
        public static string dataPath
        {
            get { return Path.Combine(Directory.GetCurrentDirectory(), "Assets"); }
        }

        public static string unityVersion
        {
            // A fixed string in this stub, whereas Unity's Application.unityVersion reports the
            // version of the running editor or player.
            get { return "2019.4.40f1"; }
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            // JavaScriptSerializer also writes public properties, which Unity's JsonUtility leaves
            // out because it serializes fields only.
            return new JavaScriptSerializer().Serialize(obj);
        }
    }

    public class GUIStyle
    {
    }

    public static class GUILayout
    {
        private static string clicked;
        private static readonly List<string> drawnButtons = new List<string>();

        public static void Label(string text, GUIStyle style)
        {
            Console.WriteLine(text);
        }

        public static bool Button(string text)
        {
            Console.WriteLine("[" + text + "]");
            drawnButtons.Add(text);
            if (text != clicked)
                return false;
            clicked = null;
            return true;
        }

        // Stand-in only: the user clicks the button of this label at the next draw.
        public static void Click(string text)
        {
            clicked = text;
        }

        // Stand-in only: whether the last draw offered the button of this label.
        public static bool Offers(string text)
        {
            return drawnButtons.Contains(text);
        }

        internal static void NewDraw()
        {
            drawnButtons.Clear();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal SceneState state;

        public string path { get { return state.path; } }
        public string name { get { return state.name; } }
        public bool isLoaded { get { return state.isLoaded; } }
        public bool isDirty { get { return state.isDirty; } }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.state == b.state;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.state != b.state;
        }

        public override bool Equals(object other)
        {
            return other is Scene && (Scene)other == this;
        }

        public override int GetHashCode()
        {
            return state == null ? 0 : state.GetHashCode();
        }
    }

    internal class SceneState
    {
        public string path;
        public string name;
        public bool isLoaded;
        public bool isDirty;
    }

    public static class SceneManager
    {
        // The open scenes; the first is the active one.
        internal static readonly List<Scene> scenes = new List<Scene>();

        public static int sceneCount
        {
            get { return scenes.Count; }
        }

        public static Scene GetSceneAt(int index)
        {
            return scenes[index];
        }

        public static Scene GetActiveScene()
        {
            return scenes[0];
        }
    }
}
