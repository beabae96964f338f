using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: plays the engine's part, registering how each scene is built and loading "Menu",
/// then hands standard input to the device stand-in (tap, drag, type, wait, screen, quit).
/// </summary>
public static class Program
{
    public static void Main()
    {
        RegisterScenes();
        SceneManager.LoadScene("Menu");
        Device.Run(Console.In);
    }

    public static void RegisterScenes()
    {
        SceneManager.RegisterBuilder("Menu", MenuScene.Build);
        SceneManager.RegisterBuilder("Porridge", PorridgeScene.Build);
        SceneManager.RegisterBuilder("Cleaning", CleaningScene.Build);
        SceneManager.RegisterBuilder("Jam", JamScene.Build);
        SceneManager.RegisterBuilder("Cookie", CookieScene.Build);
        SceneManager.RegisterBuilder("GuestMeeting", GuestMeetingScene.Build);
        SceneManager.RegisterBuilder("Lollipops", LollipopsScene.Build);
        SceneManager.RegisterBuilder("DishWashing", DishWashingScene.Build);
    }
}
