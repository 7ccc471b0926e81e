/*
 * Test helper: starts the game as the start (example/) does, in a fresh data folder, with every
 * static field of the game's assembly back at its first value, and plays typed commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    public const string Next = "click Canvas/ScreenHolder/NextScreenIcon";

    static readonly List<(FieldInfo field, object value)> initial = Snapshot();

    static IEnumerable<FieldInfo> StaticFields()
    {
        return typeof(GameScript).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly);
    }

    static List<(FieldInfo, object)> Snapshot()
    {
        return StaticFields().Select(f => (f, f.GetValue(null))).ToList();
    }

    /// <summary>A new run of the app on fresh data; with toMainMenu, the splash has ended in MainScene.</summary>
    public static void Boot(bool toMainMenu = true)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "makeover-tests", Guid.NewGuid().ToString("N")));
        Restart(toMainMenu);
    }

    /// <summary>The app started again on the same data, as after closing it on the phone.</summary>
    public static void Restart(bool toMainMenu = true)
    {
        foreach ((FieldInfo field, object value) in initial)
        {
            field.SetValue(null, value);
            if (value is IList list && !list.IsFixedSize) list.Clear();
        }
        Host.quiet = true;
        Program.Boot();
        if (toMainMenu) Host.Run(Scenes.SplashTime + 0.5f);
    }

    public static void Do(params string[] commands)
    {
        foreach (string command in commands) Program.Run(command);
    }

    /// <summary>From the main menu (start promo closed) into the makeover of a free girl.</summary>
    public static void ToMakeover()
    {
        Do("key escape", "click Canvas/PlayButton", "wait 1", "click GirlSelectView/Girl0", "wait 1");
    }

    /// <summary>The billing side's answer to a purchase; only test code answers paid ("0").</summary>
    public static void Buy(string product, string status = "0")
    {
        GameObject.Find("ZenvirixAndroidInApps").SendMessage("InAppBought", product + "#" + status);
    }

    public static GameObject Find(string path)
    {
        return GameObject.Find(path) ?? Host.Find(path);
    }

    public static T Get<T>(string path)
    {
        return Find(path).GetComponent<T>();
    }

    public static bool Logged(string text)
    {
        return Host.log.Any(line => line.Contains(text));
    }

    public static int Count(string text)
    {
        return Host.log.Count(line => line.Contains(text));
    }
}
