/*
 * Gives the player a chosen partner and a speed buff that repeats while the two stand close
 * together. The skill steps through Character.AllCharacters to pick the character after the
 * current partner, skipping the local one. The aura adds up frame time. Each time that total
 * passes a randomized interval, the aura sends a FasterBoi affliction RPC to the partner's owner
 * and to the local owner alike. The partner starts as the local character, so no buff is sent
 * until the skill has chosen someone else.
 */
using System;

using Peak.Afflictions;
using UnityEngine;


namespace AnotherClassMod.Class
{
    public class Dancer : BaseClass
    {
        float range = 8.0f;
        Character? partner = Character.localCharacter;
        float amountTime = 2.0f;
        float buffDuration = 8.0f;
        /// <summary>
        /// Bounds for the next interval, which is drawn again after every tick that passes it; the
        /// first interval is fixed at 8 s.
        /// </summary>
        float buffDuration_range_down = 6.0f;
        float buffDuration_range_up = 10.0f;
        float buffTicker = 0;
        public Dancer()
        {
            ClassTrigger = Aura;
            ClassSkill = Skill;
            ClassSkillCoolDown = 1.0f;
            ClassColor = "#F72585";
        }
        public void Aura()
        {
            buffTicker += Time.deltaTime;
            // The buff goes out only when the partner is still in the character list, is not the
            // local character, is within 8 units, and does not already have FasterBoi.
            if (buffTicker > buffDuration && !Character.localCharacter.data.dead
                    && Character.AllCharacters.IndexOf(partner) != -1
                    && partner != Character.localCharacter
                    && Vector3.Distance(partner.Center, Character.localCharacter.Center) < range
                    && !partner.refs.afflictions.HasAfflictionType(Affliction.AfflictionType.FasterBoi, out var _)
                    )
            {
                SelectedClass.Instance?.PVReadyByTicker(false)?.RPC("RPC_AddAffliction_Affliction_FasterBoi",
                                partner.photonView.Owner,
                                Character.localCharacter.Center, range, amountTime);
                SelectedClass.Instance?.PVReadyByTicker(false)?.RPC("RPC_AddAffliction_Affliction_FasterBoi",
                                Character.localCharacter.photonView.Owner,
                                Character.localCharacter.Center, range, amountTime);
            }
            // The reset happens whether or not the buff was sent, so a tick that finds the partner
            // out of range waits a full new interval.
            if (buffTicker > buffDuration)
            {
                buffTicker = 0;
                buffDuration = UnityEngine.Random.Range(buffDuration_range_down, buffDuration_range_up);
            }
        }

        public bool Skill()
        {
            var cs = Character.AllCharacters;
            if (cs != null && cs.Count > 1)
            {
                int index = cs.IndexOf(partner);
                int count = 0;
                do partner = cs[(++index) % cs.Count]; while (partner == Character.localCharacter && count++ < 10);
                // Only a player-controlled character counts; otherwise the skill reports no
                // partner and returns false.
                if (partner != Character.localCharacter && partner.IsPlayerControlled)
                {
                    RestartInfoText("<color=#03543F>Partner: " + partner.characterName + "</color>");
                    return true;
                }
            }
            RestartInfoText("<color=#E6A23C>No Partner</color>");
            return false;
        }
        public override string InnerText_ClassName()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese: return "舞者";
                default: return "Dancer";
            }
        }
        public override string InnerText_ClassDescription()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese: return "技能：更换舞伴；被动：靠近舞伴获得增强！";
                default: return "[Skill] Switch Partner. [Passive] Proximity to partner grants a buff.";
            }
        }
    }
}
