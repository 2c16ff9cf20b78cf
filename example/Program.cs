// As BepInEx, the game and the player: load the plugin, run a battle in the cabin, use the hammer.
using System;
using DiskCardGame;
using UnityEngine;
using static HammerMod.HammerMod;

// Plays one cabin battle with the mod loaded: the plugin is added, a run starts with a Squirrel
// and a hammer-immune Stoat, H is pressed and three slots are clicked a frame apart, then the boss
// outro and cleanup run, printing which cards survive, the uses left and whether the hammer
// remains.
new GameObject("BepInEx").AddComponent<HammerMod.HammerMod>();
SceneLoader.Load("Part1_Cabin");
BoardManager3D board = Singleton<BoardManager3D>.Instance;
Part1BossOpponent boss = Singleton<Part1BossOpponent>.Instance;
new RunState().Initialize();
PlayableCard squirrel = board.PlayCard("Squirrel", 1, board.PlayerSlots[0]);
PlayableCard stoat = board.PlayCard("Stoat", 3, board.PlayerSlots[1], HammerImmunityBehaviour.AppearanceBehaviour);
boss.StartCoroutine(Singleton<TurnManager>.Instance.GameSequence());

Input.PressKey(KeyCode.H);
MonoBehaviour.Frame();
// Slot 2 is empty, slot 1 holds the Stoat and slot 0 the Squirrel.
foreach (int slot in new[] { 2, 1, 0 })
{
    board.PlayerSlots[slot].OnCursorSelectEnd();
    MonoBehaviour.Frame();
}
MonoBehaviour.Frame();
Console.WriteLine($"Squirrel: {(bool)squirrel}, Stoat: {(bool)stoat}, uses: {UsesLeft}");
boss.StartCoroutine(boss.OutroSequence(true));
Console.WriteLine($"Boss beaten, uses: {UsesLeft}");
boss.StartCoroutine(boss.CleanUp());
Console.WriteLine($"Hammer: {(bool)hammerObject}");
