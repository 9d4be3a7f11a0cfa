/*
 * An on-screen class picker that lives on the plugin's persistent object. Awake makes sure a
 * SelectedClass component exists, and Start restores the last class from the current one or from
 * the saved config index. In Update, the left and right arrows cycle through
 * BaseClass.GetClassArray and rebuild the selected class. The picker builds its own overlay canvas
 * with the game's interact font, retrying each frame until that works, then redraws the class name
 * and description every frame. Plugin.Update enables it only during a round, and disabling it
 * hides the text.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;
using System.Text;
using AnotherClassMod.Class;
using Photon.Pun;
using UnityEngine.UI;
using TMPro;

namespace AnotherClassMod;

[DisallowMultipleComponent]
public class PlayerClassSelector : MonoBehaviourPun
{
    /// <summary>
    /// An index into BaseClass.GetClassArray(); SetClass ignores values outside its range.
    /// </summary>
    private int currentClassIndex = 0;

    public TextMeshProUGUI classInfoText;
    
    private GameObject canvasGO;

    private void Awake()
    {
        Plugin.Logger.LogInfo("PlayerClassSelector Awake called");

        if (!Plugin.PluginGameObject.TryGetComponent(out SelectedClass selectedClass))
        {
            Plugin.PluginGameObject.AddComponent<SelectedClass>();
            Plugin.Logger.LogInfo("AddComponent: SelectedClass");
        }
    }

    private void Start()
    {
        // An existing class is kept and only its index is copied. Otherwise the saved index is
        // used to create one, which SetClass skips if the index is out of range.
        if (SelectedClass.CurrentClass != null)
            currentClassIndex = SelectedClass.CurrentClass.ClassIndexInList();
        else 
        {
            currentClassIndex = Plugin.savedClassIndexInList.Value;
            SetClass();
        }
        
      

        // Failures here, such as GUIManager not being present yet, are swallowed because Update
        // retries while canvasGO is null.
        try
        {
            CreateClassNameUI();
        }
        catch
        {
            // ignored
        }
    }

    private void OnDestroy()
    {
        Plugin.Logger.LogInfo("PlayerClassSelector Destroy called");
        Destroy(classInfoText);
        Destroy(canvasGO);
    }

    private void OnDisable()
    {
        if (classInfoText != null)
            classInfoText.enabled = false;
    }

    private void OnEnable()
    {
        if (classInfoText != null)
            classInfoText.enabled = true;
    }

    private void Update()
    {

        // 处理键盘输入：向右键切换下一个职业
        if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
        {
           var classes = BaseClass.GetClassArray(); // 获取工具职业列表
            int classCount = classes.Count;
            if (classCount > 0)
            {

                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    // Adding classCount before the modulo keeps the index non-negative: with 3
                    // classes, left from 0 gives 2 and right from 2 gives 0.
                    currentClassIndex = (currentClassIndex - 1 + classCount) % classCount;

                }
                else if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    currentClassIndex = (currentClassIndex + 1) % classCount;

                }
                SetClass();
            }
        }

        // canvasGO is only assigned after the font lookup succeeds, so a failed attempt leaves it
        // null and the next frame tries again.
        if (canvasGO == null)
        {
            try
            {
                CreateClassNameUI();
            }
            catch (Exception e)
            {
                Plugin.Logger.LogError("UI Create Error: " + e.Message);
            }
        }
        else
        {
            UpdateClassNameUI(); // 每帧刷新 UI
        }
    }

    //设置职业
    public void SetClass()
    {
        List<Type> classes = BaseClass.GetClassArray(); // 获取工具职业列表
        int classCount = classes.Count;
        if (currentClassIndex < 0 || currentClassIndex >= classCount) // 如果索引超出范围则退出
            return;

        var type = classes[currentClassIndex]; // 获取当前职业的类型
        
        // Dispose runs on the old class before the new instance, made with the type's
        // parameterless constructor, takes its place.
        if(SelectedClass.CurrentClass!=null) SelectedClass.CurrentClass.Dispose();
        SelectedClass.CurrentClass = (BaseClass)Activator.CreateInstance(type);
        Plugin.Logger.LogInfo("Current Class: " + SelectedClass.CurrentClass.InnerText_ClassName());   
    }

    private void CreateClassNameUI()
    {
        // ======================================================================================
        // 获取字体

        var guiManagerGo = GameObject.Find("GAME/GUIManager"); // 找到游戏的 GUIManager（用于获取UI字体）
        var guiManager = guiManagerGo.GetComponent<GUIManager>();
        TMP_FontAsset kInteractFont =
            guiManager.interactNameText.font; // 获取游戏 GUIManager 中的字体

        // ======================================================================================
        // 构建画布

        // 创建一个注入 UI 的画布
        canvasGO = new GameObject("canvasInfoGO");
        // The canvas survives scene loads and is destroyed only together with this component.
        UnityEngine.Object.DontDestroyOnLoad(canvasGO); // 不会被摧毁
        Canvas canvas = canvasGO.AddComponent<Canvas>();
        canvasGO.SetActive(true);
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;

        // 画布设置
        CanvasScaler scaler = canvasGO.AddComponent<CanvasScaler>();
        if (scaler != null)
        {
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            // Scaling against 1920x1080 with an even width/height blend keeps the text size
            // proportional across resolutions.
            scaler.referenceResolution = new Vector2(1920, 1080);
            scaler.matchWidthOrHeight = 0.5f;
        }

        canvasGO.AddComponent<GraphicRaycaster>();

        // ======================================================================================
        // 设置标识字样

        // 创建提示文字
        {
            GameObject classInfoTextGO = new GameObject("classInfoText");
            classInfoTextGO.transform.SetParent(canvas.transform, false);
            classInfoText = classInfoTextGO.AddComponent<TextMeshProUGUI>();

            // 字体样式设置
            {
                classInfoText.font = kInteractFont; // 使用游戏自带的字体
                classInfoText.fontSize = 22; // 字体大小
                classInfoText.alignment = TextAlignmentOptions.TopLeft;
                classInfoText.enableVertexGradient = true;

                classInfoText.colorGradient = new VertexGradient( // 颜色渐变设置
                    new Color32(255, 242, 194, 255), // （左上角）
                    new Color32(255, 242, 194, 255), // （右上角）    这4个数值代表颜色
                    new Color32(217, 158, 50, 255), // （左下角）
                    new Color32(217, 158, 50, 255) // （右下角）
                );
            }

            // 位置大小锚点设置
            {
                RectTransform infoTextRect = classInfoText.GetComponent<RectTransform>();
                // The 400x200 box is anchored at the left middle of the screen, 20 units in and
                // 240 above center, in reference-resolution units.
                infoTextRect.anchorMin = new Vector2(0, 0.5f); // 在画布的左侧生成
                infoTextRect.anchorMax = new Vector2(0, 0.5f); // 在画布的左侧生成
                infoTextRect.pivot = new Vector2(0, 0.5f); // 字体左侧距离方块的距离
                infoTextRect.anchoredPosition = new Vector2(20, 240); // 自定义坐标，相对左侧锚点
                infoTextRect.sizeDelta = new Vector2(400, 200); // 提示文字的方块大小
            }
        }
    }

    private void UpdateClassNameUI()
    {
        StringBuilder sb = new StringBuilder();
        // The text is rebuilt every frame, so a language or class change shows at once; a null
        // class leaves the name and description empty.
        sb.AppendFormat(Localization.CurrentText.Selector_CurrentClass+": <color=#FF5555>" + SelectedClass.CurrentClass?.InnerText_ClassName()+"</color>\n") ;
        sb.AppendFormat("<color=#FF5555>" + SelectedClass.CurrentClass?.InnerText_ClassDescription()+"</color>\n") ;
        sb.AppendLine("← / →  " + Localization.CurrentText.Selector_ChangeClass+"\n");
        classInfoText.text = sb.ToString();
    }
}
