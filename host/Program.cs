using System;
using UnityEngine;

/// <summary>
/// The start: the Unity host's part. Builds the first scene, then runs the frame loop for the
/// number of frames given on the command line (default 250, five seconds of game time).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 250;
        BootScene.Build();
        EngineLoop.Frames(frames);
        Debug.Log("Ran " + Time.frameCount + " frames, " + Time.time.ToString("0.00") + " s of game time");
        Application.Quit();
        return 0;
    }
}
