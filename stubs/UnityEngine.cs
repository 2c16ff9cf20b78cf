// Stands in for the Unity engine, plain: objects, coroutines, frames, keys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;
    private bool destroyed;

    public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

    /// <summary>
    /// Copies only the name here; Unity clones the object with all its components.
    /// </summary>
    public static T Instantiate<T>(T original) where T : Object => (T)(Object)new GameObject(original.name + "(Clone)");

    /// <summary>
    /// Destruction is immediate here; Unity delays it until the end of the current frame.
    /// </summary>
    public static void Destroy(Object obj)
    {
        obj.destroyed = true;
        (obj as GameObject)?.components.ForEach(Destroy);
        MonoBehaviour.live.Remove(obj as MonoBehaviour);
    }
}

public class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
    }

    public Transform transform => (Transform)components[0];

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        Component component = (Component)Activator.CreateInstance(type);
        component.gameObject = this;
        components.Add(component);
        if (component is MonoBehaviour behaviour)
        {
            MonoBehaviour.live.Add(behaviour);
            MonoBehaviour.Call(behaviour, "Awake");
        }
        return component;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }

    public Transform transform => gameObject.transform;

    // No hierarchy here: own components only.
    public T GetComponentInChildren<T>() where T : Component => (T)gameObject.components.Find(component => component is T);
}

public class Transform : Component
{
    public Vector3 position;
    public Vector3 localPosition;
    public Vector3 eulerAngles;
    public Transform parent;
}

public class BoxCollider : Component
{
    public Vector3 center;
    public Vector3 size;
}

public record struct Vector3(float x, float y, float z)
{
    public static Vector3 zero => default;
}

public class MonoBehaviour : Component
{
    internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
    private static readonly List<(MonoBehaviour owner, Stack<IEnumerator> stack)> coroutines = new List<(MonoBehaviour, Stack<IEnumerator>)>();

    /// <summary>
    /// Returns nothing here, where Unity returns a Coroutine handle.
    /// </summary>
    public void StartCoroutine(IEnumerator routine)
    {
        var stack = new Stack<IEnumerator>(new[] { routine });
        if (Step(stack))
        {
            coroutines.Add((this, stack));
        }
    }

    // Stops what was started by name: nothing here.
    public void StopCoroutine(string methodName)
    {
    }

    private static bool Step(Stack<IEnumerator> stack)
    {
        while (stack.Count > 0)
        {
            IEnumerator routine = stack.Peek();
            if (!routine.MoveNext())
            {
                stack.Pop();
            }
            else if (routine.Current is IEnumerator nested)
            {
                stack.Push(nested);
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    // One frame: coroutines step, then each Update runs.
    public static void Frame()
    {
        foreach (var coroutine in coroutines.ToArray())
        {
            if (!coroutine.owner || !Step(coroutine.stack))
            {
                coroutines.Remove(coroutine);
            }
        }
        new List<MonoBehaviour>(live).ForEach(behaviour => Call(behaviour, "Update"));
        Input.keyDown = null;
    }

    internal static void Call(MonoBehaviour behaviour, string message) => behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
}

// Lasts one frame: no clock runs here.
public record WaitForSeconds(float seconds);

public enum KeyCode
{
    H
}

public static class Input
{
    internal static KeyCode? keyDown;

    // Down for the next frame.
    public static void PressKey(KeyCode key) => keyDown = key;

    public static bool GetKeyDown(KeyCode key) => keyDown == key;
}

public static class Resources
{
    // No art ships: a blank placeholder.
    public static T Load<T>(string path) where T : Object => (T)(Object)new GameObject(path);
}
