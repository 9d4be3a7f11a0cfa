/*
 * Stand-in for Unity's Input System: an action bound to keys of the legacy Input stand-in. A
 * Vector2 action of four keys reads them as up, left, down, right; one with no keys reads zero.
 */
using System.Linq;

namespace UnityEngine.InputSystem;

public class InputAction
{
    readonly KeyCode[] bindings;

    public InputAction(string name, params KeyCode[] bindings) => (this.name, this.bindings) = (name, bindings);

    public string name { get; }

    public bool WasPressedThisFrame() => bindings.Any(Input.GetKeyDown);

    public bool IsPressed() => bindings.Any(Input.GetKey);

    public bool WasReleasedThisFrame() => bindings.Any(Input.GetKeyUp);

    public T ReadValue<T>() where T : struct
    {
        var value = Vector2.zero;
        if (bindings.Length == 4)
            value = new Vector2(Axis(bindings[3], bindings[1]), Axis(bindings[0], bindings[2]));
        return (T)(object)value;
    }

    static float Axis(KeyCode positive, KeyCode negative) => (Input.GetKey(positive) ? 1 : 0) - (Input.GetKey(negative) ? 1 : 0);
}
