// Stands in for Inscryption's own game code, plain.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DiskCardGame;

public static class Singleton<T> where T : MonoBehaviour
{
    public static T Instance => (T)MonoBehaviour.live.Find(behaviour => behaviour is T);
}

public static class SceneLoader
{
    private static GameObject scene;

    public static string ActiveSceneName { get; private set; }

    public static void Load(string sceneName)
    {
        if (scene)
        {
            UnityEngine.Object.Destroy(scene);
        }
        ActiveSceneName = sceneName;
        scene = new GameObject(sceneName);
        Array.ForEach(new[] { typeof(BoardManager3D), typeof(ViewManager), typeof(TextDisplayer), typeof(TurnManager), typeof(Part1BossOpponent) }, manager => scene.AddComponent(manager));
    }
}

public enum View
{
    Default,
    Board,
    Hand,
    BossSkull
}

public enum CursorType
{
    Default,
    Disk
}

public class MainInputInteractable : MonoBehaviour
{
    public virtual CursorType CursorType => CursorType.Default;

    public virtual bool CollisionIs2D => false;

    public virtual void OnCursorSelectEnd()
    {
    }

    public void Update()
    {
    }
}

public abstract class CardAppearanceBehaviour : MonoBehaviour
{
    public abstract void ApplyAppearance();
}

public class CardSlot : MainInputInteractable
{
    public PlayableCard Card;

    public override void OnCursorSelectEnd() => Singleton<BoardManager3D>.Instance.clickedSlot = this;
}

public class PlayableCard : MonoBehaviour
{
    public int Health;
    public CardSlot Slot;

    /// <summary>
    /// A card at zero health is destroyed at once here, where the game plays a death sequence
    /// through the card's Die coroutine.
    /// </summary>
    public IEnumerator TakeDamage(int damage, PlayableCard attacker)
    {
        Health -= damage;
        if (Health <= 0)
        {
            Slot.Card = null;
            Destroy(gameObject);
        }
        yield break;
    }
}

public class BoardManager : MonoBehaviour
{
    public List<CardSlot> PlayerSlots = Enumerable.Range(0, 4).Select(i => new GameObject("PlayerSlot" + i).AddComponent<CardSlot>()).ToList();

    public List<CardSlot> PlayerSlotsCopy => new List<CardSlot>(PlayerSlots);

    public PlayableCard PlayCard(string name, int health, CardSlot slot, params Type[] appearances)
    {
        PlayableCard card = new GameObject(name).AddComponent<PlayableCard>();
        card.Health = health;
        card.Slot = slot;
        slot.Card = card;
        foreach (Type appearance in appearances)
        {
            ((CardAppearanceBehaviour)card.gameObject.AddComponent(appearance)).ApplyAppearance();
        }
        return card;
    }
}

public class BoardManager3D : BoardManager
{
    internal CardSlot clickedSlot;

    // Takes clicks until one is valid or it is cancelled.
    public IEnumerator ChooseTarget(List<CardSlot> all, List<CardSlot> valid, Action<CardSlot> selected, Action<CardSlot> invalid, Action<CardSlot> cursorEnter, Func<bool> cancel, CursorType cursor)
    {
        clickedSlot = null;
        while (!cancel())
        {
            CardSlot slot = clickedSlot;
            clickedSlot = null;
            if (valid.Contains(slot))
            {
                selected(slot);
                yield break;
            }
            if (all.Contains(slot))
            {
                invalid(slot);
            }
            yield return null;
        }
    }
}

public class ViewManager : MonoBehaviour
{
    public View CurrentView;

    /// <summary>
    /// Only records the view here; the game also moves the camera and, with lockAfter, locks the
    /// view.
    /// </summary>
    public void SwitchToView(View view, bool immediate, bool lockAfter) => CurrentView = view;
}

public class TextDisplayer : MonoBehaviour
{
    public IEnumerator ShowUntilInput(string message, float offset, float intensity)
    {
        Console.WriteLine(message);
        yield break;
    }

    public IEnumerator ShowThenClear(string message) => ShowUntilInput(message, 0, 0);
}

public class TurnManager : MonoBehaviour
{
    public bool IsPlayerMainPhase;

    /// <summary>
    /// Only flags the player's main phase and ends; the game's GameSequence runs the whole battle
    /// turn by turn.
    /// </summary>
    public IEnumerator GameSequence()
    {
        IsPlayerMainPhase = true;
        yield break;
    }
}

public class RunState
{
    /// <summary>
    /// Empty here; the game fills in a new run's state.
    /// </summary>
    public void Initialize()
    {
    }
}

public class Opponent : MonoBehaviour
{
    public IEnumerator CleanUp()
    {
        yield break;
    }
}

public class Part1BossOpponent : Opponent
{
    public IEnumerator OutroSequence(bool wasDefeated)
    {
        yield break;
    }
}
