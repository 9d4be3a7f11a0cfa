/*
 * Mutable statics shared by class code and patches: grab distance, backpack slots and weight
 * reduction fraction.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace AnotherClassMod;

public static class HarmonyTemp
{
    public static float GameGrabbingDistance = 4f;
    public static float GameMaxBackpackSlots = 4f;
    public static float WeightReduce = 0f;
}
