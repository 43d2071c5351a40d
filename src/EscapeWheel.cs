/*
 * Turns the escape wheel and passes its angular speed to GearModuleManager.EscapeAntiClockwiseRot
 * and ChainManager.RotateEscapeChain so linked gears and chains move with it. Pushing, Releasing
 * and ControllingByReleaseCatch rotate it frame by frame, ImpactRotate snaps it to the next
 * multiple of 18 degrees, and ReleaseOneTooth starts a timed turn that Update plays out. While
 * that timed turn runs, the other methods still rotate the transform but stop forwarding speed, so
 * Update is the only source of speed then.
 */
using UnityEngine;

/// <summary>
/// 擒纵轮，由电机进行推动，更加复杂的是会连带其他手动模式下的齿轮
/// 一颗一颗的释放齿轮
/// </summary>
public class EscapeWheel : MonoBehaviour
{

    /// <summary>
    /// 擒纵轮等速推动的配置速度
    /// </summary>
    public float m_PushingSpeed = 1.0f;

    /// <summary>
    /// 推动时进行角度修正
    /// </summary>
    float m_PushFix = 0.853f;

    /// <summary>
    /// 释放卡爪撞击擒纵轮时的角度修正
    /// </summary>
    float m_ImpactRotateFix = 0.465f;

    /// <summary>
    /// Degrees added by one timed release in Update.
    /// </summary>
    float m_ReleasingRotateAngle = 10f;

    /// <summary>
    /// 擒纵轮释放齿轮的当前步骤
    /// </summary>
    bool m_ReleasingTooth;

    /// <summary>
    /// 擒纵轮释放齿轮的计时器
    /// </summary>
    float m_ReleasingToothTimer;

    /// <summary>
    /// Multiplier for the 18-degree snap in ImpactRotate; starts at 1, grows by one per impact and
    /// is reset to 1 by Stop.
    /// </summary>
    int m_ReleaseTimes = 1;
    /// <summary>
    /// 释放齿轮中当前的角度
    /// </summary>
    float m_CurrentAngle;

    /// <summary>
    /// 释放齿轮所用的圆周长度计量
    /// </summary>
    float m_CircleLength;

    /// <summary>
    /// 绑定的释放卡爪
    /// </summary>
    ReleaseCatch m_RelativeReleaseCatch;
	
    public float PushingSpeed
    {
        get { return m_PushingSpeed; }
    }

    public bool GotReleaseCatch
    {
        get
        {
            if (m_RelativeReleaseCatch != null)
            {
                return true;
            }

            return false;
        }
    }

    private void Update()
    {

        //处理释放卡爪时的动作
        if (m_ReleasingTooth)
        {
            m_ReleasingToothTimer += Time.deltaTime;
            if (m_ReleasingToothTimer >= m_CircleLength)
            {
                m_ReleasingToothTimer = m_CircleLength;
                m_ReleasingTooth = false;
            }
            // Lerps from the start angle to 10 degrees past it; with circle 2 the turn lasts 0.1
            // s, so at 0.05 s the angle is start + 5.
            float ckeck = Mathf.Lerp(m_CurrentAngle, m_CurrentAngle + m_ReleasingRotateAngle, m_ReleasingToothTimer / m_CircleLength);
            // The per-frame angle change divided by the frame time gives a degrees-per-second rate
            // for the linked gears and chain.
            float speed = (ckeck - m_lastProgress) / Time.deltaTime;
            GearModuleManager.EscapeAntiClockwiseRot(speed);
            ChainManager.Instance.RotateEscapeChain(speed);
            transform.eulerAngles = new Vector3(0, 0, ckeck);
            m_lastProgress = ckeck;
        }
    }

    float m_lastProgress;

    /// <summary>
    /// 推动期间
    /// </summary>
    public void Pushing()
    {
        float speed = m_PushingSpeed * m_PushFix;
        transform.Rotate(new Vector3(0, 0, speed * Time.deltaTime));

        if (!m_ReleasingTooth)
        {
            GearModuleManager.EscapeAntiClockwiseRot(speed);
            ChainManager.Instance.RotateEscapeChain(speed);
        }

    }


    /// <summary>
    /// 强行把擒纵轮的角度给掰正，让玩家容易知觉这个齿轮走过一次推力了
    /// </summary>
    public void ImpactRotate()
    {
        float lastangle = transform.eulerAngles.z;
        // Example: last angle 350 with m_ReleaseTimes 1 snaps to 18, which is below 350, so the
        // step is 18 + 360 - 350 = 28 degrees, taken as a forward wrap.
        transform.eulerAngles = new Vector3(0, 0, 18 * m_ReleaseTimes);
        float Rotatespeed = 0f;
        if (!m_ReleasingTooth)
        {
            if (transform.eulerAngles.z < lastangle)
            {
                Rotatespeed = transform.eulerAngles.z + 360 - lastangle;
            }
            else
            {
                Rotatespeed = transform.eulerAngles.z - lastangle;
            }
            float rot = Rotatespeed / Time.deltaTime;

            GearModuleManager.EscapeAntiClockwiseRot(rot);
            ChainManager.Instance.RotateEscapeChain(rot);
        }
        m_ReleaseTimes++;
    }


    /// <summary>
    /// 由释放卡爪进行控制的速度
    /// </summary>
    /// <param name="speed"></param>
    public void ControllingByReleaseCatch(float speed, float sign)
    {

        transform.Rotate(new Vector3(0, 0, sign * speed * m_ImpactRotateFix * Time.deltaTime));

        if (!m_ReleasingTooth)
        {
            GearModuleManager.EscapeAntiClockwiseRot(sign * speed * m_ImpactRotateFix);
            ChainManager.Instance.RotateEscapeChain(sign * speed * m_ImpactRotateFix);
        }

    }

    /// <summary>
    /// 连带运动
    /// </summary>
    /// <param name="speed"></param>
    public void Releasing(float speed)
    {
        transform.Rotate(new Vector3(0, 0, speed * m_PushFix * Time.deltaTime));

        if (!m_ReleasingTooth)
        {
            GearModuleManager.EscapeAntiClockwiseRot(speed * m_PushFix);
            ChainManager.Instance.RotateEscapeChain(speed * m_PushFix);
        }
    }


    /// <summary>
    /// 释放一颗齿轮
    /// </summary>
    public void ReleaseOneTooth(float circle)
    {
        m_ReleasingTooth = true;
        // m_CircleLength serves as the duration in seconds, since Update adds Time.deltaTime to
        // the timer and compares the timer against it.
        m_CircleLength = circle / 20f;
        m_CurrentAngle = transform.eulerAngles.z;
        m_ReleasingToothTimer = 0f;
        // Seeding the last angle with the start angle keeps the first speed in Update relative to
        // this angle rather than to an older one.
        m_lastProgress = m_CurrentAngle;
    }

    public void SetReleaseCatch(ReleaseCatch rc)
    {
        m_RelativeReleaseCatch = rc;
    }

    public void Stop()
    {
        transform.eulerAngles = Vector3.zero;
        m_ReleaseTimes = 1;
    }
}
