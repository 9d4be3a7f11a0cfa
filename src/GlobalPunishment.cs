/*
 * Holds the host's difficulty settings and applies them. The master client rereads the config and
 * broadcasts the stamina and zombie values to everyone by RPC. It also runs two jittered timers,
 * and each one spawns a hazard at a random living, conscious player when it runs out. Every client
 * with a local character then turns the max-stamina coefficient into a Hunger status that blocks
 * part of the stamina bar. The static properties are shared state: ReadConfig fills them, and
 * UpdateGlobalPunishment and the stamina patch read them. The timers add Time.deltaTime, so they
 * only track real time if the update runs once per frame.
 */
using System;
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using BepInEx.Configuration;

namespace AnotherClassMod;

public class GlobalPunishment
{
    public static float MaxStaminaBarPercentCoefficient { get; set; }
    public static float StaminaUsageCoefficient { get; set; }
    public static bool RandomInstantiateZombie { get; set; }
    public static float RandomInstantiateZombieDuration { get; set; }
    /// <summary>
    /// Seconds counted toward the next zombie spawn; it is reset to 0 only when a zombie is
    /// actually spawned.
    /// </summary>
    public static float RandomInstantiateZombieTimeTicker { get; set; }
    public static bool RandomInstantiateGhostBall { get; set; }
    public static float RandomInstantiateGhostBallDuration { get; set; }
    public static float RandomInstantiateGhostBallTimeTicker { get; set; }

    public static ConfigFile Config { get; set; }

    public static void UpdateGlobalPunishment()
    {
        // Only the master client spawns and broadcasts, so each hazard appears once per room
        // rather than once per player.
        if (PhotonNetwork.IsConnectedAndReady && PhotonNetwork.InRoom && PhotonNetwork.IsMasterClient)
        {
            GlobalPunishment.ReadConfig(GlobalPunishment.Config);
            // The null-conditional calls skip the broadcast when there is no SelectedClass
            // instance or no ready view. The ghost ball settings are not sent, since only the
            // master uses them.
            SelectedClass.Instance?.PVReadyByTicker(true)?.RPC("RPC_SyncGlobalPunishment", RpcTarget.All,
                GlobalPunishment.MaxStaminaBarPercentCoefficient, GlobalPunishment.StaminaUsageCoefficient,
                GlobalPunishment.RandomInstantiateZombie, GlobalPunishment.RandomInstantiateZombieDuration);

          
            if (GlobalPunishment.RandomInstantiateZombie)
            {
                // Each frame adds deltaTime scaled by a random factor from 0.7 to 1.3, so with the
                // default of 180 the wait averages about 180 seconds. At 60 fps a frame adds
                // roughly 0.012 to 0.022.
                GlobalPunishment.RandomInstantiateZombieTimeTicker += Time.deltaTime * UnityEngine.Random.Range(0.7f, 1.3f);
                if (GlobalPunishment.RandomInstantiateZombieTimeTicker > GlobalPunishment.RandomInstantiateZombieDuration)
                {
                    var playerArray = Character.AllCharacters.Where(t => t.IsPlayerControlled && !t.data.dead && !t.data.passedOut).ToArray();
                    // If nobody qualifies, the ticker stays above the threshold, so a zombie
                    // appears on the first frame someone does.
                    if (playerArray.Length > 0)
                    {
                        // Random.Range with int bounds excludes the upper bound, so the index is
                        // always a valid element. The zombie appears 2 units above that player's
                        // center.
                        var randomInstantiatePos = playerArray[UnityEngine.Random.Range(0, playerArray.Length)].Center + Vector3.up * 2f;

                        MushroomZombie mushroomZombie = PhotonNetwork.Instantiate("MushroomZombie", randomInstantiatePos, UnityEngine.Random.rotation, 0)
                            .GetComponent<MushroomZombie>();

                        ZombieManager.Instance.RegisterZombie(mushroomZombie);
                        mushroomZombie.lifetime = 10;
                        GlobalPunishment.RandomInstantiateZombieTimeTicker = 0;
                    }
                }
            }

            if (GlobalPunishment.RandomInstantiateGhostBall)
            {
                GlobalPunishment.RandomInstantiateGhostBallTimeTicker += Time.deltaTime * UnityEngine.Random.Range(0.7f, 1.3f);
                if (GlobalPunishment.RandomInstantiateGhostBallTimeTicker > GlobalPunishment.RandomInstantiateGhostBallDuration)
                {
                    var playerArray = Character.AllCharacters.Where(t => t.IsPlayerControlled && !t.data.dead && !t.data.passedOut).ToArray();
                    if (playerArray.Length > 0)
                    {
                        var targetPlayer=playerArray[UnityEngine.Random.Range(0, playerArray.Length)];
                        // The ball spawns 25 units along world -Z from the target, regardless of
                        // which way the player faces.
                        var randomInstantiatePos = targetPlayer.Center + Vector3.back*25f;

                        var ghostBall = PhotonNetwork.Instantiate("GhostBall", randomInstantiatePos, Quaternion.identity, 0)
                            .GetComponent<Peak.GhostBall>();

                        // The ball's height band runs from 200 below to 200 above the target's
                        // center at spawn time.
                        ghostBall.maxHeight =targetPlayer.Center.y+ 200f;
                        ghostBall.chaseHeight =targetPlayer.Center.y- 200f;
                                            
                        GlobalPunishment.RandomInstantiateGhostBallTimeTicker = 0;
                    }
                }
            }
        }

        if (Character.localCharacter != null)
        {
            // This runs on every client, not just the host. A coefficient of 0.8 sets Hunger to
            // 0.2, filling a fifth of the bar; values above 1 leave Hunger untouched.
            if (GlobalPunishment.MaxStaminaBarPercentCoefficient <= 1f)
                Character.localCharacter.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Hunger, 1f - MaxStaminaBarPercentCoefficient);
          
        }
    }

    public static void ReadConfig(ConfigFile config)
    {
        GlobalPunishment.Config = config;
        // BepInEx Bind returns the existing entry when the key is already bound, so calling this
        // repeatedly from the update just rereads the current values.
        MaxStaminaBarPercentCoefficient = Config.Bind("Stamina", "MaxStaminaBarPrecentCoefficient", 0.8f, "value must <= 1").Value;
        StaminaUsageCoefficient = Config.Bind("Stamina", "StaminaUsageCoefficient", 1.2f, "value>1 use more samina, value<1 use less samina").Value;

        RandomInstantiateZombie = config.Bind("Zombie", nameof(RandomInstantiateZombie), false, "Random instantiate zombie on player head").Value;
        RandomInstantiateZombieDuration = config.Bind("Zombie", "RandomInstantiateZombieDuration", 180f, "Base duration with a random jitter of ±30%.").Value;

        RandomInstantiateGhostBall = config.Bind("GhostBall", nameof(RandomInstantiateGhostBall), false, "Random instantiate GhostBall").Value;
        RandomInstantiateGhostBallDuration = config.Bind("GhostBall", "RandomInstantiateGhostBallDuration", 180f, "Base duration with a random jitter of ±30%.").Value;

    }
}
