/*
 * Propagates an input angular speed from motors, a hand wheel or an escapement axis through axles,
 * meshing gears and chains into three GameObject-to-Fraction tables, then turns every listed
 * object each frame from those tables. ResetAutoRotDic or ResetManualRotDic must run first,
 * because the per-frame rotation methods only read the tables. AntiClockwiseByGearObj walks the
 * gear graph recursively and stops at the first gear that would get two speeds;
 * AntiClockwiseByChain then checks chain consistency and starts or stops chain animation.
 * MatchGearWheel snaps a shadow gear onto nearby gears using capsule casts, tangent geometry and
 * tooth-pitch angles, returning a localized reason when placement fails.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gear模块管理器(负责齿轮之间的布局)
/// </summary>
public class GearModuleManager
{
    // 计算机械手对第一个要转动的齿轮输入角速度（根据齿轮的位置，传入不同的参数）
    private static GearMiscUtils.Fraction _faSpeed = new GearMiscUtils.Fraction(30, 1, null);
    /// <summary>
    /// Returns the shared input speed that GetRelaAntiClockRotDic gives to each motor axis; it
    /// starts at 30/1 and changes only through ResetAngleSpeed.
    /// </summary>
    public static GearMiscUtils.Fraction _firstAngleSpeed
    {
        get
        {
            return _faSpeed;
        }
    } // 计算拨轮对第一个要转动的齿轮输入角速度

    /// <summary>
    /// Difference between the tooth-root-to-centre radius and both the tooth-tip radius and the
    /// tooth-bottom radius; three times this value is added to every centre distance between two
    /// meshing gears.
    /// </summary>
    public static float _radiusMinus = 0.25f;
    /// <summary>
    /// Half chord used by GetRealRadiusByGear and GetRotRadiusByType, so it scales every gear size
    /// derived from a tooth count.
    /// </summary>
    private static float _halfGearWidth = 0.26f;

    /// <summary>
    /// Radius used for plain columns in GetExternalRadiusByGear and as the capsule radius when
    /// testing a new axis against other objects.
    /// </summary>
    public static float _axisRadius = 0.5f;

    /// <summary>
    /// Only replaces the stored value; tables that already exist keep their old speeds until
    /// ResetAutoRotDic rebuilds them through GetRelaAntiClockRotDic.
    /// </summary>
    public static void ResetAngleSpeed(GearMiscUtils.Fraction newSpeed)
    {
        _faSpeed = newSpeed;
    }

    // 运动的GameObject和对应的角速度
    private static Dictionary<GameObject, GearMiscUtils.Fraction> _manualRotDic = new Dictionary<GameObject, GearMiscUtils.Fraction>(); // 拨轮
    /// <summary>
    /// Returns whatever instance _autoRotDic holds now; ResetAutoRotDic assigns a new dictionary,
    /// so a reference a caller kept from before a reset points at the old table.
    /// </summary>
    public static Dictionary<GameObject, GearMiscUtils.Fraction> AutoRotateDic
    {
        get
        {
            return _autoRotDic;
        }
    }
    /// <summary>
    /// Filled from the motor axes by GetRelaAntiClockRotDic, then replaced as a whole in
    /// ResetAutoRotDic and emptied when the chain or escape checks fail.
    /// </summary>
    private static Dictionary<GameObject, GearMiscUtils.Fraction> _autoRotDic = new Dictionary<GameObject, GearMiscUtils.Fraction>(); // 电机或者手动启动摆锤
                                                                                                                                              // 逃逸功能，实际目前只应用在摆轮逃逸装置上
    public static Dictionary<GameObject, GearMiscUtils.Fraction> ManualRotateDic
    {
        get
        {
            return _manualRotDic;
        }
    }

    /// <summary>
    /// Exposes the live escape table; the per-frame escape rotation and ResetAutoRotDic read it
    /// directly.
    /// </summary>
    public static Dictionary<GameObject, GearMiscUtils.Fraction> EscapeRotDic
    {
        get
        {
            return _escapeRotDic;
        }
    }
    /// <summary>
    /// Filled only when an escape pendulum exists, starting from the escape axis at speed 1/1;
    /// PreAntiClockRotDic keeps an object out of every other table once it is listed here, so the
    /// escape train takes precedence.
    /// </summary>
    private static Dictionary<GameObject, GearMiscUtils.Fraction> _escapeRotDic = new Dictionary<GameObject, GearMiscUtils.Fraction>(); // 激活摆轮

    // 链条对应的旋转速度
    private static Dictionary<int, float> _chainManualRotDic = new Dictionary<int, float>();
    /// <summary>
    /// The three chain tables are keyed by chain index and hold a signed rim speed;
    /// AntiClockwiseByChain pairs each with one rotation table by reference and hands it to
    /// ChainManager with mode 0, 1 or 2.
    /// </summary>
    private static Dictionary<int, float> _chainAutoRotDic = new Dictionary<int, float>();
    private static Dictionary<int, float> _chainEscapeRotDic = new Dictionary<int, float>();

    /// <summary>
    /// Looks the object up in the auto, manual and escape tables in that order, so an object listed
    /// in several reports its auto speed; an unlisted object gets 0 with itself as power object.
    /// </summary>
    public static GearMiscUtils.Fraction GetSpeedByGameObject(GameObject go)
    {
        GearMiscUtils.Fraction speed = new GearMiscUtils.Fraction(0, 1, go);
        if (go != null)
        {
            if (AutoRotateDic.ContainsKey(go))
            {
                speed = AutoRotateDic[go];
            }
            else if (ManualRotateDic.ContainsKey(go))
            {
                speed = ManualRotateDic[go];
            }
            else if (EscapeRotDic.ContainsKey(go))
            {
                speed = EscapeRotDic[go];
            }
            // The denominator is multiplied by six so that the fraction stays exact; for example
            // 30/1 becomes 30/6, whose value is 5. A null object skips this and returns 0/1.
            int num = speed._numerator; int den = speed._denominator;
            den *= 6;
            speed = new GearMiscUtils.Fraction(num, den, speed._powerObj);
        }
        return speed;
    }

    // ↓主要功能函数
    public static bool ResetAutoRotDic()
    {
        // The escape table is emptied before the rebuild so that GetRelaAntiClockRotDic can refill
        // it; the auto table is then replaced by the returned dictionary rather than filled in
        // place.
        _autoRotDic.Clear(); _escapeRotDic.Clear();
        _autoRotDic = GetRelaAntiClockRotDic();

        // The compound assignment always evaluates its right side, so the escape chains are
        // checked and animated even when the auto chains already failed.
        bool yes = AntiClockwiseByChain(_autoRotDic);
        yes &= AntiClockwiseByChain(_escapeRotDic);
        // With an escape wheel present, the motor train conflicts with it in two cases: the wheel
        // turns with a negative value while a release catch exists, or a motor axis shows up in
        // the escape table with a positive value.
        GameObject esWheel = GearHelpManager.Instance.GearDataBase.GetEscapeWheel();
        if (esWheel != null)
        {
            List<GameObject> motors = GearHelpManager.Instance.GearDataBase.GetMotorAxis();
            bool isOn = false;
            if (AutoRotateDic.ContainsKey(esWheel))
            {
                if (AutoRotateDic[esWheel]._floatVal < 0 && GearHelpManager.Instance.GearDataBase.GetEscapeReleaseCatch() != null)
                {
                    isOn = true;
                }
            }
            if (!isOn)
            {
                // Scans motor axes only until the first one found in the escape table with a
                // positive speed.
                for (int i = 0; i < motors.Count; i++)
                {
                    if (EscapeRotDic.ContainsKey(motors[i]))
                    {
                        if (EscapeRotDic[motors[i]]._floatVal > 0)
                        {
                            isOn = true; break;
                        }
                    }
                }
            }
            if (isOn)
            {
                // Shows the floating tip, stops the release catch if one exists and forces the
                // result to false so the auto table is emptied below.
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(10066));
                if (GearHelpManager.Instance.GearDataBase.GetEscapeReleaseCatch() != null)
                {
                    GearHelpManager.Instance.GearDataBase.GetEscapeReleaseCatch().GetComponent<ReleaseCatch>().StopRun();
                }
                yes = false;
            }
        }
        // On any failure the auto table is emptied and chain animation ends, so
        // AutoAntiClockwiseRot has nothing to turn; the escape table is left as computed.
        if (!yes)
        {
            _autoRotDic.Clear();
            ChainManager.Instance.EndRotateChain();
        }

        return yes;

    }

    /// <summary>
    /// All parameters are optional; with no gear the traversal returns null at once and the table
    /// stays empty, which still counts as success.
    /// </summary>
    public static bool ResetManualRotDic(GameObject gearObj = null, GearMiscUtils.Fraction speed = default(GearMiscUtils.Fraction), GameObject powerObj = null)
    {
        _manualRotDic.Clear();
        // A default argument arrives with a zero denominator, which is replaced by 1/1 tagged with
        // the given power object.
        if (speed._denominator == 0) speed = new GearMiscUtils.Fraction(1, 1, powerObj);
        // A non-null result is the gear reached with two different speeds; it gets material 2 and
        // a message, and the chain check still runs before the table is emptied.
        GameObject unable = AntiClockwiseByGearObj(gearObj, speed, _manualRotDic, powerObj, true);
        bool yes = unable == null;
        if (unable != null)
        {
            PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(10067));
            GearMatUse.SetMatByObj(unable.transform, 2);
        }
        yes &= AntiClockwiseByChain(_manualRotDic);
        if (!yes)
        {
            _manualRotDic.Clear();
        }
        return yes;
    }

    // 获取指示齿轮的速度值
    public static float GetShowSpeed(GameObject go)
    {
        // Reads the auto table before the manual one and ignores the escape table; the returned
        // value is the negated speed, and an unlisted object yields 0.
        float speed = 0;

        if (AutoRotateDic.ContainsKey(go))
        {
            speed = -AutoRotateDic[go]._floatVal;
        }
        else if (ManualRotateDic.ContainsKey(go))
        {
            speed = -ManualRotateDic[go]._floatVal;
        }

        return speed;
    }

    /// <summary>
    /// Set only by AutoAntiClockwiseRot, then read by EscapeAntiClockwiseRot and IsGearCapstan
    /// until the next call.
    /// </summary>
    private static bool _isViewMode = false;

    // 用于解析是否当前处于视图模式，屏蔽部分动画
    public static bool IsViewMode
    {
        get
        {
            return _isViewMode;
        }
    }


    // 执行自动旋转齿轮
    public static void AutoAntiClockwiseRot(bool isReverse,bool isViewMode = false)
    {
        _isViewMode = isViewMode;
        // Nothing in this loop modifies the table, which the foreach over Keys requires.
        foreach (GameObject go in AutoRotateDic.Keys)
        {
            if (go == null)
            {
                continue;
            }

            // In view mode, obstacle objects are skipped entirely, so neither their rotation nor
            // their capstan motion advances.
            if (_isViewMode)
            {
                // 当前是视图模式且当前接触到的物体是障碍物时
                if (PlayGearData.Instance.IsObstacleContainGo(go))
                {
                    continue;
                }
            }

            // The table value is in degrees per second, because Quaternion.AngleAxis takes
            // degrees; for example 30 with a 0.02 s frame gives 0.6 degrees this frame.
            float rotAngle = AutoRotateDic[go]._floatVal * Time.deltaTime;
            // 解析是否是绞盘（绞盘不属于一般的齿轮转动）
            if (IsGearCapstan(go, (isReverse ? -1 : 1) * AutoRotateDic[go]._floatVal, Time.deltaTime))
            {
                 continue;
            }

            // Reversal is applied after the capstan test, so the angle flips only for ordinary
            // gears; pre-multiplying then turns the object about its current forward axis in world
            // space.
            if (isReverse)
            {
                rotAngle *= -1;
            }

            // 针对其他一般齿轮的情况
            go.transform.rotation = Quaternion.AngleAxis(rotAngle, go.transform.forward) * go.transform.rotation;
        }
    }

    // 应用关联齿轮组按照给定的 时间 旋转
    public static void AutoAntiClockwiseDegreeRot(float time)
    {
        // Advances the auto train by speed times the given time in a single step; unlike the
        // per-frame version it has no reverse option and no view-mode obstacle filter.
        foreach (GameObject go in AutoRotateDic.Keys)
        {
            if (go == null)
            {
                continue;
            }

            // For example a speed of 15 and a time of 2 turns the gear 30 degrees at once.
            float rotAngle = AutoRotateDic[go]._floatVal * time;
            // 解析是否是绞盘（绞盘不属于一般的齿轮转动）
            if (IsGearCapstan(go, AutoRotateDic[go]._floatVal, time))
            {
                continue;
            }

            // 针对其他一般齿轮的情况
            go.transform.rotation = Quaternion.AngleAxis(rotAngle, go.transform.forward) * go.transform.rotation;
        }
    }

    /// <summary>
    /// Last multiplier passed to EscapeAntiClockwiseRot, kept so other code can read the current
    /// escape pace.
    /// </summary>
    private static float _esTimes = 0;
    public static float EscapeTimes
    {
        get
        {
            return _esTimes;
        }
    }

    // 执行启动摆轮的逃逸旋转齿轮
    // 相比于上述增加了times属性，更改逃逸旋转速度快慢（但是绝不能为负数）
    public static void EscapeAntiClockwiseRot(float times)
    {
        _esTimes = times;
        // Unlike the auto loop, null keys are not skipped here, so every listed object must still
        // exist.
        foreach (GameObject go in EscapeRotDic.Keys)
        {
            if (_isViewMode)
            {
                // 当前是视图模式且当前接触到的物体是障碍物时
                if (PlayGearData.Instance.IsObstacleContainGo(go))
                {
                    continue;
                }
            }

            // The capstan receives the speed already scaled by the multiplier; for ordinary gears
            // the same scaling is applied to the angle below.
            if (IsGearCapstan(go, EscapeRotDic[go]._floatVal * times, Time.deltaTime))
            {
                continue;
            }
            float rotAngle = EscapeRotDic[go]._floatVal * Time.deltaTime * times;
            go.transform.rotation = Quaternion.AngleAxis(rotAngle, go.transform.forward) * go.transform.rotation;
        }
    }

    // 执行拨轮齿轮的旋转齿轮
    public static void ManualAntiClockwiseRot()
    {
        // Has no view-mode filter and no null check; each listed object is turned by its speed
        // times the frame time unless it is a capstan.
        foreach (GameObject go in ManualRotateDic.Keys)
        {
            float rotAngle = ManualRotateDic[go]._floatVal * Time.deltaTime;
            if (IsGearCapstan(go, ManualRotateDic[go]._floatVal, Time.deltaTime))
            {
                continue;
            }
            go.transform.rotation = Quaternion.AngleAxis(rotAngle, go.transform.forward) * go.transform.rotation;
        }
    }
    // ↓主要功能函数

    // 针对不同的齿轮属性区分开来存储
    private static void PreAntiClockRotDic(GameObject orginObj, GearMiscUtils.Fraction angle, Dictionary<GameObject, GearMiscUtils.Fraction> addDic, GameObject powerObj, bool useChain)
    {
        // The traversal fills a scratch table first, so a failed walk never leaves partial entries
        // in the target table.
        Dictionary<GameObject, GearMiscUtils.Fraction> result = new Dictionary<GameObject, GearMiscUtils.Fraction>();

        GameObject unable = AntiClockwiseByGearObj(orginObj, angle, result, powerObj, useChain);   // 逆时针旋转 

        // On a conflict the whole target table is emptied, including entries merged earlier from
        // other motors, and the conflicting gear gets material 2.
        if (unable != null)
        {
            addDic.Clear();
            GearMatUse.SetMatByObj(unable.transform, 2);
        }
        else
        {
            foreach (GameObject go in result.Keys)
            {
                // An object is added only when the escape table does not already hold it; for the
                // other tables it must also be absent from the target, so when two motors reach
                // the same gear the first motor's speed is kept and the second is dropped without
                // a comparison.
                if (
                (addDic == _escapeRotDic && !_escapeRotDic.ContainsKey(go)) || (!addDic.ContainsKey(go) && addDic != _escapeRotDic && !_escapeRotDic.ContainsKey(go)))
                {
                    addDic.Add(go, result[go]);
                }
            }
        }
    }

    // 解析是否是绞盘（绞盘不属于一般的齿轮转动）
    private static bool IsGearCapstan(GameObject go, float speed, float time)
    {
        // Only a PlayGearData database has capstans; for any other database this always returns
        // false.
        bool isCapstan = false;
        if (GearHelpManager.Instance.GearDataBase is PlayGearData)
        {
            if (PlayGearData.Instance.IsObstacleContainGo(go))
            {
                PlayGearData.PlayObstacleData obData = PlayGearData.Instance.GetPlayObstacleDataByGameObject(go);
                // A capstan is moved through its related object's UpDown with the speed converted
                // from degrees to radians and scaled by _extra3; in view mode only the skip
                // applies.
                if (obData._obType == PlayGearData.ObstacleType.GearCapstan)
                {
                    // 当前只有在编辑器状态有作用，视图状态下不需要模拟运动。
                    if (!_isViewMode)
                    {
                        obData._relaObj.GetComponent<GearCapstanUD>().UpDown(obData._extra3 * speed * Mathf.Deg2Rad, time);
                    }
                    isCapstan = true;
                }
            }
        }

        return isCapstan;
    }

    // 针对关联对象,获取正转GameObject以及旋转速度（主要用于单独启动齿轮时判断是否齿轮能够链接转动）
    public static Dictionary<GameObject, GearMiscUtils.Fraction> GetRelaAntiClockRotDic()
    {
        // The escape axis is listed first, and only when a pendulum exists, so the index-zero test
        // below can tell it apart from the motor axes.
        List<GameObject> Eaxises = new List<GameObject>();
        // 逃逸部分(实际上没有这种需求，因为阻止了激活逃逸模块)
        if (GearHelpManager.Instance.GearDataBase.GetEscapePendulum() != null)
        {
            Eaxises.Add(GearHelpManager.Instance.GearDataBase.GetEscapeAxis());
        }
        List<int> motorList = GearHelpManager.Instance.GearDataBase.GetAllMotor();
        List<GameObject> axises = new List<GameObject>();
        for (int i = 0; i < motorList.Count; i++)
        {
            // Each motor's related object becomes a traversal root; it is also passed as the power
            // object so RemoveRelaRotObjByPower can later remove its entries.
            axises.Add(GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(motorList[i])._relaObj);
        }
        if (axises.Count > 0) Eaxises.AddRange(axises);

        // 获取输入角速度
        Dictionary<GameObject, GearMiscUtils.Fraction> result = new Dictionary<GameObject, GearMiscUtils.Fraction>();
        for (int i = 0; i < Eaxises.Count; i++)
        {
            // The escape root is walked at speed 1/1 into the escape table; every motor root uses
            // the shared input speed and merges into one result table.
            if (i == 0 && GearHelpManager.Instance.GearDataBase.GetEscapePendulum() != null)
            {
                _escapeRotDic.Clear();
                PreAntiClockRotDic(Eaxises[i], new GearMiscUtils.Fraction(1, 1, Eaxises[i]), _escapeRotDic, Eaxises[i], true);
            }
            else
            {
                PreAntiClockRotDic(Eaxises[i], _firstAngleSpeed, result, Eaxises[i], true);
            }
        }
        return result;
    }

    // 获取逆时针旋转的速度(使用GameObject类型)
    private static GameObject AntiClockwiseByGearObj(GameObject gearObj,
        GearMiscUtils.Fraction speed,
        Dictionary<GameObject, GearMiscUtils.Fraction> calDic,
        GameObject powerObj,
        bool useChain
        )
    {
        // Depth-first walk that records a speed for each reachable object in calDic and returns
        // null on success or the gear that would receive a second, different speed. A gear is
        // first mapped to its axle; the axle's pointers, escape wheel, baffles, capstans and
        // wheels share its speed, meshing neighbours get a ratio-scaled, sign-flipped speed, and
        // chain members get a ratio-scaled speed with the chain's direction.
        if (gearObj == null)
        {
            return null;
        }
        // A non-column gear is replaced by its axle, so every gear on that axle receives one
        // shared entry.
        GameObject inputObj = gearObj;
        // 优化了编辑模式的判断
        if (!(gearObj.GetComponent<CylinderMeshGenerator>().IsColumn))
        {
            inputObj = GearHelpManager.Instance.GearDataBase.GetAxisObjByGearObj(gearObj);
        }
        if (!calDic.ContainsKey(inputObj))
        {
            // Tags this speed with the power source before it is stored under each related object.
            speed._powerObj = powerObj;
            GearData.GearAxisData gearData = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(inputObj);
            calDic.Add(inputObj, speed);

            // 针对关联的指示齿轮 & 逃逸装置
            for (int i = 0; i < gearData._relaSpecialList.Count; i++)
            {
                GearData.GearSpecialObjData specialData = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(gearData._relaSpecialList[i]);
                // The escape wheel is driven with its axle only while no pendulum exists; with a
                // pendulum it belongs to the escape train instead.
                if (specialData._objType == GearObjType.GearPointer || 
                    (GearHelpManager.Instance.GearDataBase.GetEscapePendulum() == null && specialData._objType == GearObjType.EscapeWheel)
                    )
                {
                    calDic.Add(specialData._relaObj, speed);
                }
            }

            // 针对关联的障碍物
            for (int i = 0; i < gearData._relaObstacleList.Count; i++)
            {
                // Obstacle data always comes from PlayGearData.Instance, whatever database type is
                // active.
                PlayGearData.PlayObstacleData obData = PlayGearData.Instance.GetPlayObstacleDataByIndex(gearData._relaObstacleList[i]);
                if (obData._obType == PlayGearData.ObstacleType.GearAxisBaffle || obData._obType == PlayGearData.ObstacleType.GearCapstan)
                {
                    calDic.Add(obData._relaObj, speed);
                }
            }

            // 相关齿轮
            List<int> indexList = gearData._relaWheelList;
            for (int i = 0; i < indexList.Count; i++)
            {
                GameObject gearWheel = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(indexList[i])._relaWheelGo; // 获取相关齿轮
                // 不可能出现False的情况，这里只是一种保护
                if (!calDic.ContainsKey(gearWheel))
                {
                    calDic.Add(gearWheel, speed);
                    // Neighbours are gears meshing directly with this wheel; each one gets a speed
                    // scaled by the tooth ratio and reversed in sign.
                    List<int> relaList = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(gearWheel)._nearGearList; // 是否与齿轮连接传动
                    for (int j = 0; j < relaList.Count; j++)
                    {
                        GameObject relaWheel = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(relaList[j])._relaWheelGo;
                        if (!calDic.ContainsKey(relaWheel))
                        {
                            // Uses the enum values as tooth counts; for example a 12-tooth wheel
                            // at 30/1 driving a 24-tooth wheel gives 360/24, which is -15 after
                            // the sign flip.
                            GearMiscUtils.Fraction newSpeed = GetNewAngleSpeed(gearWheel, GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(relaList[j])._relaWheelGo, speed, powerObj);
                            // 固定是相反的
                            newSpeed._numerator *= -1;
                            // A conflict found deeper is passed straight up, so the walk stops at
                            // the first one and calDic is left partly filled.
                            if (AntiClockwiseByGearObj(relaWheel, newSpeed, calDic, powerObj, useChain) != null)
                            {
                                return relaWheel;
                            }
                        }
                    }
                    // Chain links are skipped when the caller passes false, as the placement
                    // simulation does.
                    if (useChain)
                    {
                        // 关联的链条传动
                        List<int> chainList = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(gearWheel)._relaChainList;
                        // 遍历所有的链条
                        for (int j = 0; j < chainList.Count; j++)
                        {
                            List<GearData.ChainData> dataList = GearHelpManager.Instance.GearDataBase.GetGearChainDataByIndex(chainList[j]);
                            // 根据链条的情况区分出链条上齿轮正启动是正转还是反转
                            List<int> dirList = GetChainSpeedDirList(dataList, gearWheel, speed);
                            // Chain members are visited in chain order; each one not yet recorded
                            // is walked recursively.
                            for (int k = 0; k < dataList.Count; k++)
                            {
                                GameObject relaChainWheel = dataList[k]._gear;
                                if (!calDic.ContainsKey(relaChainWheel))
                                {
                                    GearMiscUtils.Fraction newChainSpeed = GetNewAngleSpeed(gearWheel, relaChainWheel, speed, powerObj);
                                    // Keeps the magnitude from the tooth ratio and takes the sign
                                    // from the chain direction list, so the sign does not depend
                                    // on the incoming speed.
                                    newChainSpeed._numerator = Mathf.Abs(newChainSpeed._numerator) * dirList[k];
                                    if (AntiClockwiseByGearObj(relaChainWheel, newChainSpeed, calDic, powerObj, useChain) != null)
                                    {
                                        return relaChainWheel;
                                    }
                                }
                            }
                        }
                    }
                }
            }


        }
        else
        {
            // Speeds are compared by float value, so 2/4 and 1/2 match, but any float difference
            // counts as a conflict.
            if (calDic[inputObj]._floatVal != speed._floatVal)
            {
                return gearObj;
            }
        }


        return null;
    }

    // 获取链条上齿轮旋转方向属性
    private static List<int> GetChainSpeedDirList(List<GearData.ChainData> list, GameObject gear, GearMiscUtils.Fraction gearSpeed)
    {
        // Builds a plus-one or minus-one direction for each chain member, then flips the whole
        // pattern so the given gear's entry has the same sign as its speed.
        List<GearData.ChainData> relaChain = new List<GearData.ChainData>(list);

        List<int> resList = new List<int>();
        for (int i = 0; i < relaChain.Count; i++)
        {
            resList.Add(1);
        }

        // Stays true when the reference gear is not on the chain, so the pattern is then returned
        // unflipped.
        bool isCommonRight = true;
        for (int i = 0; i < relaChain.Count; i++)
        {
            int next = (i + 1);
            if (next < relaChain.Count)
            {
                // Outer tangent links keep the next member's direction and other link types
                // reverse it; for example links Outer, Inner give directions 1, 1, -1.
                if (relaChain[i]._tangentType == GearData.CommonTangentType.OuterLeft || relaChain[i]._tangentType == GearData.CommonTangentType.OuterRight)
                {
                    resList[next] = resList[i];
                }
                else
                {
                    resList[next] = -resList[i];
                }
            }

            if (relaChain[i]._gear == gear)
            {
                // With the pattern 1, 1, -1 and the third gear turning at +5, the product is
                // negative, so the pattern becomes -1, -1, 1; a speed of zero also causes the
                // flip.
                isCommonRight = (gearSpeed._floatVal * resList[i] > 0);
            }
        }

        if (!isCommonRight)
        {
            for (int i = 0; i < resList.Count; i++)
            {
                resList[i] = -resList[i];
            }
        }

        return resList;
    }
    /// <summary>
    /// Checks a rotation table against three chain rules, fills the matching chain speed table and
    /// starts or stops chain animation. An empty table clears its chain table and returns true
    /// without calling ChainManager.
    /// </summary>
    public static bool AntiClockwiseByChain(Dictionary<GameObject, GearMiscUtils.Fraction> rotDic)
    {
        // The chain table is chosen by reference identity, so only the three tables held by this
        // class can be passed here.
        Dictionary<int, float> chainRotDic = null;
        if (rotDic == _manualRotDic)
        {
            chainRotDic = _chainManualRotDic;
        }
        else if (rotDic == _autoRotDic)
        {
            chainRotDic = _chainAutoRotDic;
        }
        else if (rotDic == _escapeRotDic)
        {
            chainRotDic = _chainEscapeRotDic;
        }
        chainRotDic.Clear();
        // 针对链条的情况的判断
        List<int> unableChainRot = new List<int>();

        if (rotDic.Count > 0)
        {
            foreach (KeyValuePair<GameObject, GearMiscUtils.Fraction> pair in rotDic)
            {
                GameObject go = pair.Key;
                // Only objects with a mesh generator of gear-wheel type take part in the chain
                // rules; axles, pointers and obstacles in the table are skipped.
                if (go.GetComponent<CylinderMeshGenerator>() == null)
                {
                    continue;
                }
                if (go.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearWheel)
                {
                    List<int> relaChain = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(go)._relaChainList;

                    for (int i = 0; i < relaChain.Count; i++)
                    {
                        // ↓最基本的链条判断法则
                        // (基本模型必须只有两种转向属性，即要么全正要么全负)
                        List<GearData.ChainData> cList = GearHelpManager.Instance.GearDataBase.GetGearChainDataByIndex(relaChain[i]);
                        // The current wheel go, already held in rotDic, is the reference wheel for
                        // the chain's direction pattern.
                        List<int> chainWheelDir = GetChainSpeedDirList(cList, go, rotDic[go]);

                        for (int j = 0; j < cList.Count; j++)
                        {
                            // A chain is rejected as soon as one member turns against the
                            // direction pattern built from the current wheel.
                            if (rotDic[cList[j]._gear]._floatVal * chainWheelDir[j] < 0)
                            {
                                unableChainRot.Add(relaChain[i]);
                                break;
                            }
                        }
                    }

                    // ↓条件为补充的链条判断法则
                    if (unableChainRot.Count == 0)
                    {
                        // 一般链条的判断法则(例如齿轮之间的链条传动机制)
                        List<int> relaGearWheels = GearHelpManager.Instance.GearDataBase.GetAllGearWheel();
                        // 遍历全局齿轮
                        for (int i = 0; i < relaGearWheels.Count; i++)
                        {
                            // This rule is run once per wheel in the table while no chain has
                            // failed; it scans every gear wheel in the database.
                            GearData.GearWheelData gearData = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(relaGearWheels[i]);
                            // ↓因为是最基本的法则，所以可以只判断第一个连接齿轮的情况，不用全部遍历
                            for (int j = 0; j < gearData._nearGearList.Count; j++)
                            {
                                GearData.GearWheelData relaGearData = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(gearData._nearGearList[j]);
                                if (rotDic.ContainsKey(relaGearData._relaWheelGo))
                                {
                                    // Two meshing gears that turn with the same sign break this
                                    // rule; the index added here is a gear object index, and from
                                    // here on only whether the list is empty decides the outcome.
                                    if (rotDic[gearData._relaWheelGo]._floatVal * rotDic[relaGearData._relaWheelGo]._floatVal > 0)
                                    {
                                        unableChainRot.Add(GearHelpManager.Instance.GearDataBase.GetGearObjIndexByGameObject(relaGearData._relaWheelGo));
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // ↓条件为补充的链条判断法则
                    if (unableChainRot.Count == 0)
                    {
                        // 链条关联齿轮的速率冲突问题解决
                        for (int i = 0; i < relaChain.Count; i++)
                        {
                            int relaInex = relaChain[i];
                            // Rim speed proxy as the absolute value of 0.52 times speed times
                            // tooth count divided by 180; for example speed 15 and 24 teeth give
                            // 1.04.
                            float circleRadius = Mathf.Abs((_halfGearWidth * 2) * rotDic[go]._floatVal * ((int)go.GetComponent<CylinderMeshGenerator>()._type) / 180);
                            List<GearData.ChainData> cd = GearHelpManager.Instance.GearDataBase.GetGearChainDataByIndex(relaInex);
                            // The sign comes from the first chain member's speed, so every wheel
                            // on one chain stores the same direction.
                            float radDir = rotDic[cd[0]._gear]._floatVal > 0 ? 1 : -1;
                            // The first wheel reached on a chain sets its speed; each later wheel
                            // on that chain must match it within 0.003 or the chain is rejected.
                            if (!chainRotDic.ContainsKey(relaInex))
                            {
                                chainRotDic.Add(relaInex, circleRadius * radDir);
                            }
                            if (Mathf.Abs(Mathf.Abs(chainRotDic[relaInex]) - Mathf.Abs(circleRadius)) > 0.003f
                                && !unableChainRot.Contains(relaInex))
                            {
                                unableChainRot.Add(relaInex);
                            }
                        }
                    }
                }
            }



            // The mode passed to ChainManager matches the table: 0 for manual, 1 for auto, 2 for
            // escape.
            if (unableChainRot.Count == 0)
            {
                if (chainRotDic == _chainManualRotDic)
                {
                    ChainManager.Instance.BeginRotateChain(chainRotDic, 0);
                }
                else if (chainRotDic == _chainAutoRotDic)
                {
                    ChainManager.Instance.BeginRotateChain(chainRotDic, 1);
                }
                else if (chainRotDic == _chainEscapeRotDic)
                {
                    ChainManager.Instance.BeginRotateChain(chainRotDic, 2);
                }
            }
            else
            {
                // Any broken rule stops all chain animation and shows one floating tip; the caller
                // decides whether to empty the rotation table.
                ChainManager.Instance.EndRotateChain();
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(10048));
            }
        }

        return unableChainRot.Count == 0;
    }

    // 获取新齿轮的角速度属性
    private static GearMiscUtils.Fraction GetNewAngleSpeed(GameObject fromObj, GameObject toObj, GearMiscUtils.Fraction fromSpeed, GameObject powerObj)
    {
        // Scales the incoming speed by driver teeth over driven teeth without reducing the
        // fraction, so numerator and denominator grow with each stage; the sign is left for the
        // caller to set.
        int fromNum = (int)GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(fromObj)._gearType;
        int toNum = (int)GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(toObj)._gearType;
        return new GearMiscUtils.Fraction(fromSpeed._numerator * fromNum, fromSpeed._denominator * toNum, powerObj);
    }
    // 移除不再关联的齿轮(部分因素)
    public static void RemoveRelaRotObjByPower(GameObject power, int type)
    {
        // 手摇电机
        if (type == 1)
        {
            // Keys are collected first and removed afterwards because removing from a dictionary
            // while enumerating it throws an InvalidOperationException.
            List<GameObject> list = new List<GameObject>();
            foreach (KeyValuePair<GameObject, GearMiscUtils.Fraction> pair in _manualRotDic)
            {
                if (pair.Value._powerObj == power)
                {
                    list.Add(pair.Key);
                }
            }
            // Type 1 prunes the manual table and type 2 the auto table; any other type, and the
            // escape table, are left unchanged.
            for (int i = 0; i < list.Count; i++)
            {
                _manualRotDic.Remove(list[i]);
            }
        }
        // 发条电机
        else if (type == 2)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (KeyValuePair<GameObject, GearMiscUtils.Fraction> pair in _autoRotDic)
            {
                if (pair.Value._powerObj == power)
                {
                    list.Add(pair.Key);
                }
            }
            for (int i = 0; i < list.Count; i++)
            {
                _autoRotDic.Remove(list[i]);
            }
        }
    }

    //隐藏所有层

    public static void HideAllGearObj()
    {
        // Calls SetMatByLayer for each index from 0 through 6 in turn.
        for (int i = 0; i < 7; i++)
        {
            GearMatUse.SetMatByLayer(i);
        }
    }

    /// <summary>
    /// Hands the restore to GearMatUse, which resets the current normal materials.
    /// </summary>
    public static void ShowAllGearObj()
    {
        GearMatUse.ResetCurrentNormalMat();
    }
    
    public static Transform GetAttachGearWheel(Vector3 pos, Vector3 halfExtend, Vector3 dir, Quaternion rot, float maxDistance = 0, string layer = "9")
    {
        // Casts on the named layer, "9" by default; the hits come back in no guaranteed order, so
        // the first gear wheel in the array wins, not the nearest.
        RaycastHit[] results = Physics.BoxCastAll(pos, halfExtend, dir, rot, maxDistance, 1 << LayerMask.NameToLayer(layer));
        Transform parent = null;
        if (results.Length > 0)
        {
            for (int i = 0; i < results.Length; i++)
            {
                // Each collider must sit two levels below its gear root for this lookup to reach
                // the object that carries the mesh generator.
                Transform box = results[i].collider.transform.parent.parent;
                CylinderMeshGenerator ms = box.GetComponent<CylinderMeshGenerator>();
                // 在限定的范围内，寻找对应符合齿轮的物体
                if (ms != null && ms._objType == GearObjType.GearWheel)
                {
                    parent = box;
                    break;
                }
            }
        }
        return parent;
    }

    // 判断能否黏附齿轮（毛玻璃）
    public class AdjustGearResult
    {
        /// <summary>
        /// Starts true in MatchGearWheel and is cleared by the first check that fails.
        /// </summary>
        public bool _isAdjust = false;
        /// <summary>
        /// Lists the gears involved in a failed or adjusted placement; AdjustGearToNearList sets it
        /// to its final contact list.
        /// </summary>
        public List<GameObject> _relaList = new List<GameObject>();
        /// <summary>
        /// Holds the localized text of the most recent failed check; it stays empty on success.
        /// </summary>
        public string _reason = string.Empty;
    }

    // 针对对象，正常情况下依附于轴心齿轮
    public static AdjustGearResult MatchGearWheel(GameObject shadow, GameObject obj, GameObject relaColumn, ref GameObject nearMatch, bool nearChgAbled, Vector3 fromToDir, int layerIndex = 0)
    {
        // nearMatch is read as well as written: when nearChgAbled is false, the caller's previous
        // target is reused. A column binding first moves the shadow onto the column, a nearby gear
        // is then snapped to, tangent contacts are resolved, and collision casts run last. Each
        // stage runs only while the result is still true.
        AdjustGearResult result = new AdjustGearResult();

        if(!GearOperateStateController.IsCurrentState(GearOperateStateController.GearOperateState.OperateGear))
        {
            result._isAdjust = false;
            result._reason = LocalizationConfig.Instance.GetStringById(10070);
            return result;
        }

        // A layer index of 0 means the current camera layer, so layer 0 itself cannot be
        // requested.
        if (layerIndex.Equals(0))
            layerIndex = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();
        // （阴影 ，摆放的齿轮）

        result._isAdjust = true;

        bool hasBind = relaColumn != null;
        Vector3 worldBindPos = Vector3.zero;
        if (hasBind)
        {
            // The column's local position, with z set to zero, becomes the shadow's local
            // position, keeping the shadow in its own plane; worldBindPos is then taken from the
            // shadow's world position.
            worldBindPos = relaColumn.transform.localPosition;
            Vector3 relativeDir = worldBindPos;
            relativeDir.z = 0;
            shadow.transform.localPosition = relativeDir;
            shadow.transform.localRotation = Quaternion.identity;
            worldBindPos = shadow.transform.position;
            // A column that already carries a gear on this layer rejects the placement.
            if (IsAxisHasGearCurrentLayer(relaColumn,layerIndex))
            {
                result._isAdjust = false;
                result._reason = LocalizationConfig.Instance.GetStringById(10041);
            }
        }

        // 首先搜寻处于距离范围内的最近能吸附的齿轮、建立位于转轴上的齿轮
        if (result._isAdjust && nearChgAbled)
        {
            // With a column binding the search uses the external radius on layer "9", and without
            // one the extended radius on layer "10".
            nearMatch = GetGearExtendedOthers(shadow, obj, fromToDir, hasBind, layerIndex);  // 增加了切线方向上的能被吸附齿轮的判断
        }

        // 是否能正常吸附严格判断齿轮
        if (result._isAdjust && nearMatch == null)
        {
            result._isAdjust = true;
        }
        else if (result._isAdjust)
        {
            // Any non-wheel object within the shadow's external radius rejects a snap before
            // meshing is attempted.
            List<GameObject> rangeMatchList = GetGearContactOthers(shadow, obj, shadow, fromToDir, layerIndex);
            if (rangeMatchList.Count > 0)
            {
                for (int i = 0; i < rangeMatchList.Count; i++)
                {
                    if (rangeMatchList[i].GetComponent<CylinderMeshGenerator>()._objType != GearObjType.GearWheel)
                    {
                        result._isAdjust = false;
                        result._reason = LocalizationConfig.Instance.GetStringById(10071);
                    }
                }
            }

            if (result._isAdjust)
            {
                // 依附齿轮与阴影的齿轮啮合
                ClockwiseAngleToCoincideStruct structData = ClockwiseAngleToCoincide(nearMatch, shadow);
                // Moves the shadow to the tangent position around the target and turns it so its
                // teeth fall between the target's teeth.
                shadow.transform.position = structData._adjustPos;
                // 第一次齿轮阴影不会与摆放的齿轮有旋转
                shadow.transform.rotation = Quaternion.AngleAxis(-structData._adjustClockwiseAngle, fromToDir) * nearMatch.transform.rotation;
                // 注意层级关系
                rangeMatchList = GetGearContactOthers(shadow, obj, nearMatch, fromToDir, layerIndex);
                if (rangeMatchList.Count > 0)
                {
                    for (int i = 0; i < rangeMatchList.Count; i++)
                    {
                        if (rangeMatchList[i].GetComponent<CylinderMeshGenerator>()._objType != GearObjType.GearWheel)
                        {
                            result._isAdjust = false;
                            result._reason = LocalizationConfig.Instance.GetStringById(10071);
                        }
                    }

                    if (result._isAdjust)
                    {
                        // 调整齿轮能匹配上
                        AdjustGearResult ars = AdjustGearToNearList(nearMatch, rangeMatchList, shadow, obj, fromToDir, layerIndex);
                        // Only the result flag, the reason and the related list are copied from
                        // the multi-gear adjustment.
                        result._isAdjust = ars._isAdjust;
                        if (!result._isAdjust)
                        {
                            result._reason = ars._reason;
                        }
                        result._relaList.AddRange(ars._relaList);
                    }
                }
            }
        }

        // 检测最终的齿轮是否与其他的轴心冲突
        if (result._isAdjust)
        {
            if (hasBind)
            {
                float offset = (worldBindPos - shadow.transform.position).magnitude;
                // For example a snap that moved the shadow 0.01 units off the column fails,
                // because the limit is 0.003 units.
                result._isAdjust = offset < 3 / 1000.0f; // 小于3mm即可
                if (!result._isAdjust)
                {
                    result._reason = LocalizationConfig.Instance.GetStringById(10042);
                }
            }
            else
            {
                // Without a column, the new axis must not pass through another gear or a chain,
                // and the shadow must not cover another axis or a chain in its own group.
                result._isAdjust = !IsNewAxisThroughOtherGear(shadow, obj, fromToDir);
                if (!result._isAdjust)
                {
                    result._reason = LocalizationConfig.Instance.GetStringById(10043);
                }

                if (result._isAdjust)
                {
                    result._isAdjust = !IsNewAxisThroughChain(shadow, fromToDir);
                    if (!result._isAdjust)
                    {
                        result._reason = LocalizationConfig.Instance.GetStringById(10081);
                    }
                }
            }

            if (result._isAdjust)
            {
                result._isAdjust = !IsGearThroughOtherAxis(shadow, relaColumn, fromToDir);
                if (!result._isAdjust)
                {
                    result._reason = LocalizationConfig.Instance.GetStringById(10044);
                }
            }

            if (result._isAdjust)
            {
                result._isAdjust = !IsGearThroughChain(shadow, shadow, fromToDir);
                if (!result._isAdjust)
                {
                    result._reason = LocalizationConfig.Instance.GetStringById(10072);
                }
            }
        }

        if (hasBind)
        {
            // A bound shadow is put back on the column in every outcome, including after a
            // successful snap.
            shadow.transform.position = worldBindPos;
        }

        if (nearMatch != null)
        {
            // 阴影锥齿轮的齿数
            int num1 = (int)shadow.GetComponent<CylinderMeshGenerator>()._type;
            // 吸附锥齿轮的齿数
            int num2 = (int)nearMatch.GetComponent<CylinderMeshGenerator>()._type;
            // The tooth counts are reduced by their common divisor: 12 and 24 give "1:2" and
            // "2:1", and a target turning at 15 gives a shown speed of 30.
            int commonDivisor = GearMiscUtils.GetCommonDivisor(num1, num2);
            num1 /= commonDivisor;
            num2 /= commonDivisor;
            string ratio = num1 + ":" + num2;
            string reratio = num2 + ":" + num1;
            // Only the auto table is consulted, so a target turning only in the manual table is
            // shown with speed 0.
            float nearSpeed = AutoRotateDic.ContainsKey(nearMatch) ? AutoRotateDic[nearMatch]._floatVal : 0;
            float resSpeed = nearSpeed * num2 / num1; 
            GearHelpManager.Instance.GearInfoBase.ShowRatioText(ratio, reratio, resSpeed);
            
        }
        else
        {
            GearHelpManager.Instance.GearInfoBase.ShowRatioText(string.Empty, string.Empty, 0f);
        }

        if (result._isAdjust && hasBind)
        {
            // 释控轴不能被钉在未激活的轮轴上
            GameObject onObj = null;
            GameObject rCatch = GearHelpManager.Instance.GearDataBase.GetEscapeReleaseCatch();
            if (rCatch != null)
            {
                // Finds the axle object carrying the release catch; binding the shadow to that
                // same column is rejected.
                onObj = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByGameObject(rCatch)._relaAxis)._relaAxisGo;
            }
            if(onObj != null && onObj == relaColumn)
            {
                result._isAdjust = false;
                result._reason = LocalizationConfig.Instance.GetStringById(10073);
            } 
        }
        // 最终判断阴影的显示
        shadow.SetActive(nearMatch != null || !hasBind);
        return result;
    }

    // 直接获取需要添加的齿轮
    public static GameObject GetAxisGearAttachTo(GameObject obj, Vector3 fromToDir, Vector2 screenPos)
    {
        GameObject closeToGear = null;
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(screenPos);
        // Casts 1000 units from the camera through the screen point on layer "11" and returns the
        // hit's grandparent, or null when nothing is hit.
        if (Physics.Raycast(ray, out hit, 1000, 1 << LayerMask.NameToLayer("11")))
        {
            closeToGear = hit.transform.parent.parent.gameObject;
        }
        return closeToGear;
    }

    // 是否轮轴搜用齿轮
    public static bool IsAxisHasGearCurrentLayer(GameObject axis, int layerIndex = 0)
    {
        if (layerIndex.Equals(0))
            layerIndex = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();

        bool isNeared = false;
        // Scans the wheels mounted on this axle and stops at the first one on the requested layer;
        // entries with no wheel data are skipped.
        List<int> nearsIndex = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(axis)._relaWheelList;
        for (int i = 0; i < nearsIndex.Count; i++)
        {
            GearData.GearWheelData tmp = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(nearsIndex[i]);
            if (tmp != null)
            {
                if (tmp._layer == layerIndex )
                {
                 isNeared = true;
                 break;
                }
            }
        }
        return isNeared;
    }

    //判断问题齿轮是否对附着齿轮形成干涉
    public static bool IsNewAxisThroughOtherGear(GameObject obj, GameObject own, Vector3 fromToDir, GameObject special = null)
    {
        // The capsule spans 50 units each way along fromToDir from the object and is swept a
        // further 100 units, so hits are found along the whole axis line.
        Vector3 startPos = obj.transform.position;
        Vector3 endPos = obj.transform.position;
        startPos -= fromToDir * 50;
        endPos += fromToDir * 50;
        bool isNew = false;

        RaycastHit[] others = Physics.CapsuleCastAll(startPos, endPos, _axisRadius * _RadiusScale, fromToDir, 100, 1 << LayerMask.NameToLayer("9"));
        if (others.Length > 0)
        {
            for (int i = 0; i < others.Length; i++)
            {
                GameObject newObj = others[i].transform.parent.parent.gameObject;
                // The object itself, its owner and the optional special object are ignored; any
                // other hit root means the axis passes through a gear.
                if(newObj != obj && newObj != own && newObj != special)
                {
                    isNew = true;
                    break;
                }
            }
        }

        return isNew;
    }

    // 问题齿轮对穿过其余齿轮形成的干涉
    public static bool IsNewAxisThroughChain(GameObject obj, Vector3 fromToDir)
    {
        Vector3 startPos = obj.transform.position;
        Vector3 endPos = obj.transform.position;
        startPos -= fromToDir * 50;
        endPos += fromToDir * 50;
        bool isNew = false;

        RaycastHit[] others = Physics.CapsuleCastAll(startPos, endPos, _axisRadius * _RadiusScale, fromToDir, 100, 1 << LayerMask.NameToLayer("8"));
        // Every hit on layer "8" counts, with no objects excluded.
        isNew = others.Length > 0;

        return isNew;
    }

    // 附着齿轮对穿过其余轮轴形成的干涉
    public static bool IsGearThroughOtherAxis(GameObject obj, GameObject especial, Vector3 fromToDir)
    {
        Vector3 startPos = obj.transform.position;
        Vector3 endPos = obj.transform.position;
        startPos -= fromToDir * 50;
        endPos += fromToDir * 50;
        bool isNew = false;

        // Uses the gear's own external radius, so this tests whether the gear's disc covers
        // another axis.
        RaycastHit[] others = Physics.CapsuleCastAll(startPos, endPos, GetExternalRadiusByGear(obj) * _RadiusScale, fromToDir, 100, 1 << LayerMask.NameToLayer("11"));
        if (others.Length > 0)
        {
            for (int i = 0; i < others.Length; i++)
            {
                GameObject newObj = others[i].transform.parent.parent.gameObject;
                // Only the bound column is excluded; any other axis hit fails the check.
                if(newObj != especial)
                {
                    isNew = true;
                    break;
                }
            }
        }

        return isNew;
    }

    // 附着齿轮对穿过齿轮链条的干涉(之后考虑链条传动)
    public static bool IsGearThroughChain(GameObject obj, GameObject especial, Vector3 fromToDir, bool isMotor = false)
    {
        Vector3 startPos = obj.transform.position;
        Vector3 endPos = obj.transform.position;
        startPos -= fromToDir * 50;
        endPos += fromToDir * 50;
        bool isNew = false;

        RaycastHit[] others = Physics.CapsuleCastAll(startPos, endPos, GetExternalRadiusByGear(obj) * _RadiusScale, fromToDir, 100, 1 << LayerMask.NameToLayer("8"));
        if (others.Length > 0)
        {
            for (int i = 0; i < others.Length; i++)
            {
                GameObject newObj = others[i].transform.parent.parent.gameObject;
                if (newObj != especial)
                {
                    // A hit counts when its root shares a parent with the tested object; with
                    // isMotor set, a hit whose root's parent is not sibling index 2 also counts.
                    if ((isMotor && newObj.transform.parent.GetSiblingIndex() != 2) || newObj.transform.parent == obj.transform.parent)
                    {
                        isNew = true;
                        break;
                    }
                }
            }
        }

        return isNew;
    }

    // 根据齿轮-齿轮,齿轮-普通轮轴的不同获取不同的半径扩展范围
    public static GameObject GetGearExtendedOthers(GameObject obj, GameObject own, Vector3 fromToDir, bool isExternal, int ownLayer)
    {
        Vector3 startPos = obj.transform.position;
        Vector3 endPos = obj.transform.position;
        startPos -= fromToDir * 50;
        endPos += fromToDir * 50;
        GameObject closeToObj = null;
        float minDis = 10000;
        // A column binding searches with the plain external radius on layer "9", while a free
        // placement uses the wider extended radius on layer "10".
        float extendRadius = isExternal ? GetExternalRadiusByGear(obj) : GetExtendedRadiusByGear(obj);
        string layer = isExternal ? "9" : "10";
        RaycastHit[] others = Physics.CapsuleCastAll(startPos, endPos, extendRadius * _RadiusScale, fromToDir, 100, 1 << LayerMask.NameToLayer(layer));
        if (others.Length > 0)
        {
            for (int i = 0; i < others.Length; i++)
            {
                GameObject newObj = others[i].transform.parent.parent.gameObject;
                if (newObj != obj && newObj != own)
                {
                    // 排除层级关联(单独层传动没有问题，之后考虑链条传动)
                    if ((newObj.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.EscapeWheel ||
                        newObj.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.EscapeReleaseCatch) &&
                        GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByGameObject(newObj)._layer == ownLayer 
                        ||
                        (newObj.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearMotor &&
                        Mathf.Abs(GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByGameObject(newObj)._layer - ownLayer) < 3)
                        ||
                        (newObj.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearWheel && 
                        Mathf.Abs(GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(newObj)._layer - ownLayer) < 2)
                        )
                    {
                        // Reaching here takes one of three cases, because && binds tighter than
                        // ||: an escape wheel or release catch on the same layer, a motor within
                        // two layers, or a gear wheel within one layer.
                        if (newObj.GetComponent<CylinderMeshGenerator>()._objType != GearObjType.GearWheel)
                        {
                            // A non-wheel candidate is kept only when nothing is chosen yet; any
                            // later gear wheel still replaces it, because minDis starts at 10000.
                            if (closeToObj == null)
                            {
                                closeToObj = newObj;
                            }
                        }
                        else
                        {
                              // Distance is measured from the placed gear, not the shadow, minus
                              // the candidate's external radius; a gear 3 units away with external
                              // radius 1.2 scores 1.8.
                              float curDis = (own.transform.position - newObj.transform.position).magnitude - GetExternalRadiusByGear(newObj);
                            // 值与最近的齿轮的外部半径进行比较
                            if (curDis < minDis)
                            {
                                closeToObj = newObj;
                                minDis = curDis;
                            }
                        }
                    }
                }
            }
        }

        return closeToObj;
    }

    // 获取有链接关系的齿轮
    public static List<GameObject> GetGearContactOthers(GameObject obj, GameObject own, GameObject especial, Vector3 fromToDir, int ownLayer)
    {
        Vector3 startPos = obj.transform.position;
        Vector3 endPos = obj.transform.position;
        startPos -= fromToDir * 50;
        endPos += fromToDir * 50;
        List<GameObject> contactObj = new List<GameObject>();

        // Applies the same type and layer filter as the snap search but returns every match, and
        // also excludes the especial object.
        RaycastHit[] others = Physics.CapsuleCastAll(startPos, endPos, GetExternalRadiusByGear(obj) * _RadiusScale, fromToDir, 100, 1 << LayerMask.NameToLayer("9"));
        if (others.Length > 0)
        {
            for (int i = 0; i < others.Length; i++)
            {
                GameObject newObj = others[i].transform.parent.parent.gameObject;
                if (newObj != obj && newObj != especial && newObj != own)
                {
                    // 排除层级关联(单独层传动没有问题，之后考虑链条传动)
                    if ((newObj.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.EscapeWheel ||
                        newObj.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.EscapeReleaseCatch) &&
                        GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByGameObject(newObj)._layer == ownLayer 
                        ||
                        (newObj.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearMotor &&
                        Mathf.Abs(GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByGameObject(newObj)._layer - ownLayer) < 3)
                        ||
                         (newObj.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearWheel
                         && Mathf.Abs(GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(newObj)._layer - ownLayer) < 2)
                        )
                    {
                        contactObj.Add(newObj);
                    }
                }
            }
        }

        return contactObj;
    }

    // 调整齿轮对齐模拟
    private static AdjustGearResult AdjustGearToNearList(GameObject especial, List<GameObject> nearList, GameObject shadow, GameObject own, Vector3 fromToDir, int layerIndex = 0)
    {
        // Moves the shadow to the point tangent to both the anchor and the first contact, checks
        // that every contact lies at the meshing distance, then simulates turning each connected
        // train so the shadow's teeth fit. Rotations are applied only when every check passes.
        if (layerIndex.Equals(0))
            layerIndex = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();

        float ownRadius = GetInternalRadiusByGear(shadow.gameObject);
        AdjustGearResult madeResult = new AdjustGearResult();
        bool isMade = true;

        // Reads the first entry, so the list must not be empty; MatchGearWheel calls this only
        // when contacts were found.
        List<GameObject> nearLists = new List<GameObject>(nearList);
        Vector3 stdCirclePos = Vector3.zero;
        // 处理待添加齿轮的圆心位置
        if (isMade)
        {
            float curR1 = GetInternalRadiusByGear(especial.gameObject);
            float curR2 = GetInternalRadiusByGear(nearLists[0]);
            stdCirclePos = TangentCircleInfo(especial, nearLists[0], curR1, curR2, ownRadius, shadow, fromToDir); // 处理第一个齿轮圆心的问题
            // A NaN x coordinate means the two circles cannot both be tangent, so the placement
            // fails with every contact listed.
            if (!float.IsNaN(stdCirclePos.x))
            {
                shadow.transform.position = stdCirclePos;
                shadow.transform.localRotation = Quaternion.identity;
                // Contacts are searched again at the new position, since moving the shadow can
                // touch gears that were not found before.
                nearLists = GetGearContactOthers(shadow.gameObject, own, especial.gameObject, fromToDir, layerIndex);
                for (int i = 0; i < nearLists.Count; i++)
                {
                    if (nearLists[i].GetComponent<CylinderMeshGenerator>()._objType != GearObjType.GearWheel)
                    {
                        isMade = false;
                        madeResult._reason = LocalizationConfig.Instance.GetStringById(10071);
                    }
                    curR2 = GetInternalRadiusByGear(nearLists[i]);
                    // Expected centre distance is own internal radius plus the other's plus 0.75,
                    // times the scale; for two 12-tooth gears that is 1.742 + 1.742 + 0.75 =
                    // 4.234.
                    float offset = Mathf.Abs((shadow.transform.position - nearLists[i].transform.position).magnitude - (ownRadius + curR2 + _radiusMinus * 3) * _RadiusScale);
                    if (offset > 2 / 1000.0f) // 距离误差<=2mm
                    {
                        isMade = false;
                        madeResult._relaList.Add(nearLists[i]);
                        madeResult._reason = LocalizationConfig.Instance.GetStringById(10045);
                    }
                }
            }
            else
            {
                isMade = false;
                madeResult._relaList = nearLists;
                madeResult._reason = LocalizationConfig.Instance.GetStringById(10045);
            }
        }

        Dictionary<GameObject, GearMiscUtils.Fraction> relaDic = new Dictionary<GameObject, GearMiscUtils.Fraction>();
        if (isMade)
        {
            // 判断、调整主要齿轮与待添加齿轮
            ClockwiseAngleToCoincideStruct structData = ClockwiseAngleToCoincide(shadow.gameObject, especial);
            Quaternion adjustRot = Quaternion.AngleAxis(-structData._adjustClockwiseAngle, fromToDir) * shadow.transform.rotation;
            // The Euler difference projected onto the axis gives the angle the anchor must turn so
            // the shadow meshes with it.
            Vector3 offsetEular = adjustRot.eulerAngles - especial.transform.rotation.eulerAngles;
            float deltaOffset = Vector3.Dot(offsetEular, fromToDir);
            // The angle is walked through the anchor's train as if it were a speed, without
            // chains, so every gear in that train gets its matching, ratio-scaled turn; if a
            // conflict occurs relaDic is emptied.
            PreAntiClockRotDic(especial.gameObject, GearMiscUtils.ConvertFloatToFraction(deltaOffset), relaDic, null, false);

            foreach (GameObject obj in nearLists)
            {
                if (!relaDic.ContainsKey(obj))
                {
                    // A contact that is not in the anchor's train starts its own train with the
                    // angle it needs to mesh with the shadow.
                    structData = ClockwiseAngleToCoincide(shadow.gameObject, obj);
                    adjustRot = Quaternion.AngleAxis(-structData._adjustClockwiseAngle, fromToDir) * shadow.transform.rotation;
                    offsetEular = adjustRot.eulerAngles - obj.transform.rotation.eulerAngles;
                    deltaOffset = Vector3.Dot(offsetEular, fromToDir);
                    PreAntiClockRotDic(obj, GearMiscUtils.ConvertFloatToFraction(deltaOffset), relaDic, null, false);
                }

                // 辅助齿轮与添加齿轮判断是否啮合，不啮合则另作判断
                if (isMade && relaDic.ContainsKey(obj))
                {
                    ClockwiseAngleToCoincideStruct structData1 = ClockwiseAngleToCoincide(shadow.gameObject, obj);
                    // Both the rotation and the pitch come from structData1, the result for obj.
                    Quaternion addAdjustRot = Quaternion.AngleAxis(-structData1._adjustClockwiseAngle, fromToDir) * shadow.transform.rotation;
                    Vector3 addOffsetEular = addAdjustRot.eulerAngles - obj.transform.rotation.eulerAngles;
                    float addDeltaOffset = Vector3.Dot(addOffsetEular, fromToDir);
                    // Meshing passes when the residual angle is within 0.003 degrees of a multiple
                    // of the tooth pitch; the second test catches a remainder near plus or minus
                    // one pitch, since C# % keeps the sign of the dividend.
                    if (Mathf.Abs((relaDic[obj]._floatVal - addDeltaOffset) % structData1._adjustEveryAngle) < 3 / 1000.0f ||
                        Mathf.Abs(Mathf.Abs((relaDic[obj]._floatVal - addDeltaOffset) % structData1._adjustEveryAngle) - structData1._adjustEveryAngle) < 3 / 1000.0f)
                    {
                        // A contact whose required turn, from the simulation, matches the turn it
                        // needs, up to whole tooth pitches, is accepted.
                        continue;
                    }
                    else
                    {
                        // Otherwise the contact is recorded and the placement fails, though later
                        // contacts are still checked.
                        isMade = false;
                        madeResult._relaList.Add(obj);
                        madeResult._reason = LocalizationConfig.Instance.GetStringById(10046);
                    }
                }
            }
        }


        if (isMade)
        {
            // 由于不采用原始调整模式(每次齿轮调整的总旋转角度不会超过结构要求的角度)
            // 还需要依赖原始齿轮的状态(在预设的几种状态中，如果有的状态不合理就干脆不予显示)
            foreach (KeyValuePair<GameObject, GearMiscUtils.Fraction> pair in relaDic)
            {
                // Obstacles are skipped so their rotation stays as it is; every other simulated
                // object is turned by its angle about the axis.
                PlayGearData.PlayObstacleData obData = PlayGearData.Instance.GetPlayObstacleDataByGameObject(pair.Key);
                if (obData != null)
                {
                    // 不改变障碍物的旋转属性
                    continue;
                }
                pair.Key.transform.rotation = Quaternion.AngleAxis(pair.Value._floatVal, fromToDir) * pair.Key.transform.rotation;
            }
        }

        madeResult._isAdjust = isMade;
        // The returned list is always the final contact list, replacing any entries collected
        // during the checks above.
        madeResult._relaList = nearLists;
        return madeResult;
    }

    /// <summary>
    /// Measures where adjustGo sits around stdGo and returns the rotation adjustGo needs so a tooth
    /// fits into a gap of stdGo, together with the position at meshing distance.
    /// </summary>
    private static ClockwiseAngleToCoincideStruct ClockwiseAngleToCoincide(GameObject stdGo, GameObject adjustGo)
    {
        float stdRadius = GetInternalRadiusByGear(stdGo);
        float adjustRadius = GetInternalRadiusByGear(adjustGo);
        Vector3 localPosToStd = stdGo.transform.InverseTransformPoint(adjustGo.transform.position);
        // 需要转换到顺时针修正的旋转角度
        bool needCw = localPosToStd.x < 0;
        // Angle from local up to the other centre, between 0 and 180; a centre with negative local
        // x is mirrored to 360 minus that, for example 90 becomes 270.
        float resultR2R1 = Mathf.Acos(Vector3.Dot(Vector3.up, localPosToStd.normalized)) * Mathf.Rad2Deg;
        if (needCw)
        {
            resultR2R1 = 360 - resultR2R1;
        }
        // Centre distance at which the two gears mesh: both internal radii plus three times
        // _radiusMinus.
        float circleDis = stdRadius + adjustRadius + _radiusMinus * 3; // 齿轮最外部半径
        ClockwiseAngleToCoincideStruct structData = new ClockwiseAngleToCoincideStruct();

        structData._adjustPos = stdGo.transform.TransformPoint(localPosToStd.normalized * circleDis);
        // Half a tooth pitch of the standard gear; 12 teeth give 360 / 24 = 15 degrees.
        structData._stdEveryAngle = 360f / ((int)stdGo.GetComponent<CylinderMeshGenerator>()._type * 2);
        // The whole number of half-pitches in the angle; an even count marks the convex case named
        // in the comment, an odd one shifts the result back by one adjust step.
        int resi = (int)(resultR2R1 / structData._stdEveryAngle); // 这个只能作为依据判据
        structData._isStdConverx = resi % 2 == 0; // 这个角度本身是以凸为依据的
        structData._stdEveryCount = resi;
        // What remains of the angle after the whole half-pitches; for example 100 degrees with a
        // 15-degree step leaves 10.
        structData._stdMinusAngle = resultR2R1 - structData._stdEveryCount * structData._stdEveryAngle;
        // One pitch of the adjusted gear, 360/(2*teeth), e.g. 7.5 degrees for 24 teeth.
        structData._adjustEveryAngle = 360f / ((int)adjustGo.GetComponent<CylinderMeshGenerator>()._type * 2);
        // Scales that remainder by the ratio of the two real radii; a 12-tooth standard gear of
        // about 1.992 and a 24-tooth gear of about 4.259 turn 10 degrees into about 4.68, giving
        // 104.68 in the even case.
        float modifyAngle = structData._stdMinusAngle * ((stdRadius + _radiusMinus) / (adjustRadius + _radiusMinus));
        // 这个角度标识了当前齿轮旋转多少才能与定位齿轮完全啮合
        structData._adjustClockwiseAngle = resultR2R1 + (!structData._isStdConverx ? -structData._adjustEveryAngle + modifyAngle : modifyAngle);
        return structData;
    }

    //模拟转动的调整信息
    public struct ClockwiseAngleToCoincideStruct
    {
        /// <summary>
        /// True when the half-pitch count is even.
        /// </summary>
        public bool _isStdConverx;
        public float _stdEveryAngle;
        public float _adjustEveryAngle; // 未修正的情况
        public float _stdMinusAngle;
        public int _stdEveryCount;
        /// <summary>
        /// World position at the meshing distance from the standard gear, in the direction of the
        /// adjusted gear.
        /// </summary>
        public Vector3 _adjustPos;
        /// <summary>
        /// Final angle applied negatively about the axis by the callers.
        /// </summary>
        public float _adjustClockwiseAngle;
    }

    // 计算两齿圆半径距离
    public static Vector3 TangentCircleInfo(GameObject gm1, GameObject gm2, float radius1, float radius2, float radius, GameObject shadow, Vector3 fromToDir)
    {
        // Finds the centre for a new circle of the given radius that is tangent to both gears,
        // using the law of cosines in the plane normal to fromToDir, and returns NaN components
        // when no such point exists.
        Vector3 resultPos = Vector3.zero;
        // 按照水平向右为基本模型 转换到最右的顶点
        GameObject temp = null;
        float tempValue = 0;
        // The gear with the smaller x becomes the pivot, and the radii are swapped with it.
        if (gm1.transform.position.x > gm2.transform.position.x)
        {
            temp = gm1; tempValue = radius1;
            gm1 = gm2; radius1 = radius2;
            gm2 = temp; radius2 = tempValue;
        }
        // 齿轮圆心距离(公式推到必须)
        float circleDis = (gm2.transform.position - gm1.transform.position).magnitude;
        // Each distance is the new gear's internal radius plus the neighbour's plus 0.75, times
        // the scale.
        float gm1r = (radius1 + radius + _radiusMinus * 3) * _RadiusScale;
        float gm2r = (radius2 + radius + _radiusMinus * 3) * _RadiusScale;
        // Triangle sides are the centre distance and the two target distances; with all three
        // equal to 4 the cosine is 0.5 and the angle is 60 degrees. Mathf.Acos gives NaN when the
        // ratio leaves the range from -1 to 1.
        float cosA = Mathf.Acos((circleDis * circleDis + gm1r * gm1r - gm2r * gm2r) / (2 * circleDis * gm1r)) * Mathf.Rad2Deg;
        if (float.IsNaN(cosA))
        {
            resultPos = new Vector3(float.NaN, float.NaN, float.NaN);
        }
        else
        {
            Vector3 cross = Vector3.Cross(gm2.transform.position - gm1.transform.position, shadow.transform.position - gm1.transform.position);
            // The cross product's sign along the axis picks the side of the pivot-to-neighbour
            // line where the shadow already lies, so the result stays on that side.
            int transSign = (Vector3.Dot(cross, fromToDir) > 0) ? 1 : -1;
            resultPos = gm1.transform.position + Quaternion.AngleAxis(transSign * cosA, fromToDir) * (gm2.transform.position - gm1.transform.position).normalized * gm1r;
        }

        return resultPos;
    }

    // 根据齿数量获取旋转半径
    public static float GetRotRadiusByType(GearData.GearType type)
    {
        int typeN = (int)type;
        // Integer division happens before the 0.5 factor; the angle is converted to radians for
        // Mathf.Sin.
        float angle = 360 / (typeN * 2) * 0.5f;
        // Half the real radius; 12 teeth give 0.13 / sin 7.5°, about 0.996.
        float rotR = _halfGearWidth * 0.5f / Mathf.Sin(angle * Mathf.Deg2Rad);
        return rotR;
    }

    // 获取最外半径(包括轴心固定挡板)根据不同的Gear假设不同的外部半径
    public static float GetExternalRadiusByGear(GameObject gearObj)
    {
        // A missing object or mesh generator yields 0, and a column yields _axisRadius.
        if (gearObj == null || gearObj.GetComponent<CylinderMeshGenerator>() == null)
        {
            return 0;
        }

        if (gearObj.GetComponent<CylinderMeshGenerator>().IsColumn)
        {
            return _axisRadius;
        }
        else
        {
            return GetExternalRadiusByGear(gearObj.GetComponent<CylinderMeshGenerator>()._type);
        }
    }

    public static float GetExternalRadiusByGear(GearData.GearWheelData g)
    {
        return GetExternalRadiusByGear(g._relaWheelGo);
    }

    /// <summary>
    /// Real radius plus 0.25; 12 teeth give about 2.242.
    /// </summary>
    public static float GetExternalRadiusByGear(GearData.GearType type)
    {
        // 因为最外圆为齿顶面，差值刚好为minus
        return GetRealRadiusByGear(type) + _radiusMinus;
    }

    // 获取外扩半径(用于磁性吸引范围)根据不同的Gear假设不同的外部半径
    public static float GetExtendedRadiusByGear(GearData.GearType type)
    {
        // 吸附半径为固定的宽度,再加上对应的齿轮个数
        return GetExternalRadiusByGear(type) + 0.1f + 0.2f * ((int)type / 6);
    }


    // 根据不同的齿轮模型获取外扩半径
    public static float GetExtendedRadiusByGear(GameObject go)
    {
        // Delegates to the type-based external radius.
        return GetExternalRadiusByGear(go.GetComponent<CylinderMeshGenerator>()._type);
    }

    // 获取最小半径（齿底到圆心距离）不同齿假设
    public static float GetInternalRadiusByGear(GameObject gearObj)
    {
        // The object must have a mesh generator, because its type is read without a null check.
        return GetInternalRadiusByGear(gearObj.GetComponent<CylinderMeshGenerator>()._type);
    }

    public static float GetInternalRadiusByGear(GearData.GearType type)
    {
        // Real radius minus 0.25; 12 teeth give about 1.742, the value the tangent and meshing
        // distances use.
        return GetRealRadiusByGear(type) - _radiusMinus;
    }

    // 获取最真实半径(默认的齿轮中心到齿轮外部根部的距离)根据不同的Gear假设不同的外部半径
    public static float GetRealRadiusByGear(GameObject gearObj)
    {
        return GetRealRadiusByGear(gearObj.GetComponent<CylinderMeshGenerator>()._type);
    }

    /// <summary>
    /// Radius of the circle on which the given half chord spans half a tooth pitch.
    /// </summary>
    public static float GetRealRadiusByGear(GearData.GearType type)
    {
        int typeN = (int)type;
        // Integer division runs first: 12 teeth give 360 / 24 = 15, then 7.5 degrees; 24 teeth
        // give 360 / 48 = 7, then 3.5 degrees.
        float angle = 360 / (typeN * 2) * 0.5f;
        // 12 teeth give 0.26 / sin 7.5°, about 1.992; 24 teeth give 0.26 / sin 3.5°, about 4.259.
        float rotR = _halfGearWidth / Mathf.Sin(angle * Mathf.Deg2Rad);
        return rotR;
    }

    /// <summary>
    /// 缩放齿轮到原始大小的比值
    /// </summary>
    public static float _RadiusScale = 1;
}
