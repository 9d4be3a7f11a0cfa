/*
 * The loader's and the game's part, no more: the plug-in is added to a GameObject as the loader
 * does, then the offline room, the game's scene (GUIManager with its fonts and name tags, the item
 * progress ring, the main camera, the zombie manager), a party of three and the rich presence set
 * to ROUND. Frames run at 10 a second.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using AnotherClassMod;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public const float FrameTime = 0.1f;

    static GameObject names;
    static TMP_FontAsset font;

    public static RichPresenceService Presence { get; private set; }

    public static void Start(string language = null)
    {
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();
        if (language != null) LocalizedText.CURRENT_LANGUAGE = Enum.Parse<LocalizedText.Language>(language);
        PhotonNetwork.OfflineMode = true;
        PhotonNetwork.CreateRoom("offline");

        var game = new GameObject("GAME");
        var gui = Child(game, "GUIManager").AddComponent<GUIManager>();
        font = new TMP_FontAsset { name = "GameFont" };
        gui.interactNameText = Text(gui.gameObject, "InteractName", "");
        gui.heroDayText = Text(gui.gameObject, "HeroDay", "");
        names = Child(gui.gameObject, "PlayerNames");
        gui.playerNames = names.AddComponent<PlayerNames>();
        gui.playerNames.playerNameText = new PlayerName[0];
        var ring = Child(game, "UseItemProgress").AddComponent<UI_UseItemProgress>();
        ring.fill = ring.gameObject.AddComponent<Image>();
        ring.fill.sprite = new Sprite { name = "ProgressRing" };
        ring.fill.enabled = false;
        var camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<MainCameraMovement>();
        new GameObject("ZombieManager").AddComponent<ZombieManager>();

        var local = AddPlayer(1, "Alice", new Vector3(0, 0, 0));
        local.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Injury, 0.2f);
        local.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Poison, 0.1f);
        local.refs.items.carriedWeight = 0.2f;
        var near = AddPlayer(2, "Bob", new Vector3(3, 0, 0));
        near.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Injury, 0.3f);
        near.input.useSecondaryIsPressed = true;
        var far = AddPlayer(3, "Carol", new Vector3(8, -6, 0));
        far.data.passedOut = far.data.fullyPassedOut = true;

        Presence = new RichPresenceService();
        Presence.SetState(RichPresenceState.ROUND);
    }

    // Actor 1 is this client; the others are players in the room whose clients run elsewhere.
    public static Character AddPlayer(int actor, string name, Vector3 position)
    {
        if (actor != 1) PhotonNetwork.CurrentRoom.Players[actor] = new Player(actor, name);
        var go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<PhotonView>().ViewID = actor * 1000 + 1;
        var character = go.AddComponent<Character>();
        character.characterName = name;
        var tag = Child(names, name + "Tag").AddComponent<PlayerName>();
        tag.text = Text(tag.gameObject, "Text", name);
        tag.characterInteractable = go.AddComponent<CharacterInteractable>();
        tag.characterInteractable.character = character;
        var playerNames = GUIManager.instance.playerNames;
        playerNames.playerNameText = playerNames.playerNameText.Append(tag).ToArray();
        return character;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    static TextMeshProUGUI Text(GameObject parent, string name, string text)
    {
        var label = Child(parent, name).AddComponent<TextMeshProUGUI>();
        label.font = font;
        label.text = text;
        return label;
    }

    // Key names go down on the first frame and stay held for the seconds given (one frame if
    // none); seconds alone just wait. A rich presence state is set as the game sets it.
    public static void RunLine(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 1 && Enum.GetNames<RichPresenceState>().Contains(words[0]))
        {
            Presence.SetState(Enum.Parse<RichPresenceState>(words[0]));
            Engine.RunFrame(FrameTime);
            return;
        }
        float seconds = 0;
        var keys = new List<KeyCode>();
        foreach (var word in words)
        {
            if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) seconds = number;
            else if (Enum.TryParse(word, out KeyCode key)) keys.Add(key);
            else Console.WriteLine($"unknown: {word}");
        }
        keys.ForEach(Input.PressKey);
        for (int frame = 0; frame < Math.Max(1, (int)Math.Round(seconds / FrameTime)); frame++) Engine.RunFrame(FrameTime);
        keys.ForEach(Input.ReleaseKey);
    }

    // The visible texts and rings, the camera, and a line per character.
    public static string Screen()
    {
        var screen = new StringBuilder("-- screen --\n");
        foreach (var component in Engine.SceneObjects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Graphic>()))
        {
            if (component is TextMeshProUGUI { enabled: true } text && text.text != "")
                foreach (var textLine in text.text.Split('\n').Where(l => l != "")) screen.Append($"  {textLine}\n");
            else if (component is Image { enabled: true } image)
                screen.Append(string.Format(CultureInfo.InvariantCulture, "  ({0} {1:F2})\n", image.name, image.fillAmount));
        }
        screen.Append($"camera {Camera.main.transform.position}\n");
        foreach (var c in Character.AllCharacters)
        {
            var afflictions = c.refs.afflictions;
            var statuses = Enum.GetValues<CharacterAfflictions.STATUSTYPE>().Where(s => afflictions.GetCurrentStatus(s) > 0)
                .Select(s => string.Format(CultureInfo.InvariantCulture, "{0} {1:F3}", s, afflictions.GetCurrentStatus(s)));
            screen.Append($"{c.characterName} {c.Center}{(c.data.dead ? " dead" : "")}{(c.data.passedOut ? " passed out" : "")}");
            screen.Append($" | {string.Join(" ", statuses)} | ");
            screen.Append(string.Format(CultureInfo.InvariantCulture, "stamina {0:F2} extra {1:F2}", c.data.currentStamina, c.data.extraStamina));
            foreach (var affliction in afflictions.afflictionList) screen.Append($" | {affliction.GetAfflictionType()}");
            if (c.refs.items.currentItem != null) screen.Append($" | holding {c.refs.items.currentItem.name}");
            screen.Append('\n');
        }
        return screen.ToString();
    }
}
