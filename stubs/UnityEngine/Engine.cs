/*
 * Stand-in for the Unity engine's player loop, time, legacy input, resources and main camera; not
 * the engine. The host (example/ or a test) runs one frame per Engine.RunFrame call, presses and
 * releases keys through Input, and ends the game with Engine.Quit, which destroys every object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    internal static readonly List<GameObject> objects = new();
    static readonly Dictionary<(Type, string), MethodInfo> callbacks = new();

    public static IReadOnlyList<GameObject> SceneObjects => objects;

    // Start runs once before the first Update of an enabled behaviour; every Update of a frame
    // runs before its LateUpdates.
    public static void RunFrame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        foreach (var behaviour in Behaviours())
        {
            if (!Runs(behaviour)) continue;
            if (!behaviour.started)
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            if (Runs(behaviour)) Call(behaviour, "Update");
        }
        foreach (var behaviour in Behaviours())
            if (Runs(behaviour) && behaviour.started) Call(behaviour, "LateUpdate");
        Input.EndFrame();
    }

    public static void Quit()
    {
        foreach (var go in objects.Where(go => go.transform.parent == null).ToList()) Object.Destroy(go);
        Input.ReleaseAll();
    }

    static List<MonoBehaviour> Behaviours() => objects.SelectMany(go => go.components).OfType<MonoBehaviour>().ToList();

    static bool Runs(MonoBehaviour behaviour) => !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

    internal static void Awaken(Component component)
    {
        if (component is not Behaviour behaviour) return;
        Call(behaviour, "Awake");
        if (behaviour.enabled && !behaviour.destroyed) Call(behaviour, "OnEnable");
    }

    // A callback is found by name, public or not, as the engine does; an exception in it is
    // logged and the frame goes on.
    internal static void Call(Behaviour behaviour, string callback)
    {
        var type = behaviour.GetType();
        if (!callbacks.TryGetValue((type, callback), out var method))
        {
            for (var t = type; method == null && t != null; t = t.BaseType)
                method = t.GetMethod(callback, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
            callbacks[(type, callback)] = method;
        }
        try
        {
            method?.Invoke(behaviour, null);
        }
        catch (TargetInvocationException e)
        {
            Console.WriteLine($"[Error  :      Unity] {e.InnerException}");
        }
    }
}

public static class Time
{
    public static float deltaTime { get; internal set; }
}

public static class Input
{
    static readonly HashSet<KeyCode> held = new(), down = new(), up = new();

    public static bool GetKey(KeyCode key) => held.Contains(key);

    public static bool GetKeyDown(KeyCode key) => down.Contains(key);

    public static bool GetKeyUp(KeyCode key) => up.Contains(key);

    // The host's side: a key pressed before a frame is down during that frame and held until
    // it is released.
    public static void PressKey(KeyCode key)
    {
        if (held.Add(key)) down.Add(key);
    }

    public static void ReleaseKey(KeyCode key)
    {
        if (held.Remove(key)) up.Add(key);
    }

    internal static void ReleaseAll()
    {
        foreach (var key in held.ToList()) ReleaseKey(key);
        EndFrame();
    }

    internal static void EndFrame()
    {
        down.Clear();
        up.Clear();
    }
}

// Stands for the game's assets: each path loads a blank placeholder object named after it, and a
// prefab named after a game component carries that component.
public static class Resources
{
    static readonly Dictionary<string, GameObject> assets = new();

    public static T Load<T>(string path) where T : Object
    {
        if (!assets.TryGetValue(path, out var asset))
        {
            asset = new GameObject(path, false);
            var componentName = path.Split('/').Last();
            var component = typeof(Resources).Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == componentName && typeof(Component).IsAssignableFrom(t));
            if (component != null) asset.AddComponent(component);
            assets[path] = asset;
        }
        return asset as T;
    }
}

public class Camera : Behaviour
{
    public static Camera main => FindFirstObjectByType<Camera>();
}
