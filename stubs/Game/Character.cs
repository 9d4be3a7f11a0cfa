/*
 * Stand-in for the game's characters, not the game: position, state, stamina and the parts the
 * plug-in reaches (afflictions, items, input, grabbing). Each frame the local character samples its
 * input, walks by the move input using stamina, and reaches for an ally it can pull.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Peak.Afflictions;
using Photon.Pun;
using UnityEngine;
using UnityEngine.InputSystem;

public class CharacterData
{
    public bool dead, passedOut, fullyPassedOut, isClimbingAnything, isJumping;
    public float currentStamina = 1f, extraStamina;
}

public class CharacterRefs
{
    public CharacterAfflictions afflictions;
    public CharacterItems items;
    public CharacterGrabbing grabbing;
}

public class Character : MonoBehaviourPun
{
    const float walkSpeed = 2f, walkStaminaPerSecond = 0.1f, restStaminaPerSecond = 0.2f;

    public static Character localCharacter;
    public static List<Character> AllCharacters = new();

    public string characterName;
    public CharacterData data = new();
    public CharacterRefs refs = new();
    public CharacterInput input;

    public bool IsLocal => photonView.IsMine;

    public bool IsPlayerControlled { get; set; } = true;

    public Vector3 Center => transform.position;

    // The stamina bar is what the statuses leave of it.
    public float MaxStamina => Math.Max(0f, 1f - refs.afflictions.StatusSum);

    void Awake()
    {
        AllCharacters.Add(this);
        if (IsLocal) localCharacter = this;
        refs.afflictions = gameObject.AddComponent<CharacterAfflictions>();
        refs.items = gameObject.AddComponent<CharacterItems>();
        refs.grabbing = gameObject.AddComponent<CharacterGrabbing>();
        input = gameObject.AddComponent<CharacterInput>();
        refs.afflictions.character = refs.items.character = refs.grabbing.character = this;
    }

    void OnDestroy()
    {
        AllCharacters.Remove(this);
        if (localCharacter == this) localCharacter = null;
    }

    void Update()
    {
        if (!IsLocal) return;
        input.Sample(!data.dead && !data.passedOut);
        var move = new Vector3(input.movementInput.x, 0, input.movementInput.y);
        if (move.magnitude > 0)
        {
            transform.position += move * (walkSpeed * Time.deltaTime);
            UseStamina(walkStaminaPerSecond * Time.deltaTime, true);
        }
        else data.currentStamina += restStaminaPerSecond * Time.deltaTime;
        data.currentStamina = Math.Min(data.currentStamina, MaxStamina);
        refs.grabbing.Reach();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UseStamina(float usage, bool useBonusStamina)
    {
        if (refs.afflictions.HasAfflictionType(Affliction.AfflictionType.InfiniteStamina, out _)) return;
        if (useBonusStamina)
        {
            var bonus = Math.Min(data.extraStamina, usage);
            data.extraStamina -= bonus;
            usage -= bonus;
        }
        data.currentStamina = Math.Max(0f, data.currentStamina - usage);
    }

    public void AddExtraStamina(float add) => data.extraStamina = Math.Clamp(data.extraStamina + add, 0f, 1f);

    [PunRPC]
    void WarpPlayerRPC(Vector3 position, bool poof) => transform.position = position;

    [PunRPC]
    public void RPCA_ReviveAtPosition(Vector3 position, bool applyStatus, int segmentIndex)
    {
        data.dead = data.passedOut = data.fullyPassedOut = false;
        transform.position = position;
    }
}

public class CharacterInput : MonoBehaviour
{
    public static InputAction action_interact = new("Interact", KeyCode.E);
    public static InputAction action_ping = new("Ping", KeyCode.Q);
    public static InputAction action_useSecondary = new("UseSecondary", KeyCode.Mouse1);
    static InputAction action_look = new("Look");
    static InputAction action_move = new("Move", KeyCode.W, KeyCode.A, KeyCode.S, KeyCode.D);

    public Vector2 movementInput, lookInput;
    public bool interactWasPressed, interactIsPressed, interactWasReleased, pingWasPressed;
    public bool useSecondaryWasPressed, useSecondaryIsPressed, useSecondaryWasReleased;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void Sample(bool playerMovementActive)
    {
        ResetInput();
        interactWasPressed = action_interact.WasPressedThisFrame();
        interactIsPressed = action_interact.IsPressed();
        interactWasReleased = action_interact.WasReleasedThisFrame();
        if (!playerMovementActive) return;
        movementInput = action_move.ReadValue<Vector2>();
        lookInput = action_look.ReadValue<Vector2>();
        pingWasPressed = action_ping.WasPressedThisFrame();
        useSecondaryWasPressed = action_useSecondary.WasPressedThisFrame();
        useSecondaryIsPressed = action_useSecondary.IsPressed();
        useSecondaryWasReleased = action_useSecondary.WasReleasedThisFrame();
    }

    void ResetInput()
    {
        movementInput = lookInput = Vector2.zero;
        interactWasPressed = interactIsPressed = interactWasReleased = pingWasPressed = false;
        useSecondaryWasPressed = useSecondaryIsPressed = useSecondaryWasReleased = false;
    }
}

public class CharacterGrabbing : MonoBehaviour
{
    public Character character;
    // The ally that Reach found last frame, or null.
    public Character reachTarget;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Reach()
    {
        reachTarget = null;
        foreach (var target in Character.AllCharacters)
        {
            if (Vector3.Distance(character.Center, target.Center) <= 4f && TargetCanBeHelped(target, character))
            {
                reachTarget = target;
                return;
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool TargetCanBeHelped(Character target, Character helper) => target != helper && !target.data.dead;
}

public class CharacterItems : MonoBehaviour
{
    public Character character;
    // The load the character carries, which sets its Weight.
    public float carriedWeight;
    public GameObject currentItem;

    void SpawnItemInHand(string itemName)
    {
        Destroy(currentItem);
        currentItem = PhotonNetwork.Instantiate("0_Items/" + itemName, character.Center, Quaternion.identity);
    }
}
