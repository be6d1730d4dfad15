using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the example does: a server stand-in and a fresh data folder for each run, and
/// the game's static fields put back as a new process has them.
/// </summary>
public sealed class GameRun : IDisposable
{
    public readonly string Folder;
    public readonly string DataPath;
    public readonly GameServer Server;
    public readonly StringWriter Output = new StringWriter();

    public GameRun(bool start = true, string folder = null)
    {
        Statics.Reset();
        Folder = folder ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        DataPath = Path.Combine(Folder, "data");
        Server = Program.StartServer(Path.Combine(Folder, "server"));
        if (start) Program.Start(DataPath);
        else Host.Start(DataPath);
    }

    /// <summary>Runs input commands, one a line, as the example reads them.</summary>
    public GameRun Do(string commands)
    {
        foreach (string line in commands.Split('\n')) Program.Command(line, Output);
        return this;
    }

    /// <summary>Whether the send is refused because no button wired to it can be pressed now.</summary>
    public bool Refuses(string send)
    {
        int before = Output.GetStringBuilder().Length;
        Do(send);
        return Output.ToString().Substring(before).Contains("can't be pressed now");
    }

    public List<string> Texts() { return Program.Texts().ToList(); }

    /// <summary>Runs frames until the condition holds, at most the given seconds of game time.</summary>
    public bool Until(Func<bool> done, float seconds = 30f)
    {
        for (int frame = 0; frame < seconds * 30 && !done(); frame++) Host.Step();
        return done();
    }

    /// <summary>Runs frames until a text containing the words shows.</summary>
    public bool UntilText(string words, float seconds = 30f)
    {
        return Until(() => Program.Texts().Any(t => t.Contains(words)), seconds);
    }

    public static T Live<T>() where T : Behaviour
    {
        return Host.Behaviours().OfType<T>().FirstOrDefault(b => b.isActiveAndEnabled);
    }

    /// <summary>Reads a private instance field, for the cases that look at inner state.</summary>
    public static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    /// <summary>Clicks the text box until the words show, as a reader taps through lines.</summary>
    public void ReadTo(string words)
    {
        for (int i = 0; i < 20 && !Texts().Any(t => t.Contains(words)); i++)
        {
            Do("send VNDialogController.OnClick");
            UntilText(words, 1f);
        }
        Assert.Contains(Texts(), t => t.Contains(words));
    }

    /// <summary>Takes a new install through the first-run download to the usable main menu.</summary>
    public GameRun ToMenu()
    {
        Assert.True(UntilText("download additional resources"));
        Do("send VNConfirmationScript.Yes");
        Assert.True(Until(() => Live<DLCDownloader>() == null && SceneStarter.Instance.m_onSplashDone));
        return this;
    }

    /// <summary>From the menu, starts a new game and waits for chapter one's first line.</summary>
    public GameRun ToStory()
    {
        Do("send MainMenuController.OnButtonClick 1");
        Assert.True(UntilText("So this is the house."));
        return this;
    }

    /// <summary>Quits the game and starts it again on the same data and server.</summary>
    public void Restart()
    {
        Host.Quit();
        Statics.Reset();
        Program.Start(DataPath);
    }

    public void Dispose()
    {
        Server.Dispose();
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}

/// <summary>
/// The static fields of the game and its stand-ins as they were before any run, restored before the
/// next one, as a new process has them; collections come back as fresh copies.
/// </summary>
static class Statics
{
    static List<(FieldInfo field, object value)> s_initial;

    public static void Reset()
    {
        if (s_initial == null)
        {
            s_initial = new List<(FieldInfo, object)>();
            foreach (Type type in typeof(GameData).Assembly.GetTypes().Concat(typeof(Host).Assembly.GetTypes()).Where(t => !t.IsGenericTypeDefinition))
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral) s_initial.Add((f, Copy(f.GetValue(null))));
            return;
        }
        foreach ((FieldInfo field, object value) in s_initial)
        {
            if (!field.IsInitOnly) field.SetValue(null, Copy(value));
            else if (field.GetValue(null) is Array array && value is Array first) Array.Copy(first, array, array.Length);
            else if (field.GetValue(null) is IList list && value is IList firstList) { list.Clear(); foreach (object o in firstList) list.Add(o); }
            else if (field.GetValue(null) is IDictionary dict && value is IDictionary firstDict)
            {
                dict.Clear();
                foreach (DictionaryEntry e in firstDict) dict.Add(e.Key, e.Value);
            }
        }
    }

    static object Copy(object value)
    {
        if (value is Array array) return array.Clone();
        if (value is ICollection && value.GetType().IsGenericType)
        {
            ConstructorInfo ctor = value.GetType().GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1
                && c.GetParameters()[0].ParameterType.IsGenericType && c.GetParameters()[0].ParameterType.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            if (ctor != null) return ctor.Invoke(new[] { value });
        }
        return value;
    }
}
