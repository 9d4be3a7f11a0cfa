/*
 * Stand-in for the game's interface, language, rich presence and camera, not the game: the parts
 * the plug-in reads, patches or joins. The host builds them as the game's scene would.
 */
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIManager : MonoBehaviour
{
    public static GUIManager instance;

    public TextMeshProUGUI interactNameText, heroDayText;
    public PlayerNames playerNames;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake() => instance = this;
}

public class PlayerNames : MonoBehaviour
{
    public PlayerName[] playerNameText;
}

// A name tag over a character.
public class PlayerName : MonoBehaviour
{
    public TextMeshProUGUI text;
    public CharacterInteractable characterInteractable;
}

public class CharacterInteractable : MonoBehaviour
{
    public Character character;

    public string GetName() => character.characterName;
}

public class UI_UseItemProgress : MonoBehaviour
{
    public Image fill;
}

public static class LocalizedText
{
    public enum Language { ENGLISH, SimplifiedChinese }

    public static Language CURRENT_LANGUAGE = Language.ENGLISH;
}

public enum RichPresenceState { ROUND, BACK_TO_LOBBY }

// The game sets the state when a run starts or ends.
public class RichPresenceService
{
    public RichPresenceState currentState;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetState(RichPresenceState state) => currentState = state;
}

// On the main camera: each LateUpdate puts it at the local character.
public class MainCameraMovement : MonoBehaviour
{
    void LateUpdate() => CharacterCam();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CharacterCam()
    {
        if (Character.localCharacter != null) transform.position = Character.localCharacter.Center;
    }
}
