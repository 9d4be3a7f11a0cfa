/*
 * Holds the shared state and helpers for a player class: the skill, passive trigger, cooldown
 * length and color that a subclass such as Cook sets in its constructor, plus a screen-space
 * cooldown ring, countdown text and timed info text. SelectedClass.Update drives it each frame: it
 * calls CreateUI when canvasGO is missing, runs ClassTrigger, calls ClassSkill on the skill key,
 * then advances CDTicker and IsCoolDown through ShowCooldownUI, UpdateCooldownVisual,
 * HideCooldownUI and UpdateInfoText. GetClassArray finds the concrete subclasses in the class
 * namespace by reflection and caches the list.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using DG.Tweening;
using HarmonyLib;
using Peak.Afflictions;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AnotherClassMod.Class
{
    /// <summary>
    /// Subclasses supply the two localized text methods and replace the delegate defaults; Dispose
    /// destroys the objects CreateUI made.
    /// </summary>
    public abstract class BaseClass : IDisposable
    {
        /// <summary>
        /// Read from the plugin setting once, when the instance is constructed.
        /// </summary>
        public KeyCode SkillKeyCode { get; set; } = Plugin.skillKey.Value;

        /// <summary>
        /// Returns whether the skill took effect; only a true result starts a cooldown, so this
        /// default never does.
        /// </summary>
        public Func<bool> ClassSkill { get; set; } = () => { return false; };

        /// <summary>
        /// Passive effect run every frame by SelectedClass.Update; the default does nothing.
        /// </summary>
        public Action ClassTrigger { get; set; } = () => { };

        /// <summary>
        /// Cooldown length in seconds; CDTicker counts down from it, and the ring fill is CDTicker
        /// divided by it.
        /// </summary>
        public float ClassSkillCoolDown { get; set; } = 0;

        public abstract string InnerText_ClassName();

        public abstract string InnerText_ClassDescription();

        /// <summary>
        /// Hex color placed in a rich-text color tag around the class name for the party name
        /// labels.
        /// </summary>
        public string ClassColor { get; set; } = "#FFFFFF";

        public static List<Type> ClassTypes { get; private set; }

        public bool IsCoolDown { get; set; } = false;

        public float CDTicker { get; set; } = 0;
        
        /// <summary>
        /// Also marks whether the UI exists: SelectedClass.Update calls CreateUI while this is
        /// null, and Unity's equality treats a destroyed object as null.
        /// </summary>
        public GameObject canvasGO { get; set; } = null;
        public GameObject CDCircleGO { get; set; } = null;
        public GameObject CDBackCircleGO { get; set; } = null;
        public Image CDCircle { get; set; } = null;
        public Image CDBackCircle { get; set; } = null;
        public GameObject CDTextGO { get; set; } = null;
        public TextMeshProUGUI CDText { get; set; } = null;
        public GameObject InfoTextGO { get; set; } = null;
        public TextMeshProUGUI InfoText { get; set; } = null;
        public float infoDuration { get; } = 2f;
        public float infoTick { get; set; } = 0;

        public void CreateUI()
        {
            canvasGO = new GameObject("SkillCooldownCanvas");
            Canvas canvas = canvasGO.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;

            // With a 1920x1080 reference and a 0.5 match, the scaler blends width and height
            // scaling, so the 80-unit ring keeps a similar share of the screen at other
            // resolutions.
            CanvasScaler scaler = canvasGO.AddComponent<CanvasScaler>();
            if (scaler != null)
            {
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                scaler.referenceResolution = new Vector2(1920, 1080);
                scaler.matchWidthOrHeight = 0.5f;
            }

            canvasGO.AddComponent<GraphicRaycaster>();

            CDCircleGO = new GameObject("CooldownCircle");
            CDBackCircleGO = new GameObject("CDBackCircleGO");
            CDCircleGO.transform.SetParent(canvasGO.transform, false);
            CDBackCircleGO.transform.SetParent(canvasGO.transform, false);

            CDCircle = CDCircleGO.AddComponent<Image>();
            CDBackCircle = CDBackCircleGO.AddComponent<Image>();

            // Borrows the game's item-use progress sprite when such an object is in the scene;
            // otherwise both images keep no sprite.
            UI_UseItemProgress useItemProgress = UnityEngine.Object.FindFirstObjectByType<UI_UseItemProgress>();
            if (useItemProgress != null)
            {
                CDBackCircle.sprite = useItemProgress.fill.sprite;
                CDCircle.sprite = useItemProgress.fill.sprite;
            }

            // Origin 2 is Image.Origin360.Top and the fill runs counterclockwise, so lowering
            // fillAmount from 1 toward 0 shrinks the ring back toward the top.
            CDCircle.type = Image.Type.Filled;
            CDCircle.fillMethod = Image.FillMethod.Radial360;
            CDCircle.fillOrigin = 2;
            CDCircle.fillClockwise = false;
            CDCircle.fillAmount = 0;
            CDCircle.color = new Color32(0, 242, 254, 255);
            CDCircle.enabled = false;

            CDBackCircle.type = Image.Type.Filled;
            CDBackCircle.fillMethod = Image.FillMethod.Radial360;
            CDBackCircle.fillOrigin = 2;
            CDBackCircle.fillClockwise = false;
            CDBackCircle.fillAmount = 1;
            CDBackCircle.color = new Color32(26, 31, 44, 255);
            CDBackCircle.enabled = false;

            // Both rings share anchor, pivot, offset and size, so they overlap exactly, 200 units
            // right of and 200 below the screen center.
            CDCircle.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            CDCircle.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            CDCircle.rectTransform.pivot = new Vector2(0.5f, 0.5f);
            CDCircle.rectTransform.anchoredPosition = new Vector2(200, -200);
            CDCircle.rectTransform.sizeDelta = new Vector2(80, 80);

            CDBackCircle.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            CDBackCircle.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            CDBackCircle.rectTransform.pivot = new Vector2(0.5f, 0.5f);
            CDBackCircle.rectTransform.anchoredPosition = new Vector2(200, -200);
            CDBackCircle.rectTransform.sizeDelta = new Vector2(80, 80);

            // UGUI draws earlier siblings first, so this keeps the full back ring behind the fill
            // ring as its track.
            CDBackCircle.rectTransform.SetAsFirstSibling();

            GUIManager gm = GameObject.Find("GAME/GUIManager").GetComponent<GUIManager>();
            TMP_FontAsset font = gm.heroDayText.font;

            CDTextGO = new GameObject("CooldownText");
            // Parented to the fill ring and stretched over it, so the text follows the ring's
            // position and its scale-in tween.
            CDTextGO.transform.SetParent(CDCircle.transform, false);
            CDText = CDTextGO.AddComponent<TextMeshProUGUI>();
            CDText.font = font;
            CDText.fontSize = 20;
            CDText.alignment = TextAlignmentOptions.Center;
            CDText.color = new Color32(230, 238, 244, 255);
            CDText.text = "0.0";
            CDText.rectTransform.anchorMin = Vector2.zero;
            CDText.rectTransform.anchorMax = Vector2.one;
            CDText.rectTransform.pivot = new Vector2(0.5f, 0.5f);
            CDText.rectTransform.anchoredPosition = Vector2.zero;
            CDText.rectTransform.sizeDelta = Vector2.zero;
            CDText.enabled = false;

            InfoTextGO = new GameObject("InfoTextGO");
            InfoTextGO.transform.SetParent(canvasGO.transform, false);
            InfoText = InfoTextGO.AddComponent<TextMeshProUGUI>();
            InfoText.font = font;
            InfoText.fontSize = 32;
            InfoText.alignment = TextAlignmentOptions.Center;
            InfoText.color = new Color32(224, 255, 255, 255);
            InfoText.text = "";
            InfoText.rectTransform.anchoredPosition = new Vector2(0, -200);
            InfoText.enabled = false;
        }

        public void ShowCooldownUI()
        {
            if (CDCircle != null)
            {
                CDCircle.enabled = true;
                CDBackCircle.enabled = true;
                CDText.enabled = true;
                // Restarts at a full ring and pops it in from zero scale over 0.25 seconds with an
                // overshooting ease; the back ring is not tweened and appears at full size at
                // once.
                CDCircle.fillAmount = 1;
                CDCircle.transform.localScale = Vector3.zero;
                CDCircle.transform.DOScale(1, 0.25f).SetEase(Ease.OutBack);
            }
        }

        public void HideCooldownUI()
        {
            if (CDCircle != null)
            {
                CDCircle.enabled = false;
                CDBackCircle.enabled = false;
                CDText.enabled = false;
            }
        }

        public void UpdateCooldownVisual()
        {
            if (CDCircle != null)
            {
                // The clamp keeps the fill at most 1; for a 25-second cooldown with 12.5 seconds
                // left the fill is 0.5.
                if (CDTicker > ClassSkillCoolDown)
                {
                    CDTicker = ClassSkillCoolDown;
                }
                CDCircle.fillAmount = CDTicker / ClassSkillCoolDown;
            }
        }

        public void UpdateInfoText()
        {
            // Counts down only while the message is shown, so calling this every frame hides it
            // after infoDuration seconds.
            if (InfoText != null && InfoText.enabled)
            {
                infoTick -= Time.deltaTime;
                if (infoTick <= 0) InfoText.enabled = false;
            }
        }

        public void RestartInfoText(string info)
        {
            if (InfoText != null)
            {
                // Each call resets the timer, so a new message replaces the old one and gets the
                // full two seconds.
                infoTick = infoDuration;
                InfoText.text = info;
                InfoText.enabled = true;
            }
        }

        public bool SpawnItemInHand(string itemName)
        {
            // Invokes the CharacterItems method taking a string through reflection; any exception
            // from the call is swallowed and reported as false, as is a missing local character or
            // item component.
            if (Character.localCharacter != null && Character.localCharacter.IsLocal)
            {
                CharacterItems items = Character.localCharacter.refs.items;
                if (items != null)
                {
                    MethodInfo method = AccessTools.Method(typeof(CharacterItems), "SpawnItemInHand", new Type[] { typeof(string) });
                    try
                    {
                        method.Invoke(items, new object[] { itemName });
                        return true;
                    }
                    catch { }
                }
            }
            return false;
        }

        public virtual void Dispose()
        {
            UnityEngine.Object.Destroy(CDTextGO);
            UnityEngine.Object.Destroy(CDCircleGO);
            UnityEngine.Object.Destroy(CDBackCircleGO);
            UnityEngine.Object.Destroy(InfoTextGO);
            UnityEngine.Object.Destroy(canvasGO);
        }

        public static List<Type> GetClassArray()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Scans once and caches concrete BaseClass subclasses whose namespace starts with
            // AnotherClassMod.Class; types without a namespace do not match, and the order is
            // whatever GetTypes returns.
            if (ClassTypes == null)
            {
                ClassTypes = assembly.GetTypes()
                        .Where(t => t.IsClass && !t.IsAbstract && (t.Namespace?.StartsWith("AnotherClassMod.Class") ?? false) && typeof(BaseClass).IsAssignableFrom(t))
                        .ToList();
            }
            return ClassTypes;
        }

        public int ClassIndexInList()
        {
            // Index of the runtime type in the cached list, or -1 when it is not there.
            return GetClassArray().IndexOf(this.GetType());
        }
    }
}
