/*
 * Returns the backpack slot count the transpilers inject: Porter's maximum if any party member is
 * a Porter, otherwise the game's 4.
 */
using System.Linq;

namespace AnotherClassMod;

public static class PatchUtils
{
    public static int GetDynamicMaxSlots()
    {
        var isPorter = SelectedClass.isLockCurrentClass && SelectedClass.Instance.PartyClass.Values.Any(info =>
            info.Value.TypeName == nameof(Class.Porter));
        if (isPorter) return Class.Porter.maxBackpackSlots;
        else return 4;
    }
}
