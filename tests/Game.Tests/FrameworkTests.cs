/*
 * Tests the framework pieces directly: the Service registry, TreeTask and AudioTask scheduling,
 * the SecureInt types, BBCode parsing, and saving and loading of game data. Task tests queue
 * coroutines on the shared TaskManager and step the host frame by frame, so the asserted step
 * order comes from when each coroutine yields. Steps yields once between its two entries, and
 * Forever never ends, so it shows whether a task was waited on or killed. The save test writes
 * through GameStateManager and reads back through the handlers, comparing JSON serialisations of
 * the dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using JsonFx.Json;
using ObriTro;
using UnityEngine;
using Xunit;

/// <summary>
/// The framework's own parts: services, tasks, the anti-tamper int, BBCode and
/// the save files.
/// </summary>
public class FrameworkTests
{
    [Fact]
    public void ServiceGetMakesOneOfEachTypeOnTheKeptHost()
    {
        using (new GameRun(start: false))
        {
            SoundService sound = Service.Get<SoundService>();
            Assert.Same(sound, Service.Get<SoundService>());
            // Every service lives on one host GameObject, so two service types share the same
            // gameObject.
            Assert.Same(sound.gameObject, Service.Get<PopupService>().gameObject);

            // Any scene name maps to an empty array, so loading AnotherScene and stepping one
            // frame checks that the service host survives a scene change.
            Host.Scenes = name => new string[0];
            UnityEngine.SceneManagement.SceneManager.LoadScene("AnotherScene");
            Host.Step();
            // Unity's overloaded != treats a destroyed object as null, so this checks that the
            // SoundService was not destroyed.
            Assert.True(sound != null);
            Assert.Same(sound, Service.Get<SoundService>());
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TreeTaskRunsItsNodesInOrderThenStops(bool waitForBranches)
    {
        using (new GameRun(start: false))
        {
            List<string> steps = new List<string>();
            TreeTask tree = new TreeTask(Service.Get<TaskManager>(), waitForBranches);
            tree.addNode(Steps("a", steps));
            tree.addNode(Steps("b", steps));
            tree.Start();
            // Each Steps node takes two frames, so ten frames are enough for both nodes to finish
            // whether or not waitForBranches is set.
            for (int i = 0; i < 10; i++) Host.Step();

            Assert.Equal(new[] { "a1", "a2", "b1", "b2" }, steps);
            Assert.False(tree.Running);

            // A tree with no nodes must finish within one frame, with both its own flag and its
            // trunk flag cleared.
            TreeTask empty = new TreeTask(Service.Get<TaskManager>(), waitForBranches);
            empty.Start();
            Host.Step();
            Assert.False(empty.Running || empty.isTrunkRunning);
        }
    }

    [Fact]
    public void TreeTaskWaitsForABranchAndKillStopsIt()
    {
        using (new GameRun(start: false))
        {
            TreeTask tree = new TreeTask(Service.Get<TaskManager>());
            Task branch = new Task(Service.Get<TaskManager>(), Forever());
            // The branch is attached to node a and never ends, so the tree stays running after a
            // and b are done.
            tree.addNode(Steps("a", new List<string>()), branch);
            tree.addNode(Steps("b", new List<string>()));
            tree.Start();
            for (int i = 0; i < 10; i++) Host.Step();
            Assert.True(branch.Running);
            Assert.True(tree.Running);

            // Kill must reach the branch too; three frames are allowed for it to stop.
            tree.Kill();
            for (int i = 0; i < 3; i++) Host.Step();
            Assert.False(branch.Running);
        }
    }

    [Fact]
    public void TreeTaskJoinsAnotherTreeAfterAnEmptyOneAndKillReachesItsBranch()
    {
        using (new GameRun(start: false))
        {
            List<string> steps = new List<string>();
            TreeTask tree = new TreeTask(Service.Get<TaskManager>()), other = new TreeTask(Service.Get<TaskManager>());
            Task branch = new Task(Service.Get<TaskManager>(), Forever());
            tree.addNode(Steps("a", steps), branch);
            // An empty tree joined in between must not stall the trunk, so other's b runs right
            // after a, and c runs last.
            tree.addTree(new TreeTask(Service.Get<TaskManager>()));
            other.addNode(Steps("b", steps));
            tree.addTree(other);
            tree.addNode(Steps("c", steps));
            tree.Start();
            for (int i = 0; i < 10; i++) Host.Step();
            Assert.Equal(new[] { "a1", "a2", "b1", "b2", "c1", "c2" }, steps);
            Assert.True(tree.Running);

            tree.Kill();
            for (int i = 0; i < 3; i++) Host.Step();
            Assert.False(branch.Running);

            // setNextTrunk and addNextBranch wrap a bare IEnumerator in tasks owned by the node's
            // TaskManager.
            TreeNodeTask node = new TreeNodeTask(Service.Get<TaskManager>());
            node.setNextTrunk(Forever());
            node.addNextBranch(Forever());
            Assert.Same(Service.Get<TaskManager>(), node.nextTrunk.monoClass);
            Assert.Same(Service.Get<TaskManager>(), node.nextBranches.monoClass);
        }
    }

    [Fact]
    public void AudioTaskResumesOnlyTheSoundItPaused()
    {
        using (new GameRun(start: false))
        {
            AudioSource source = new GameObject("Sound").AddComponent<AudioSource>();
            source.clip = new AudioClip();
            AudioTask task = new AudioTask(Service.Get<TaskManager>(), source, Forever());
            task.Start();
            // Pausing and resuming while the source is stopped must not start it.
            task.Pause();
            task.UnPause();
            Assert.False(source.isPlaying);

            // Once the source plays, Pause stops it and UnPause resumes it, because the task
            // remembers that it paused a playing sound.
            source.Play();
            task.Pause();
            Assert.False(source.isPlaying);
            task.UnPause();
            Assert.True(source.isPlaying);
        }
    }

    /// <summary>
    /// Records name1, yields one frame, then records name2, so interleaved entries show how the
    /// scheduler ordered the nodes.
    /// </summary>
    static IEnumerator Steps(string name, List<string> steps)
    {
        steps.Add(name + "1");
        yield return null;
        steps.Add(name + "2");
    }

    static IEnumerator Forever()
    {
        while (true) yield return null;
    }

    [Fact]
    public void SecureIntRecoversAChangedValueHoldsALargeOneAndComparesWithNull()
    {
        SecureInt secure = 42;
        // Overwrites the private checkValue with an unrelated number through reflection; the value
        // read back must still be 42.
        typeof(SecureInt).GetField("checkValue", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(secure, 1000L);
        Assert.Equal(42, (int)secure);

        // 2000000000 is near int.MaxValue (2147483647), and 4000000000 is above it but below
        // uint.MaxValue (4294967295), so both types must hold values near the top of their range.
        SecureInt big = 2000000000;
        SecureUInt bigUnsigned = 4000000000u;
        Assert.True(big == 2000000000 && big.Equals((SecureInt)2000000000));
        Assert.Equal("2000000000", big.ToString());
        Assert.True(bigUnsigned == 4000000000u && bigUnsigned.Equals((SecureUInt)4000000000u));
        Assert.Equal("4000000000", bigUnsigned.ToString());

        SecureInt none = null;
        SecureUInt noneUnsigned = null;
        // A null SecureInt equals null and differs from a set value; each operator is checked in
        // both directions.
        Assert.True(none == null && !(none != null) && !(none == big) && none != big);
        Assert.True(noneUnsigned == null && !(noneUnsigned != null) && !(noneUnsigned == bigUnsigned) && noneUnsigned != bigUnsigned);
    }

    [Fact]
    public void BBCodeDocumentNestsTaggedText()
    {
        BBCodeDocument doc = new BBCodeDocument("Hello [b]bold[/b] world");
        BBCodeObject root = doc.childNodes[0];
        // The tagged span is replaced in the parent's content by the placeholder [bbcodechild],
        // and the inner object keeps the tag and its text.
        Assert.Equal("Hello [bbcodechild] world", root.content);
        Assert.Equal("b", root.innerObject[0].tag);
        Assert.Equal("bold", root.innerObject[0].content);
    }

    [Fact]
    public void SavedGameDataAndPlayerReadBackEqual()
    {
        using (new GameRun(start: false))
        {
            GameLoader.Instance.LoadGameStateDatas();
            // An empty older gameData file, as an interrupted write leaves, reads as a fresh profile.
            System.IO.Directory.CreateDirectory(LocalPath.GameStatePath);
            System.IO.File.WriteAllBytes(LocalPath.GameStatePath + ObriTroUtilities.GameStateFileName() + "gameData", new byte[0]);
            GameStateManager state = GameUtility.GetGameStateManager();
            GameData data = state.GetGameData;
            data.setGalleryUnlocked("MansionHall");
            data.setGameVNVariable("GameTrailer", 1);
            data.setTextAsRead("1", "3");
            // Slot 2 gets a save name; persistReadAndGameData and persistSaveData then write the
            // game, read and save files.
            data.setSaveData(2, "Prologue_1700000000");
            state.persistReadAndGameData();
            state.persistSaveData();

            GameLoader.Instance.LoadGame(99999);
            GamePlayer player = GameUtility.GetGamePlayer();
            player.setStageTitle("Prologue");
            player.setPlayerVNVariable("courage", 3);
            GameObject story = new GameObject("Story");
            story.SetActive(false);
            // The player gets a VNManager on an inactive object before saveData(2) writes slot 2.
            player.m_vnManager = story.AddComponent<VNManager>();
            state.saveData(2);

            GameDataV2Handler handler = new GameDataV2Handler();
            GameData read = new GameData();
            read.FromDictSaves(handler.GetDataSaves());
            read.FromDictGameData(handler.GetDataGame());
            read.FromDictReadData(handler.GetDataRead());
            // The dictionaries are compared as serialised JSON strings, so equal content matches
            // even though the objects differ.
            Assert.Equal(JsonWriter.Serialize(data.ToDict()), JsonWriter.Serialize(read.ToDict()));
            Assert.Equal(JsonWriter.Serialize(data.ToDictSaves()), JsonWriter.Serialize(read.ToDictSaves()));
            Assert.Equal(JsonWriter.Serialize(data.ToDictRead()), JsonWriter.Serialize(read.ToDictRead()));
            // An empty gameDataV2, as an interrupted write leaves, reads from its backup.
            state.persistReadAndGameData();
            System.IO.File.WriteAllBytes(LocalPath.GameStatePath + ObriTroUtilities.GameStateFileName() + "gameDataV2", new byte[0]);
            read.FromDictGameData(handler.GetDataGame());
            Assert.Equal(JsonWriter.Serialize(data.ToDict()), JsonWriter.Serialize(read.ToDict()));

            GamePlayer readPlayer = (GamePlayer)new GamePlayerHandler().GetPlayer(2);
            // The read player gets the same manager object, so that field is equal on both sides
            // of the ToDict comparison.
            readPlayer.m_vnManager = player.m_vnManager;
            Assert.Equal(JsonWriter.Serialize(player.ToDict()), JsonWriter.Serialize(readPlayer.ToDict()));
            Assert.Equal(3, readPlayer.getPlayerVNVariable("courage"));
        }
    }
}
