/*
 * Harmony patches that adjust game systems to fit the selected classes and global settings. Most
 * of them check SelectedClass for three things: whether the class is locked, whether the local
 * class is a Crypto with its camera detached, and whether any party member is a Porter.
 * Transpilers replace hard-coded constants in the grabbing and backpack code with mod values.
 * Prefixes and postfixes rescale stamina, weight, grab checks and the backpack wheel. The rich
 * presence patch records the game stage that Plugin.Update uses to switch the mod's components on
 * and off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using BepInEx.Configuration;
using HarmonyLib;
using Peak.Afflictions;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace AnotherClassMod;


[HarmonyPatch(typeof(RichPresenceService))]
public class RichPresenceServicePatch
{
    [HarmonyPatch(nameof(RichPresenceService.SetState))]
    [HarmonyPostfix]
    private static void SetStatePostfix(RichPresenceService __instance, RichPresenceState state)
    {
        // Every state change is copied into Plugin.GameStage, which Plugin.Update reads each
        // frame.
        Plugin.GameStage = state;
    }
}

[HarmonyPatch(typeof(GUIManager))]
public class GUIManagerPatch
{
    [HarmonyPatch(nameof(GUIManager.Awake))]
    [HarmonyPostfix]
    private static void AwakePostfix(GUIManager __instance)
    {
        // GUIManager can wake again on scene loads. The null check keeps a single selector, and
        // Unity's null test also lets a destroyed one be replaced.
        if (Plugin.playerClassSelector == null)
        {
            Plugin.playerClassSelector = Plugin.PluginGameObject.AddComponent<PlayerClassSelector>();
        }
    }
}

[HarmonyPatch(typeof(MainCameraMovement))]
public class MainCameraMovementPatches
{
    [HarmonyPostfix]
    [HarmonyPatch(nameof(MainCameraMovement.CharacterCam))]
    public static void CharacterCamPostfix(MainCameraMovement __instance   )
    {
        // The offset is added after the game has placed the camera, so it is relative to the
        // normal character view.
        if(!SelectedClass.isLockCurrentClass) return;
        

        if (SelectedClass.CurrentClass is Class.Crypto {isCamMoving: true} crypto)
            __instance.transform.position += crypto.camOffset;
    }
}

[HarmonyPatch(typeof(CharacterInput))]
public class CharacterInputPatches
{
    [HarmonyPrefix]
    [HarmonyPatch("Sample")]
    public static bool SamplePrefix(CharacterInput __instance, ref bool playerMovementActive)
    {
        if(!SelectedClass.isLockCurrentClass) return true;
        
        MethodInfo ResetInput = AccessTools.Method(typeof(CharacterInput), "ResetInput");
        // While the Crypto camera is detached, the original Sample is skipped. Input is reset,
        // then only interact is reread, plus look, ping and secondary use when movement is
        // allowed, so movement and other actions stay zeroed.
        if (SelectedClass.CurrentClass is Class.Crypto {isCamMoving: true}) //不要在入侵者使用技能的时候移动相机
        {
            ResetInput.Invoke(__instance, null);
            __instance.interactWasPressed = CharacterInput.action_interact.WasPressedThisFrame();
            __instance.interactIsPressed = CharacterInput.action_interact.IsPressed();
            __instance.interactWasReleased = CharacterInput.action_interact.WasReleasedThisFrame();
            if (playerMovementActive)
            {
                // action_look is a non-public static field, hence the reflection with a null
                // target.
                var action_look = AccessTools.Field(typeof(CharacterInput), "action_look");
                __instance.lookInput = ((InputAction)action_look.GetValue(null)).ReadValue<Vector2>();
                __instance.pingWasPressed = CharacterInput.action_ping.WasPressedThisFrame();
                __instance.useSecondaryWasPressed = CharacterInput.action_useSecondary.WasPressedThisFrame();
                __instance.useSecondaryIsPressed = CharacterInput.action_useSecondary.IsPressed();
                __instance.useSecondaryWasReleased = CharacterInput.action_useSecondary.WasReleasedThisFrame();
            }
            return false;
        }

        return true;
    }
}

[HarmonyPatch(typeof(CharacterGrabbing))]
public class CharacterGrabbingPatches
{
    //让牵引者能拉延长的距离
    [HarmonyPatch(nameof(CharacterGrabbing.TargetCanBeHelped))]
    [HarmonyPatch(new Type[] { typeof(Character), typeof(Character) })]
    [HarmonyPostfix]
    private static void TargetCanBeHelpedPostfix(
        CharacterGrabbing __instance,
        ref Character target,
        ref Character helper,
        ref bool __result
    )
    {
        // A detached Crypto camera blocks helping outright; the later distance check can only keep
        // the result false.
        if (SelectedClass.CurrentClass != null && SelectedClass.CurrentClass is Class.Crypto crypto)
            if (crypto.isCamMoving) __result = false;

        // Both flags become true only when the helper has a party entry whose class is not Gibbon.
        // Gibbon helpers and players without an entry keep the game's own result.
        bool target_lookingAtTarget = false;
        bool helper_lookingAtTarget = false;
        
        if (SelectedClass.Instance.PartyClass != null && SelectedClass.Instance.PartyClass.ContainsKey(helper.photonView.Owner.ActorNumber) &&
            SelectedClass.Instance.PartyClass[helper.photonView.Owner.ActorNumber]?.TypeName != nameof(Class.Gibbon)) target_lookingAtTarget = true;
        if (SelectedClass.Instance.PartyClass != null && SelectedClass.Instance.PartyClass.ContainsKey(helper.photonView.Owner.ActorNumber) &&
            SelectedClass.Instance.PartyClass[helper.photonView.Owner.ActorNumber]?.TypeName != nameof(Class.Gibbon)) helper_lookingAtTarget = true;

        if (target_lookingAtTarget && helper_lookingAtTarget)
        {
            // Example: with the default distance of 4, players 5 units apart get false even if the
            // game allowed the help.
            __result = __result && Vector3.Distance(helper.Center, target.Center) <= HarmonyTemp.GameGrabbingDistance;

        }
    }

    [HarmonyPatch(nameof(CharacterGrabbing.Reach))]
    [HarmonyTranspiler]
    private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
    {
        FieldInfo grabbingDistanceField = AccessTools.Field(typeof(Class.Gibbon), nameof(Class.Gibbon.PullRange)); // 存储Gibbon拉伸距离
        foreach (var instruction in instructions)
        {
            // Every float literal 4 in Reach becomes a load of the static Gibbon.PullRange, so
            // each reach check that used that constant follows its current value.
            if (instruction.opcode == OpCodes.Ldc_R4 && (float)(instruction.operand) == 4)
            {
                instruction.opcode = OpCodes.Ldsfld;
                instruction.operand = grabbingDistanceField;
            }

            yield return instruction;
        }
    }
}

[HarmonyPatch(typeof(Character))]
public class CharacterPatches
{
    //调整体力消耗
    [HarmonyPatch(nameof(Character.UseStamina))]
    [HarmonyPrefix]
    private static void UseStaminaPrefix(Character __instance, ref float usage, bool useBonusStamina)
    {
        if (__instance != null && __instance.IsLocal)
        {
            // Only the local character is affected; with 1.2, a cost of 0.1 becomes 0.12. The
            // prefix returns void, so the original always runs with the scaled value.
            usage *= GlobalPunishment.StaminaUsageCoefficient;
        }
    }
}

/*
 * 背包能否增容
 */
