/*
 * Runs a passive ritual for the local character. Each Aura call checks that every living
 * player-controlled character stands within 4 units and holds secondary use. After 5 accumulated
 * seconds it revives every character it set aside as not alive, 2 units above the local character,
 * then gives one random participant an Injury status over the network. The accumulated time is the
 * only state kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;

namespace AnotherClassMod.Class
{
    public class Warlock : BaseClass
    {
        /// <summary>
        /// Grows by Time.deltaTime per qualifying Aura call; reset to zero on any failed check and
        /// after the ritual fires.
        /// </summary>
        private float CeremonyLastTime { get; set; } = 0.0f;
        public Warlock()
        {
            ClassTrigger = Aura;
            ClassSkill = Skill;
            ClassSkillCoolDown = 3f;          
            ClassColor = "#9B5DE5";
        }
        private void Aura()
        {
            var NearbyPlayer = new List<int>();
            var Dead = new List<Character>();
            bool all = true;
            int livingPlayerCount = 0;
            foreach (var character in Character.AllCharacters)
            {
                // Characters that are not player-controlled, dead or fully passed out go to Dead
                // and skip the range check, so they never block the ritual.
                if (!character.IsPlayerControlled || character.data.dead || character.data.fullyPassedOut)
                {
                    Dead.Add(character);
                    continue;
                }
                else
                {
                    livingPlayerCount++;
                }
                float distance = Vector3.Distance(character.Center, Character.localCharacter.Center);
                // The local character is at distance 0 from itself, so it must also be pressing;
                // one living player out of range clears all.
                if (distance > 4 || !character.input.useSecondaryIsPressed)
                {
                    all = false;
                }
                else
                {
                    NearbyPlayer.Add(character.photonView.ViewID);
                }
            }
            // More than one living player is required: with 3 in range and pressing,
            // livingPlayerCount is 3 and the timer advances; alone, it never does.
            bool ritualHolds = livingPlayerCount > 1 && all;
            if (ritualHolds)
            {
                CeremonyLastTime += Time.deltaTime;
                if (CeremonyLastTime >= 5.0f)
                {
                    CeremonyLastTime = 0.0f;
                    foreach (var deadPlayer in Dead)
                    {
                        deadPlayer.photonView.RPC("RPCA_ReviveAtPosition", RpcTarget.All, Character.localCharacter.Center + Vector3.up * 2f, false, -1);
                    }
                    if (NearbyPlayer.Count > 0)
                    {
                        var nearbyId = UnityEngine.Random.Range(0, NearbyPlayer.Count);
                        int viewID = NearbyPlayer[nearbyId];
                        SelectedClass.Instance?.PVReadyByTicker(false)?.RPC("RPC_AddStatus_WithPvId", RpcTarget.All, CharacterAfflictions.STATUSTYPE.Injury, 1f, viewID);
                    }
                }
            }
            else
            {
                CeremonyLastTime = 0.0f;
            }
            
        }
        private bool Skill()
        {
            return false; 
        }
        public override string InnerText_ClassDescription()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese:
                    return "举行神秘仪式复活死亡队友";
                default:
                    return "[Passive] Occult Resurrection.";
            }
        }
        public override string InnerText_ClassName()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese:
                    return "术士";
                default:
                    return "Warlock";
            }
        }
    }
}
