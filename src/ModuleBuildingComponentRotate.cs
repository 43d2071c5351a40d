using UnityEngine;

/// <summary>
/// 默认建筑旋转
/// </summary>
public class ModuleBuildingComponentRotate : MonoBehaviour
{
    private float m_Timer;
    private float m_YAxis;

    /// <summary>
    /// 旋转速度
    /// </summary>
    public float m_YAxisSpeed = 120 * 2;

    // Use this for initialization
    void Start()
    {
        m_Timer = 0;
        m_YAxis = 0;
    }

    // Update is called once per frame
    void Update()
    {
        m_Timer += Time.deltaTime;
        // The angle comes from total elapsed time rather than a per-frame step: at 240°/s, 1.5 s
        // gives 360°. Changing the speed at runtime rescales all elapsed time, so the angle jumps.
        m_YAxis = m_YAxisSpeed * m_Timer;
        transform.localEulerAngles = new Vector3(0, m_YAxis, 0);
    }
}
