// Stands in for BepInEx's config file.
using System;
using System.Collections.Generic;
using System.IO;

namespace BepInEx.Configuration;

public class ConfigFile
{
    private readonly string path;
    private readonly Dictionary<string, string> values = new Dictionary<string, string>();
    private readonly List<Func<string>> entries = new List<Func<string>>();

    public ConfigFile(string path)
    {
        this.path = path;
        string section = "";
        foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
        {
            string[] pair = line.Split('=', 2);
            if (line.StartsWith("["))
            {
                section = line.Trim().Trim('[', ']');
            }
            else if (pair.Length == 2)
            {
                values[section + "/" + pair[0].Trim()] = pair[1].Trim();
            }
        }
    }

    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
    {
        var entry = new ConfigEntry<T> { Value = defaultValue };
        if (values.TryGetValue(section + "/" + key, out string text))
        {
            entry.Value = (T)Convert.ChangeType(text, typeof(T));
        }
        entries.Add(() => "[" + section + "]\n## " + description + "\n" + key + " = " + entry.Value + "\n\n");
        return entry;
    }

    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, string.Concat(entries.ConvertAll(entry => entry())));
    }
}

public class ConfigEntry<T>
{
    /// <summary>
    /// Setting Value here only changes the field; in BepInEx, setting an entry's Value saves the
    /// config file by default.
    /// </summary>
    public T Value;
}
