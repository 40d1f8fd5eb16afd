/*
 * A singleton-style component that switches between a free-flying camera and a locked state where
 * the mouse manipulates targets. Awake publishes the instance. Start seeds the look angles from
 * the current rotation. Each Update then toggles the lock on right-click, flips the interaction
 * mode with R while locked, or flies the camera while unlocked. Other scripts poll isCameraLocked
 * and currentMode every frame.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so scripts reading it in Start or Update find it once this object has woken;
    /// if several instances exist, the last to wake wins.
    /// </summary>
    public static CameraManager Instance;

    [Header("模式状态")]
    public bool isCameraLocked = false;
    
    // 💡 拖拽目标模式的枚举
    public enum InteractMode { Translate, Rotate }
    [Tooltip("当前的交互模式 (平移/旋转)")]
    public InteractMode currentMode = InteractMode.Translate;

    [Header("自由相机设置")]
    public float moveSpeed = 5f;
    public float lookSensitivity = 2f;
    /// <summary>
    /// Angles in degrees are kept here rather than read back from the transform, so pitch can be
    /// clamped without euler wrap-around.
    /// </summary>
    private float pitch; 
    private float yaw; 

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Vector3 euler = transform.eulerAngles;
        // eulerAngles.x comes back in 0–360; e.g. 350 becomes -10, so the ±89 clamp sees a slight
        // upward look instead of a near-full turn.
        pitch = euler.x > 180f ? euler.x - 360f : euler.x;
        yaw = euler.y;
        
        ApplyCurrentMode();
    }

    void Update()
    {
        // 💡 在解锁和锁定两个状态下，都可以用右键切换模式
        if (Input.GetMouseButtonDown(1)) 
        {
            isCameraLocked = !isCameraLocked; 
            // Cursor state is re-applied at once so it follows the new lock flag.
            ApplyCurrentMode();  
        }

        // 💡 逻辑分离：只有在锁定拖拽状态下，才允许按 R 切换“平移/旋转”
        if (isCameraLocked)
        {
            if (Input.GetKeyDown(KeyCode.R))
            {
                // 在两种模式之间切换（平移 <-> 旋转）
                currentMode = currentMode == InteractMode.Translate ? InteractMode.Rotate : InteractMode.Translate;
                Debug.Log($"<color=cyan>当前操作模式切换为: {currentMode}</color>");
            }
        }
        else
        {
            // 解锁状态下，执行透视漫游相机
            HandleCameraMovement();
        }
    }

    void ApplyCurrentMode()
    {
        // Locked means interacting, so the cursor is freed to hover and click targets; unlocked
        // hides and centers it for mouse-look.
        if (isCameraLocked)
        {
            Cursor.lockState = CursorLockMode.None; 
            Cursor.visible = true;                  
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked; 
            Cursor.visible = false;                   
        }
    }

    void HandleCameraMovement()
    {
        yaw += Input.GetAxis("Mouse X") * lookSensitivity;
        pitch -= Input.GetAxis("Mouse Y") * lookSensitivity;
        // Stops short of ±90 so the view cannot flip over the poles.
        pitch = Mathf.Clamp(pitch, -89f, 89f); 
        transform.eulerAngles = new Vector3(pitch, yaw, 0f);

        float moveZ = Input.GetAxis("Vertical") * moveSpeed * Time.deltaTime;   
        float moveX = Input.GetAxis("Horizontal") * moveSpeed * Time.deltaTime; 
        float moveY = 0f;
        if (Input.GetKey(KeyCode.E)) moveY = moveSpeed * Time.deltaTime;
        // Checked after E, so holding both keys moves down.
        if (Input.GetKey(KeyCode.Q)) moveY = -moveSpeed * Time.deltaTime;
        // Space.Self makes W/S and A/D follow the camera's facing, including its pitch.
        transform.Translate(new Vector3(moveX, moveY, moveZ), Space.Self);
    }
}
