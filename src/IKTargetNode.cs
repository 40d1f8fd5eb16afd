/*
 * Makes a mesh a draggable handle whose color and behavior follow CameraManager's lock flag and
 * mode. Update watches the lock flag for changes, hiding the handle and cancelling any drag on
 * unlock. Mouse events set hover and drag state. Dragging either moves the object across a plane
 * at a fixed camera depth or spins it around the camera's axes. CameraManager.Instance must exist
 * before Start runs.
 */
using UnityEngine;

// 🎯 💡 核心安全锁：强制要求挂载此脚本的物体必须带有 MeshRenderer
[RequireComponent(typeof(MeshRenderer))]
public class IKTargetNode : MonoBehaviour
{
    [Header("颜色配置")]
    public Color hiddenColor = new Color(1, 1, 1, 0);      
    public Color idleColor = new Color(0, 0.8f, 1, 0.3f);   
    public Color hoverColor = new Color(1, 0.9f, 0, 0.8f);  
    [Tooltip("平移模式下的拖拽颜色 (绿色)")]
    public Color translateDragColor = new Color(0, 1, 0, 0.9f); 
    [Tooltip("旋转模式下的拖拽颜色 (粉色/紫色)")]
    public Color rotateDragColor = new Color(1, 0, 1, 0.9f); 

    [Header("操作设置")]
    [Tooltip("旋转灵敏度")]
    public float rotateSensitivity = 10f;

    private MeshRenderer myRenderer;
    private float zDepth; 
    private bool isDragging = false;
    private bool isHovering = false;
    /// <summary>
    /// Last seen lock flag; Update compares against it so colors change only on a transition rather
    /// than every frame.
    /// </summary>
    private bool lastCameraLockedState; 

    void Start()
    {
        // 💡 系统会绝对保证这个组件是存在的，放心调用
        myRenderer = GetComponent<MeshRenderer>(); 
        lastCameraLockedState = CameraManager.Instance.isCameraLocked;
        SetColor(lastCameraLockedState ? idleColor : hiddenColor);
    }

    void Update()
    {
        bool isLocked = CameraManager.Instance.isCameraLocked;

        if (isLocked != lastCameraLockedState)
        {
            lastCameraLockedState = isLocked;
            if (isLocked) {
                SetColor(isHovering ? hoverColor : idleColor);
            } else {
                SetColor(hiddenColor); 
                // Unlocking mid-drag ends the drag, so OnMouseDrag does nothing until a fresh
                // press while locked.
                isDragging = false; 
            }
        }
    }

    void OnMouseEnter()
    {
        isHovering = true;
        // While dragging, hover changes leave the drag color in place.
        if (CameraManager.Instance.isCameraLocked && !isDragging) SetColor(hoverColor);
    }

    void OnMouseExit()
    {
        isHovering = false;
        if (CameraManager.Instance.isCameraLocked && !isDragging) SetColor(idleColor);
    }

    void OnMouseDown()
    {
        if (CameraManager.Instance.isCameraLocked)
        {
            isDragging = true;
            // Screen-space z is the distance from the camera; keeping it fixed during translate
            // means the handle slides in a plane at that depth.
            zDepth = Camera.main.WorldToScreenPoint(transform.position).z;

            if (CameraManager.Instance.currentMode == CameraManager.InteractMode.Translate)
            {
                SetColor(translateDragColor);
            }
            else
            {
                SetColor(rotateDragColor);
            }
        }
    }

    void OnMouseDrag()
    {
        if (isDragging && CameraManager.Instance.isCameraLocked)
        {
            if (CameraManager.Instance.currentMode == CameraManager.InteractMode.Translate)
            {
                Vector3 mousePos = Input.mousePosition;
                mousePos.z = zDepth; 
                transform.position = Camera.main.ScreenToWorldPoint(mousePos);
            }
            else if (CameraManager.Instance.currentMode == CameraManager.InteractMode.Rotate)
            {
                float mouseX = Input.GetAxis("Mouse X") * rotateSensitivity;
                float mouseY = Input.GetAxis("Mouse Y") * rotateSensitivity;
                // Horizontal motion spins about the camera's up axis and vertical motion about its
                // right axis, both in world space, so rotation matches the view whatever the
                // object's own orientation; e.g. a Mouse X of 0.5 turns it -5 degrees at the
                // default sensitivity.
                transform.Rotate(Camera.main.transform.up, -mouseX, Space.World); 
                transform.Rotate(Camera.main.transform.right, mouseY, Space.World); 
            }
        }
    }

    void OnMouseUp()
    {
        // Cleared regardless of lock state; the color is restored only when locked, since unlocked
        // handles stay hidden.
        isDragging = false; 
        if (CameraManager.Instance.isCameraLocked)
        {
            SetColor(isHovering ? hoverColor : idleColor);
        }
    }

    private void SetColor(Color c)
    {
        // Reading material gives this renderer its own material instance; the equality check skips
        // redundant writes.
        if (myRenderer.material.color != c) myRenderer.material.color = c;
    }
}
