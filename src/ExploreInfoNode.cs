/*
 * Draws screen-space labels over world objects in the explore scene: a speed and score panel per
 * building, a speed panel per gear axis, and one shared gear-type tooltip. Init finds three hidden
 * template children, and every label is a clone of one of them placed under a shared parent. Each
 * label is stored with the world point it follows in one of two lists. Every frame, Update sorts
 * each list by screen height, then moves, scales and reorders the labels. SetBuildState and
 * SetGearState switch between building and gear modes, and two flags record whether all buildings
 * or all gears are labelled rather than just the selected building.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Miroza.UI;
using UnityEngine.UI;
using System.Collections;

public class ExploreInfoNode : Node
{
    /// <summary>
    /// 对应建筑最小速度不符合的速度预制体
    /// OBJ---> rotateFloatSpeed  active
    /// child ----> intger numerator denominator
    /// rotateIntSpeed active 
    /// </summary>
    GameObject _rotateInfoPrefab;
    /// <summary>
    /// 齿轮速度显示预制体
    /// OBJ ---> rotateFloatSpeed  active
    /// child ----> intger numerator denominator
    /// rotateIntSpeed active 
    /// </summary>
    GameObject _gearInfoPrefab;
    /// <summary>
    /// 齿轮类型显示预制体
    /// OBJ-----> icon image fixColor
    ///           name text
    /// </summary>
    GameObject _gearTypeInfo;

    Transform _infoParent;

    /// <summary>
    /// Each entry pairs a label with the world point it follows. For buildings this is the building
    /// position raised by its configured height; for gears it is the axis position. The point is
    /// fixed when the label is created.
    /// </summary>
    List<StructUtils.Tuple<Vector3, GameObject>> _rotateInfoList = new List<StructUtils.Tuple<Vector3, GameObject>>();
    List<StructUtils.Tuple<Vector3, GameObject>> _gearInfoList = new List<StructUtils.Tuple<Vector3,GameObject>>();
    /// <summary>
    /// Shared by all gear labels and recomputed on each ShowGearInfo call.
    /// </summary>
    Vector3 _gearInfoOffset;

    #region 外部调用

    /// <summary>
    /// True while every building label is shown rather than only the selected one; SetBuildState
    /// and DragEndBuilding read it.
    /// </summary>
    [HideInInspector]
    public bool _isShowAllBuildInfo = false;
    /// <summary>
    /// True while every gear axis is labelled; RefreshAllGearInfo rebuilds the labels only when
    /// this is set.
    /// </summary>
    [HideInInspector]
    public bool _isShowAllGearInfo = false;

    #endregion

    /// <summary>
    /// The templates are looked up and hidden here and cloned by every show method, so Init must
    /// run before any of them.
    /// </summary>
    public override void Init(params object[] args)
    {
        base.Init(args);
        _rotateInfoPrefab = transform.FindChild("RotateInfo").gameObject;
        _gearInfoPrefab = transform.FindChild("GearInfo").gameObject;
        _gearTypeInfo = transform.FindChild("GearTypeInfo").gameObject;
        _rotateInfoPrefab.SetActive(false);
        _gearInfoPrefab.SetActive(false);
        _gearTypeInfo.SetActive(false);
        _infoParent = transform.FindChild("InfoParent");
    }

    /// <summary>
    /// Labels are repositioned every frame because the camera can move or zoom.
    /// </summary>
    void Update()
    {
        UpdateBuildingInfoPosition();
        UpdateGearInfoPosition();
    }

    /// <summary>
    /// Enters building mode: shows all buildings or just the selected one, then removes every gear
    /// label.
    /// </summary>
    public void SetBuildState()
    {
        if (_isShowAllBuildInfo)
        {
            ShowAllBuildingInfo();
        }
        else if (ExploreManager.Instance._currentSelectBuilding != null)
        {
            ShowBuildingInfo(ExploreManager.Instance._currentSelectBuilding);
        }
        HideAllGearInfo();
    }

    public void SetGearState()
    {
        // HideAllBuildingInfo re-adds the selected building's label, so the HideBuildingInfo call
        // after it removes it again, leaving no building labels.
        HideAllBuildingInfo();
        if (ExploreManager.Instance._currentSelectBuilding != null)
        {
            HideBuildingInfo(ExploreManager.Instance._currentSelectBuilding);
        }
    }

    /// <summary>
    /// Destroys every child of the shared parent, gear labels included. Their gear-list entries
    /// then refer to destroyed objects, which compare equal to null in Unity and are skipped by the
    /// position update. Afterwards the selected building's label is shown again.
    /// </summary>
    public void HideAllBuildingInfo()
    {
        _isShowAllBuildInfo = false;
        _rotateInfoList.Clear();
        for (int i = 0; i < _infoParent.childCount; i++)
        {
            Destroy(_infoParent.GetChild(i).gameObject);
        }
        if (ExploreManager.Instance._currentSelectBuilding != null)
        {
            ShowBuildingInfo(ExploreManager.Instance._currentSelectBuilding);
        }
    }

    /// <summary>
    /// Finds labels by recomputing the same anchor that ShowBuildingInfo stored, so a building
    /// moved after its label was created will not match. Every matching entry is removed, and i--
    /// stops the loop from skipping the entry that shifts into the freed slot.
    /// </summary>
    public void HideBuildingInfo(GameObject go)
    {
        for (int i = 0; i < _rotateInfoList.Count; i++)
        {
            var bci = ExploreDataBase.Instance.GetbuildingConfigItem(go);
            if (_rotateInfoList[i]._item1.Equals(go.transform.position + new Vector3(0f, (float)bci._high, 0f)))
            {
                Destroy(_rotateInfoList[i]._item2);
                _rotateInfoList.RemoveAt(i);
                i--;
            }
        }
    }

    public void ShowAllGearInfo()
    {
        _isShowAllGearInfo = true;
        // Labels every gear axis the gear database returns; axes that are not turning are skipped
        // inside ShowGearInfo.
        var gearAxisIndex = GearHelpManager.Instance.GearDataBase.GetAllGearAxis();
        for( int i = 0; i < gearAxisIndex.Count; i ++ )
        {
            ShowGearInfo(gearAxisIndex[i]);
        }
    }

    public void ShowGearInfo(int index)
    {
        var gap = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(index);
        var data = GearModuleManager.GetSpeedByGameObject(gap._relaAxisGo);
        var d2 = new GearMiscUtils.Fraction(Mathf.Abs(data._numerator), data._denominator, null);
        // An axis that is not turning gets no label.
        if (Mathf.Approximately(d2._floatVal, 0f))
        {
            return;
        }
        // Lifts gear labels above the axis point, scaled by the gear radius scale.
        _gearInfoOffset = new Vector3(0f, ExploreConstantData.Instance.GearInfoOffset * GearModuleManager._RadiusScale, 0f);
        var go = GameObject.Instantiate(_gearInfoPrefab);
        go.name = "GearInfo";
        go.transform.SetParent(_infoParent);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        go.SetActive(true);

        var dir = go.transform.FindChild("dir");
        // The direction icon is mirrored in x by the negative sign of the signed speed, which is
        // read before the absolute value is taken.
        dir.localScale = new Vector3(-Mathf.Sign(data._floatVal), 1, 1);

        var rfs = go.transform.FindChild("rotateFloatSpeed");
        var ris = go.transform.FindChild("rotateIntSpeed").GetComponent<Text>();

        if (Mathf.Approximately(d2._floatVal, 0f))
        {
            ris.gameObject.SetActive(true);
            rfs.gameObject.SetActive(false);
            ris.text = d2._floatVal.ToString();
        }
        else if (d2._denominator.Equals(1))
        {
            ris.gameObject.SetActive(true);
            rfs.gameObject.SetActive(false);
            ris.text = d2._floatVal.ToString();
        }
        else
        {
            ris.gameObject.SetActive(false);
            rfs.gameObject.SetActive(true);
            // The fraction panel is parked at 10000 while its size is set. A plain fraction is put
            // back at once; a mixed number is put back by the coroutine a frame later, after
            // measuring.
            Vector3 orginPos = rfs.localPosition;
            rfs.localPosition = Vector3.one * 10000;
            if (d2._integer.Equals(0))
            {
                rfs.FindChild("intger").gameObject.SetActive(false);
                rfs.GetComponent<RectTransform>().sizeDelta = new Vector3(70, 5.6f, 0f);
                rfs.localPosition = orginPos;
                var num = rfs.FindChild("numerator").GetComponent<Text>();
                var den = rfs.FindChild("denominator").GetComponent<Text>();
                num.text = d2._numerator.ToString();
                den.text = d2._denominator.ToString();
            }
            else
            {
                var inter = rfs.FindChild("intger").GetComponent<Text>();
                var num = rfs.FindChild("numerator").GetComponent<Text>();
                var den = rfs.FindChild("denominator").GetComponent<Text>();
                inter.text = d2._integer.ToString();
                num.text = d2._properNumerator.ToString();
                den.text = d2._denominator.ToString();
                StartCoroutine(InitRotateFloatSpeedRect(rfs, orginPos));
            }
        }

        _gearInfoList.Add(new StructUtils.Tuple<Vector3, GameObject>(gap._relaAxisGo.transform.position, go));
    }

    /// <summary>
    /// 隐藏全部齿轮赛扣信息
    /// </summary>
    public void HideAllGearInfo()
    {
        _isShowAllGearInfo = false;
        for (int i = 0; i < _gearInfoList.Count; i++)
        {
            Destroy(_gearInfoList[i]._item2);
        }
        _gearInfoList.Clear();
    }

    private void UpdateGearInfoPosition()
    {
        // Exchange sort by screen y, ascending. Calling SetAsFirstSibling in that order leaves the
        // highest label first among siblings, so labels lower on screen draw on top of higher
        // ones.
        for (int i = 0; i < _gearInfoList.Count - 1; ++i)
        {
            for (int j = i + 1; j < _gearInfoList.Count; ++j)
            {
                float y0 = Camera.main.WorldToScreenPoint(_gearInfoList[i]._item1).y;
                float y1 = Camera.main.WorldToScreenPoint(_gearInfoList[j]._item1).y;
                if (y0 > y1)
                {
                    var tp = _gearInfoList[i];
                    _gearInfoList[i] = _gearInfoList[j];
                    _gearInfoList[j] = tp;
                }
            }
        }

        for (int i = 0; i < _gearInfoList.Count; i++)
        {
            if (_gearInfoList[i]._item2 != null)
            {
                _gearInfoList[i]._item2.transform.position = Camera.main.WorldToScreenPoint(_gearInfoList[i]._item1 + _gearInfoOffset);
                // WorldToScreenPoint puts the camera distance in z; subtracting the local z puts
                // the label back on the canvas plane.
                _gearInfoList[i]._item2.transform.localPosition -= new Vector3(0f, 0f, _gearInfoList[i]._item2.transform.localPosition.z);

                // Labels shrink as the camera zooms out. With a constant of 10 and an orthographic
                // size of 6, (10 - 3) / 10 * 1.6 = 1.12, clamped to 1. At size 16, (10 - 8) / 10 *
                // 1.6 = 0.32, raised to 0.5.
                var scale0 = (ExploreConstantData.Instance.CameraSize_6_13 - Camera.main.orthographicSize / 2) / ExploreConstantData.Instance.CameraSize_6_13;
                scale0 *= 1.6f;
                scale0 = Mathf.Clamp(scale0, 0.5f, 1f);
                _gearInfoList[i]._item2.transform.localScale = Vector3.one * scale0;
                _gearInfoList[i]._item2.transform.SetAsFirstSibling();
            }
        }
    }

    /// <summary>
    /// The label is parked far off screen until the next Update positions it. It is added to the
    /// list before the data checks below, so it stays even when the method returns early.
    /// </summary>
    public void ShowBuildingInfo(GameObject go)
    {
        var obj = GameObject.Instantiate(_rotateInfoPrefab);
        obj.transform.SetParent(_infoParent);
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = new Vector3(10000, 10000, 10000);
        obj.SetActive(true);

        var bci = ExploreDataBase.Instance.GetbuildingConfigItem(go);
        _rotateInfoList.Add(new StructUtils.Tuple<Vector3,GameObject>(go.transform.position + new Vector3(0f, (float)bci._high, 0f), obj));

        var errorBg = obj.transform.FindChild("errorBg").gameObject;
        var bestBg = obj.transform.FindChild("bestBg").gameObject;
        var infoSlider = obj.transform.FindChild("slider");
        var infoError = obj.transform.FindChild("errorInfoBg/error");
        var infoDir = obj.transform.FindChild("rotateSpeedDir");
        var infoFloat = obj.transform.FindChild("rotateFloatSpeed");
        var infoSliderHandle = infoSlider.FindChild("handle");
        var errorInfoBg = obj.transform.FindChild("errorInfoBg").gameObject;
        var scoreBg = obj.transform.FindChild("scoreBg").gameObject;
        var score = scoreBg.transform.FindChild("score").GetComponent<Text>();
        var infoInt = obj.transform.FindChild("rotateIntSpeed").GetComponent<Text>();

        infoSlider.gameObject.SetActive(false);
        infoDir.gameObject.SetActive(true);
        infoInt.gameObject.SetActive(false);
        infoFloat.gameObject.SetActive(false);
        errorInfoBg.gameObject.SetActive(false);
        scoreBg.gameObject.SetActive(false);
        infoSliderHandle.gameObject.SetActive(false);

        var buildData = ExploreDataBase.Instance.GetBuildingData(go);
        // On these early returns the label keeps only the children enabled above, with the
        // direction arrow showing.
        if (buildData == null)
        {
            return;
        }

        var gap = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(buildData._relaAxis);
        if (gap == null)
        {
            return;
        }
        var goAxis = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(buildData._relaAxis)._relaAxisGo;
        var att = GearModuleManager.GetSpeedByGameObject(goAxis);
        infoDir.transform.localScale = new Vector3(-Mathf.Sign(att._floatVal), 1, 1);
        // Rebuilds the fraction from absolute values, so the range checks and texts use the
        // speed's magnitude.
        att = new GearMiscUtils.Fraction(Mathf.Abs(att._numerator), Mathf.Abs(att._denominator), att._powerObj);
        bool isError = false;
        bool isBest = false;
        // Cases are checked in order: zero, above max, below min, then the inclusive best band,
        // else normal. Zero therefore gets its own message even when below min, and each error
        // case shows a message instead of a score.
        if (Mathf.Approximately(att._floatVal, 0f))
        {
            errorInfoBg.gameObject.SetActive(true);
            infoError.GetComponent<Text>().text = LocalizationConfig.Instance.GetStringById(30107);
            infoDir.gameObject.SetActive(false);
            isError = true;
        }
        else if (att._floatVal > bci._maxSpeed)
        {
            errorInfoBg.gameObject.SetActive(true);
            infoError.GetComponent<Text>().text = LocalizationConfig.Instance.GetStringById(30106);
            isError = true;
        }
        else if (att._floatVal < bci._minSpeed)
        {
            errorInfoBg.gameObject.SetActive(true);
            infoError.GetComponent<Text>().text = LocalizationConfig.Instance.GetStringById(30111);
            isError = true;
        }
        else if (att._floatVal >= bci._bestSpeedLow && att._floatVal <= bci._bestSpeedUpp)
        {
            isBest = true;
            score.text = bci._bestScore.ToString("f0");
        }
        else
        {
            score.text = bci._normalScore.ToString("f0");
        }

        // Yellow tint applied to the arrow and speed text in the error cases.
        Color txt = new Color(1f, 0.95f, 0.27f, 1f);

        if (isError)
        {
            infoDir.GetComponent<Image>().color = txt;
        }
        else
        {
            infoDir.GetComponent<Image>().color = Color.white;
            if (isBest)
            {
                scoreBg.GetComponent<Image>().color = new Color(199 / 255f, 135 / 255f, 9 / 255f, 1f);
            }
            else
            {
                scoreBg.GetComponent<Image>().color = new Color(8 / 255f, 166 / 255f, 193 / 255f,1f);
            }
        }

        errorBg.gameObject.SetActive(isError);
        scoreBg.gameObject.SetActive(!isError);
        bestBg.SetActive(isBest);
        // Zero and whole-number speeds use the single text; any other speed uses the fraction
        // panel.
        if (Mathf.Approximately(att._floatVal, 0f))
        {
            infoInt.gameObject.SetActive(true);
            infoFloat.gameObject.SetActive(false);
            infoInt.text = att._floatVal.ToString();
            if (isError)
            {
                infoInt.color = txt;
            }
            else if (isBest)
            {
                infoInt.color = Color.white;
            }
        }
        else if (att._denominator.Equals(1))
        {
            infoInt.gameObject.SetActive(true);
            infoFloat.gameObject.SetActive(false);
            infoInt.text = att._floatVal.ToString();
            if (isError)
            {
                infoInt.color = txt;
            }
            else if (isBest)
            {
                infoInt.color = Color.white;
            }
        }
        else
        {
            infoInt.gameObject.SetActive(false);
            infoFloat.gameObject.SetActive(true);
            Vector3 orginPos = infoFloat.localPosition;
            infoFloat.localPosition = Vector3.one * 10000;
            if (isError)
            {
                infoFloat.GetComponent<Image>().color= txt;
            }
            else
            {
                infoFloat.GetComponent<Image>().color = Color.white;
            }
            
            // An integer part of 0 shows a plain fraction at fixed width 70. Otherwise a mixed
            // number is built from _integer, _properNumerator and _denominator, and the coroutine
            // sets the width.
            if (att._integer.Equals(0))
            {
                infoFloat.FindChild("intger").gameObject.SetActive(false);
                infoFloat.GetComponent<RectTransform>().sizeDelta = new Vector3(70, 5.6f, 0f);
                infoFloat.localPosition = orginPos;
                var num = infoFloat.FindChild("numerator").GetComponent<Text>();
                var den = infoFloat.FindChild("denominator").GetComponent<Text>();
                num.text = att._numerator.ToString();
                den.text = att._denominator.ToString();
                if (isError)
                {
                    num.color = txt;
                    den.color = txt;
                }
                else
                {
                    num.color = Color.white;
                    den.color = Color.white;
                }
            }
            else
            {
                var inter = infoFloat.FindChild("intger").GetComponent<Text>();
                var num = infoFloat.FindChild("numerator").GetComponent<Text>();
                var den = infoFloat.FindChild("denominator").GetComponent<Text>();
                inter.text = att._integer.ToString();
                num.text = att._properNumerator.ToString();
                den.text = att._denominator.ToString();
                if (isError)
                {
                    inter.color = txt;
                    num.color = txt;
                    den.color = txt;
                }
                else
                {
                    inter.color = Color.white;
                    num.color = Color.white;
                    den.color = Color.white;
                }

                StartCoroutine(InitRotateFloatSpeedRect(infoFloat, orginPos));
            }
        }
    }

    /// <summary>
    /// 延迟一帧相机，根据文本的大小初始化转速框框的大小，加上偏移大小，不然速度格式显示有问题，CavasSizeFitter使用不正常。
    /// </summary>
    private IEnumerator InitRotateFloatSpeedRect(Transform t, Vector3 orginPos)
    {
        // Waits one frame so the integer text has been laid out. Its width is clamped to 0..40 and
        // subtracted from 70, so a 25-wide integer gives 45 and anything over 40 gives 30.
        yield return null;
        var delta = t.FindChild("intger").GetComponent<RectTransform>().rect.width;
        delta = Mathf.Clamp(delta, 0f, 40f);
        t.GetComponent<RectTransform>().sizeDelta = new Vector3(70 - delta, 5.6f, 0f);
        t.localPosition = orginPos;
    }

    /// <summary>
    /// Same sort, reorder and scaling as the gear update but with no offset, since the anchor
    /// already includes the building height.
    /// </summary>
    private void UpdateBuildingInfoPosition()
    {
        for (int i = 0; i < _rotateInfoList.Count - 1; ++i)
        {
            for (int j = i + 1; j < _rotateInfoList.Count; ++j)
            {
                float y0 = Camera.main.WorldToScreenPoint(_rotateInfoList[i]._item1).y;
                float y1 = Camera.main.WorldToScreenPoint(_rotateInfoList[j]._item1).y;
                if (y0 > y1)
                {
                    var tp = _rotateInfoList[i];
                    _rotateInfoList[i] = _rotateInfoList[j];
                    _rotateInfoList[j] = tp;
                }
            }
        }

        for (int i = 0; i < _rotateInfoList.Count; i++)
        {
            if (_rotateInfoList[i]._item2 != null)
            {
                _rotateInfoList[i]._item2.transform.position = Camera.main.WorldToScreenPoint(_rotateInfoList[i]._item1);
                _rotateInfoList[i]._item2.transform.localPosition -= new Vector3(0f, 0f, _rotateInfoList[i]._item2.transform.localPosition.z);

                var scale0 = (ExploreConstantData.Instance.CameraSize_6_13 - Camera.main.orthographicSize / 2) / ExploreConstantData.Instance.CameraSize_6_13;
                scale0 *= 1.6f;
                scale0 = Mathf.Clamp(scale0, 0.5f, 1f);
                _rotateInfoList[i]._item2.transform.localScale = Vector3.one * scale0;
                _rotateInfoList[i]._item2.transform.SetAsFirstSibling();
            }
        }
    }

    /// <summary>
    /// Removes the selected building's label first so it is not shown twice. Only Building-type
    /// entries with a live object get a label.
    /// </summary>
    public void ShowAllBuildingInfo()
    {
        if (ExploreManager.Instance._currentSelectBuilding != null)
        {
            HideBuildingInfo(ExploreManager.Instance._currentSelectBuilding);
        }
        _isShowAllBuildInfo = true;
        var gos = ExploreDataBase.Instance.GetBuildDataDic();
        foreach (var item in gos.Values)
        {
            var esBuildConfItem = BuildingConfig.Instance.Get(item._buildId);
            BuildType type = esBuildConfItem._buildingType;
            switch (type)
            {
                case BuildType.Building:
                    if (item._obj != null)
                    {
                        ShowBuildingInfo(item._obj);
                    }
                    break;
            }
        }
    }


    public void ShowGearTypeInfo(GearData.GearType gt, Sprite icon)
    {
        _gearTypeInfo.transform.FindChild("icon").GetComponent<Image>().sprite = icon;
        // The name text is the enum's numeric value followed by a localized suffix.
        _gearTypeInfo.transform.FindChild("name").GetComponent<Text>().text = ((int)gt).ToString() + LocalizationConfig.Instance.GetStringById(30113);
        _gearTypeInfo.SetActive(true);
    }

    public void HideGearTypeInfo()
    {
        _gearTypeInfo.SetActive(false);
    }

    /// <summary>
    /// Rebuilds gear labels only in show-all mode, so they pick up new speeds.
    /// </summary>
    public void RefreshAllGearInfo()
    {
        if (_isShowAllGearInfo)
        {
            HideAllGearInfo();
            ShowAllGearInfo();
        }
    }

    /// <summary>
    /// In show-all mode a dropped building gets a label anchored at its new position; otherwise
    /// nothing happens.
    /// </summary>
    public void DragEndBuilding(GameObject go)
    {
        if (_isShowAllBuildInfo)
        {
            ShowBuildingInfo(go);
        }
    }
}
