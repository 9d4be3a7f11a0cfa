// Each test plays one process of the game: the plug-in started as the loader starts it (through
// example/'s Host), frames run by the engine stand-in, and the game's exit at the end. Patches and
// the game's statics are process-wide, so tests run one at a time.
using System;
using System.IO;
using System.Linq;
using AnotherClassMod;
using Photon.Pun;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected const string ConfigPath = "BepInEx/config/AnotherClassMod.cfg";
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter Output = new();

    protected GameTest()
    {
        Console.SetOut(Output);
        if (File.Exists(ConfigPath)) File.Delete(ConfigPath);
        // What a new process starts with.
        SelectedClass.CurrentClass = null;
        Plugin.GameStage = RichPresenceState.BACK_TO_LOBBY;
        LocalizedText.CURRENT_LANGUAGE = LocalizedText.Language.ENGLISH;
        HarmonyTemp.WeightReduce = 0;
        GlobalPunishment.RandomInstantiateZombieTimeTicker = 0;
    }

    public void Dispose()
    {
        Engine.Quit();
        Console.SetOut(console);
    }

    protected static void WriteConfig(string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
        File.WriteAllText(ConfigPath, text);
    }

    protected static Character Local => Character.localCharacter;
    protected static Character Player(string name) => Character.AllCharacters.Single(c => c.characterName == name);
    protected static float Status(Character c, CharacterAfflictions.STATUSTYPE type) => c.refs.afflictions.GetCurrentStatus(type);

    // Picks a class with the arrow keys as a player does, from the class the picker starts on.
    protected static void Pick<T>()
    {
        Host.RunLine("1");
        for (int i = 0; i < 11 && SelectedClass.CurrentClass is not T; i++) Host.RunLine("RightArrow");
        Assert.IsType<T>(SelectedClass.CurrentClass);
    }
}
