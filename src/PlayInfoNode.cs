/*
 * A UI node that shows up to three task lines stacked by text height, a star row, and floating
 * labels for gear counts and rotation speeds. Each label is cloned from _gearCountPrefab or
 * _gearSpeedPrefab, parented under the sibling named "UIParent", attached to a gear through
 * UIFollowGear, and registered in UIFollowGear's count or speed dictionary. Every Show and Reset
 * method first calls HideGearCount and HideShowSpeed, so earlier labels are destroyed before new
 * ones are made. Gear data comes from GearHelpManager's database and GearModuleManager's rotate
 * dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;

//完成目标
public class PlayInfoNode : Node, IGearInfoBase
{
    //齿轮数量
    public Text _errorTip;
    /// <summary>
    /// HideErrorTip clears _errorTip and hides its parent object.
    /// </summary>
    public Text _gearRatio;
    public Text _speedRatio;
    //齿轮选择idx对应齿轮的转速
    public Text _rotSpeed;
    public Text _rotDirection;
    //leve appoint count
    public Text _gearCountEspecial;
    /// <summary>
    /// Templates for the floating labels; each clone is activated, and its template parent's
    /// "UIParent" child holds the clones.
    /// </summary>
    public Text _gearCountPrefab;
    public Text _gearSpeedPrefab;
    public GameObject _info;
    /// <summary>
    /// Its children are the star images that ShowStars toggles.
    /// </summary>
    public Transform _starParent;

    public override void Init(params object[] args)
    {
        base.Init(args);

        // Kept hidden until SetInfoContant fills it.
        _info.SetActive(false);
    }

    public void SetContant(Level level)
    {

    }

    //完成目标
    public void SetInfoContant(string desc1, string desc2, string desc3)
    {
        // Stacks the non-empty tasks from the top. Each adds 20 of spacing plus its preferred
        // height, and its centre is the running total minus half its height. Example with heights
        // 40 and 60 and desc3 empty: Task1 centre 40, Task2 centre 110, and total height 160 after
        // the closing 20. An empty task keeps centre 0.
        _info.SetActive(true);
        int taskNubmer = 0;
        float totalHeight = 0f;
        _info.transform.FindChild("Task1").GetComponent<Text>().text = desc1;
        _info.transform.FindChild("Task2").GetComponent<Text>().text = desc2;
        _info.transform.FindChild("Task3").GetComponent<Text>().text = desc3;
        float blockSpace = 20;
        float stTask1 = 0;
        float stTask2 = 0;
        float stTask3 = 0;
        float singleText = 0;
        if (!string.IsNullOrEmpty(desc1))
        {
            taskNubmer++;
            totalHeight += blockSpace;
            singleText = _info.transform.FindChild("Task1").GetComponent<Text>().preferredHeight;
            totalHeight += singleText;
            stTask1 = totalHeight - singleText * 0.5f;
        }

        if (!string.IsNullOrEmpty(desc2))
        {
            taskNubmer++;
            totalHeight += blockSpace;
            singleText = _info.transform.FindChild("Task2").GetComponent<Text>().preferredHeight;
            totalHeight += singleText;
            stTask2 = totalHeight - singleText * 0.5f;
        }

        if (!string.IsNullOrEmpty(desc3))
        {
            taskNubmer++;
            totalHeight += blockSpace;
            singleText = _info.transform.FindChild("Task3").GetComponent<Text>().preferredHeight;
            totalHeight += singleText;
            stTask3 = totalHeight - singleText * 0.5f;
        }
        totalHeight += blockSpace;

        float widthHead = _info.GetComponent<RectTransform>().sizeDelta.x;
        // Keeps the current width and sets only the height.
        _info.GetComponent<RectTransform>().sizeDelta = new Vector2(widthHead, totalHeight);


        float halfDis = 5;
        // The y value is the negative centre plus 5; for example, the Task2 centre of 110 gives
        // -105.
        _info.transform.FindChild("Task1").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -stTask1 + halfDis);
        _info.transform.FindChild("Task2").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -stTask2 + halfDis);
        _info.transform.FindChild("Task3").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -stTask3 + halfDis);
    }

    public void ShowStars(int count)
    {
        // Activates the first count children and hides the rest; a count of 0 or less hides every
        // star.
        for (int i = 0; i < _starParent.childCount; i++)
        {
            _starParent.GetChild(i).gameObject.SetActive(i < count);
        }
    }

    public void ShowErrorTip(string text)
    {
    }

    public void HideErrorTip()
    {
        _errorTip.text = string.Empty;
        _errorTip.transform.parent.gameObject.SetActive(false);
    }

    public void ShowRatioText(string gearStr, string speedStr, float speed)
    {
    }

    public void ShowEspecialCount(int count)
    {
        _gearCountEspecial.gameObject.SetActive(true);
        // Text is the count followed by localized string 10018, and the label is placed at the
        // current touch position.
        _gearCountEspecial.text = count.ToString() + LocalizationConfig.Instance.GetStringById(10018);

        _gearCountEspecial.transform.position = InputUtils.GetTouchPosition();
    }

    public void ShowSelectCount()
    {
        // If no gear is selected, the method only clears the labels and adds none.
        HideGearCount();
        HideShowSpeed();

        if (GearHelpManager.Instance._select == null)
        {
            return;
        }

        Transform uiParent = _gearCountPrefab.transform.parent.FindChild("UIParent");

        GameObject tempGo = GameObject.Instantiate(_gearCountPrefab.gameObject);
        // The label shows the selected gear's CylinderMeshGenerator type as an int, and it follows
        // the gear with an offset of 10 units up.
        tempGo.GetComponent<Text>().text = ((int)GearHelpManager.Instance._select.GetComponent<CylinderMeshGenerator>()._type).ToString() + LocalizationConfig.Instance.GetStringById(10018);
        tempGo.transform.SetParent(uiParent);
        tempGo.transform.localScale = Vector3.one;
        Transform target = GearHelpManager.Instance._select.transform;
        tempGo.GetComponent<UIFollowGear>().SetFollowGear(target, Vector3.up * 10, Vector3.zero);
        UIFollowGear.AddToCountDic(target.gameObject, tempGo.GetComponent<Text>());
        tempGo.SetActive(true);
    }

    public void HideGearCount()
    {
        // Hides the special label and destroys every cloned count label.
        _gearCountEspecial.gameObject.SetActive(false);

        //生成的count
        Transform uiParent = _gearCountPrefab.transform.parent.FindChild("UIParent");
        UIUtils.DestroyChildren(uiParent);
    }

    public void ResetShowCount()
    {
        HideGearCount();
        HideShowSpeed();
        Transform uiParent = _gearCountPrefab.transform.parent.FindChild("UIParent");
        UIUtils.DestroyChildren(uiParent);

        // Makes one count label for each wheel object key in the database's wheel dictionary.
        var tempDebug = GearHelpManager.Instance.GearDataBase.GetWheelDic();
        foreach (GameObject item in tempDebug.Keys)
        {
            GameObject tempGo = GameObject.Instantiate(_gearCountPrefab.gameObject);
            tempGo.GetComponent<Text>().text = ((int)item.GetComponent<CylinderMeshGenerator>()._type).ToString() + LocalizationConfig.Instance.GetStringById(10018);
            tempGo.transform.SetParent(uiParent);
            tempGo.transform.localScale = Vector3.one;
            Transform target = item.transform;
            tempGo.GetComponent<UIFollowGear>().SetFollowGear(target, Vector3.up * 10, Vector3.zero);
            UIFollowGear.AddToCountDic(item, tempGo.GetComponent<Text>());
            tempGo.SetActive(true);
        }
    }

    public void ResetShowSpeed()
    {
        HideGearCount();
        HideShowSpeed();
        Transform uiParent = _gearSpeedPrefab.transform.parent.FindChild("UIParent");

        // ShowOneSpeed runs for each object in both dictionaries, so an object present in both
        // gets two labels.
        foreach (GameObject item in GearModuleManager.AutoRotateDic.Keys)
        {
            ShowOneSpeed(item, uiParent);
        }

        foreach (GameObject item in GearModuleManager.ManualRotateDic.Keys)
        {
            ShowOneSpeed(item, uiParent);
        }
    }

    private void ShowOneSpeed(GameObject item, Transform uiParent)
    {
        // Only objects whose CylinderMeshGenerator reports IsColumn get a label; the speed is
        // divided by 6 and formatted with a limit of 5.
        if (item.GetComponent<CylinderMeshGenerator>() != null && item.GetComponent<CylinderMeshGenerator>().IsColumn)
        {
            GameObject tempGo = GameObject.Instantiate(_gearSpeedPrefab.gameObject);
            tempGo.GetComponent<Text>().text = GearMiscUtils.FloatToStringFLimit(GearModuleManager.GetShowSpeed(item) / 6f, 5);
            tempGo.transform.SetParent(uiParent);
            tempGo.transform.localScale = Vector3.one;
            List<int> list = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(item)._relaWheelList;
            float z = 1000f;
            Transform zT = item.transform;
            for (int i = 0; i < list.Count; i++)
            {
                Transform hehe = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(list[i])._relaWheelGo.transform;
                float temp = hehe.position.z;
                if (temp < z)
                {
                    z = temp;
                    zT = hehe;
                }
            }
            // Follows the column 10 units up and half the column length toward -z.
            tempGo.GetComponent<UIFollowGear>().SetFollowGear(item.transform, Vector3.up * 10, -Vector3.forward * CylinderMeshGenerator._columnLen * 0.5f);
            UIFollowGear.AddToSpeedDic(item, tempGo.GetComponent<Text>());
            tempGo.SetActive(true);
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

        // Resolves the selected gear to its axis object; the label follows that axis, which is
        // held in hah.
        Transform hehe = GearHelpManager.Instance._select.transform;
        hehe = GearHelpManager.Instance.GearDataBase.GetAxisObjByGearObj(hehe.gameObject).transform;
        Transform hah = hehe;

        Transform uiParent = _gearCountPrefab.transform.parent.FindChild("UIParent");

        GameObject tempGo = GameObject.Instantiate(_gearSpeedPrefab.gameObject);
        // An axis in neither rotate dictionary shows "0".
        if (GearModuleManager.ManualRotateDic.ContainsKey(hehe.gameObject) || GearModuleManager.AutoRotateDic.ContainsKey(hehe.gameObject))
        {
            tempGo.GetComponent<Text>().text = GearMiscUtils.FloatToStringFLimit(GearModuleManager.GetShowSpeed(hehe.gameObject) / 6f, 5);
        }
        else
        {
            tempGo.GetComponent<Text>().text = "0";
        }
        tempGo.transform.SetParent(uiParent);
        tempGo.transform.localScale = Vector3.one;

        List<int> list = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(hehe.gameObject)._relaWheelList;
        float z = 1000f;
        // Picks the related wheel with the smallest world z below 1000. The label is registered
        // under that wheel, or under the axis itself if no wheel qualifies.
        for (int i = 0; i < list.Count; i++)
        {
            Transform hehe2 = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(list[i])._relaWheelGo.transform;
            float temp = hehe2.position.z;
            if (temp < z)
            {
                z = temp;
                hehe = hehe2;
            }
        }
        tempGo.GetComponent<UIFollowGear>().SetFollowGear(hah, Vector3.up * 10, -Vector3.forward * CylinderMeshGenerator._columnLen * 0.5f);
        UIFollowGear.AddToSpeedDic(hehe.gameObject, tempGo.GetComponent<Text>());
        tempGo.SetActive(true);
    }

    public void HideShowSpeed()
    {
        //生成的count
        Transform uiParent = _gearSpeedPrefab.transform.parent.FindChild("UIParent");
        // Destroys every clone under the speed template's "UIParent".
        UIUtils.DestroyChildren(uiParent);
    }
}
