/*
 * Heals and protects teammates near the local character. While the local character is alive, the
 * per-frame aura asks all clients to subtract 0.01 each of Injury, Poison and Spores within 8
 * units. It sends one RPC per status through the view from SelectedClass.PVReadyByTicker. When the
 * caster is conscious and alive, the skill asks all clients to apply the milk invincibility
 * affliction for 4 s in the same 8-unit range.
 */
using BepInEx;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;
using UnityEngine.InputSystem;
using System;
using System.Linq;

using static UnityEngine.Object;

namespace AnotherClassMod.Class
{
    public class Medic : BaseClass
    {
        float medicRange = 8.0f;
        /// <summary>
        /// Sent in each of the three aura RPCs; an RPC goes out only on calls where PVReadyByTicker
        /// returns a view.
        /// </summary>
        float medicAmount = 0.01f;
        float milkTime = 4.0f;
        public Medic()
        {
            ClassTrigger = MedicAura;

            ClassSkill = MedicSkill;
            ClassSkillCoolDown = 40.0f;
            ClassColor = "#FF5E7E";
        }

        public void MedicAura()
        {
            if (!Character.localCharacter.data.dead)
            {
                // Each of the three calls asks PVReadyByTicker separately, so whether all three go
                // out on one frame depends on what it returns for each call.
                SelectedClass.Instance?.PVReadyByTicker(true)?.RPC("RPC_SubtractStatus", RpcTarget.All,
                    Character.localCharacter.Center, medicRange, CharacterAfflictions.STATUSTYPE.Injury, medicAmount);
                SelectedClass.Instance?.PVReadyByTicker(true)?.RPC("RPC_SubtractStatus", RpcTarget.All,
                    Character.localCharacter.Center, medicRange, CharacterAfflictions.STATUSTYPE.Poison, medicAmount);
                SelectedClass.Instance?.PVReadyByTicker(true)?.RPC("RPC_SubtractStatus", RpcTarget.All,
                    Character.localCharacter.Center, medicRange, CharacterAfflictions.STATUSTYPE.Spores, medicAmount);
            }
        }

        public bool MedicSkill()
        {
            // A knocked-out or dead caster cannot use the skill; false is returned and nothing is
            // sent.
            if (Character.localCharacter.data.fullyPassedOut || Character.localCharacter.data.dead) return false;
            SelectedClass.Instance?.PVReadyByTicker(false)?.RPC("RPC_AddAffliction_InvincibilityFromMilk", RpcTarget.All,
                                    Character.localCharacter.Center, medicRange, milkTime);
            Plugin.Logger.LogInfo("Medic Skill RPC...");
            return true;
        }

        public override string InnerText_ClassName()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese: return "医生";
                default: return "Medic";
            }
        }
        public override string InnerText_ClassDescription()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese: return "技能：对范围内队友使用奶白金；被动：范围治疗光环";
                default: return "[Active] use Fortified Milk on allies. [Passive] Emits a Healing Aura.";
            }
        }
    }


}
