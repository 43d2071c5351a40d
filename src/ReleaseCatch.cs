/*
 * Animates a swinging catch that drives an EscapeWheel. Each frame Update first links to a wheel
 * found in the gear data, then, unless the catch is idle, steps the state machine in
 * SimpleHarmonicMotion. That machine swings the "Obj" child between about ±m_MaxAngle and tells
 * the wheel when it is pushed, hit, held and released by one tooth. Speed along the swing comes
 * from an energy balance in which each frame's height change on a line of length m_LineLength is
 * traded against kinetic energy. StartRun starts a driven swing when the data holds an escape
 * pendulum and a free repeating sweep otherwise; StopRun returns to rest and stops the wheel.
 */
using System.Collections.Generic;
using UnityEngine;
public class ReleaseCatch : MonoBehaviour
{
    #region 公共属性、接口
    /// <summary>
    /// 摆锤摆动状态
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// Idle is the only state in which Update skips SimpleHarmonicMotion; EmptyRot moves the
        /// catch without touching the wheel, while every other state calls into m_Wheel.
        /// </summary>
        Idle,
        Pushing,
        Falling,
        Impacting,
        Releasing,
        EmptyRot
    }
    #endregion

    #region 公共变量

    /// <summary>
    /// 释放钩转动范围的角度
    /// </summary>
    public float m_MaxAngle = 10.0f;

    /// <summary>
    /// 释放钩转一圈对应芯片模块转几圈
    /// <para>如果此数值不是整数，则需要摆几次才能得到一整圈的转动</para>
    /// <para>飞翔犀牛slot中m_Circle值为2，此数值为_3Circle/次，总圈数/3</para>
    /// </summary>
    public float m_Circle = 2.0f;

    /// <summary>
    /// Update looks it up while it is null; SimpleHarmonicMotion uses it in every state except
    /// EmptyRot, so it must be linked before a driven swing starts.
    /// </summary>
    public EscapeWheel m_Wheel;

    #endregion


    #region 另外

    /// <summary>
    /// 释放钩的状态
    /// </summary>
    private Status m_Status = Status.Idle;

    /// <summary>
    /// 释放摇摆锤的释放点
    /// </summary>
    private const float m_RelesingPointAngle = -8.5f;

    /// <summary>
    /// With the default length of 1, the weight's height above its lowest point is 1 - cos(angle),
    /// about 0.0152 at 10 degrees.
    /// </summary>
    private float m_LineLength = 1.0f;
    #endregion

    /// <summary>
    /// The "Obj" child, found in Start; every swing angle is written to its local z rotation.
    /// </summary>
    private Transform m_Obj;

    private float m_EmptyRotSpeed;

    /// <summary>
    /// Phase of the EmptyRot sweep, kept in [0, 1); SetEmptyRot does not reset it, so a new sweep
    /// continues from the previous phase.
    /// </summary>
    private float m_Timer;

    /// <summary>
    /// Written to the global Time.timeScale every frame, so it scales time for the whole game, not
    /// only this swing.
    /// </summary>
    public float m_TimeScale = 1.0f;

    /// <summary>
    /// Speed used after every state reset and by StartRun; with 0 the per-frame angle step would be
    /// 0 and the checks for zero speed would end the leg at once.
    /// </summary>
    private const float DefaultStartSpeed = 0.01f;

    /// <summary>
    /// 一般情况不会是0;
    /// <para>出发速度如果过大，飞翔犀牛会出现误差</para>
    /// </summary>
    private float m_CurrentLinearVolecity;

    /// <summary>
    /// 摆锤复位位置高度
    /// </summary>
    private float m_DefaultHeight;

    /// <summary>
    /// 摇摆锤上一帧的高度
    /// </summary>
    private float m_LastHeight;

    /// <summary>
    /// 是否已经释放芯片
    /// </summary>
    private bool m_ReleasedTooth;

    void Start()
    {
        // Height at the swing limit. ResetStatus puts m_LastHeight back to this value because both
        // resets place the catch at exactly ±m_MaxAngle, and cosine gives the same height on both
        // sides.
        m_DefaultHeight = m_LineLength - Mathf.Cos(m_MaxAngle * Mathf.Deg2Rad);
        m_Obj = transform.FindChild("Obj");
    }

    void Update()
    {
        // The wheel is searched for only while unlinked. The scan stops once both a wheel and a
        // catch record are seen, and the link is dropped again if the data has no release-catch
        // record.
        if (m_Wheel == null)
        {
            List<int> _ss = GearHelpManager.Instance.GearDataBase.GetAllGearSpecial();
            bool _gotCatch = false;
            for (int i = 0; i < _ss.Count; i++)
            {
                if (GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(_ss[i])._objType == GearObjType.EscapeWheel)
                {
                    m_Wheel = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(_ss[i])._relaObj.GetComponent<EscapeWheel>();
                }
                else if (GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(_ss[i])._objType == GearObjType.EscapeReleaseCatch)
                {
                    _gotCatch = true;
                }

                if (m_Wheel != null && _gotCatch == true)
                {
                    break;
                }
            }

            if (_gotCatch == false)
            {
                m_Wheel = null;
            }
            else if (m_Wheel != null)
            {
                // Links only when a wheel was found alongside the catch record.
                m_Wheel.SetReleaseCatch(this);
            }
        }

        Time.timeScale = m_TimeScale;
        if(m_Status != Status.Idle)
        {
            SimpleHarmonicMotion();
        }
    }

    private float GetEulerZ()
    {
        // Unity reports local Euler angles from 0 to 360, so values above 180 are folded to
        // negatives (351.5 becomes -8.5), which keeps the signed comparisons against the limits
        // and the release point valid.
        float _eulerZ = m_Obj.transform.localEulerAngles.z;
        if (_eulerZ > 180)
        {
            _eulerZ -= 360;
        }
        if (_eulerZ < -180)
        {
            _eulerZ += 360;
        }

        return _eulerZ;
    }

    #region 摇摆锤
    /// <summary>
    /// 简谐运动
    /// </summary>
    private void SimpleHarmonicMotion()
    {

        float _eulerZ = GetEulerZ();

        switch (m_Status)
        {
            case Status.Pushing:
                // Pushing turns the catch toward negative angles at the wheel's PushingSpeed and
                // does not use the energy model.
                _eulerZ -= Time.deltaTime * m_Wheel.PushingSpeed;

                m_Wheel.Pushing();
                if (_eulerZ < m_RelesingPointAngle)
                {
                    // On passing the release point, the leg switches to Releasing with speed 0.242
                    // and m_LastHeight taken at +8.5 degrees; the return skips the shared rotation
                    // write and energy update for this frame.
                    _eulerZ = (-1) * m_RelesingPointAngle;

                    //必须声明一下当前状态为Releasing
                    //否则摆锤会因为再次Pushing而摆动过大
                    m_Status = Status.Releasing;

                    m_ReleasedTooth = false;
                    m_CurrentLinearVolecity = 0.242f;

                    m_LastHeight = m_LineLength - Mathf.Cos(_eulerZ * Mathf.Deg2Rad);

                    return;
                }
                break;
            case Status.Falling:
                // Speed becomes degrees per second through v·L·180/π; with v = 0.242 and L = 1
                // that is about 13.9 degrees per second.
                float _tmpVal = m_CurrentLinearVolecity * m_LineLength / Mathf.PI * 180;
                float _delta = _tmpVal * Time.deltaTime;
                _eulerZ += _delta;
                // Reaching 0 degrees ends the fall: the angle is written, the wheel gets its
                // impact call, and the shared update is skipped.
                if (_eulerZ > 0)
                {
                    m_Status = Status.Impacting;
                    m_Obj.localEulerAngles = new Vector3(0, 0, _eulerZ);
                    m_LastHeight = m_LineLength - Mathf.Cos(_eulerZ * Mathf.Deg2Rad);

                    m_Wheel.ImpactRotate();
                    return;
                }
                break;
            case Status.Impacting:
                float _tmpDelta = m_CurrentLinearVolecity * m_LineLength / Mathf.PI * 180;
                _eulerZ += _tmpDelta * Time.deltaTime;

                // During impact the catch keeps rising toward +m_MaxAngle and passes the wheel the
                // same degrees-per-second value with -1.
                m_Wheel.ControllingByReleaseCatch(_tmpDelta, -1);
                // The leg ends at the limit or when the energy step has brought the speed to
                // exactly 0; in both cases the catch is clamped to +m_MaxAngle and Releasing
                // starts again from the start speed.
                if (_eulerZ > m_MaxAngle || m_CurrentLinearVolecity == 0)
                {
                    /// <summary>
                    /// 轮盘转一个齿时
                    /// </summary>
                    _eulerZ = m_MaxAngle;
                    ResetStatus(Status.Releasing, _eulerZ);
                    m_ReleasedTooth = false;

                    return;
                }
                break;
            case Status.Releasing:
                float _tmpValue = m_CurrentLinearVolecity * m_LineLength / Mathf.PI * 180;
                _eulerZ -= _tmpValue * Time.deltaTime;

                // Until the tooth is released, the wheel call depends on the angle: above 0 it is
                // held with 1, between 0 and -8.5 it gets Releasing, and at -8.5 or below it
                // releases one tooth by m_Circle. That happens only once per leg, because
                // m_ReleasedTooth is then set.
                if (!m_ReleasedTooth)
                {
                    if (_eulerZ <= m_RelesingPointAngle)
                    {
                        m_Wheel.ReleaseOneTooth(m_Circle);
                        m_ReleasedTooth = true;
                    }
                    else if (_eulerZ <= 0)
                    {
                        m_Wheel.Releasing(_tmpValue);
                    }
                    else
                    {
                        m_Wheel.ControllingByReleaseCatch(_tmpValue, 1);
                    }
                }
                else
                {
                    m_Wheel.ControllingByReleaseCatch(_tmpValue, 1);
                }

                // Past either limit, or when the speed reaches 0, the catch is placed at
                // -m_MaxAngle and the Falling leg begins.
                if (Mathf.Abs(_eulerZ) > m_MaxAngle || m_CurrentLinearVolecity == 0)
                {
                    _eulerZ = -m_MaxAngle;
                    ResetStatus(Status.Falling, _eulerZ);
                    return;
                }
                break;
            case Status.EmptyRot:
                // EmptyRot is a sawtooth: the timer wraps back into [0, 1) and maps linearly to
                // 0–15 degrees, so a timer of 0.4 gives 6 degrees. The angle jumps back near 0 on
                // each wrap, and this state skips the energy update.
                m_Timer += Time.deltaTime * m_EmptyRotSpeed;
                if (m_Timer >= 1)
                {
                    m_Timer = m_Timer - Mathf.Floor(m_Timer);
                }

                _eulerZ = Mathf.Lerp(0, 15, m_Timer);
                m_Obj.localEulerAngles = new Vector3(0, 0, _eulerZ);
                return;
        }

        m_Obj.localEulerAngles = new Vector3(0, 0, _eulerZ);

        // The energy balance gives a new v of sqrt(v² − 2·9.81·Δh), floored at 0. With v = 0.242,
        // a 0.001 drop in height gives sqrt(0.0586 + 0.0196) ≈ 0.280, while a rise of more than
        // about 0.003 stops the swing.
        float _heightDiffVal = m_LineLength - Mathf.Cos(_eulerZ * Mathf.Deg2Rad) - m_LastHeight;
        float _powVal = 0.5f * m_CurrentLinearVolecity * m_CurrentLinearVolecity - _heightDiffVal * 9.81f;
        if(_powVal < 0)
        {
            _powVal = 0.0f;
        }

        m_CurrentLinearVolecity = Mathf.Sqrt(2 * _powVal);
        m_LastHeight = m_LineLength - Mathf.Cos(_eulerZ * Mathf.Deg2Rad);
    }

    /// <summary>
    /// 重置速度
    /// </summary>
    /// <param name="status"></param>
    /// <param name="eulerZ"></param>
    private void ResetStatus(Status status, float eulerZ)
    {
        // Each reset restarts the leg from DefaultStartSpeed at the limit height, so every leg
        // begins with the same energy and none is carried over.
        m_Status = status;
        m_CurrentLinearVolecity = DefaultStartSpeed;
        m_LastHeight = m_DefaultHeight;
        m_Obj.localEulerAngles = new Vector3(0, 0, eulerZ);
    }
    #endregion

    public void SetEmptyRot(float speed)
    {
        m_Status = Status.EmptyRot;
        m_EmptyRotSpeed = speed;
    }

    public void StartRun()
    {
        if(GearHelpManager.Instance.GearDataBase.GetEscapePendulum() != null)
        {
            // A pendulum in the data starts a driven swing in Pushing from 0 degrees, after the
            // auto-rotation table is reset.
            GearModuleManager.ResetAutoRotDic();
            m_Status = Status.Pushing;
            m_Obj.localEulerAngles = Vector3.zero;
            m_CurrentLinearVolecity = DefaultStartSpeed;
        }
        else
        {
            // Without a pendulum the catch only sweeps, at the absolute auto-rotation speed of the
            // linked wheel; with no wheel or no table entry the speed is 0 and the sweep does not
            // advance.
            float _rotSpeed = 0;
            if(m_Wheel != null && GearModuleManager.AutoRotateDic.ContainsKey(m_Wheel.gameObject))
            {
                _rotSpeed = GearModuleManager.AutoRotateDic[m_Wheel.gameObject]._floatVal;
            }

            SetEmptyRot(Mathf.Abs(_rotSpeed));
        }
    }
    public void StopRun()
    {
        // Going back to Idle stops SimpleHarmonicMotion from running, and the catch is reset to 0
        // degrees.
        m_Status = Status.Idle;
        m_Obj.localEulerAngles = Vector3.zero;
        // Skipped if no wheel was ever linked.
        if (m_Wheel != null)
        {
            m_Wheel.Stop();
        }
    }
}
