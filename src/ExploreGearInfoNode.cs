/*
 * Info panel for the gear view: it shows either an error tip or the ratio, speed and direction
 * lines passed in, plus floating labels that follow gears with each gear's type value or each
 * axis's speed. Four toggle buttons switch between labels for every gear and for the selected one,
 * and InfoStatusPlaying and InfoStatusPaused decide which toggle is visible. Labels are
 * instantiated from prefabs under a child named UIParent and registered with UIFollowGear, and
 * each show method first destroys existing labels through HideGearCount and HideShowSpeed. The
 * error tip and the info lines share one container object.
 */
using System.Collections.Generic;
using UnityEngine;
using Miroza.UI;
using UnityEngine.UI;
using Miroza.Plugins.MsgCenter;
using Miroza.Tutorial;

public class ExploreGearInfoNode : Node, IGearInfoBase
{
    public Text _errorTip;
    public Text _gearRatio;
    public Text _speedRatio;
    public Text _rotSpeed;
    public Text _rotDirection;

    public Text _gearCountEspecial;
    public Text _gearCountPrefab;

    public Text _gearSpeedPrefab;

    public GameObject _showAllSpeed;
    public GameObject _showCurrentSpeed;

    public GameObject _showAllCount;
    public GameObject _showCurrentCount;

    public override void Init(params object[] args)
    {
        base.Init(args);

        // Each pair of buttons swaps: showing all speeds reveals the show-selected button and the
        // reverse; buttons are found by name under their own parent.
        UIUtils.RegisterButton(_showAllSpeed.name, () =>{ 
            ResetShowSpeed();
            _showAllSpeed.SetActive(false);
            _showCurrentSpeed.SetActive(true);
        }, _showAllSpeed.transform.parent);

        UIUtils.RegisterButton(_showCurrentSpeed.name, () =>{
            ShowSelectSpeed();
            _showAllSpeed.SetActive(true);
            _showCurrentSpeed.SetActive(false);
        }, _showCurrentSpeed.transform.parent);

        UIUtils.RegisterButton(_showAllCount.name, () =>{
            ResetShowCount();
            _showAllCount.SetActive(false);
            _showCurrentCount.SetActive(true);
        }, _showAllCount.transform.parent);

        UIUtils.RegisterButton(_showCurrentCount.name, () =>{
            ShowSelectCount();
            _showAllCount.SetActive(true);
            _showCurrentCount.SetActive(false);
        }, _showCurrentCount.transform.parent);
    }

    /// <summary>
    /// The error tip replaces the info lines; while its text is non-empty, ShowRatioText only
    /// clears them, so HideErrorTip must run before ratios can show again.
    /// </summary>
    public void ShowErrorTip(string text)
    {
        _errorTip.text = text;
        _rotSpeed.text = string.Empty;
        _rotDirection.text = string.Empty;
        _gearRatio.text = string.Empty;
        _speedRatio.text = string.Empty;

        _errorTip.transform.parent.gameObject.SetActive(true);
    }
    public void HideErrorTip()
    {
        // Clearing the text is what lets ShowRatioText fill the lines again; the shared container
        // is hidden as well.
        _errorTip.text = string.Empty;

        _errorTip.transform.parent.gameObject.SetActive(false);
    }

    public void ShowRatioText(string gearStr, string speedStr, float speed)
    {
        if (!string.IsNullOrEmpty(_errorTip.text))
        {
            _rotSpeed.text = string.Empty;
            _rotDirection.text = string.Empty;
            _gearRatio.text = string.Empty;
            _speedRatio.text = string.Empty;
            return;
        }

        // The shared container is shown before the lines are filled, and hidden again below only
        // when there is neither ratio text nor speed.
        _errorTip.transform.parent.gameObject.SetActive(true);

        _gearRatio.text = LocalizationConfig.Instance.GetStringById(10059)+"  " + gearStr;
        _speedRatio.text = LocalizationConfig.Instance.GetStringById(10060) + "  " + speedStr;
		// The shown speed is its absolute value divided by 6, and the direction comes from its
		// sign: for speed -30 the value 5 is formatted and the non-positive direction string is
		// used.
		_rotSpeed.text = LocalizationConfig.Instance.GetStringById(10061) + "  " + GearMiscUtils.FloatToStringFLimit(Mathf.Abs(speed) / 6f);
		_rotDirection.text = LocalizationConfig.Instance.GetStringById(10062) + "  " + (speed > 0 ? LocalizationConfig.Instance.GetStringById(10063) : LocalizationConfig.Instance.GetStringById(10064));

        // Empty gearStr hides both ratio lines and zero speed hides speed and direction; when both
        // hold, the container is hidden too.
        if (string.IsNullOrEmpty(gearStr))
        {
            _gearRatio.text = string.Empty;
            _speedRatio.text = string.Empty;
        }
        if (speed == 0)
        {
            _rotSpeed.text = string.Empty;
            _rotDirection.text = string.Empty;
        }
        if (string.IsNullOrEmpty(gearStr) && speed == 0)
        {
            _errorTip.transform.parent.gameObject.SetActive(false);
        }
        
    }
    public void ShowEspecialCount(int count)
    {
        _gearCountEspecial.gameObject.SetActive(true);
        _gearCountEspecial.text = count.ToString() + LocalizationConfig.Instance.GetStringById(10018);
        // Placed at the current touch position instead of following a gear; HideGearCount hides
        // it.
        _gearCountEspecial.transform.position = InputUtils.GetTouchPosition();
    }

