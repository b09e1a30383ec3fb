/*
 * Exercises the Cylafen CloudBake editor window against the Unity stubs. Each test gets a fresh
 * project folder as the current directory, with scenes, materials and a texture tied together by
 * GUIDs in .meta files, and opens the window through its menu item. Tests draw the window by
 * repainting it and capturing console output, press buttons through GUILayout.Click, and check
 * what a bake sends, deletes and copies back.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Cylafen;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CylafenTests
    {
        /// <summary>
        /// 31 zeros; each asset appends one digit to form a 32-character GUID, such as G plus "2"
        /// for Wood.mat, which Main's text refers to.
        /// </summary>
        const string G = "0000000000000000000000000000000";

        // A small Unity project: Main references a material, which references a texture, a material
        // beside it whose name starts with its own, and the lighting data of an earlier bake in
        // Main's output folder.
        public CylafenTests()
        {
            string project = Home.NewFolder();
            // xUnit builds this class anew for each test, so every test gets its own project; the
            // current directory is process-wide, and the assembly's disabled parallelization keeps
            // tests from sharing it at once.
            Directory.SetCurrentDirectory(project);
            Asset("Assets/Scenes/Main.unity", "1", "m_Materials: [{fileID: 2100000, guid: " + G + "2, type: 2}, {fileID: 2100000, guid: " + G + "7, type: 2}]\nm_LightingDataAsset: {fileID: 0, guid: " + G + "4, type: 2}");
            Asset("Assets/Scenes/Lights.unity", "5", "");
            Asset("Assets/Materials/Wood.mat", "2", "m_MainTex: {fileID: 2800000, guid: " + G + "3, type: 3}");
            Asset("Assets/Textures/Wood.png", "3", "");
            Asset("Assets/Scenes/MainHall.mat", "7", "");
            Asset("Assets/Scenes/Main/LightingData.asset", "4", "");
            File.WriteAllText("Assets/Scenes/Main.meta", "guid: " + G + "6");

            EditorSceneManager.OpenScene("Assets/Scenes/Main.unity", OpenSceneMode.Single);
            EditorApplication.LoadAssembly(typeof(CylafenMenu).Assembly);
            // Running the menu item opens the window and sets CloudBake.s_CloudBake, which Draw
            // repaints.
            EditorApplication.ExecuteMenuItem("Cylafen/CloudBake");
        }

        static void Asset(string path, string guid, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            File.WriteAllText(path + ".meta", "guid: " + G + guid);
        }

        // What the action writes to standard output (with errors: to standard error).
        static string Output(Action action, bool errors = false)
        {
            TextWriter output = Console.Out, error = Console.Error;
            StringWriter written = new StringWriter();
            // The stub's Debug.Log and GUI drawing go to standard output and Debug.LogError to
            // standard error; both writers are restored even if the action throws.
            if (errors) Console.SetError(written); else Console.SetOut(written);
            try { action(); }
            finally { Console.SetOut(output); Console.SetError(error); }
            return written.ToString();
        }

        static string Draw()
        {
            return Output(() => CloudBake.s_CloudBake.Repaint());
        }

        static void BakeUntilOffered()
        {
            GUILayout.Click("Cloud Bake");
            Draw();
            // The first Draw consumes the click and starts the bake; later draws are polled, for
            // up to 5 seconds, until the Cloud Bake button is offered again.
            Client.WaitFor(() => Draw().Contains("[Cloud Bake]"));
        }

        [Fact]
        public void MenuOpensTheWindowListingTheScenes()
        {
            EditorSceneManager.OpenScene("Assets/Scenes/Lights.unity", OpenSceneMode.Additive);
            Assert.True(CloudBake.s_CloudBake);
            Assert.Contains("Active scene: Main\nOther scenes:\n  Lights\n[Cloud Bake]\n", Draw().Replace("\r", ""));
        }

        [Fact]
        public void UntitledOrDirtySceneShowsTheErrorAndNoBakeButton()
        {
            EditorSceneManager.OpenScene("Assets/Scenes/NotSaved.unity", OpenSceneMode.Additive);
            string drawn = null;
            // The error is drawn, not logged: nothing reaches standard error.
            Assert.Equal("", Output(() => drawn = Draw(), true));
            Assert.Contains("Error: Please save the Untitled scene before baking.", drawn);
            Assert.DoesNotContain("Cloud Bake", drawn);

            EditorSceneManager.MarkSceneDirty(EditorSceneManager.OpenScene("Assets/Scenes/Main.unity", OpenSceneMode.Single));
            drawn = Draw();
            Assert.Contains("Error: Please save your changes before baking.", drawn);
            Assert.DoesNotContain("Cloud Bake", drawn);
        }

        [Fact]
        public void CloudBakeSendsScenesWithDependenciesAndLandsTheResult()
        {
            CloudBakeService.BakeService service = new CloudBakeService.BakeService();
            service.Start();
            try { BakeUntilOffered(); }
            finally { service.Stop(); }

            // The landed result lists Main, its two materials and the texture, each followed by
            // its .meta; Lights.unity is not open in this test, and the earlier lighting data is
            // left out and deleted along with the folder's .meta.
            Assert.Equal(new[] { "Assets/Scenes/Main.unity", "Assets/Scenes/Main.unity.meta", "Assets/Materials/Wood.mat", "Assets/Materials/Wood.mat.meta", "Assets/Scenes/MainHall.mat", "Assets/Scenes/MainHall.mat.meta", "Assets/Textures/Wood.png", "Assets/Textures/Wood.png.meta" },
                File.ReadAllLines("Assets/Scenes/Main/BakeResult.txt"));
            Assert.False(File.Exists("Assets/Scenes/Main/LightingData.asset"));
            Assert.False(File.Exists("Assets/Scenes/Main.meta"));
            Assert.True(File.Exists("done.txt"));
        }

        [Fact]
        public void CancelOrNoServiceOffersCloudBakeAgain()
        {
            // With nothing listening, the connection fails, the exception is logged, and the
            // earlier lighting data stays.
            Assert.Contains("Cylafen SocketException: System.Net.Sockets.SocketException", Output(BakeUntilOffered, true));
            Assert.True(File.Exists("Assets/Scenes/Main/LightingData.asset"));

            TcpListener silentService = new TcpListener(IPAddress.Loopback, 15678);
            silentService.Start();
            try
            {
                GUILayout.Click("Cloud Bake");
                Draw();
                string command = new StreamReader(silentService.AcceptTcpClient().GetStream()).ReadToEnd();
                Assert.Contains("[Cancel Bake]", Draw());
                GUILayout.Click("Cancel Bake");
                Draw();
                Assert.Contains("[Cloud Bake]", Draw());

                // 17 is the length of "outTempFolder":" including its quotes, and TrimEnd strips
                // the closing quote and brace, so a command ending "outTempFolder":"/tmp/x"} gives
                // /tmp/x.
                string outTempFolder = command.Substring(command.IndexOf("\"outTempFolder\":\"") + 17).TrimEnd('}', '"');
                File.WriteAllText(Path.Combine(outTempFolder, "done.txt"), "");
                System.Threading.Thread.Sleep(1500);
                // A result that appears after the cancel is not copied into the project.
                Assert.False(File.Exists("done.txt"));
            }
            finally { silentService.Stop(); }
        }

        [Fact]
        public void DeleteDirectoryAndPostprocessorRepaint()
        {
            Directory.CreateDirectory("Nested/Deeper/Deepest");
            File.WriteAllText("Nested/Deeper/file.txt", "");
            CloudBake.DeleteDirectory("Nested");
            Assert.False(Directory.Exists("Nested"));

            // Refreshing runs Cylafen's asset postprocessor, whose output carries the to-be-baked
            // scene list.
            Assert.Contains("To-be-baked scenes:", Output(AssetDatabase.Refresh));
        }
    }
}
