/*
 * Supports teammates' stamina. While the local character is alive, the per-frame aura repeatedly
 * asks all clients to add extra stamina to characters within 15 units of it. The skill asks all
 * clients to give infinite stamina for 2.5 s in the same range. Both go through the view that
 * SelectedClass.PVReadyByTicker returns, and the null-conditional call sends nothing when that is
 * null.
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
    public class Endurer : BaseClass
    {
        float range = 15.0f;
        /// <summary>
        /// Sent after the range in every aura RPC; the receiving RPC decides how the two values
        /// apply.
        /// </summary>
        float max_extra_stamina = 0.2f;
        float amount = 0.05f;
        float time = 2.5f;
        public Endurer()
        {
            ClassTrigger = Aura;

            ClassSkill = Skill;
            ClassSkillCoolDown = 30.0f;
            ClassColor = "#E07A5F";
        }

        private void Aura()
        {
            if (!Character.localCharacter.data.dead)
            {
                // Aura calls pass true to PVReadyByTicker, while the skill passes false.
                SelectedClass.Instance?.PVReadyByTicker(true)?.RPC("RPC_AddExtraStamina", RpcTarget.All,
                    Character.localCharacter.Center, range, max_extra_stamina, amount);
            }
        }

        private bool Skill()
        {
            // Returns false without sending anything when the local character is knocked out or
            // dead.
            if (Character.localCharacter.data.fullyPassedOut || Character.localCharacter.data.dead) return false;
            SelectedClass.Instance?.PVReadyByTicker(false)?.RPC("RPC_AddAffliction_InfiniteStamina", RpcTarget.All,
                                    Character.localCharacter.Center, range, time);
            Plugin.Logger.LogInfo("Endurer Skill RPC...");
            return true;
        }

        public override string InnerText_ClassDescription()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese: return "技能：吹响号角！被动：恢复额外耐力条光环";
                default: return "[Skill] Sound the Horn! [Passive] Aura: Extra Stamina Recovery";
            }
        }

        public override string InnerText_ClassName()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese: return "忍耐者";
                default: return "Endurer";
            }
        }

    }


}
