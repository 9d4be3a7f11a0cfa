/*
 * Stand-in for the game's backpack, not the game: its slot data, one visual per slot and the wheel
 * that shows the slots. The game's backpack has 4 slots.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ItemSlot
{
    public string itemName;
}

public struct BackpackReference { }

public class BackpackSlot
{
    public enum BackpackType { Backpack, Other }
}

public class BackpackData
{
    public ItemSlot[] itemSlots;

    // Fills the slots, keeping an array already set.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init()
    {
        itemSlots ??= new ItemSlot[4];
        for (int i = 0; i < itemSlots.Length; i++) itemSlots[i] = new ItemSlot();
    }

    // Reads one item name per slot.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DeserializeValue(BinaryReader reader)
    {
        itemSlots = new ItemSlot[4];
        for (int i = 0; i < itemSlots.Length; i++) itemSlots[i] = new ItemSlot { itemName = reader.ReadString() };
    }
}

public class BackpackVisuals : MonoBehaviour
{
    public List<GameObject> slotVisuals = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RefreshVisuals()
    {
        foreach (var visual in slotVisuals) Destroy(visual);
        slotVisuals.Clear();
        for (int i = 0; i < 4; i++)
        {
            var visual = new GameObject("SlotVisual");
            visual.transform.SetParent(transform, false);
            slotVisuals.Add(visual);
        }
    }
}

public class BackpackWheelSlice : MonoBehaviour { }

// Five slices to start with; InitWheel shows as many as the backpack has slots.
public class BackpackWheel : MonoBehaviour
{
    public BackpackWheelSlice[] slices;

    void Awake()
    {
        slices = new BackpackWheelSlice[5];
        for (int i = 0; i < slices.Length; i++)
        {
            var slice = new GameObject("Slice");
            slice.transform.SetParent(transform, false);
            slices[i] = slice.AddComponent<BackpackWheelSlice>();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InitWheel(BackpackReference bp, int slotCount, BackpackSlot.BackpackType backpackType)
    {
        for (int i = 0; i < slices.Length; i++) slices[i].gameObject.SetActive(i < slotCount);
    }
}
