/*
 * Stand-in for BepInEx's config file: plain "[Section]" and "Key = value" lines with each
 * description as a comment, so a user can edit it between runs. Values already in the file are
 * read when their key is bound; setting a value saves the file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration;

public class ConfigFile
{
    readonly string path;
    readonly List<ConfigEntryBase> entries = new();
    // Values read from the file whose keys are not bound yet; saving keeps them.
    readonly List<(string Section, string Key, string Value)> unbound = new();

    public ConfigFile(string configPath, bool saveOnInit)
    {
        path = configPath;
        if (File.Exists(path))
        {
            string section = "";
            foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                if (line.StartsWith('[') && line.EndsWith(']')) section = line[1..^1];
                else if (!line.StartsWith('#') && line.Contains('='))
                    unbound.Add((section, line[..line.IndexOf('=')].Trim(), line[(line.IndexOf('=') + 1)..].Trim()));
            }
        }
        if (saveOnInit) Save();
    }

    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
    {
        var bound = entries.FirstOrDefault(e => e.Section == section && e.Key == key);
        if (bound != null) return (ConfigEntry<T>)bound;
        var entry = new ConfigEntry<T>(this, section, key, defaultValue, description);
        var stored = unbound.FindIndex(u => u.Section == section && u.Key == key);
        if (stored >= 0)
        {
            entry.Read(unbound[stored].Value);
            unbound.RemoveAt(stored);
        }
        entries.Add(entry);
        Save();
        return entry;
    }

    public void Save()
    {
        var text = new StringBuilder();
        var lines = entries.Select(e => (e.Section, Line: $"## {e.Description}\n{e.Key} = {e.Text}\n"))
            .Concat(unbound.Select(u => (u.Section, Line: $"{u.Key} = {u.Value}\n")));
        foreach (var group in lines.GroupBy(l => l.Section))
        {
            text.Append($"[{group.Key}]\n\n");
            foreach (var line in group) text.Append(line.Line).Append('\n');
        }
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        File.WriteAllText(path, text.ToString());
    }
}

public abstract class ConfigEntryBase
{
    public string Section { get; protected init; }
    public string Key { get; protected init; }
    public string Description { get; protected init; }
    internal abstract string Text { get; }
}

public sealed class ConfigEntry<T> : ConfigEntryBase
{
    static readonly TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
    readonly ConfigFile file;
    T value;

    internal ConfigEntry(ConfigFile file, string section, string key, T defaultValue, string description)
    {
        (this.file, Section, Key, Description, value) = (file, section, key, description, defaultValue);
    }

    public T Value
    {
        get => value;
        set
        {
            this.value = value;
            file.Save();
        }
    }

    internal override string Text => converter.ConvertToInvariantString(value);

    // A value that does not parse leaves the default, as the loader does.
    internal void Read(string text)
    {
        try
        {
            value = (T)converter.ConvertFromInvariantString(text);
        }
        catch (Exception)
        {
            Console.WriteLine($"[Warning:   BepInEx] Config value '{text}' of {Key} is not a {typeof(T).Name}; the default is kept.");
        }
    }
}
