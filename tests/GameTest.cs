using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Yoonity;

// The game keeps static state: test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a clean engine, empty PlayerPrefs in a file of its own, the game's statics back at their start
/// values, and the errors the game logs (a message with no receiver, an exception in a frame) collected.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly List<string> errors = new List<string>();

    protected GameTest()
    {
        Host.Reset();
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game-tests.prefs");
        PlayerPrefs.DeleteAll();
        DungeonManager.worlds.Clear();
        DungeonManager.indexOfWorld = DungeonManager.indexOfDungeon = 0;
        StoreItem.currentWeaponEquipped = StoreItem.currentArmorEquipped = null;
        Constants.gameMode = Constants.GAME_MODE.MAIN_GAME;
        Constants.tutorialItemEquiped = Constants.OI_VERSION = Constants.FREE_GOLDBUTTON = false;
        Constants.IAP_VERSION = Constants.IAP_VERSIONS.ANDROID_REGULAR;
        Constants.FREE_CHEST_SPAN = 4 * 60 * 60;
        Constants.ADS_BUTTON = true;
        TutorialController.tutorialOn = false;
        DateTimeServerU.synced = false;
        if (Prime31.PlayGameServices.isSignedIn()) Prime31.PlayGameServices.signOut();
        IAP.instance = new IAP();
        Profile.LoadInventory();
        Application.logMessageReceived += OnLog;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Host.Reset();
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception) errors.Add(condition);
    }

    /// <summary>A scene object; inactive ones wake when activated, after the test set their fields.</summary>
    protected static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.SetActive(active);
        return go;
    }

    protected static T Add<T>(string name, GameObject parent = null) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    protected static void Frames(int count, float seconds = 1f / 30)
    {
        for (int i = 0; i < count; i++) Host.Frame(seconds);
    }

    /// <summary>Sets a field the scene sets, private [SerializeField] ones too.</summary>
    protected static void Set(object o, string field, object value)
    {
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
    }

    /// <summary>The boot scene: InitPlugins wakes, and its Start loads the first scene on the next frame.</summary>
    protected static void Boot()
    {
        GameObject boot = Make("InitPlugins", active: false);
        InitPlugins init = boot.AddComponent<InitPlugins>();
        init.intro = Make("intro");
        init.introLabel = Add<UILabel>("introLabel");
        init.introTapLabel = Make("introTapLabel");
        init.loading = Make("loading", active: false);
        boot.SetActive(true);
    }

    /// <summary>A world definition as the scene hands it to DungeonManager.</summary>
    protected static TextAsset World(string file)
    {
        return (TextAsset)Resources.Load("Worlds/" + file);
    }
}
