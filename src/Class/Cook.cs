/*
 * Defines a class whose passive sends, through SelectedClass's throttled view, a hunger reduction
 * to clients within 100 units of the local character, and whose skill spawns a portable stovetop
 * in hand, followed by a 25-second cooldown.
 */
using HarmonyLib;
using Peak.Afflictions;
using Photon.Pun;
using UnityEngine;

namespace AnotherClassMod.Class
{
    public class Cook : BaseClass
    {
        public Cook()
        {
            ClassTrigger = CookAura;
            ClassSkill = CookSkill;
            ClassSkillCoolDown = 25f;
            ClassColor = "#FFB703";
        }

        float range = 100f;
        float lessPrecent = 0.3f;

        /// <summary>
        /// Called every frame through ClassTrigger, but the RPC goes out only when the one-second
        /// throttle allows, so each nearby client loses 0.0005 × 0.3 = 0.00015 hunger per send; a
        /// dead cook sends nothing.
        /// </summary>
        public void CookAura()
        {
            if (!Character.localCharacter.data.dead)
            SelectedClass.Instance?.PVReadyByTicker(true)?.
                RPC("RPC_SubtractStatus", RpcTarget.All,
                    Character.localCharacter.Center,
                    range,
                    CharacterAfflictions.STATUSTYPE.Hunger,
                    0.0005f * lessPrecent);
        }

        public bool CookSkill()
        {
            // Returning false while passed out or dead keeps the cooldown from starting.
            if (Character.localCharacter.data.fullyPassedOut || Character.localCharacter.data.dead) return false;
            return SpawnItemInHand("PortableStovetopItem");
        }

        public override string InnerText_ClassName()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese:
                    return "厨师";
                default:
                    return "Cook";
            }
        }

        public override string InnerText_ClassDescription()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese:
                    return "技能：生成锅；被动：抗饿光环";
                default:
                    return "[Skill] Spawn Stovetop. [Passive] emits a hunger-reduction Aura.";
            }
        }
    }
}
