/*
 * Lets the player record and restore the team's state. The per-frame aura checks for a V key
 * press. On a press it stores a snapshot of each player-controlled character's status array and
 * center position under its photon view ID, overwriting any earlier snapshot for that ID. The
 * skill warps each living character that has a snapshot back to the saved position through an RPC
 * to its owner. It also broadcasts the saved statuses with RPC_SetSavedStatus.
 */
using UnityEngine;
using Photon.Pun;

using System.Linq;
using System.Collections.Generic;


namespace AnotherClassMod.Class
{
    public class TimeTraveler : BaseClass
    {
        KeyCode saveKey;
        float saveDuration = 0.5f;
        float saveTicker = 0;
        int maxSavedCount = 60;
        struct savedCharacter
        {
            public float[] savedStatus;
            public Vector3 savedPosition;
        }
        /// <summary>
        /// Keyed by photon view ID with one snapshot per character, and never cleared in this
        /// class, so using the skill restores the most recent V press for each ID.
        /// </summary>
        Dictionary<int, savedCharacter> savedCharacters = new Dictionary<int, savedCharacter>();
        public TimeTraveler()
        {
            ClassTrigger = Aura;

            ClassSkill = Skill;
            ClassSkillCoolDown = 40.0f;
            ClassColor = "#00B4D8";
            saveKey = KeyCode.V;
        }

        private void Aura()
        {
            if (Input.GetKeyDown(saveKey))
            {
                foreach (Character item in Character.AllCharacters.Where(ct => ct.IsPlayerControlled).ToList())
                {
                    // The status array is copied rather than referenced, so later changes to the
                    // live statuses do not alter the snapshot.
                    savedCharacter saved = new()
                    {
                        savedStatus = new float[item.refs.afflictions.currentStatuses.Length],
                        savedPosition = item.Center,
                    };
                    System.Array.Copy(item.refs.afflictions.currentStatuses, saved.savedStatus, item.refs.afflictions.currentStatuses.Length);
                    // Indexing replaces any older snapshot for the same view ID.
                    savedCharacters[item.photonView.ViewID] = saved;
                }
                RestartInfoText("<color=#22C55E>Time Saved</color>");
            }
        }

        private bool Skill()
        {
            if (Character.localCharacter.data.dead) return false;
            foreach (Character item in Character.AllCharacters.Where(ct => ct.IsPlayerControlled).ToList())
            {
                // Characters that joined after the last V press have no entry and are left alone.
                if (!savedCharacters.ContainsKey(item.photonView.ViewID)) continue;
                // Every snapshot stored by the aura has a non-null array, so dead characters are
                // skipped.
                if (item.data.dead && savedCharacters[item.photonView.ViewID].savedStatus != null) continue;
                savedCharacter save = savedCharacters[item.photonView.ViewID];
                item.photonView.RPC("WarpPlayerRPC", item.photonView.Owner, save.savedPosition, false);
                SelectedClass.Instance?.PVReadyByTicker(false)?.RPC("RPC_SetSavedStatus", RpcTarget.All,
                    save.savedStatus, item.photonView.ViewID);
            }
            // Returns true even when no snapshot exists and nothing was restored.
            return true;
        }

        public override string InnerText_ClassDescription()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese: return "技能：回到过去；被动：记录时间点(V键)";
                default: return "[Skill] Time Rewind. [Passive] Record Timeline.(key：V)";
            }
        }

        public override string InnerText_ClassName()
        {
            switch (LocalizedText.CURRENT_LANGUAGE)
            {
                case LocalizedText.Language.SimplifiedChinese: return "时间旅行者";
                default: return "TimeTraveler";
            }
        }

    }
}