    public void ShowSelectCount()
    {
        HideGearCount();
        HideShowSpeed();

        // Labels are cleared before this check, so with no selection the call just removes every
        // label.
        if (GearHelpManager.Instance._select == null)
        {
            return;
        }

        Transform parent = _gearCountPrefab.transform.parent.FindChild("UIParent");

        GameObject gearCount = GameObject.Instantiate(_gearCountPrefab.gameObject);
        // The label text is the integer value of the gear's CylinderMeshGenerator type plus a
        // localized suffix.
        gearCount.GetComponent<Text>().text = (((int)GearHelpManager.Instance._select.GetComponent<CylinderMeshGenerator>()._type).ToString() + LocalizationConfig.Instance.GetStringById(10018));
        gearCount.transform.SetParent(parent);
        gearCount.transform.localScale = Vector3.one;

        Transform follow = GearHelpManager.Instance._select.transform;

        // The label follows the gear 10 units above it and is registered in UIFollowGear's count
        // dictionary under the gear object.
        gearCount.GetComponent<UIFollowGear>().SetFollowGear(follow, Vector3.up*10);

        UIFollowGear.AddToCountDic(follow.gameObject, gearCount.GetComponent<Text>());

        gearCount.SetActive(true);
    }

    public void HideGearCount()
    {
        // Destroys every child of the count label parent, which holds both selected-gear and
        // all-gear count labels.
        _gearCountEspecial.gameObject.SetActive(false);

        Transform followParent = _gearCountPrefab.transform.parent.FindChild("UIParent");
        UIUtils.DestroyChildren(followParent);
    }

    public void ResetShowCount()
    {
        HideGearCount();
        HideShowSpeed();

        Transform parent = _gearCountPrefab.transform.parent.FindChild("UIParent");
        UIUtils.DestroyChildren(parent);

        //遍历创建
        foreach (GameObject item in GearHelpManager.Instance.GearDataBase.GetWheelDic().Keys)
        {
            // One count label per key of the wheel dictionary, built the same way as the
            // selected-gear label.
            GameObject gearCount = GameObject.Instantiate(_gearCountPrefab.gameObject);
            gearCount.GetComponent<Text>().text = (((int)item.GetComponent<CylinderMeshGenerator>()._type).ToString()+LocalizationConfig.Instance.GetStringById(10018));
            gearCount.transform.SetParent(parent);
            gearCount.transform.localScale = Vector3.one;

            Transform follow = item.transform;

            gearCount.GetComponent<UIFollowGear>().SetFollowGear(follow, Vector3.up * 10);

            UIFollowGear.AddToCountDic(item, gearCount.GetComponent<Text>());

            gearCount.SetActive(true);
        }
    }

    public void ResetShowSpeed()
    {
        HideGearCount();
        HideShowSpeed();

        Transform parent = _gearSpeedPrefab.transform.parent.FindChild("UIParent");

        // Objects in both the auto and manual rotation dictionaries get labels; an object present
        // in both gets one label from each pass.
        foreach (var item in GearModuleManager.AutoRotateDic.Keys)
        {
            ShowOneSpeed(item, parent);
        }

        foreach (var item in GearModuleManager.ManualRotateDic.Keys)
        {
            ShowOneSpeed(item, parent);
        }
    }

