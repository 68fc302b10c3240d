// The Unity player's part: points the engine at Assets/, builds the first scene's objects (scenes are not
// written), then runs frames, reading device events from standard input (click, key, frames, show).
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>Frames run after the input ends, before the player stops.</summary>
    private const int FramesAfterInput = 300;

    public static int Main(string[] args)
    {
        string assets = FindAssets();
        Application.SetDataPath(assets);
        Application.SetStreamingAssetsPath(Path.Combine(assets, "StreamingAssets"));

        BuildFirstScene();

        string line;
        while (!EngineLoop.QuitRequested && (line = Console.In.ReadLine()) != null)
        {
            if (line.Trim().Length > 0)
            {
                DeviceEvents.Handle(line.Trim());
            }
        }
        for (int i = 0; i < FramesAfterInput && !EngineLoop.QuitRequested; i++)
        {
            EngineLoop.RunFrame();
        }
        return 0;
    }

    /// <summary>The first scene: the video RawImage with its AudioSource, the GameDebugConsole, the CursorLockInScreen and the GameLauncher.</summary>
    public static GameLauncher BuildFirstScene()
    {
        new GameObject("DebugConsole").AddComponent<GameDebugConsole>();
        new GameObject("CursorLock").AddComponent<CursorLockInScreen>();

        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        var video = new GameObject("VideoImage", typeof(RectTransform), typeof(RawImage), typeof(AudioSource));
        video.transform.SetParent(canvas.transform, false);

        var launcherObject = new GameObject("GameLauncher");
        launcherObject.SetActive(false);
        var launcher = launcherObject.AddComponent<GameLauncher>();
        SetField(launcher, "loadingScreen", Resources.Load<GameObject>("LoadingScreen"));
        SetField(launcher, "videoImage", video.GetComponent<RawImage>());
        launcherObject.SetActive(true);
        return launcher;
    }

    private static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>The Assets folder of the checkout, found upward from the working directory.</summary>
    private static string FindAssets()
    {
        for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
        {
            string candidate = Path.Combine(dir.FullName, "Assets");
            if (Directory.Exists(candidate))
            {
                return candidate;
            }
        }
        throw new DirectoryNotFoundException("Assets folder not found above " + Directory.GetCurrentDirectory());
    }
}
