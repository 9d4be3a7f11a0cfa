/*
 * Helps teammates who fall behind or pass out. While the local character is alive, the aura sends
 * RPC_SubtractStatus_WhoPassOut to the other clients only, asking them to remove 0.01 Injury
 * within 5 units of the local character. The skill finds the living player-controlled character
 * with the lowest center height and warps the local character to 2 units above it.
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
    public class Rescuer : BaseClass
    {
        /// <summary>
        /// Injury removed per aura RPC.
        /// </summary>
        float injuryAmount = 0.01f;

        public Rescuer()
        {
            ClassTrigger = Aura;

            ClassSkill = Skill;
            ClassSkillCoolDown = 30.0f;
            ClassColor = "#00F5D4";
        }

        private void Aura()
        {
            if (!Character.localCharacter.data.dead)
            {
                // RpcTarget.Others leaves the caster's own client out of this call.
                SelectedClass.Instance?.PVReadyByTicker(true)?.RPC("RPC_SubtractStatus_WhoPassOut", RpcTarget.Others,
                    Character.localCharacter.Center, 5f, CharacterAfflictions.STATUSTYPE.Injury, injuryAmount);
            }
        }

        private bool Skill()
        {
            if (Character.localCharacter.data.fullyPassedOut || Character.localCharacter.data.dead) return false;
            Character? target = null;
            // Starts above any height, so the first living character is always taken.
            float bottomValue = float.MaxValue; // 记录当前最小的Y坐标位置

            foreach (var character in Character.AllCharacters.Where(c => c.IsPlayerControlled).ToList())
            {
                if (character.data.dead)
                {
                    continue;
                }
                // Strict less-than keeps the earliest character in list order when heights tie.
                // Example: heights 10, 4 and 7 pick the character at 4.
                if (character.Center.y < bottomValue)
                {
                    bottomValue = character.Center.y;
                    target = character;
                }
            }
            // If the caster is the lowest, nothing happens and false is returned.
            if (target != null && Character.localCharacter != target)
            {
                // Invoked by reflection directly on the local character instead of through
                // photonView.RPC.
                AccessTools.Method(typeof(Character), "WarpPlayerRPC")
                    .Invoke(Character.localCharacter, new object[] { target.Center + Vector3.up * 2, false });
                return true;
            }
            return false;
        }
        public override string InnerText_ClassDescription()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese: return "技能：飞向位置最低的落后队友；被动：能缓慢治疗晕倒队友的光环";
                default: return "[Skill] Flies to the ally with the lowest position. [Passive] Emits an aura that slowly heals knocked-out allies.";
            }
        }

        public override string InnerText_ClassName()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese: return "救援者";
                default: return "Rescuer";
            }
        }

    }


}
