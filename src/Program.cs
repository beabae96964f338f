using System;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part of loading a scene, then hands standard input to the
/// device stand-in.
/// </summary>
public static class Program
{
    public static void Main()
    {
        PlayerLoop.Frame();
    }
}
