// Stands in for BepInEx, the mod loader, plain.
using System;
using System.IO;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx;

[AttributeUsage(AttributeTargets.Class)]
public class BepInPlugin : Attribute
{
    /// <summary>
    /// Name and Version are dropped here; BepInEx keeps them on the attribute.
    /// </summary>
    public BepInPlugin(string GUID, string Name, string Version)
    {
        this.GUID = GUID;
    }

    public string GUID { get; }
}

public class BaseUnityPlugin : MonoBehaviour
{
    protected BaseUnityPlugin()
    {
        string guid = ((BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin))).GUID;
        Config = new ConfigFile(Path.Combine("BepInEx", "config", guid + ".cfg"));
    }

    public ConfigFile Config { get; }

    protected ManualLogSource Logger { get; } = new ManualLogSource();
}

public class ManualLogSource
{
    public void LogMessage(object data) => Console.WriteLine(data);
}