    private void ShowOneSpeed(GameObject item, Transform uiParent)
    {
        // Only column objects get a speed label; anything else in the rotation dictionaries is
        // skipped.
        if (item.GetComponent<CylinderMeshGenerator>().IsColumn)
        {
            GameObject gearSpeed = GameObject.Instantiate(_gearSpeedPrefab.gameObject);
            // The displayed speed is GetShowSpeed divided by 6, followed by a localized unit
            // suffix.
            gearSpeed.GetComponent<Text>().text = GearMiscUtils.FloatToStringFLimit(GearModuleManager.GetShowSpeed(item) / 6f) + LocalizationConfig.Instance.GetStringById(10019);
            gearSpeed.transform.SetParent(uiParent);
            gearSpeed.transform.localScale = Vector3.one;

            //跟随某个特定的轮子
            List<int> relaWheels = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(item)._relaWheelList;
            float minZ = 1000.0f;
            Transform follow = item.transform;
            // Picks the related wheel with the smallest world z, starting from 1000, so wheels at
            // z 1000 or more never replace the axis itself.
            for (int i = 0; i < relaWheels.Count; i++)
            {
                Transform wheel = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex((relaWheels[i]))._relaWheelGo.transform;
                float z = wheel.position.z;
                if (z < minZ)
                {
                    minZ = z;
                    follow = wheel;
                }
            }

            // The label follows the axis, 10 units up and shifted by half of _columnLen along
            // negative forward.
            gearSpeed.GetComponent<UIFollowGear>().SetFollowGear(item.transform, Vector3.up * 10, -Vector3.forward * CylinderMeshGenerator._columnLen * 0.5f);

            UIFollowGear.AddToSpeedDic(item, gearSpeed.GetComponent<Text>());

            gearSpeed.SetActive(true);
        }
    }

    public void ShowSelectSpeed()
    {
        HideGearCount();
        HideShowSpeed();

        if (GearHelpManager.Instance._select == null)
        {
            return;
        }

        Transform followAll = GearHelpManager.Instance._select.transform;
        // The selection is a gear; its axis is looked up so that speed is read for the axis.
        followAll = GearHelpManager.Instance.GearDataBase.GetAxisObjByGearObj(followAll.gameObject).transform;//获取轴

        Transform follow = followAll;

        Transform parent = _gearCountPrefab.transform.parent.FindChild("UIParent");

        GameObject gearSpeed = GameObject.Instantiate(_gearSpeedPrefab.gameObject);
        // An axis in neither rotation dictionary shows a plain 0 without the unit suffix.
        if (GearModuleManager.ManualRotateDic.ContainsKey(followAll.gameObject) || GearModuleManager.AutoRotateDic.ContainsKey(followAll.gameObject) )
        {
            gearSpeed.GetComponent<Text>().text = (GearMiscUtils.FloatToStringFLimit(GearModuleManager.GetShowSpeed(followAll.gameObject) / 6f) + LocalizationConfig.Instance.GetStringById(10019));
        }
        else
        {
            gearSpeed.GetComponent<Text>().text = ("0");
        }
        gearSpeed.transform.SetParent(parent);
        gearSpeed.transform.localScale = Vector3.one;

        //跟随某个特定的轮子
        List<int> relaWheels = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(followAll.gameObject)._relaWheelList;
        float minZ = 1000.0f;
        // Same smallest-z search as ShowOneSpeed, but here it overwrites followAll, which sets the
        // dictionary key below, while the label still follows the axis held in follow.
        for (int i = 0; i < relaWheels.Count; i++)
        {
            Transform wheel = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex((relaWheels[i]))._relaWheelGo.transform;
            float z = wheel.position.z;
            if (z < minZ)
            {
                minZ = z;
                followAll = wheel;
            }
        }

        gearSpeed.GetComponent<UIFollowGear>().SetFollowGear(follow, Vector3.up * 10, -Vector3.forward * CylinderMeshGenerator._columnLen * 0.5f);

        // Registered under the chosen wheel when one was found, otherwise under the axis.
        UIFollowGear.AddToSpeedDic(followAll.gameObject, gearSpeed.GetComponent<Text>());

        gearSpeed.SetActive(true);
    }

    public void HideShowSpeed()
    {
        // Destroys every label under the speed prefab's UIParent.
        Transform followParent = _gearSpeedPrefab.transform.parent.FindChild("UIParent");
        UIUtils.DestroyChildren(followParent);
    }

    /// <summary>
    /// While playing only the show-selected-speed toggle is visible; while paused only the
    /// show-all-counts toggle is.
    /// </summary>
    public void InfoStatusPlaying()
    {
        _showAllSpeed.SetActive(false);
        _showCurrentSpeed.SetActive(true);
        _showAllCount.SetActive(false);
        _showCurrentCount.SetActive(false);
    }
    public void InfoStatusPaused()
    {
        _showAllSpeed.SetActive(false);
        _showCurrentSpeed.SetActive(false);
        _showAllCount.SetActive(true);
        _showCurrentCount.SetActive(false);
    }

    /// <summary>
    /// Required by IGearInfoBase; both bodies are empty, so calls do nothing here.
    /// </summary>
    public void SetContant(Level level)
    {
    }
    public void SetInfoContant(string desc1, string desc2, string desc3)
    {
    }
}