[HarmonyPatch(typeof(BackpackData))]
public class BackpackPatches
{
    [HarmonyPatch(nameof(BackpackData.DeserializeValue))]
    [HarmonyTranspiler]
    private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
    {
        foreach (var instruction in instructions)
        {
            // ldc.i4.4 pushes an int and the call also pushes an int, so the stack stays balanced.
            // Every literal 4 in the method is replaced, not only the slot count.
            if (instruction.opcode == OpCodes.Ldc_I4_4)
            {
                instruction.opcode = OpCodes.Call;
                instruction.operand = AccessTools.Method(typeof(PatchUtils), "GetDynamicMaxSlots");
            }

            yield return instruction;
        }
    }
    
    [HarmonyPatch(nameof(BackpackData.Init))]       
    [HarmonyPrefix]
    private static bool InitPrefix(BackpackData __instance)
    {
        // A Porter anywhere in the party, not only the local player, enlarges every backpack.
        // Returning true still lets the game's Init run.
        var isPorter = SelectedClass.isLockCurrentClass && SelectedClass.Instance.PartyClass.Values.Any(info =>
            info.Value.TypeName == nameof(Class.Porter));
        if(isPorter) 
            __instance.itemSlots = new ItemSlot[Class.Porter.maxBackpackSlots];
        return true;
    }
}

