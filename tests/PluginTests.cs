/*
 * Drives the plug-in through Host: Host.Start loads it, optionally in a given game language,
 * Host.RunLine feeds one line of input, and Host.Screen returns the text on screen. The tests
 * check the written config, the Harmony patches, the class picker, localized text, saving the
 * class at exit, party name tags, cooldown display and the host difficulty options.
 * SelectedClass.CurrentClass and the config file persist across calls, and GameTest's constructor
 * resets both before each test. Engine.Quit ends a run and is what writes the chosen class back to
 * the config.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AnotherClassMod;
using AnotherClassMod.Class;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

public class PluginTests : GameTest
{
    /// <summary>
    /// Keeps only methods whose patch owners include the "AnotherClassMod" id and formats them as
    /// Type.Method, so patches from any other owner never affect the comparisons.
    /// </summary>
    static IEnumerable<string> OwnPatches() => Harmony.GetAllPatchedMethods()
        .Where(m => Harmony.GetPatchInfo(m).Owners.Contains("AnotherClassMod")).Select(m => $"{m.DeclaringType.Name}.{m.Name}");

    /// <summary>
    /// Builds the exact picker header; an empty name gives the header with nothing between the
    /// color tags, as the out-of-range test expects.
    /// </summary>
    static string Shown(string name) => $"Current Class: <color=#FF5555>{name}</color>";

    [Fact]
    public void LoadWritesConfigPatchesAndMakesThePersistentObject()
    {
        Host.Start();

        var config = File.ReadAllText(ConfigPath);
        // The constructor deleted the config, so these are the defaults written on first load;
        // each line only has to occur somewhere in the file.
        foreach (var line in new[] { "[General]", "Enable = True", "Key = F", "Current Class Index In List = 1", "[Stamina]",
                     "MaxStaminaBarPrecentCoefficient = 0.8", "StaminaUsageCoefficient = 1.2", "[Zombie]", "RandomInstantiateZombie = False",
                     "RandomInstantiateZombieDuration = 180", "[GhostBall]", "RandomInstantiateGhostBall = False", "RandomInstantiateGhostBallDuration = 180" })
            Assert.Contains(line, config);
        // Sorting makes the check independent of the order patches are applied, while the exact
        // equality fails on any added or removed patch.
        Assert.Equal(new[] { "BackpackData.DeserializeValue", "BackpackData.Init", "BackpackVisuals.RefreshVisuals", "BackpackWheel.InitWheel",
            "Character.UseStamina", "CharacterAfflictions.UpdateWeight", "CharacterGrabbing.Reach", "CharacterGrabbing.TargetCanBeHelped",
            "CharacterInput.Sample", "GUIManager.Awake", "MainCameraMovement.CharacterCam", "RichPresenceService.SetState" }, OwnPatches().OrderBy(n => n));
        // GetComponent throws if the persistent object lacks a PhotonView, so this also proves the
        // component exists.
        Assert.Equal(999994869, Plugin.PluginGameObject.GetComponent<PhotonView>().ViewID);
    }

    [Fact]
    public void DisabledPluginPatchesNothingShowsNoPickerAndRaisesNoError()
    {
        // Only Enable is set; every other key is left for the plug-in to fill in.
        WriteConfig("[General]\nEnable = false\n");
        Host.Start();
        Host.RunLine("1");
        Assert.Empty(OwnPatches());
        Assert.Null(Object.FindFirstObjectByType<PlayerClassSelector>());

        // Frames and exit in a new process, as the game runs it.
        var folder = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(folder, "BepInEx/config"));
        File.Copy(ConfigPath, Path.Combine(folder, ConfigPath));
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
            { WorkingDirectory = folder, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        using var game = Process.Start(start);
        // Closing standard input on the next line ends the input, which lets the process exit.
        game.StandardInput.Write("RightArrow\nF 1\n");
        game.StandardInput.Close();
        var output = game.StandardOutput.ReadToEnd() + game.StandardError.ReadToEnd();
        game.WaitForExit();
        // Indexing [1] throws if the disabled message is missing, and the assertion then requires
        // another "exiting load." after its first occurrence.
        Assert.Contains("exiting load.", output.Split("is disabled, exiting load.")[1]);
        Assert.DoesNotContain("Current Class", output);
        Assert.DoesNotContain("Error", output);
        Assert.Equal(0, game.ExitCode);
    }

    [Fact]
    public void PickerCyclesAllClassesBothWaysDuringARoundOnly()
    {
        Host.Start();
        Host.RunLine("1");
        // With the default saved index of 1, the picker opens on Crypto.
        Assert.Contains(Shown("Crypto"), Host.Screen());
        Assert.Contains("[Skill] Summon the Emperor's New Drone", Host.Screen());
        Assert.Contains("← / →  Change Class", Host.Screen());

        var right = new List<string>();
        // Eleven presses wrap back to the starting class, so the eleven distinct names prove there
        // are eleven classes and that the picker wraps at the end.
        for (int i = 0; i < 11; i++)
        {
            Host.RunLine("RightArrow");
            right.Add(SelectedClass.CurrentClass.InnerText_ClassName());
            Assert.Contains(Shown(right[^1]), Host.Screen());
        }
        Assert.Equal(11, right.Distinct().Count());
        Assert.Equal("Crypto", right[^1]);
        var left = new List<string>();
        for (int i = 0; i < 11; i++)
        {
            Host.RunLine("LeftArrow");
            left.Add(SelectedClass.CurrentClass.InnerText_ClassName());
        }
        // Going left from Crypto reverses the right-hand walk: right[9] down to right[0], then
        // Crypto again.
        Assert.Equal(right.Take(10).Reverse().Append("Crypto"), left);

        // Once the stage leaves the round, the arrows no longer change the class and the header is
        // gone, but the chosen class stays.
        Host.RunLine("BACK_TO_LOBBY");
        Host.RunLine("RightArrow");
        Assert.DoesNotContain("Current Class", Host.Screen());
        Assert.Equal("Crypto", SelectedClass.CurrentClass.InnerText_ClassName());
    }

    [Fact]
    public void ChineseGameShowsChineseTextForThePickerAndEveryClass()
    {
        Host.Start("SimplifiedChinese");
        Host.RunLine("1");
        Assert.Contains("当前职业: <color=#FF5555>DJI高手</color>", Host.Screen());
        Assert.Contains("变更职业", Host.Screen());
        for (int i = 0; i < 11; i++)
        {
            Host.RunLine("RightArrow");
            // Each class name or description must contain at least one character at or above
            // U+4E00, the start of the CJK Unified Ideographs block.
            Assert.Contains(SelectedClass.CurrentClass.InnerText_ClassName().Concat(SelectedClass.CurrentClass.InnerText_ClassDescription()), c => c >= 0x4E00);
        }
    }

    [Fact]
    public void ClassIsSavedAtExitAndRestoredAtTheNextStart()
    {
        Host.Start();
        Pick<Dancer>();
        // Quitting saves the selection, and Dancer is stored as index 2.
        Engine.Quit();
        Assert.Contains("Current Class Index In List = 2", File.ReadAllText(ConfigPath));

        // Clears the static as a new process would, so the restore can only come from the config.
        SelectedClass.CurrentClass = null;
        Host.Start();
        Host.RunLine("1");
        Assert.IsType<Dancer>(SelectedClass.CurrentClass);
        Assert.Contains(Shown("Dancer"), Host.Screen());
    }

    [Fact]
    public void SavedIndexOutOfRangeLeavesNoClass()
    {
        // The test expects index 11 to match no class, so CurrentClass stays null and the header
        // shows an empty name.
        WriteConfig("[General]\nCurrent Class Index In List = 11\n");
        Host.Start();
        Host.RunLine("F 2");
        Assert.Null(SelectedClass.CurrentClass);
        Assert.Contains(Shown(""), Host.Screen());
    }

    [Fact]
    public void PartyNameTagsShowClassesOnceASecondAndDropPlayersWhoLeft()
    {
        Host.Start();
        Pick<Cook>();
        Host.RunLine("1.1");
        // Name tags have the form "<" + colored class + ">" + player name.
        Assert.Contains("<<color=#FFB703>Cook</color>>Alice", Host.Screen());

        // Bob's client announces his class; then Bob leaves the room.
        SelectedClass.Instance.photonView.RPC("RPC_ChangeClass", RpcTarget.All, 2, "<color=#FF5E7E>Medic</color>", "Medic");
        Assert.Contains("<<color=#FF5E7E>Medic</color>>Bob", Host.Screen());
        // The next refresh drops every PartyClass entry whose actor is no longer in the room,
        // leaving only actor 1.
        PhotonNetwork.CurrentRoom.Players.Remove(2);
        Host.RunLine("1.1");
        Assert.Equal(new[] { 1 }, SelectedClass.Instance.PartyClass.Keys);
    }

    [Fact]
    public void SkillKeyStartsTheCooldownRingAndInfoTextWhichThenHide()
    {
        Host.Start();
        Pick<Dancer>();
        var dancer = SelectedClass.CurrentClass;
        Host.RunLine("F");
        Assert.True(dancer.CDCircle.enabled && dancer.CDBackCircle.enabled && dancer.CDText.enabled);
        Assert.Contains("0.9", Host.Screen());
        Assert.Contains("Partner: Bob", Host.Screen());
        // The ring hides before the partner info text; the info text lasts until the "1.1" line.
        Host.RunLine("1");
        Assert.False(dancer.CDCircle.enabled || dancer.CDBackCircle.enabled || dancer.CDText.enabled);
        Assert.Contains("Partner: Bob", Host.Screen());
        Host.RunLine("1.1");
        Assert.DoesNotContain("Partner: Bob", Host.Screen());

        // A knocked-out or dead Medic's skill fails and starts no cooldown.
        Pick<Medic>();
        // Passed out on the first press and dead on the second; both presses must leave IsCoolDown
        // false.
        Local.data.fullyPassedOut = true;
        Host.RunLine("F");
        Local.data.fullyPassedOut = false;
        Local.data.dead = true;
        Host.RunLine("F");
        Assert.False(SelectedClass.CurrentClass.IsCoolDown);
        Assert.False(SelectedClass.CurrentClass.CDCircle.enabled);
    }

    [Fact]
    public void LeavingTheRoundHidesTheCooldownAndAnIdleClassShowsNoRingOnReturn()
    {
        Host.Start();
        Pick<Endurer>();
        var endurer = SelectedClass.CurrentClass;
        Host.RunLine("F");
        Host.RunLine("BACK_TO_LOBBY");
        // Leaving the round hides the ring, its text and the info text, and the next assertion
        // shows the ring returns while the cooldown is still running.
        Assert.False(endurer.CDCircle.enabled || endurer.CDBackCircle.enabled || endurer.CDText.enabled || endurer.InfoText.enabled);
        Host.RunLine("ROUND");
        Assert.True(endurer.CDCircle.enabled && endurer.CDBackCircle.enabled && endurer.CDText.enabled);

        // Switches to a class that has not used its skill, so on return it must show no ring.
        Host.RunLine("RightArrow 1");
        var idle = SelectedClass.CurrentClass;
        Host.RunLine("BACK_TO_LOBBY");
        Host.RunLine("ROUND");
        Assert.False(idle.CDCircle.enabled || idle.CDBackCircle.enabled || idle.CDText.enabled);
    }

    [Fact]
    public void HostDifficultyCapsStaminaScalesItsUseAndSpawnsHazards()
    {
        WriteConfig("[Zombie]\nRandomInstantiateZombie = true\nRandomInstantiateZombieDuration = 1\n" +
                    "[GhostBall]\nRandomInstantiateGhostBall = true\nRandomInstantiateGhostBallDuration = 1\n");
        Host.Start();
        Host.RunLine("1.5");
        // The default stamina cap of 0.8 appears as 0.2 hunger, 1 − 0.8.
        Assert.Equal(0.2f, Status(Local, CharacterAfflictions.STATUSTYPE.Hunger), 4);
        var stamina = Local.data.currentStamina;
        Local.UseStamina(0.1f, false);
        // A use of 0.1 costs 0.1 × 1.2 = 0.12 under the default StaminaUsageCoefficient.
        Assert.Equal(stamina - 0.12f, Local.data.currentStamina, 4);

        // With a duration of 1, the spawn must already have happened once by the "1.5" line, and
        // Single fails if more than one zombie exists.
        var zombie = Assert.Single(ZombieManager.Instance.zombies);
        Assert.Equal(10, zombie.lifetime);
        Assert.Contains("Instantiate MushroomZombie", Output.ToString());
        var ball = Object.FindFirstObjectByType<Peak.GhostBall>();
        Assert.True(ball.maxHeight - ball.chaseHeight == 400);
        Assert.Contains("Instantiate GhostBall", Output.ToString());
    }
}
