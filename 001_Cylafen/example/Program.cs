// Plays the Unity editor for Cylafen, and no more: in a Unity project folder, opens the scenes
// given (the first is active), calls the menu item Cylafen/CloudBake, draws the window, clicks
// "Cloud Bake" when the window offers it, and redraws once a second until it offers it again.
// Usage: CylafenExample.exe PROJECT_FOLDER SCENE [SCENE...]
using System;
using System.IO;
using System.Threading;
using Cylafen;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        Directory.SetCurrentDirectory(args[0]);
        for (int i = 1; i < args.Length; i++)
            EditorSceneManager.OpenScene(args[i], i == 1 ? OpenSceneMode.Single : OpenSceneMode.Additive);

        EditorApplication.LoadAssembly(typeof(CylafenMenu).Assembly);
        EditorApplication.ExecuteMenuItem("Cylafen/CloudBake");
        EditorWindow window = EditorWindow.GetWindow(typeof(CylafenMenu).Assembly.GetType("Cylafen.CloudBake"));
        window.Repaint();
        if (!GUILayout.Offers("Cloud Bake"))
            return;

        GUILayout.Click("Cloud Bake");
        window.Repaint();
        int seconds = 0;
        do
        {
            Thread.Sleep(1000);
            window.Repaint();
        }
        while (!GUILayout.Offers("Cloud Bake") && ++seconds < 60);
        if (GUILayout.Offers("Cancel Bake"))
        {
            GUILayout.Click("Cancel Bake");
            window.Repaint();
            window.Repaint();
        }
        AssetDatabase.Refresh();
    }
}
