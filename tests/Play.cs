using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the host as a new program would, with its own PlayerPrefs file, and
/// drives it with the host's commands.
/// </summary>
public sealed class Play
{
    public readonly string prefs;

    public Play(string prefsFile = null)
    {
        prefs = prefsFile ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));
        ResetStatics();
        Do(() => Host.Start(prefs));
    }

    /// <summary>Runs the commands and returns what the game printed.</summary>
    public string Run(params string[] commands)
    {
        return Do(() =>
        {
            foreach (string command in commands)
                Host.Command(command);
        });
    }

    public string Screen()
    {
        return Run("screen");
    }

    /// <summary>Chooses Spanish from the menu and waits until the player may walk.</summary>
    public static Play Spanish()
    {
        var play = new Play();
        play.Run("wait 2", "click Spanish", "wait 7");
        return play;
    }

    /// <summary>Walks to the rabbit and waits for the first line to be typed.</summary>
    public Play TalkToRabbit()
    {
        Run("click Rabbit", "wait 5");
        return this;
    }

    /// <summary>A key of the PlayerPrefs file as the file holds it, or null.</summary>
    public string Saved(string key)
    {
        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(prefs)))
            return doc.RootElement.TryGetProperty(key, out JsonElement value) ? value.ToString() : null;
    }

    /// <summary>A save as PlayerManager stores it.</summary>
    public static string Xml(SaveGameInfo save)
    {
        var writer = new StringWriter();
        new XmlSerializer(typeof(SaveGameInfo)).Serialize(writer, save);
        return writer.ToString();
    }

    public SaveGameInfo Slot(int number)
    {
        return (SaveGameInfo)new XmlSerializer(typeof(SaveGameInfo)).Deserialize(new StringReader(Saved("multipleSaveGame" + number)));
    }

    public static GameObject Find(string name)
    {
        return Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    static string Do(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Empty(Engine.exceptions);
        return output.ToString();
    }

    static readonly Dictionary<FieldInfo, object> firstValues = typeof(PlayerManager).Assembly.GetTypes().Append(typeof(Mgl.I18n))
        .Where(t => !t.IsGenericTypeDefinition)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .ToDictionary(f => f, f => Copy(f.GetValue(null)));

    /// <summary>Static fields go back to their first values, as in a new process.</summary>
    static void ResetStatics()
    {
        foreach (var first in firstValues)
            first.Key.SetValue(null, Copy(first.Value));
    }

    static object Copy(object value)
    {
        if (value is Array array)
            return array.Clone();
        return value is ICollection ? Activator.CreateInstance(value.GetType(), value) : value;
    }
}
