using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace Cylafen
{
    /// <summary>
    /// Serialized with JsonUtility, which writes public fields under their exact names, so renaming
    /// a field changes the JSON the service receives.
    /// </summary>
    [System.Serializable]
    public class BakeCommand
    {
        public string unityVerison;
        public string ProjectRoot;
        /// <summary>
        /// Active scene first, then every other loaded scene in SceneManager order.
        /// </summary>
        public List<string> loadedScenes;
        /// <summary>
        /// Asset paths, each followed directly by its .meta path.
        /// </summary>
        public List<string> files;
        /// <summary>
        /// Absolute folder the service fills with output laid out relative to the project root,
        /// since its whole tree is copied over ProjectRoot once done.txt appears.
        /// </summary>
        public string outTempFolder;
    }
    class CloudBake : EditorWindow
    {
        const int PORT_NUMBER = 15678;
        /// <summary>
        /// Null while idle; OnGUI offers the Cloud Bake button only while this is null.
        /// </summary>
        static BakeCommand s_lastBakeCmd = null;
        /// <summary>
        /// Set in OnEnable so the asset postprocessor can find the open window and repaint it.
        /// </summary>
        public static CloudBake s_CloudBake = null;

        private string m_BakingStatus = "";

        void OnEnable()
        {
            s_CloudBake = this;
            EditorSceneManager.sceneOpened += OnSceneOpened;
        }

        void OnGUI()
        {
            GUILayout.Label("To-be-baked scenes:", EditorStyles.boldLabel);

            EditorGUILayout.BeginVertical();

            // A scene that was never saved has an empty path, and the service could not load it.
            bool foundUntitled = false;
            bool dirtyExist = false;
            for (int i = 0; i < SceneManager.sceneCount; ++i)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                if (scene.path == "")
                    foundUntitled = true;
                if (scene.isLoaded && scene.isDirty)
                    dirtyExist = true;
            }

            if (foundUntitled)
            {
                EditorGUILayout.HelpBox("Please save the Untitled scene before baking.", MessageType.Error);
            }
            if (dirtyExist)
            {
                EditorGUILayout.HelpBox("Please save your changes before baking.", MessageType.Error);
            }
            // Stops before the Cloud Bake button is drawn, so a bake can only start with every
            // scene saved; EndVertical still has to match the BeginVertical above.
            if (foundUntitled || dirtyExist)
            {
                EditorGUILayout.EndVertical();
                return;
            }

            EditorGUILayout.LabelField("Active scene:", SceneManager.GetActiveScene().name);
            // More than one loaded scene means there are scenes besides the active one to list.
            if (EditorSceneManager.loadedSceneCount > 1)
            {
                EditorGUILayout.LabelField("Other scenes:");
                for (int i = 0; i < SceneManager.sceneCount; ++i)
                {
                    Scene scene = SceneManager.GetSceneAt(i);
                    if (!scene.isLoaded)
                        continue;
                    if (scene == SceneManager.GetActiveScene())
                        continue;

                    EditorGUILayout.LabelField(" ", scene.name);
                }
            }
            EditorGUILayout.EndVertical();

            if (s_lastBakeCmd == null)
            {
                if (GUILayout.Button("Cloud Bake"))
                {
                    m_BakingStatus = "Preparing files...";
                    SendBakeCommand();
                }
            }
            else
            {
                GUILayout.Label("Baking...", EditorStyles.boldLabel);
                EditorGUILayout.LabelField("Status:", m_BakingStatus);

                if (GUILayout.Button("Cancel Bake"))
                {
                    // Only the static is cleared and nothing is sent to the service; the worker
                    // sees the change on its next poll, within about a second, and exits without
                    // copying results.
                    s_lastBakeCmd = null;
                }
            }

        }

        void OnSceneOpened(Scene scene, OpenSceneMode mode)
        {
            Repaint();
        }

        void OnHierarchyChange()
        {
            Repaint();
        }


        void SendBakeCommand()
        {
            s_lastBakeCmd = new BakeCommand();
            s_lastBakeCmd.unityVerison = Application.unityVersion;
            // dataPath is the Assets folder, so appending "/.." and normalising gives the project
            // folder that holds it.
            s_lastBakeCmd.ProjectRoot = Path.GetFullPath(Application.dataPath + "/..");
            s_lastBakeCmd.loadedScenes = new List<string>();

            // The active scene must stay at index 0, because the output folder deleted after
            // sending is derived from loadedScenes[0].
            s_lastBakeCmd.loadedScenes.Add(SceneManager.GetActiveScene().path);
            for (int i = 0; i < SceneManager.sceneCount; ++i)
            {
                var scene = SceneManager.GetSceneAt(i);
                if (!scene.isLoaded || scene == SceneManager.GetActiveScene())
                    continue;

                s_lastBakeCmd.loadedScenes.Add(scene.path);
            }

            s_lastBakeCmd.files = CollectFilesForBakingLightmap();

            // A new GUID per bake keeps each bake's output separate, e.g.
            // ProjectRoot/Temp/Valroro-<guid>.
            s_lastBakeCmd.outTempFolder = s_lastBakeCmd.ProjectRoot + "/Temp/Valroro-" + System.Guid.NewGuid().ToString();

            Directory.CreateDirectory(s_lastBakeCmd.outTempFolder);

            string jsonMsg = JsonUtility.ToJson(s_lastBakeCmd);
            Debug.Log(jsonMsg);

            Byte[] data = System.Text.Encoding.UTF8.GetBytes(jsonMsg);
            // Only socket errors are caught here; they clear s_lastBakeCmd so the window offers
            // Cloud Bake again.
            try
            {
                // 클라이언트 소켓생성
                TcpClient client = new TcpClient("127.0.0.1", PORT_NUMBER);
                // 서버에 전송할 바이트 스트림
                NetworkStream stream = client.GetStream();
                // 바이트 스트림 쓰기
                stream.Write(data, 0, data.Length);
                // 스트림 해제
                stream.Close();
                //소켓 종료
                client.Close();

                // Once the service has the command, the scene's same-named folder (its lightmap
                // output) is removed so only results copied back from the service end up there; its
                // .meta goes with it so the editor does not keep a stale folder entry.
                string baseFolder = s_lastBakeCmd.ProjectRoot + "/" + Path.ChangeExtension(s_lastBakeCmd.loadedScenes[0], null);
                if (Directory.Exists(baseFolder))
                {
                    Debug.Log("WaitUntilBakingIsDone - Delete " + baseFolder);
                    DeleteDirectory(baseFolder);
                    File.Delete(baseFolder + ".meta");
                }

                // Polling runs off the editor thread so the window stays responsive; the command
                // object is passed in so the thread can tell by reference whether it is still the
                // current bake.
                var t = new Thread(WaitUntilBakingIsDone);
                t.Start(s_lastBakeCmd);
            }
            catch (SocketException e)
            {
                Debug.LogError("Cylafen SocketException: " + e);
                s_lastBakeCmd = null;
            }
        }

        /// <summary>
        /// Runs on a worker thread and polls once per second for done.txt of the command it is handed.
        /// It stops when the marker appears or when s_lastBakeCmd no longer holds that command, which
        /// is how Cancel Bake (setting it to null) ends the wait.
        /// </summary>
        static void WaitUntilBakingIsDone(object data)
        {
            BakeCommand bakeCmd = (BakeCommand)data;
            while (true)
            {
                // Reference comparison: a cancel (null) or a newer bake's command both end this
                // loop.
                if (s_lastBakeCmd != bakeCmd)
                    break;

                var donePath = bakeCmd.outTempFolder + "/done.txt";
                if (File.Exists(donePath))
                {
                    Debug.Log("WaitUntilBakingIsDone - see done.txt");
                    Debug.Log("WaitUntilBakingIsDone - Copy " + bakeCmd.outTempFolder + ", " + bakeCmd.ProjectRoot);
                    // Files at matching relative paths in the project are overwritten.
                    DirectoryCopy(bakeCmd.outTempFolder, bakeCmd.ProjectRoot, true);
                    // Clearing the static lets the window show the Cloud Bake button again on its
                    // next repaint.
                    s_lastBakeCmd = null;
                    break;
                }
                Thread.Sleep(1000);
            }
        }

        

        /// <summary>
        /// Skips dependencies inside the folder named after the active scene, except .unity files
        /// there, because that folder is the lightmap output removed after sending; e.g. for
        /// Assets/Level1.unity, Assets/Level1/Lightmap-0.exr is skipped. Each kept path is paired
        /// with its .meta path.
        /// </summary>
        static List<string> CollectFilesForBakingLightmap()
        {
            List<string> ret = new List<string>();

            ICollection<string> assetPaths = CollectFilesForLoadedScenes();
            string sceneNoExtension = Path.ChangeExtension(SceneManager.GetActiveScene().path, null);
            foreach (var assetPath in assetPaths)
            {
                if (assetPath.StartsWith(sceneNoExtension + "/") && !assetPath.EndsWith(".unity"))
                    continue;

                ret.Add(assetPath);
                ret.Add(AssetDatabase.GetTextMetaFilePathFromAssetPath(assetPath));
            }

            return ret;
        }


        /// <summary>
        /// GetDependencies with recursive set returns the scene paths themselves plus every asset
        /// they reach directly or indirectly.
        /// </summary>
        static ICollection<string> CollectFilesForLoadedScenes()
        {
            List<Scene> loadedScenes = new List<Scene>();
            for (int i = 0; i < SceneManager.sceneCount; ++i)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                if (!scene.isLoaded)
                    continue;
                loadedScenes.Add(scene);
            }

            // include additively loaded scenes
            List<string> assetPaths = new List<string>();
            foreach (var loadedScene in loadedScenes)
                assetPaths.Add(loadedScene.path);

            return AssetDatabase.GetDependencies(assetPaths.ToArray(), true);
        }


        /// <summary>
        /// Copies recursively into the destination, creating folders as needed and overwriting
        /// existing files; a missing source throws DirectoryNotFoundException, which on the worker
        /// thread ends the wait.
        /// </summary>
        static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            DirectoryInfo[] dirs = dir.GetDirectories();
            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, true);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }

        /// <summary>
        /// Deletes children depth-first, then the folder itself; on IOException or
        /// UnauthorizedAccessException it tries Directory.Delete once more, and a second failure
        /// propagates to the caller.
        /// </summary>
        public static void DeleteDirectory(string path)
        {
            foreach (string directory in Directory.GetDirectories(path))
            {
                DeleteDirectory(directory);
            }

            try
            {
                Directory.Delete(path, true);
            }
            catch (IOException)
            {
                Directory.Delete(path, true);
            }
            catch (UnauthorizedAccessException)
            {
                Directory.Delete(path, true);
            }
        }

    }


    class MyAllPostprocessor : AssetPostprocessor
    {
        /// <summary>
        /// Any import, delete or move can change scene save state or the file list, so the open
        /// window is redrawn.
        /// </summary>
        static void OnPostprocessAllAssets(string[] importedAssets, string[] deletedAssets, string[] movedAssets, string[] movedFromAssetPaths)
        {
            if (CloudBake.s_CloudBake)
                CloudBake.s_CloudBake.Repaint();
        }

    }

    [InitializeOnLoad]
    public static class CylafenMenu
    {
        /// <summary>
        /// GetWindow focuses an existing CloudBake window or creates one, which runs OnEnable and
        /// sets s_CloudBake.
        /// </summary>
        [MenuItem("Cylafen/CloudBake", false, 100)]
        public static void OpenCloudBakeWindow()
        {
            EditorWindow.GetWindow(typeof(CloudBake));
        }
    }
}