[HarmonyPatch(typeof(BackpackVisuals))]
public class BackpackVisualsPatches
{
    [HarmonyPatch(nameof(BackpackVisuals.RefreshVisuals))]
    [HarmonyTranspiler]
    private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
    {
        foreach (var instruction in instructions)
        {
            // This is the same swap as in DeserializeValue, so the visuals loop over the same slot
            // count as the stored data.
            if (instruction.opcode == OpCodes.Ldc_I4_4)
            {
                instruction.opcode = OpCodes.Call;
                instruction.operand = AccessTools.Method(typeof(PatchUtils), "GetDynamicMaxSlots");
            }

            yield return instruction;
        }
    }
}

[HarmonyPatch(typeof(BackpackWheel))]
public class BackpackWheelPatches
{
    [HarmonyPatch(nameof(BackpackWheel.InitWheel))]
    [HarmonyPrefix]
    private static bool InitWheelPrefix(BackpackWheel __instance, ref BackpackReference bp, ref int slotCount,
        ref BackpackSlot.BackpackType backpackType)
    {
        var isPorter = SelectedClass.isLockCurrentClass && SelectedClass.Instance.PartyClass.Values.Any(info =>
            info.Value.TypeName == nameof(Class.Porter));
        // Only real backpacks change, and only while a Porter is in the party; other wheels keep
        // their count.
        if (backpackType != BackpackSlot.BackpackType.Backpack || !isPorter) return true;
        
        slotCount = Class.Porter.maxBackpackSlots;
        if (__instance.slices.Length < Class.Porter.maxBackpackSlots +1)
        {
            var slicesList = new List<BackpackWheelSlice>(__instance.slices);
            // The loop starts at 5, so a five-slice wheel with maxBackpackSlots 6 gets two clones
            // of slice 1 and ends with 7. The clones share slice 1's parent so they sit alongside
            // it.
            for (int index = 5; index < Class.Porter.maxBackpackSlots +1; index++)
            {
                slicesList.Add(UnityEngine.Object.Instantiate(__instance.slices[1], __instance.slices[1].transform.parent));
            }

            __instance.slices = slicesList.ToArray();
        }
            
        Quaternion localRotation = __instance.slices[0].transform.localRotation;
        // Slices are spread evenly from slice 0's original rotation; with 7 slices each step is
        // about 51.4 degrees.
        float sliceAngle = 360f / __instance.slices.Length;
        for (int index = 0; index < __instance.slices.Length; ++index)
        {
            __instance.slices[index].transform.localRotation = localRotation;
            __instance.slices[index].transform.localRotation *= Quaternion.Euler(0.0f, 0.0f, index * sliceAngle);
        }

        return true;
    }
}

[HarmonyPatch(typeof(CharacterAfflictions))]
public class CharacterAfflictionsPatches
{
    [HarmonyPatch(nameof(CharacterAfflictions.UpdateWeight))]
    [HarmonyPostfix]
    private static void UpdatePostfix(CharacterAfflictions __instance)
    {
        var isPorter = SelectedClass.isLockCurrentClass && SelectedClass.Instance.PartyClass.Values.Any(info =>
            info.Value.TypeName == nameof(Class.Porter));
        // WeightReduce is cleared whenever no Porter is present, so a leftover reduction can't
        // outlast the class.
        if(!isPorter) HarmonyTemp.WeightReduce = 0f; //玩家选的职业没有脚夫职业就不应该减重
        
        // The weight status is scaled after the game has set it: 0.5 with WeightReduce 0.3 becomes
        // 0.35, and with 0 it is unchanged.
        __instance.SetStatus(CharacterAfflictions.STATUSTYPE.Weight,
            __instance.currentStatuses[(int)CharacterAfflictions.STATUSTYPE.Weight] * (1f -
                HarmonyTemp.WeightReduce));
    }
}
