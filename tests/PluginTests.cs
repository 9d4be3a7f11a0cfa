using System.IO;
using System.Linq;
using AnotherClassMod;
using HarmonyLib;
using Photon.Pun;
using Xunit;

public class PluginTests : GameTest
{
    [Fact]
    public void LoadWritesConfigPatchesAndMakesThePersistentObject()
    {
        Host.Start();

        var config = File.ReadAllText(ConfigPath);
        foreach (var line in new[] { "[General]", "Enable = True", "Key = F", "Current Class Index In List = 1", "[Stamina]",
                     "MaxStaminaBarPrecentCoefficient = 0.8", "StaminaUsageCoefficient = 1.2", "[Zombie]", "RandomInstantiateZombie = False",
                     "RandomInstantiateZombieDuration = 180", "[GhostBall]", "RandomInstantiateGhostBall = False", "RandomInstantiateGhostBallDuration = 180" })
            Assert.Contains(line, config);
        var patched = Harmony.GetAllPatchedMethods().Where(m => Harmony.GetPatchInfo(m).Owners.Contains("AnotherClassMod"))
            .Select(m => $"{m.DeclaringType.Name}.{m.Name}").OrderBy(n => n);
        Assert.Equal(new[] { "BackpackData.DeserializeValue", "BackpackData.Init", "BackpackVisuals.RefreshVisuals", "BackpackWheel.InitWheel",
            "Character.UseStamina", "CharacterAfflictions.UpdateWeight", "CharacterGrabbing.Reach", "CharacterGrabbing.TargetCanBeHelped",
            "CharacterInput.Sample", "GUIManager.Awake", "MainCameraMovement.CharacterCam", "RichPresenceService.SetState" }, patched);
        Assert.Equal(999994869, Plugin.PluginGameObject.GetComponent<PhotonView>().ViewID);
    }
}
