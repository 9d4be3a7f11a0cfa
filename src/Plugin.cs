/*
 * The BepInEx entry point: it binds the config, applies all Harmony patches and creates the
 * persistent object that carries the mod's components and a PhotonView. Its Update switches those
 * components on and off from the game stage recorded by the rich presence patch. Shutdown saves
 * the chosen class index for the next session.
 */
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AnotherClassMod.Class;
using BepInEx.Configuration;
using Photon.Pun;
using Photon.Realtime;

namespace AnotherClassMod;



[BepInPlugin(MyPluginInfo.PLUGIN_GUID, MyPluginInfo.PLUGIN_NAME, MyPluginInfo.PLUGIN_VERSION)]
public class Plugin : BaseUnityPlugin
{
    static private Harmony harmony;
    public new static ManualLogSource Logger { get; private set; }

    public ConfigEntry<bool> modEnabled { get; private set; }

    public static ConfigEntry<KeyCode> skillKey { get; private set; }


    public static ConfigEntry<int> savedClassIndexInList { get; private set; }

    public static GameObject PluginGameObject { get; private set; }
    public static PlayerClassSelector playerClassSelector { get; set; } = null;

    /// <summary>
    /// Starts as BACK_TO_LOBBY, so SelectedClass stays disabled until the game reports another
    /// stage.
    /// </summary>
    public static RichPresenceState GameStage { get; set; } = RichPresenceState.BACK_TO_LOBBY;


    private void Awake()
    {
 
        // Plugin startup logic
        Logger = base.Logger;

        modEnabled = Config.Bind("General", "Enable", true, "Enable Mod");

        skillKey = Config.Bind("General", "Key", KeyCode.F, "Key to activate skill");

        savedClassIndexInList = Config.Bind("General", "Current Class Index In List", 1 ,"The class that last game saved");

        // Loaded before the enable check so the settings exist even when patching is skipped.
        GlobalPunishment.ReadConfig(Config);

        if (!modEnabled.Value)
        {
            Logger?.LogInfo($"{MyPluginInfo.PLUGIN_NAME} is disabled, exiting load.");
            return;
        }

        harmony = new Harmony(MyPluginInfo.PLUGIN_GUID); // 使用Harmony
        // PatchAll applies every HarmonyPatch-annotated class in this assembly.
        harmony.PatchAll();


        //始终存在的物体
        Logger.LogInfo($"{MyPluginInfo.PLUGIN_NAME} load，{MyPluginInfo.PLUGIN_VERSION}");
        PluginGameObject = new("AnotherClassMod");
        DontDestroyOnLoad(PluginGameObject);
        PhotonView view=PluginGameObject.AddComponent<PhotonView>();
        // A fixed view ID, the same on every client running the mod, lets RPCs on this view reach
        // the matching object on other clients without network instantiation.
        view.ViewID = 999994869;

  
    }

    private void Update()
    {
        // A disabled plug-in made no persistent object and sits idle.
        if (PluginGameObject == null) return;
        // The selector only responds to input and shows its text during a round.
        if (GameStage == RichPresenceState.ROUND)
        {
            if (PluginGameObject.TryGetComponent(out PlayerClassSelector playerSelector))
            {
                playerSelector.enabled = true;
            }
            
        }
        else
        {
            if (PluginGameObject.TryGetComponent(out PlayerClassSelector playerSelector))
            {
                playerSelector.enabled = false;
            }
        }

        if (GameStage == RichPresenceState.BACK_TO_LOBBY)
        {
            if (PluginGameObject.TryGetComponent(out SelectedClass selectedClass))
            {
                selectedClass.enabled = false;
            }

        }
        else
        {
            if (PluginGameObject.TryGetComponent(out SelectedClass selectedClass))
            {
                selectedClass.enabled = true;
            }
        }
    }

    private void OnDestroy()
    {
        // Plugin shutdown logic

        Logger.LogInfo($"{MyPluginInfo.PLUGIN_NAME} exiting load.");

        // The index is saved so the next PlayerClassSelector.Start can restore the class.
        if(SelectedClass.CurrentClass!=null)
            savedClassIndexInList.Value = SelectedClass.CurrentClass.ClassIndexInList();
        harmony?.UnpatchSelf();
    }

}
