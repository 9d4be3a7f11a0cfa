/*
 * Links status effects across the team. Outside the skill window, the aura repeatedly asks all
 * clients to run RPC_AvgStatus_Chain_Aura. The skill totals seven statuses over all living
 * player-controlled characters and scales the totals down to a combined 2.0 if they exceed it. It
 * sets those totals on the local character and asks every other client to run
 * RPC_SetStatus_Chain_Skill with all zeros. Finally it sets useSkill, which stops the aura RPC
 * until the aura has counted 15 s.
 */
using UnityEngine;
using Photon.Pun;

using System.Linq;


namespace AnotherClassMod.Class
{
    public class SoulChainer : BaseClass
    {
        /// <summary>
        /// Length of the window, in seconds of aura frames, during which the aura RPC is paused
        /// after the skill.
        /// </summary>
        float skillDuration = 15.0f;
        float skillTicker = 0;
        bool useSkill = false;

        public SoulChainer()
        {
            ClassTrigger = Aura;
            ClassSkill = Skill;
            ClassSkillCoolDown = 60.0f;
            ClassColor = "#111625";
        }

        public void Aura()
        {
            // Nothing is counted or sent while the character is dead, so a window started before
            // death only runs down again once the character is alive.
            if (Character.localCharacter.data.dead) return;
            if (useSkill)
            {
                skillTicker += Time.deltaTime;
                if (skillTicker > skillDuration)
                {
                    useSkill = false;
                    // Reset here so the next use of the skill gets a full window.
                    skillTicker = 0;
                }
            }
            else
            {

                SelectedClass.Instance?.PVReadyByTicker(true)?.RPC("RPC_AvgStatus_Chain_Aura", RpcTarget.All);
            }
        }

        public bool Skill()
        {
            if (Character.localCharacter.data.dead) return false;
            // Each value is a sum over living player-controlled characters, the caster included.
            float totalHunger = Character.AllCharacters.Where(c => !c.data.dead && c.IsPlayerControlled)
                                                        .Sum(t => t.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Hunger));
            float totalInjury = Character.AllCharacters.Where(c => !c.data.dead && c.IsPlayerControlled)
                                                        .Sum(t => t.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Injury));
            float totalPoison = Character.AllCharacters.Where(c => !c.data.dead && c.IsPlayerControlled)
                                                        .Sum(t => t.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Poison));
            float totalSpores = Character.AllCharacters.Where(c => !c.data.dead && c.IsPlayerControlled)
                                                        .Sum(t => t.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Spores));
            float totalDrowsy = Character.AllCharacters.Where(c => !c.data.dead && c.IsPlayerControlled)
                                                        .Sum(t => t.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Drowsy));
            float totalHot = Character.AllCharacters.Where(c => !c.data.dead && c.IsPlayerControlled)
                                                        .Sum(t => t.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Hot));
            float totalCold = Character.AllCharacters.Where(c => !c.data.dead && c.IsPlayerControlled)
                                                        .Sum(t => t.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Cold));

            // Caps the combined total at 2.0 while keeping the ratio between statuses. Example:
            // totals of Injury 1.5, Hunger 1.0 and Cold 0.5 add up to 3.0, so scalar is 2/3 and
            // they become 1.0, 0.667 and 0.333.
            float sum = totalHunger + totalInjury + totalPoison + totalSpores + totalDrowsy + totalHot + totalCold;
            if (sum > 2.0f)
            {
                float scalar = 2.0f / sum;
                totalHunger *= scalar;
                totalInjury *= scalar;
                totalPoison *= scalar;
                totalSpores *= scalar;
                totalDrowsy *= scalar;
                totalHot *= scalar;
                totalCold *= scalar;
            }

            // Each total, scaled or not, is written onto the local character through SetStatus,
            // with true as the third argument in all seven calls.
            Character.localCharacter.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Hunger, totalHunger, true);
            Character.localCharacter.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Injury, totalInjury, true);
            Character.localCharacter.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Poison, totalPoison, true);
            Character.localCharacter.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Spores, totalSpores, true);
            Character.localCharacter.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Drowsy, totalDrowsy, true);
            Character.localCharacter.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Hot, totalHot, true);
            Character.localCharacter.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Cold, totalCold, true);

            // Seven zeros, one for each status set above, sent to the other clients only; the
            // caster's own statuses were set directly.
            SelectedClass.Instance?.PVReadyByTicker(false)?.RPC("RPC_SetStatus_Chain_Skill", RpcTarget.Others,
                    0f, 0f, 0f, 0f, 0f, 0f, 0f);
            // Set only after the skill succeeds, which starts the pause.
            useSkill = true;
            return true;
        }
        public override string InnerText_ClassName()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese: return "灵魂锁链者(Beta)";
                default: return "SoulChainer(Beta)";
            }
        }

        public override string InnerText_ClassDescription()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese: return "被动：受伤状态会进行均分。主动：从队友处吸收异常状态（最多200%）。";
                default: return "[Passive] Injury status build-up is shared equally. [Active] Absorbs up to 200% of negative status effects from allies for a duration";
            }
        }
    }
}
