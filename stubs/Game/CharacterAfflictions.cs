/*
 * Stand-in for the game's statuses and afflictions, not the game: a status per type that never
 * goes below 0, and afflictions that run down and end. Each frame the local character's Weight is
 * set from the load it carries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Peak.Afflictions;
using UnityEngine;

public class CharacterAfflictions : MonoBehaviour
{
    public enum STATUSTYPE { Injury, Hunger, Cold, Poison, Spores, Drowsy, Hot, Weight }

    public Character character;
    public float[] currentStatuses = new float[Enum.GetValues<STATUSTYPE>().Length];
    public List<Affliction> afflictionList = new();

    public float StatusSum => currentStatuses.Sum();

    public float GetCurrentStatus(STATUSTYPE statusType) => currentStatuses[(int)statusType];

    public void SetStatus(STATUSTYPE statusType, float amount, bool pushStatus = true) =>
        currentStatuses[(int)statusType] = Math.Max(0f, amount);

    public void AddStatus(STATUSTYPE statusType, float amount) => SetStatus(statusType, GetCurrentStatus(statusType) + amount);

    public void SubtractStatus(STATUSTYPE statusType, float amount) => SetStatus(statusType, GetCurrentStatus(statusType) - amount);

    public void AdjustStatus(STATUSTYPE statusType, float amount) => AddStatus(statusType, amount);

    // A new affliction replaces one of the same type.
    public void AddAffliction(Affliction affliction)
    {
        afflictionList.RemoveAll(a => a.GetAfflictionType() == affliction.GetAfflictionType());
        afflictionList.Add(affliction);
    }

    public bool HasAfflictionType(Affliction.AfflictionType afflictionType, out Affliction affliction)
    {
        affliction = afflictionList.FirstOrDefault(a => a.GetAfflictionType() == afflictionType);
        return affliction != null;
    }

    void Update()
    {
        foreach (var affliction in afflictionList) affliction.timeElapsed += Time.deltaTime;
        afflictionList.RemoveAll(a => a.timeElapsed >= a.totalTime);
        if (character.IsLocal) UpdateWeight();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateWeight() => SetStatus(STATUSTYPE.Weight, character.refs.items.carriedWeight);
}

namespace Peak.Afflictions
{
    public abstract class Affliction
    {
        public enum AfflictionType { Invincibility, InfiniteStamina, LowGravity, FasterBoi }

        public float totalTime;
        public float timeElapsed;

        public abstract AfflictionType GetAfflictionType();
    }

    public class Affliction_Invincibility : Affliction
    {
        public bool isFromMilk;

        public override AfflictionType GetAfflictionType() => AfflictionType.Invincibility;
    }

    public class Affliction_InfiniteStamina : Affliction
    {
        public override AfflictionType GetAfflictionType() => AfflictionType.InfiniteStamina;
    }

    public class Affliction_LowGravity : Affliction
    {
        public int lowGravAmount;

        public override AfflictionType GetAfflictionType() => AfflictionType.LowGravity;
    }

    public class Affliction_FasterBoi : Affliction
    {
        public float climbDelay;

        public override AfflictionType GetAfflictionType() => AfflictionType.FasterBoi;
    }
}
