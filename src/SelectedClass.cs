/*
 * Runs the local player's selected class each frame and hosts the Photon RPCs that class effects
 * send. Update builds the class UI when missing, broadcasts the class label, runs the passive
 * trigger, handles the skill key and counts the cooldown down; RPCTicker, reset at the end of
 * Update once it passes one second, throttles every send made through PVReadyByTicker(true). Most
 * RPCs reach all clients and each receiver decides for itself whether to apply them, by the
 * distance from a sender-supplied position to its own character or by matching its own view ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AnotherClassMod.Class;
using DG.Tweening;
using HarmonyLib;
using Peak.Afflictions;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AnotherClassMod
{
    /// <summary>
    /// Instance points at the most recently awakened component; CurrentClass is static and shared
    /// with the class code.
    /// </summary>
    [DisallowMultipleComponent]
    public class SelectedClass : MonoBehaviourPun
    {
        /// <summary>
        /// Per-actor label entry: DisplayName is the colored class name and TypeName the short name
        /// of the class type.
        /// </summary>
        public struct PartyClassInfo
        {
            public string DisplayName;
            public string TypeName;
        }

        public static BaseClass CurrentClass { get; set; } = null;

        public static SelectedClass Instance { get; set; } = null;

        /// <summary>
        /// True only when a component exists and a class is selected; RPC_ChangeClass ignores
        /// incoming labels otherwise.
        /// </summary>
        public static bool isLockCurrentClass
        {
            get
            {
                if (Instance == null) return false;
                else if (CurrentClass == null) return false;
                else return true;
            }
        }

        /// <summary>
        /// Seconds since the last reset; it keeps growing while no class or character is present,
        /// so the first frame with both can send at once.
        /// </summary>
        public float RPCTicker { get; set; } = 0;

        /// <summary>
        /// Keyed by Photon actor number; entries for actors no longer in the room are pruned in
        /// RPC_ChangeClass.
        /// </summary>
        public Dictionary<int, PartyClassInfo?> PartyClass { get; set; } = new Dictionary<int, PartyClassInfo?>();

        public float RPCDuration { get; } = 1f;

        void Awake()
        {
            Instance = this;
        }

        void Update()
        {
            RPCTicker += Time.deltaTime;
            if (CurrentClass == null) return;
            if (Character.localCharacter == null) return;
            if (CurrentClass.canvasGO == null) CurrentClass.CreateUI();
            try {
                // The label and the passive see the same ticker value, so when the throttle
                // allows, both are sent in the same frame, roughly once per second; an exception
                // in either is logged and the rest of Update still runs.
                PVReadyByTicker(true)?.RPC(
                    "RPC_ChangeClass",
                    RpcTarget.All,
                    Character.localCharacter.photonView.OwnerActorNr,
                    $"<color={CurrentClass.ClassColor}>{CurrentClass.InnerText_ClassName()}</color>",
                    CurrentClass.GetType().Name);

                CurrentClass.ClassTrigger();
            } catch (Exception e) { Plugin.Logger.LogError(e); }
            GlobalPunishment.UpdateGlobalPunishment();
            // GetKeyDown is true only on the press frame; the skill is tried only when not cooling
            // down, and a cooldown starts only on success, e.g. 25 seconds for Cook.
            if (Input.GetKeyDown(CurrentClass.SkillKeyCode))
            {
                if (!CurrentClass.IsCoolDown)
                {
                    if (CurrentClass.ClassSkill())
                    {
                        CurrentClass.IsCoolDown = true;
                        CurrentClass.CDTicker = CurrentClass.ClassSkillCoolDown;
                        CurrentClass.ShowCooldownUI();
                    }
                }
            }
            CurrentClass.UpdateInfoText();
            if (CurrentClass.IsCoolDown)
            {
                // When the ticker reaches zero it is clamped, the cooldown ends and the ring is
                // hidden; the visual and text updates still run that frame with zero.
                CurrentClass.CDTicker -= Time.deltaTime;

                if (CurrentClass.CDTicker <= 0)
                {
                    CurrentClass.CDTicker = 0;
                    CurrentClass.IsCoolDown = false;
                    CurrentClass.HideCooldownUI();
                }

                CurrentClass.UpdateCooldownVisual();

                if (CurrentClass.CDText != null)
                {
                    // F1 keeps one decimal, e.g. 12.345 seconds shows as 12.3.
                    CurrentClass.CDText.text = CurrentClass.CDTicker.ToString("F1");
                }
            }
            // Reset last so every throttled send this frame saw the same ticker; a value of
            // exactly one is not reset, so the throttle stays open one more frame.
            if (RPCTicker > RPCDuration) RPCTicker = 0;
        }

        void OnDestroy()
        {
            // Clears the singleton and destroys the class UI; CurrentClass itself stays assigned.
            Instance = null;
            CurrentClass?.Dispose();
        }

        void OnDisable()
        {
            // Hides all class UI while disabled; OnEnable restores the cooldown pieces according
            // to IsCoolDown.
            if (CurrentClass == null) return;
            if (CurrentClass.CDBackCircle != null) CurrentClass.CDBackCircle.enabled = false;
            if (CurrentClass.CDCircle != null) CurrentClass.CDCircle.enabled = false;
            if (CurrentClass.CDText != null) CurrentClass.CDText.enabled = false;
            if (CurrentClass.InfoText != null) CurrentClass.InfoText.enabled = false;
        }

        void OnEnable()
        {
            if (CurrentClass == null) return;
            if (CurrentClass.CDBackCircle != null) CurrentClass.CDBackCircle.enabled = CurrentClass.IsCoolDown;
            if (CurrentClass.CDCircle != null) CurrentClass.CDCircle.enabled = CurrentClass.IsCoolDown;
            if (CurrentClass.CDText != null) CurrentClass.CDText.enabled = CurrentClass.IsCoolDown;
            // The info text is re-enabled whatever its timer; if the timer already ran out, the
            // next UpdateInfoText call hides it again.
            if (CurrentClass.InfoText != null) CurrentClass.InfoText.enabled = true;
        }

        /// <summary>
        /// Returns the view only when connected, in a room and with a view; with hasDuration it
        /// also needs a full second on RPCTicker, e.g. 0.6 gives null and 1.02 gives the view.
        /// Callers use ?. so null just skips the send.
        /// </summary>
        public PhotonView PVReadyByTicker(bool hasDuration)
        {
            if (PhotonNetwork.IsConnectedAndReady && PhotonNetwork.InRoom && photonView != null)
            {
                if (hasDuration && RPCTicker < RPCDuration) return null;
                else return photonView;
            }
            return null;
        }

        [PunRPC]
        public void RPC_SubtractStatus(Vector3 classPostion, float maxDistance, CharacterAfflictions.STATUSTYPE statusType, float value)
        {
            // Each receiving client tests its own character's distance to the sender's position;
            // with RpcTarget.All the sender receives it too.
            if (Vector3.Distance(Character.localCharacter.Center, classPostion) <= maxDistance)
            {
                Character.localCharacter.refs.afflictions.SubtractStatus(statusType, value);
            }
        }

        [PunRPC]
        public void RPC_AddStatus(Vector3 classPostion, float maxDistance, CharacterAfflictions.STATUSTYPE statusType, float value)
        {
            // Same distance test as RPC_SubtractStatus, but adds the amount.
            if (Vector3.Distance(Character.localCharacter.Center, classPostion) <= maxDistance)
            {
                Character.localCharacter.refs.afflictions.AddStatus(statusType, value);
            }
        }

        [PunRPC]
        public void RPC_SetStatus_Chain_Skill(float average_Hunger, float average_Injury, float average_Poison, float average_Spores, float average_Drowsy, float average_Hot, float average_Cold)
        {
            // Any living receiver gets all seven statuses overwritten with the sender's values,
            // with no distance test.
            if (!Character.localCharacter.data.dead)
            {
                Character.localCharacter.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Hunger, average_Hunger, true);
                Character.localCharacter.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Injury, average_Injury, true);
                Character.localCharacter.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Poison, average_Poison, true);
                Character.localCharacter.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Spores, average_Spores, true);
                Character.localCharacter.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Drowsy, average_Drowsy, true);
                Character.localCharacter.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Hot, average_Hot, true);
                Character.localCharacter.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Cold, average_Cold, true);
            }
        }

        [PunRPC]
        public void RPC_AvgStatus_Chain_Aura()
        {
            if (!Character.localCharacter.data.dead)
            {
                // Averages injury over living player-controlled characters as this client sees
                // them and adjusts by the difference, e.g. 0.2, 0.4 and 0.6 average 0.4, so a
                // receiver at 0.6 is adjusted by -0.2.
                var aliveCharacters = Character.AllCharacters.Where(c => !c.data.dead && c.IsPlayerControlled);
                float avgInjury = aliveCharacters.Average(t => t.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Injury));
                Character.localCharacter.refs.afflictions.AdjustStatus(CharacterAfflictions.STATUSTYPE.Injury,
                    avgInjury - Character.localCharacter.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Injury));
            }
        }

        [PunRPC]
        public void RPC_AddStatus_WithPvId(CharacterAfflictions.STATUSTYPE statusType, float value, int pvId)
        {
            // Broadcast, but applied only by the client whose own character has the given view ID.
            if (Character.localCharacter.photonView.ViewID == pvId)
            {
                Character.localCharacter.refs.afflictions.AddStatus(statusType, value);
            }
        }

        [PunRPC]
        public void RPC_SetSavedStatus(float[] savedStatus, int pvId)
        {
            if (Character.localCharacter.photonView.ViewID == pvId)
            {
                float[] currentStatuses = Character.localCharacter.refs.afflictions.currentStatuses;
                // Copies only the overlapping length, e.g. 5 saved values into 7 current ones
                // overwrite the first 5 and leave the last 2 unchanged.
                if (savedStatus == null || currentStatuses == null) return;
                Array.Copy(savedStatus, currentStatuses, Math.Min(savedStatus.Length, currentStatuses.Length));
            }
        }

        [PunRPC]
        public void RPC_SubtractStatus_WhoPassOut(Vector3 classPostion, float maxDistance, CharacterAfflictions.STATUSTYPE statusType, float value)
        {
            // Like RPC_SubtractStatus, but only receivers that are fully passed out apply it.
            if (Vector3.Distance(Character.localCharacter.Center, classPostion) <= maxDistance && Character.localCharacter.data.fullyPassedOut)
            {
                Character.localCharacter.refs.afflictions.SubtractStatus(statusType, value);
            }
        }

        [PunRPC]
        public void RPC_AddAffliction_InvincibilityFromMilk(Vector3 classPostion, float maxDistance, float value)
        {
            if (Vector3.Distance(Character.localCharacter.Center, classPostion) <= maxDistance)
            {
                // Each in-range receiver gets a new affliction lasting the sent time, marked as
                // coming from milk.
                Affliction_Invincibility aff = new Affliction_Invincibility()
                {
                    totalTime = value,
                    isFromMilk = true
                };
                Character.localCharacter.refs.afflictions.AddAffliction(aff);
            }
        }

        [PunRPC]
        public void RPC_AddAffliction_InfiniteStamina(Vector3 classPostion, float maxDistance, float value)
        {
            if (Vector3.Distance(Character.localCharacter.Center, classPostion) <= maxDistance)
            {
                Affliction_InfiniteStamina aff = new Affliction_InfiniteStamina()
                {
                    totalTime = value,
                };
                Character.localCharacter.refs.afflictions.AddAffliction(aff);
            }
        }

        [PunRPC]
        public void RPC_Affliction_LowGravity(Vector3 classPostion, float maxDistance, int lowGravAmount, float totalTime)
        {
            if (Vector3.Distance(Character.localCharacter.Center, classPostion) <= maxDistance)
            {
                Affliction_LowGravity aff = new Affliction_LowGravity()
                {
                    totalTime = totalTime,
                    lowGravAmount = lowGravAmount,
                };
                Character.localCharacter.refs.afflictions.AddAffliction(aff);
            }
        }

        [PunRPC]
        public void RPC_AddAffliction_Affliction_FasterBoi(Vector3 classPostion, float maxDistance, float amount)
        {
            if (Vector3.Distance(Character.localCharacter.Center, classPostion) <= maxDistance)
            {
                // The sent amount becomes the duration, and climbDelay is set to 0.
                Affliction_FasterBoi aff = new Affliction_FasterBoi()
                {
                    totalTime = amount,
                    climbDelay = 0
                };
                Character.localCharacter.refs.afflictions.AddAffliction(aff);
            }
        }

        [PunRPC]
        public void RPC_AddExtraStamina(Vector3 classPostion, float maxDistance, float maxExtraStamina, float value)
        {
            if (Vector3.Distance(Character.localCharacter.Center, classPostion) <= maxDistance)
            {
                // Adds only below the cap and while neither climbing nor jumping; the cap is
                // compared with the value before the addition.
                if (Character.localCharacter.data.extraStamina < maxExtraStamina &&
                    !Character.localCharacter.data.isClimbingAnything &&
                    !Character.localCharacter.data.isJumping)
                {
                    Character.localCharacter.AddExtraStamina(value);
                }
            }
        }
        
        [PunRPC]
        public void RPC_ChangeClass(int OAN, string className, string classTypename)
        {
            try
            {
                className = className ?? "NoClass";
                classTypename = classTypename ?? "";
                // A client with no component or no selected class stores nothing and leaves labels
                // untouched.
                if (!isLockCurrentClass)
                {
                    return;
                }
                if (PartyClass == null) PartyClass = new Dictionary<int, PartyClassInfo?>();
                // Overwrites any earlier entry, so the latest label per actor wins.
                PartyClass[OAN] = new PartyClassInfo { DisplayName = className, TypeName = classTypename };
                if (GUIManager.instance == null)
                {
                    return;
                }
                if (GUIManager.instance.playerNames == null)
                {
                    return;
                }

                PlayerName[] names = GUIManager.instance.playerNames.playerNameText;
                if (names == null)
                {
                    return;
                }

                foreach (PlayerName pn in names)
                {
                    if (pn == null)
                    {
                        continue;
                    }

                    if (pn.characterInteractable == null)
                    {
                        continue;
                    }

                    if (pn.text == null)
                    {
                        continue;
                    }

                    int pnOAN = pn.characterInteractable.character.photonView.OwnerActorNr;
                    // The label is rebuilt from the character's name rather than the current text,
                    // so repeated calls do not stack prefixes; a Cook's label becomes "<", the
                    // colored Cook tag, ">" and then the name.
                    string nameText = pn.characterInteractable.GetName();

                    if (!string.IsNullOrEmpty(nameText) && PartyClass.ContainsKey(pnOAN))
                    {
                        pn.text.text = $"<{PartyClass[pnOAN]?.DisplayName}>{nameText}";
                    }
                }

                List<int> keysToRemove = new List<int>();

                // Pruning runs after relabeling and collects keys first, because removing from a
                // Dictionary while enumerating it throws.
                foreach (var kvp in PartyClass)
                {
                    if (!PhotonNetwork.CurrentRoom.Players.ContainsKey(kvp.Key))
                    {
                        keysToRemove.Add(kvp.Key);
                    }
                }

                foreach (var key in keysToRemove)
                    PartyClass.Remove(key);
            }
            catch (Exception e)
            {
                Plugin.Logger.LogError($"RPC_ChangeClass 内部发生异常: {e}");
            }
        }

        [PunRPC]
        public void RPC_WarpPlayer(Vector3 postion, int pvId)
        {
            // Only the client whose character has the view ID warps, by invoking the character's
            // WarpPlayerRPC through reflection with the position and false.
            if (pvId == Character.localCharacter.photonView.ViewID)
                AccessTools.Method(typeof(Character), "WarpPlayerRPC").Invoke(Character.localCharacter, new object[] { postion, false });
        }

        [PunRPC]
        public void RPC_WeightReduce(Vector3 classPostion, float maxDistance, float reduce)
        {
            // Each receiver sets the value from its own distance, so a call from out of range
            // resets it to 0 and the latest call wins.
            if (Vector3.Distance(Character.localCharacter.Center, classPostion) <= maxDistance)
            {
                HarmonyTemp.WeightReduce = reduce;
            }
            else
            {
                HarmonyTemp.WeightReduce = 0;
            }
        }

        [PunRPC]
        public void RPC_SyncGlobalPunishment(float _maxStaminaBarCoefficient, float _staminaUsageCoefficient, bool _randomInstantiateZombie, float _randomInstantiateZombieDuration)
        {
            // Every receiver replaces the four global punishment settings with the sender's
            // values.
            GlobalPunishment.MaxStaminaBarPercentCoefficient = _maxStaminaBarCoefficient;
            GlobalPunishment.StaminaUsageCoefficient = _staminaUsageCoefficient;
            GlobalPunishment.RandomInstantiateZombie = _randomInstantiateZombie;
            GlobalPunishment.RandomInstantiateZombieDuration = _randomInstantiateZombieDuration;
        }
    }
}
