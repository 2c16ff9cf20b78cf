/*
 * Checks the hammer mod against the stub game. A static constructor writes a config with two uses,
 * captures console output and loads the plugin once. Each test then sets up a battle with Battle
 * and drives it with key presses, clicks and frames. The checks cover uses left, cards, hammer
 * parts, printed text and the saved config. All tests share the plugin's static fields and one
 * console buffer.
 */
using System;
using System.IO;
using DiskCardGame;
using UnityEngine;
using Xunit;
using static HammerMod.HammerMod;

public class HammerTests
{
    /// <summary>
    /// Matches the path BaseUnityPlugin builds from the plugin GUID, so the plugin binds and saves
    /// this same file.
    /// </summary>
    const string Cfg = "BepInEx/config/talmerel.inscryption.hammermod.cfg";
    static readonly StringWriter console = new StringWriter();
    static readonly string loaded;

    static HammerTests()
    {
        Directory.CreateDirectory("BepInEx/config");
        // The file must exist before the plugin is created, since ConfigFile reads it only in its
        // constructor; the console is redirected first so the load messages end up in loaded.
        File.WriteAllText(Cfg, "[Usages per region]\nUsages = 2");
        Console.SetOut(console);
        new GameObject("BepInEx").AddComponent<HammerMod.HammerMod>();
        loaded = Shown() + File.ReadAllText(Cfg);
    }

    /// <summary>
    /// Returns the text since the last call and clears it, so each check sees only new output.
    /// </summary>
    static string Shown()
    {
        string text = console.ToString();
        console.GetStringBuilder().Clear();
        return text;
    }

    static NonItemHammerBehaviour Hammer => hammerObject.transform.GetComponentInChildren<NonItemHammerBehaviour>();

    static void Battle(string scene = "Part1_Cabin")
    {
        // Without this the Sanctum check would still see the previous battle's hammer.
        if (hammerObject)
        {
            UnityEngine.Object.Destroy(hammerObject);
        }
        SceneLoader.Load(scene);
        Singleton<TurnManager>.Instance.StartCoroutine(Singleton<TurnManager>.Instance.GameSequence());
    }

    static void Click(CardSlot slot)
    {
        slot.OnCursorSelectEnd();
        // Two frames per click let coroutines waiting on the selection run past it before the next
        // click.
        MonoBehaviour.Frame();
        MonoBehaviour.Frame();
    }

    [Fact]
    public void Loading()
    {
        Assert.Contains("set to 2 !", loaded);
        Assert.Contains("[Hide hammer model]", loaded);
        Assert.Equal("hammer_immunity", HammerImmunityBehaviour.Name);
        Assert.Equal(typeof(HammerImmunity), HammerImmunityBehaviour.AppearanceBehaviour);
    }

    [Fact]
    public void NewRun()
    {
        UsesLeft = 7;
        // Initialize must bring UsesLeft back to the configured 2 from any value.
        new RunState().Initialize();
        Assert.Equal(2, UsesLeft);
    }

    [Fact]
    public void HammerOnTheTable()
    {
        hammerDialogCompleted.Value = false;
        mod.Config.Save();
        Battle();
        Assert.Equal("Kopies Hammer", hammerObject.name);
        Assert.NotNull(Hammer.GetComponentInChildren<BoxCollider>());
        Assert.NotNull(Hammer.renderingHammer);
        Assert.Contains("A hammer you can use", Shown());
        Assert.Contains("Do so? = True", File.ReadAllText(Cfg));
        hideHammerModel.Value = true;
        Battle();
        // Reset right after loading, so the flag does not reach later tests; the check below reads
        // the hammer built during that Battle.
        hideHammerModel.Value = false;
        Assert.Null(Hammer.renderingHammer);
        Assert.Empty(Shown());
        Battle("Part1_Sanctum");
        Assert.False(hammerObject);
    }

    [Fact]
    public void HammerUse()
    {
        Battle();
        BoardManager3D board = Singleton<BoardManager3D>.Instance;
        var slots = board.PlayerSlots;
        board.PlayCard("Stoat", 3, slots[1], HammerImmunityBehaviour.AppearanceBehaviour);
        // With uses 1 the count starts at 2, ends at 1 and the Squirrel is gone; -1 stays -1 and
        // still removes it; 0 stays 0 and the Squirrel survives.
        foreach (int uses in new[] { 1, -1, 0 })
        {
            board.PlayCard("Squirrel", 1, slots[0]);
            UsesLeft = uses == 1 ? 2 : uses;
            Input.PressKey(KeyCode.H);
            MonoBehaviour.Frame();
            Click(slots[2]);
            Click(slots[1]);
            Click(slots[0]);
            Assert.Equal(uses, UsesLeft);
            Assert.Equal(uses == 0, slots[0].Card != null);
        }
        Assert.Matches("no card.\nThis card has hammer immunity.\nYou have 1 uses left(.|\n)*its broken", Shown());
    }

    [Fact]
    public void BeatenBoss()
    {
        Battle();
        Part1BossOpponent boss = Singleton<Part1BossOpponent>.Instance;
        // A lost fight keeps 0 uses; a win refills to the configured 2, and the repair line shows
        // only while the dialog is not yet completed.
        foreach (var (beaten, dialogCompleted) in new[] { (false, false), (true, true), (true, false) })
        {
            UsesLeft = 0;
            hammerDialogCompleted.Value = dialogCompleted;
            boss.StartCoroutine(boss.OutroSequence(beaten));
            Assert.Equal(beaten ? 2 : 0, UsesLeft);
            Assert.Equal(beaten && !dialogCompleted, Shown().Contains("I repaired"));
        }
    }

    [Fact]
    public void CleanUp()
    {
        Battle();
        GameObject hammer = hammerObject;
        // Singleton<Opponent> matches the scene's Part1BossOpponent, a subclass of Opponent.
        Singleton<Opponent>.Instance.StartCoroutine(Singleton<Opponent>.Instance.CleanUp());
        Assert.False(hammer);
    }
}
