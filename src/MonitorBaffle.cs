/*
 * Watches one tutorial obstacle and fires once when it reaches a target: for an axis baffle its z
 * rotation, for a capstan the height of its baffle child. SetMonitorObj picks object and target,
 * Update checks each frame until the target is hit, then compensates the drive rotation for any
 * overshoot and resumes auto-rotation. Reset re-arms the same target.
 */
using UnityEngine;
using System.Globalization;
using Miroza.UI;

public class MonitorBaffle : MonoBehaviour
{
    enum MonitorType
    {
        LocalEulerAngle,
        LocalPosY
    }

    static MonitorBaffle _instance;

    /// <summary>
    /// Created on a new GameObject at first access; OnDestroy clears the reference so the next
    /// access builds a fresh one.
    /// </summary>
    public static MonitorBaffle Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject game = new GameObject("MonitorBaffle");
                _instance = game.AddComponent<MonitorBaffle>();
            }
            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    GameObject _obj;
    float _param;
    bool _hasDone;
    MonitorType _type;

    public void SetMonitorObj(string str)
    {
        // Expects "index|target", the target parsed in invariant culture; an unknown index keeps
        // the previous object, type and target, an empty string stops monitoring.
        _hasDone = false;
        if (!string.IsNullOrEmpty(str))
        {
            string[] pts = str.Split('|');
            int index = int.Parse(pts[0]);
            float angle = float.Parse(pts[1], CultureInfo.InvariantCulture);
            PlayGearData.PlayObstacleData pog = PlayGearData.Instance.GetPlayObstacleDataByIndex(index);
            if (pog != null)
            {
                if (pog._obType == PlayGearData.ObstacleType.GearAxisBaffle)
                {
                    _type = MonitorType.LocalEulerAngle;
                    _obj = pog._relaObj;
                }
                else if (pog._obType == PlayGearData.ObstacleType.GearCapstan)
                {
                    _type = MonitorType.LocalPosY;
                    _obj = pog._relaObj.transform.FindChild("Obj/Baffle").gameObject;
                }
                _param = angle;
            }
        }
        else
            _obj = null;
    }

    public void Reset()
    {
        _hasDone = false;
    }

    void Update()
    {
        if (_obj != null && !_hasDone)
        {
            if (_type == MonitorType.LocalEulerAngle)
            {
                float deg = Mathf.Abs(_obj.transform.localEulerAngles.z - _param); 
                // Within 2° counts as reached, also across the wrap: target 0 with z 359 gives
                // 359, and 360 − 359 = 1.
                if (deg < 2 || Mathf.Abs(360 - deg) < 2)
                {
                    _hasDone = true;
                    PlayTutorialManager.Instance.CompleteOneEvent(true);
                    // Signed overshoot is converted to drive degrees through this object's ratio
                    // and turned back: target 90, z 91.5, numerator 1, denominator 2 gives 1.5 × 2
                    // / 1 = 3, so the drive turns by -3.
                    float baffleChangedDeg = Mathf.DeltaAngle(_param, _obj.transform.localEulerAngles.z);
                    GearMiscUtils.Fraction fs = GearModuleManager.AutoRotateDic[_obj];
                    float parentDeg = baffleChangedDeg * fs._denominator / fs._numerator;
                    GearModuleManager.AutoAntiClockwiseDegreeRot(-parentDeg);
                    PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().PauseAutoRot(false);
                }
            }
            else if (_type == MonitorType.LocalPosY)
            {
                // Within 0.2 units counts as reached; the overshoot is divided by the capstan's
                // third extra value times Deg2Rad times its auto-rotation value, with zero speed
                // giving no correction.
                if (Mathf.Abs(_obj.transform.localPosition.y - _param) < 0.2F)
                {
                    _hasDone = true;
                    // The capstan sits two levels above the Obj/Baffle child chosen in
                    // SetMonitorObj.
                    GearCapstanUD capstan = _obj.transform.parent.parent.GetComponent<GearCapstanUD>();
                    float disChanged = _obj.transform.localPosition.y - _param;
                    float speed = capstan.GetExtra3() * Mathf.Deg2Rad * GearModuleManager.AutoRotateDic[capstan.gameObject]._floatVal;
                    float parentDeg = speed == 0 ? 0 : disChanged / speed;
                    GearModuleManager.AutoAntiClockwiseDegreeRot(parentDeg);
                    PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().PauseAutoRot(false);
                }
            }
        }
    }
}
