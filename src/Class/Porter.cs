/*
 * Lightens loads and gravity for teammates. While the local character is alive, the aura
 * repeatedly asks all clients to reduce weight by 0.3 for characters within 100 units of it. The
 * skill asks all clients to apply low gravity of strength 5 for 1 s within 10 units.
 * maxBackpackSlots is public and static and is not read in this class.
 */
using BepInEx;
using HarmonyLib;
using Peak.Afflictions;
using Photon.Pun;
using UnityEngine;
using UnityEngine.InputSystem;
using System;
using System.Linq;

using static UnityEngine.Object;

namespace AnotherClassMod.Class
{
    public class Porter : BaseClass
    {
        public static sbyte maxBackpackSlots = 6;
        /// <summary>
        /// Integer argument to the low gravity RPC, unlike the float fields around it.
        /// </summary>
        int lowGravAmount = 5;
        float totalTime = 1.0f;
        float gravRange = 10.0f;

        /// <summary>
        /// Radius of the weight aura, ten times the skill's gravRange.
        /// </summary>
        float range = 100.0f;
        float weightReduce = 0.3f;

        public Porter()
        {
            ClassTrigger = Aura;

            ClassSkill = Skill;
            ClassSkillCoolDown = 30.0f;
            ClassColor = "#FF7F11";
        }

        private void Aura()
        {
            if (!Character.localCharacter.data.dead)
            {
                SelectedClass.Instance?.PVReadyByTicker(true)?.RPC("RPC_WeightReduce", RpcTarget.All,
                    Character.localCharacter.Center, range, weightReduce);
            }
        }

        private bool Skill()
        {
            // Returns false with nothing sent when the local character is knocked out or dead.
            if (Character.localCharacter.data.fullyPassedOut || Character.localCharacter.data.dead) return false;

            SelectedClass.Instance?.PVReadyByTicker(false)?.RPC("RPC_Affliction_LowGravity", RpcTarget.All,
                Character.localCharacter.Center, gravRange, lowGravAmount, totalTime);
            Plugin.Logger.LogInfo("Porter Skill RPC...");
            return true;
        }

        public override string InnerText_ClassDescription()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese: return "主动：改变重力；被动：队友背包格子+2; 减重光环";
                default: return "[Skill]Change Gravity. [Passive] Ally Backpack Slots +2; Aura: Weight Reduce";
            }
        }

        public override string InnerText_ClassName()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese: return "负重者";
                default: return "Porter";
            }
        }

    }
}
