/*
 * Pulls a teammate to the caster. The skill finds the farthest living player-controlled character
 * within 12 units. It then sends WarpPlayerRPC to that character's owner with a point 2 units
 * above the caster's center. The aura does nothing. PullRange is public and static and is not read
 * in this class.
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
    public class Gibbon : BaseClass
    {
        public static float PullRange = 6.0f;
        float maxSkillPullRange = 12.0f;
        public Gibbon()
        {
            ClassTrigger = Aura;

            ClassSkill = Skill;
            ClassSkillCoolDown = 30.0f;
            ClassColor = "#D4A373";
        }
                private void Aura()
                {
                }

        private bool Skill()
        {
            if (Character.localCharacter.data.fullyPassedOut || Character.localCharacter.data.dead) return false;
            Character? target = null;
            // Starts below any distance, so the first candidate in range is always taken.
            float maxDistance = float.MinValue; // 记录当前最远队友的距离

            // The local character is in this list too, at distance 0.
            foreach (var character in Character.AllCharacters.Where(c => c.IsPlayerControlled).ToList())
            {
                if (character.data.dead)
                {
                    continue;
                }
                float distance = Vector3.Distance(character.Center, Character.localCharacter.Center);
                
                // 找到距离大于当前记录且不超过 maxSkillPullRange 的角色
                if (distance <= maxSkillPullRange && distance > maxDistance)
                {
                    // Example: allies at 5, 11 and 14 units give 11, because 14 is beyond the
                    // limit.
                    maxDistance = distance;
                    target = character;
                }
            }


            // If the only candidate in range is the caster, target is the local character and the
            // skill returns false without warping anyone.
            if (target != null && target != Character.localCharacter)
            {
                // Sent only to the target's owner, so that client moves its own character.
                target.photonView.RPC("WarpPlayerRPC", target.photonView.Owner, Character.localCharacter.Center + Vector3.up * 2, false);
                Plugin.Logger.LogInfo("Gibbon Skill RPC...");
                return true;
            }
            return false;
        }

        public override string InnerText_ClassDescription()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese: return "技能：把最远队友拉向自己(存在距离限制)；被动：右键拉队友的距离增大";
                default: return "[Skill] Pulls the farthest ally toward you (Max distance applies). [Passive] Extends the pull range when dragging allies via Right-Click";
            }
        }

        public override string InnerText_ClassName()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese: return "长臂猿";
                default: return "Gibbon";
            }
        }

    }


}
