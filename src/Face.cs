/*
 * Randomly blinks a face by animating one blend shape weight from a coroutine that Start launches
 * once. Each cycle waits a random interval between minInterval and maxInterval. It then runs one
 * blink, or two with roughly a one-in-five chance. Each blink is a linear close to 100, a 20 ms
 * hold, and a linear open back to 0.
 */
using System.Collections; 
using UnityEngine;

public class Face : MonoBehaviour
{
    [Header("核心引用")]
    [Tooltip("包含面部 BlendShape 的网格渲染器")]
    public SkinnedMeshRenderer faceMesh;

    [Tooltip("闭眼 BlendShape 的精确名称 (区分大小写)")]
    public string blinkBlendShapeName = "Blink";

    [Header("眨眼频率与速度设置")]
    [Tooltip("两次眨眼之间的最短等待时间 (秒)")]
    public float minInterval = 2f;

    [Tooltip("两次眨眼之间的最长等待时间 (秒)")]
    public float maxInterval = 5f;

    [Tooltip("闭眼花费的时间 (越短越干脆)")]
    public float closeDuration = 0.05f; // 闭眼极快

    [Tooltip("睁眼花费的时间 (通常比闭眼稍微慢一点点才自然)")]
    public float openDuration = 0.1f;

    private int blendShapeIndex;

    void Start()
    {
        if (faceMesh != null)
        {
            // Drives the blend shape that blinkBlendShapeName names on this mesh.
            blendShapeIndex = faceMesh.sharedMesh.GetBlendShapeIndex(blinkBlendShapeName);
            StartCoroutine(BlinkRoutine());
        }
        else
        {
            Debug.LogWarning("AutoBlink 脚本没有赋予 Face Mesh 引用！");
        }
    }

    IEnumerator BlinkRoutine()
    {
        while (true)
        {
            // Float Random.Range can return either bound; with the defaults the wait is 2 to 5
            // seconds.
            yield return new WaitForSeconds(Random.Range(minInterval, maxInterval));

            // Random.value lies in [0,1], so about 20% of cycles blink twice.
            int blinkTimes = Random.value > 0.8f ? 2 : 1; 

            for (int i = 0; i < blinkTimes; i++)
            {
                // 🌟 1. 闭眼阶段 (纯机械线性运动，模拟电子表)
                float timer = 0f;
                // Frame-driven: at 60 fps (about 0.0167 s per frame) the default 0.05 s close
                // takes three frames, giving weights near 33, 67 and 100; Lerp clamps t, so an
                // overshooting last frame still writes 100.
                while (timer < closeDuration)
                {
                    timer += Time.deltaTime;
                    // 线性插值：0% 到 100%
                    float weight = Mathf.Lerp(0f, 100f, timer / closeDuration);
                    faceMesh.SetBlendShapeWeight(blendShapeIndex, weight);
                    yield return null; 
                }
                // Pins the fully closed weight, which also covers a zero or negative closeDuration
                // where the loop never runs.
                faceMesh.SetBlendShapeWeight(blendShapeIndex, 100f);

                // 🌟 2. 闭眼后的极短停顿
                // 保持 20 毫秒
                yield return new WaitForSeconds(0.02f);

                // 🌟 3. 睁眼阶段 (线性运动)
                timer = 0f;
                // Same timing scheme as closing; the default 0.1 s open takes about six frames at
                // 60 fps.
                while (timer < openDuration)
                {
                    timer += Time.deltaTime;
                    // 线性插值：100% 到 0%
                    float weight = Mathf.Lerp(100f, 0f, timer / openDuration);
                    faceMesh.SetBlendShapeWeight(blendShapeIndex, weight);
                    yield return null;
                }
                // Guarantees the eyes end fully open before the next wait or second blink.
                faceMesh.SetBlendShapeWeight(blendShapeIndex, 0f);

                // 双眨眼等待
                if (i < blinkTimes - 1) yield return new WaitForSeconds(0.05f);
            }
        }
    }
}
