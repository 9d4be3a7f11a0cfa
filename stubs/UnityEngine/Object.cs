/*
 * Stand-in for the Unity engine's object model, not the engine itself: Object with Unity's null
 * test, GameObject, Component, Behaviour and MonoBehaviour. Objects created with new GameObject are
 * in the one scene; Engine runs their behaviours' callbacks by name, as Unity does. Destroy acts at
 * once rather than at the end of the frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;

    public virtual string name { get; set; }

    static bool Alive(Object o) => o is not null && !o.destroyed;

    // Unity's null test: a destroyed object equals null.
    public static bool operator ==(Object a, Object b) =>
        a is null || b is null ? !Alive(a) && !Alive(b) : ReferenceEquals(a, b);

    public static bool operator !=(Object a, Object b) => !(a == b);

    public static implicit operator bool(Object o) => Alive(o);

    public override bool Equals(object other) => other is Object o ? this == o : other is null && !Alive(this);

    public override int GetHashCode() => base.GetHashCode();

    public override string ToString() => name;

    public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

    public static T Instantiate<T>(T original, Transform parent) where T : Object
    {
        var source = original as GameObject ?? ((Component)(Object)original).gameObject;
        var clone = Clone(source, parent);
        return original is GameObject ? (T)(Object)clone : (T)(Object)clone.GetComponent(original.GetType());
    }

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        var clone = Instantiate(original, null);
        var transform = clone is GameObject go ? go.transform : ((Component)(Object)clone).transform;
        transform.position = position;
        transform.rotation = rotation;
        return clone;
    }

    static GameObject Clone(GameObject source, Transform parent)
    {
        var clone = new GameObject(source.name + "(Clone)") { active = source.active };
        clone.transform.localPosition = source.transform.localPosition;
        clone.transform.localRotation = source.transform.localRotation;
        clone.transform.localScale = source.transform.localScale;
        if (parent != null) clone.transform.SetParent(parent, false);
        // Only the source object's own components are copied and its child objects are not, unlike
        // Unity, whose Instantiate clones the whole hierarchy.
        foreach (var component in source.components.Where(c => c is not Transform))
        {
            var copy = (Component)component.MemberwiseClone();
            copy.gameObject = clone;
            if (copy is MonoBehaviour behaviour) behaviour.started = false;
            clone.components.Add(copy);
        }
        foreach (var component in clone.components.ToList()) Engine.Awaken(component);
        return clone;
    }

    public static void Destroy(Object obj)
    {
        if (!Alive(obj)) return;
        if (obj is GameObject go)
        {
            if (go.dying) return;
            go.dying = true;
            foreach (var child in go.transform.children.ToList()) Destroy(child.gameObject);
            foreach (var component in go.components.Where(c => c is not Transform).ToList()) Destroy(component);
            go.transform.SetParent(null, false);
            go.destroyed = go.transform.destroyed = true;
            Engine.objects.Remove(go);
        }
        else if (obj is Transform transform)
        {
            Destroy(transform.gameObject);
        }
        else if (obj is Component component && component.gameObject.components.Remove(component))
        {
            if (component.gameObject.inScene && component is Behaviour behaviour)
            {
                if (behaviour.enabled) Engine.Call(behaviour, "OnDisable");
                Engine.Call(behaviour, "OnDestroy");
            }
            component.destroyed = true;
        }
    }

    // No scene is ever unloaded here, so every object already survives.
    public static void DontDestroyOnLoad(Object target) { }

    /// <summary>
    /// Components on inactive objects are found too, unlike Unity, whose FindFirstObjectByType
    /// skips inactive objects by default.
    /// </summary>
    public static T FindFirstObjectByType<T>() where T : Object =>
        Engine.objects.SelectMany(go => go.components).OfType<T>().FirstOrDefault();
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class DisallowMultipleComponent : Attribute { }

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal readonly bool inScene;
    internal bool active = true;
    internal bool dying;

    public GameObject() : this("New Game Object") { }

    public GameObject(string name) : this(name, true) { }

    // An asset (a prefab that Resources loads) is kept out of the scene and gets no callbacks.
    internal GameObject(string name, bool inScene)
    {
        this.name = name;
        this.inScene = inScene;
        transform = new RectTransform { gameObject = this };
        components.Add(transform);
        if (inScene) Engine.objects.Add(this);
    }

    public Transform transform { get; }

    public bool activeSelf => active;

    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Only the flag changes here, while Unity also calls OnEnable or OnDisable on the object's
    /// behaviours when the change alters their active state.
    /// </summary>
    public void SetActive(bool value) => active = value;

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        if (type.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(type) != null)
        {
            Console.WriteLine($"[Error  :      Unity] Can't add component '{type.Name}' to {name}: one already exists.");
            return null;
        }
        var component = (Component)Activator.CreateInstance(type, true);
        component.gameObject = this;
        components.Add(component);
        if (inScene) Engine.Awaken(component);
        return component;
    }

    public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public bool TryGetComponent<T>(out T component)
    {
        component = GetComponent<T>();
        return component != null;
    }

    // A path such as "GAME/GUIManager" names a root object and then a child at each step.
    public static GameObject Find(string path)
    {
        var names = path.Split('/');
        // A name without a slash matches only root objects here, while Unity's Find returns an
        // active object of that name at any depth.
        var found = Engine.objects.FirstOrDefault(go => go.transform.parent == null && go.name == names[0] && go.activeSelf);
        foreach (var step in names.Skip(1))
            found = found?.transform.children.Select(c => c.gameObject).FirstOrDefault(go => go.name == step && go.activeSelf);
        return found;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }

    public override string name
    {
        get => gameObject.name;
        set => gameObject.name = value;
    }

    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
}

public class Behaviour : Component
{
    bool isEnabled = true;

    public bool enabled
    {
        get => isEnabled;
        set
        {
            if (isEnabled == value) return;
            isEnabled = value;
            // The callback runs even on an inactive object, while Unity calls OnEnable and
            // OnDisable only when the object is active in the hierarchy.
            if (gameObject.inScene && !destroyed) Engine.Call(this, value ? "OnEnable" : "OnDisable");
        }
    }
}

public class MonoBehaviour : Behaviour
{
    internal bool started;
}

public class Transform : Component
{
    internal readonly List<Transform> children = new();

    public Transform parent { get; private set; }

    public Vector3 localPosition { get; set; }

    public Quaternion localRotation { get; set; } = Quaternion.identity;

    public Vector3 localScale { get; set; } = Vector3.one;

    public Vector3 position
    {
        // The parent's scale is ignored here, unlike Unity, where a scaled parent also scales the
        // child's world position.
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 forward => rotation * Vector3.forward;

    public Vector3 right => rotation * Vector3.right;

    public Vector3 up => rotation * Vector3.up;

    public void SetParent(Transform newParent) => SetParent(newParent, true);

    public void SetParent(Transform newParent, bool worldPositionStays)
    {
        var (oldPosition, oldRotation) = (position, rotation);
        parent?.children.Remove(this);
        parent = newParent;
        newParent?.children.Add(this);
        if (!worldPositionStays) return;
        position = oldPosition;
        rotation = oldRotation;
    }

    public void SetAsFirstSibling()
    {
        if (parent == null) return;
        parent.children.Remove(this);
        parent.children.Insert(0, this);
    }
}

// Every object here carries a RectTransform, so UI code always finds one.
public class RectTransform : Transform
{
    public Vector2 anchorMin { get; set; }
    public Vector2 anchorMax { get; set; }
    public Vector2 pivot { get; set; }
    public Vector2 anchoredPosition { get; set; }
    public Vector2 sizeDelta { get; set; }
}
