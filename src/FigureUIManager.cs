/*
 * Shows a fixed control guide and a status line that mirrors CameraManager's lock flag and
 * interaction mode. Start fills the guide once, and each Update polls CameraManager.Instance,
 * handles the C toggle and rewrites the status text.
 */
using UnityEngine;
using TMPro; // 引入 TMP 命名空间

public class FigureUIManager : MonoBehaviour
{
    [Header("UI 组件引用")]
    [Tooltip("用来显示当前模式的大字")]
    public TextMeshProUGUI modeTextTMP;             
    [Tooltip("用来显示操作说明的文本")]
    public TextMeshProUGUI instructionsTextTMP;    

    void Start()
    {
        // 初始化操作指南文本 (加上富文本高亮，看起来更专业)
        if (instructionsTextTMP != null)
        {
            instructionsTextTMP.text = 
            "<b>【电子手办操作指南】</b>\n\n" +
            "<b>[ 右 键 ]</b> : 锁定/解锁 鼠标 (切换 漫游/交互)\n" +
            "<b>[ R 键 ]</b> : 切换 平移/旋转 (仅在锁定交互时有效)\n" +
            "<b>[ 左 键 ]</b> : 按住目标点拖拽 / 旋转\n" +
            "<b>[ W/A/S/D ]</b> : 移动相机 (仅漫游模式)\n" +
            "<b>[ Q / E ]</b> : 相机下降 / 上升 (仅漫游模式)\n" +
            "<b>[ C 键 ]</b> : 显示/隐藏 本操作指南\n";
        }
    }

    void Update()
    {
        // Returning here also disables the C toggle whenever the status text or the camera manager
        // is missing.
        if (modeTextTMP == null || CameraManager.Instance == null) return;

        // 💡 C 键显示/隐藏操作指南
        if (Input.GetKeyDown(KeyCode.C))
        {
            // 取反当前的隐藏状态
            if (instructionsTextTMP != null)
                instructionsTextTMP.gameObject.SetActive(!instructionsTextTMP.gameObject.activeSelf);
            // Each text flips its own active flag, so the two stay in step only if they start in
            // the same state.
            modeTextTMP.gameObject.SetActive(!modeTextTMP.gameObject.activeSelf); 
        }

        // The text is rewritten every frame, even while hidden, so it is already current when
        // shown again.
        if (!CameraManager.Instance.isCameraLocked)
        {
            modeTextTMP.text = "当前状态: <color=yellow>移动视角模式</color>";
            return;
        }

        if (CameraManager.Instance.currentMode == CameraManager.InteractMode.Translate)
        {
            modeTextTMP.text = "当前状态: <color=#00FF00>拖拽平移模式</color>";
        }
        else
        {
            modeTextTMP.text = "当前状态: <color=#FF00FF>关节旋转模式</color>";
        }
    }
}
