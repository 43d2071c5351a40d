/*
 * A clickable screen-space badge that follows one gear axle in the 3D scene and shows that axle's
 * rotation speed as a whole number or a fraction. Init records the axle in three static maps that
 * all instances share: anchor object, background rect and node. Close removes one axle from those
 * maps, and ClearMaps empties them. Update projects the anchor into screen space every frame. The
 * static helpers use the shared maps to sort badges by camera distance for draw order, to look up
 * a badge's screen position, and to compute a screen-to-reference height ratio. The speed digits
 * are built once, in Init, from Character and HorizontalLine prefabs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;

public class TDRAxisRotateSpeedBoxNode : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// 挂载对象的轴父物体
    /// </summary>
    private GearData.GearAxisData m_ThisAxis;


    /// <summary>
    /// Every axle key in this map is also in the other two maps, because Init, Close and ClearMaps
    /// each change all three together. CalcNearListOfPanels relies on this when it reads m_NodeMap
    /// with keys taken from here.
    /// </summary>
    static Dictionary<GearData.GearAxisData, GameObject> m_AnchorMap = new Dictionary<GearData.GearAxisData, GameObject>();
    /// <summary>
    /// This map is public so other code can read badge background rects. It holds the "BG" child
    /// rect, not the badge's root rect.
    /// </summary>
    public static Dictionary<GearData.GearAxisData, RectTransform> m_RectMap = new Dictionary<GearData.GearAxisData, RectTransform>();
    static Dictionary<GearData.GearAxisData, TDRAxisRotateSpeedBoxNode> m_NodeMap = new Dictionary<GearData.GearAxisData, TDRAxisRotateSpeedBoxNode>();
    RectTransform m_ThisRect;
    /// <summary>
    /// When true, the speed is read from the escape wheel table instead of the general speed
    /// lookup.
    /// </summary>
    bool m_EscapeNode = false;

    /// <summary>
    /// The anchor point is pushed 5 units against the anchor's forward axis before it is projected
    /// to the screen.
    /// </summary>
    readonly float m_NodeOffset = -5f;

    /// <summary>
    /// This is a cache of the last CalcRatio result. It is set only there.
    /// </summary>
    static float m_Ratio;

    /// <summary>
    /// Ordered from nearest to farthest axle. It is reused and cleared by every
    /// CalcNearListOfPanels call.
    /// </summary>
    static List<GearData.GearAxisData> m_NearAnchorList = new List<GearData.GearAxisData>();

    /// <summary>
    /// Speed green, RGB 90, 204, 3 at full opacity. It is used for the digits, the fraction lines
    /// and the unhighlighted right area.
    /// </summary>
    readonly Color GREEN = new Color(90f / 255f, 204f / 255f, 3f / 255f, 1f);


    public GearData.GearAxisData RelativeAxis
    {
        get
        {
            return m_ThisAxis;
        }
    }

    /// <summary>
    /// Expects args[0] as the axle, args[1] as its 3D anchor GameObject, and args[2] as the
    /// escape-wheel flag. Dictionary.Add throws if the axle is already registered, so Close or
    /// ClearMaps must run before the same axle is initialized again.
    /// </summary>
    public void Init(params object[] args)
    {
        m_ThisAxis = (GearData.GearAxisData)args[0];
        GameObject objGo = (GameObject)args[1];
        m_EscapeNode = (bool)args[2];

        // 数据赋值
        m_AnchorMap.Add(m_ThisAxis, objGo);
        m_RectMap.Add(m_ThisAxis, transform.FindChild("BG").GetComponent<RectTransform>());
        m_NodeMap.Add(m_ThisAxis, this);
        m_ThisRect = GetComponent<RectTransform>();
        // The scale is reset before the highlight check, so that a badge that is not selected
        // always ends at scale 1.
        m_ThisRect.localScale = Vector3.one;

        // 设置动力前端图片和文本
        SetMotorIconAndNumber();

        // 设置高亮与否
        if (m_ThisAxis == InfoPanelNode.Instance.CurrentShowAxis)
        {
            // 添加高亮框
            SetHighLight(true);
            // The currently shown axle's badge is enlarged to 1.3 times normal size as well as
            // highlighted.
            m_ThisRect.localScale = Vector3.one * 1.3f;
        }
        else
        {
            m_ThisRect.localScale = Vector3.one;
        }

        // 设置节点在面板上的位置（基本上就一帧）
        Vector3 _nodeWorldPos = m_AnchorMap[m_ThisAxis].transform.position + m_AnchorMap[m_ThisAxis].transform.forward * m_NodeOffset;
        m_ThisRect.position = Camera.main.WorldToScreenPoint(_nodeWorldPos);
    }

    /// <summary>
    /// 每帧刷新一次节点状态
    /// </summary>
    void Update()
    {
        // 设置节点在面板上的位置
        if (m_AnchorMap.Count > 0)
        {
            // Count > 0 only tells us some badge is registered. After ClearMaps the count is zero,
            // and every badge stops moving.
            Vector3 _nodeWorldPos = m_AnchorMap[m_ThisAxis].transform.position + m_AnchorMap[m_ThisAxis].transform.forward * m_NodeOffset;
            m_ThisRect.position = Camera.main.WorldToScreenPoint(_nodeWorldPos);
        }
    }

    void SetMotorIconAndNumber()
    {
        // A motor, spring or escape wheel among the axle's related special objects marks it as a
        // power source. One match is enough, so the scan stops early.
        bool moterBGHasActived = false;
        foreach (int specialIndex in m_ThisAxis._relaSpecialList)
        {
            GearData.GearSpecialObjData data = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(specialIndex);
            if (data._objType == GearObjType.GearMotor || data._objType == GearObjType.GearSpring || data._objType == GearObjType.EscapeWheel)
            {
                moterBGHasActived = true;
                break;
            }
        }

        if (moterBGHasActived)
        {
            // 需要设置动力源指示图片
            m_RectMap[m_ThisAxis].sizeDelta = new Vector2(352f, 177f);

            transform.FindChild("BG/Motor").gameObject.SetActive(true);
        }
        else
        {
            // 不需要设置动力源指示图片
            transform.FindChild("BG/Motor").gameObject.SetActive(false);
            m_RectMap[m_ThisAxis].sizeDelta = new Vector2(180f, 177f);
        }

        // 转向指示背景
        Image bg = transform.FindChild("BG/RightArea/DirectionBg").GetComponent<Image>();

        // 计算出是哪个转速
        GearMiscUtils.Fraction speed;
        // Escape badges read EscapeRotDic directly by the axle's GameObject. Other badges use
        // GetSpeedByGameObject.
        if (m_EscapeNode)
        {
            // 擒纵机构轮
            speed = GearModuleManager.EscapeRotDic[m_ThisAxis._relaAxisGo];
        }
        else
        {
            speed = GearModuleManager.GetSpeedByGameObject(m_ThisAxis._relaAxisGo);
        }

        // 计算速度数字
        bool speedDirReverse = false;
        // A positive numerator turns the direction background 180 degrees around Y. The flag makes
        // the mixed-number layout below negate its x offsets, which mirror back under the rotated
        // parent.
        if (speed._numerator > 0)
        {
            bg.rectTransform.eulerAngles = new Vector3(0f, 180f, 0f);
            speedDirReverse = true;
        }

        // 获取速度数字
        int maxCnt = 0;
        string num_1 = string.Empty;
        string num_2 = string.Empty;
        float _width = 57f;
        float _offsetHeight = 22f;
        bool bChangLine = false;
        // Three cases set maxCnt, the digit count that drives the scale. For 7/3, the whole part
        // is "2", the remainder is "1" and maxCnt is 1 + 1 = 2. For 100/7, the whole part is "14",
        // the remainder is "2" and maxCnt is 2 + 1 = 3.
        if (Mathf.Abs(speed._numerator) > Mathf.Abs(speed._denominator) && speed._denominator != 1)
        {
            // 带分数：整数部分加分数部分
            num_1 = (Mathf.Abs(speed._numerator) / Mathf.Abs(speed._denominator)).ToString();
            maxCnt = (num_1.Length + Mathf.Abs(speed._denominator).ToString().Length);
            num_2 = (Mathf.Abs(speed._numerator) % Mathf.Abs(speed._denominator)).ToString();

            // This is true when the whole part and the denominator have the same number of digits.
            // For 7/3, 1 × 2 == 2, so the compact side-by-side layout is used. For 100/7, 2 × 2 !=
            // 3, so the offset formula is used.
            if (num_1.Length * 2 == maxCnt)
            {
                bChangLine = true;
            }
        }
        else if (Mathf.Abs(speed._numerator) < Mathf.Abs(speed._denominator) && speed._denominator != 1)
        {
            // A proper fraction is sized by its denominator's digits, for example maxCnt 2 for
            // 3/16.
            maxCnt = Mathf.Abs(speed._denominator).ToString().Length;
        }
        else
        {
            // This case covers whole numbers (denominator 1) and the case where numerator and
            // denominator have equal absolute values. In the second case the value is drawn as a
            // plain fraction, but it is sized by the numerator.
            maxCnt = Mathf.Abs(speed._numerator).ToString().Length;
        }

        // More digits give smaller characters. A maxCnt of 3 scales every character to about 0.33.
        float _scale = 1.0f / ((float)maxCnt);      // 子物体的缩放比例

        if (speed._denominator == 1)
        {
            // 只有一行数字
            GameObject _newChar = Instantiate<GameObject>(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/Character"));
            _newChar.transform.SetParent(bg.transform);
            _newChar.GetComponent<RectTransform>().localScale = new Vector3(_scale, _scale, _scale);
            _newChar.GetComponent<RectTransform>().localPosition = Vector3.zero;

            // This checks whether the tens digit is 1, for example 15 or 112. Such numbers are
            // nudged 5 units left.
            if ((Mathf.Abs(speed._numerator) / 10 % 10).Equals(1))
            {
                RectTransform rectTransform = _newChar.GetComponent<RectTransform>();
                rectTransform.localPosition = rectTransform.localPosition + new Vector3(-5, 0, 0);
            }

            _newChar.transform.FindChild("Text").GetComponent<Text>().text = Mathf.Abs(speed._numerator).ToString();
            _newChar.transform.FindChild("Text").GetComponent<Text>().rectTransform.sizeDelta
                        = new Vector2((Mathf.Abs(speed._numerator).ToString().Length) * _width, 100);
            _newChar.transform.FindChild("Text").GetComponent<Text>().color = GREEN;
        }
        else
        {
            // 分数显示，缩放不超过一半
            if (_scale > 0.5f)
            {
                // Fractions are stacked on two rows, so even a one-digit value is drawn at no more
                // than half size.
                _scale = 0.5f;
            }

            // This is the full width at unscaled digit size. Half of it is used below to center
            // the mixed-number layout.
            float bgSplitSize = maxCnt * _width;
            if (Mathf.Abs(speed._numerator) > Mathf.Abs(speed._denominator))
            {
                // 产生所有必要的三行字符
                GameObject _newChar1 = Instantiate<GameObject>(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/Character"));
                _newChar1.transform.SetParent(bg.transform);
                _newChar1.GetComponent<RectTransform>().localScale = new Vector3(_scale, _scale, _scale);
                _newChar1.transform.FindChild("Text").GetComponent<Text>().text = num_1;
                _newChar1.transform.FindChild("Text").GetComponent<Text>().rectTransform.sizeDelta
                        = new Vector2(num_1.Length * _width, 100);
                _newChar1.transform.FindChild("Text").GetComponent<Text>().color = GREEN;

                GameObject _newChar2 = Instantiate<GameObject>(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/Character"));
                _newChar2.transform.SetParent(bg.transform);
                _newChar2.GetComponent<RectTransform>().localScale = new Vector3(_scale, _scale, _scale);
                _newChar2.transform.FindChild("Text").GetComponent<Text>().text = num_2;
                _newChar2.transform.FindChild("Text").GetComponent<Text>().rectTransform.sizeDelta
                        = new Vector2(_width, 100);
                _newChar2.transform.FindChild("Text").GetComponent<Text>().color = GREEN;

                GameObject _newChar3 = Instantiate<GameObject>(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/Character"));
                _newChar3.transform.SetParent(bg.transform);
                _newChar3.GetComponent<RectTransform>().localScale = new Vector3(_scale, _scale, _scale);
                _newChar3.transform.FindChild("Text").GetComponent<Text>().text = Mathf.Abs(speed._denominator).ToString();
                _newChar3.transform.FindChild("Text").GetComponent<Text>().rectTransform.sizeDelta
                        = new Vector2(_width, 100);
                _newChar3.transform.FindChild("Text").GetComponent<Text>().color = GREEN;

                GameObject _newLine = Instantiate<GameObject>(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/HorizontalLine"));
                _newLine.transform.SetParent(bg.transform);
                _newLine.GetComponent<RectTransform>().localScale = new Vector3(_scale, _scale, _scale);
                _newLine.transform.FindChild("Image").GetComponent<RectTransform>().sizeDelta
                    = new Vector2(114f * _scale, 2f / _scale);
                 _newLine.transform.FindChild("Image").GetComponent<Image>().color = GREEN;

                // In the compact layout, the whole part sits left of center at -50 × _scale and
                // the fraction stack sits right at 25 × _scale. The numerator and denominator go
                // 22 units above and below the line.
                if (bChangLine)
                {
                    if (speedDirReverse)
                    {
                        _newChar1.GetComponent<RectTransform>().localPosition = new Vector3(50f * _scale, 0, 0);
                        _newChar2.GetComponent<RectTransform>().localPosition = new Vector3(-25f * _scale, _offsetHeight, 0);
                        _newChar3.GetComponent<RectTransform>().localPosition = new Vector3(-25f * _scale, -_offsetHeight, 0);
                        _newLine.GetComponent<RectTransform>().localPosition = new Vector3(-25f * _scale, 0, 0);
                    }
                    else
                    {
                        _newChar1.GetComponent<RectTransform>().localPosition = new Vector3(-50f * _scale, 0, 0);
                        _newChar2.GetComponent<RectTransform>().localPosition = new Vector3(25f * _scale, _offsetHeight, 0);
                        _newChar3.GetComponent<RectTransform>().localPosition = new Vector3(25f * _scale, -_offsetHeight, 0);
                        _newLine.GetComponent<RectTransform>().localPosition = new Vector3(25f * _scale, 0, 0);
                    }
                }
                else
                {
                    // For 100/7, maxCnt is 3, _scale is about 0.333 and the half width is 85.5.
                    // The whole part lands at (28.5 × 1 − 85.5) × 0.333 ≈ −19. The fraction stack
                    // lands at (57 × 2.5 − 85.5) × 0.333 ≈ +19.
                    float _tBgSplit = bgSplitSize / 2f;  
                    if (speedDirReverse)
                    {
                        _newChar1.GetComponent<RectTransform>().localPosition
                            = new Vector3(-((28.5f * (maxCnt - 2) - _tBgSplit) * _scale), 0, 0);
                        _newChar2.GetComponent<RectTransform>().localPosition
                                = new Vector3(-((_width * (maxCnt - 0.5f) - _tBgSplit) * _scale), _offsetHeight, 0);
                        _newChar3.GetComponent<RectTransform>().localPosition
                                = new Vector3(-((_width * (maxCnt - 0.5f) - _tBgSplit) * _scale), -_offsetHeight, 0);
                        _newLine.GetComponent<RectTransform>().localPosition
                            = new Vector3(-((_width * (maxCnt - 0.5f) - _tBgSplit) * _scale), 0, 0);
                    }
                    else
                    {
                        _newChar1.GetComponent<RectTransform>().localPosition
                            = new Vector3(((28.5f * (maxCnt - 2) - _tBgSplit) * _scale), 0, 0);
                        _newChar2.GetComponent<RectTransform>().localPosition
                                = new Vector3((_width * (maxCnt - 0.5f) - _tBgSplit) * _scale, _offsetHeight, 0);
                        _newChar3.GetComponent<RectTransform>().localPosition
                                = new Vector3((_width * (maxCnt - 0.5f) - _tBgSplit) * _scale, -_offsetHeight, 0);
                        _newLine.GetComponent<RectTransform>().localPosition
                            = new Vector3((_width * (maxCnt - 0.5f) - _tBgSplit) * _scale, 0, 0);
                    }
                }
            }
            else
            {
                // 产生分子、分母和分数线
                GameObject _newChar2 = Instantiate<GameObject>(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/Character"));
                // A proper fraction is centered on x 0, so the rotated direction background needs
                // no mirroring here.
                _newChar2.transform.SetParent(bg.transform);
                _newChar2.GetComponent<RectTransform>().localScale = new Vector3(_scale, _scale, _scale);
                _newChar2.GetComponent<RectTransform>().localPosition = new Vector3(0, _offsetHeight, 0);
                _newChar2.transform.FindChild("Text").GetComponent<Text>().text = Mathf.Abs(speed._numerator).ToString();
                _newChar2.transform.FindChild("Text").GetComponent<Text>().rectTransform.sizeDelta
                        = new Vector2(Mathf.Abs(speed._numerator).ToString().Length * _width, 100);
                _newChar2.transform.FindChild("Text").GetComponent<Text>().color = GREEN;

                GameObject _newChar3 = Instantiate<GameObject>(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/Character"));
                _newChar3.transform.SetParent(bg.transform);
                _newChar3.GetComponent<RectTransform>().localScale = new Vector3(_scale, _scale, _scale);
                _newChar3.GetComponent<RectTransform>().localPosition = new Vector3(0, -_offsetHeight, 0);
                _newChar3.transform.FindChild("Text").GetComponent<Text>().text = Mathf.Abs(speed._denominator).ToString();
                _newChar3.transform.FindChild("Text").GetComponent<Text>().rectTransform.sizeDelta
                        = new Vector2(Mathf.Abs(speed._denominator).ToString().Length * _width, 100);
                _newChar3.transform.FindChild("Text").GetComponent<Text>().color = GREEN;

                GameObject _newLine = Instantiate<GameObject>(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/HorizontalLine"));
                _newLine.transform.SetParent(bg.transform);
                // Unlike the mixed-number line, this line keeps scale 1 and a fixed 70 by 2 size,
                // whatever the digit count.
                _newLine.GetComponent<RectTransform>().localScale = Vector3.one;
                _newLine.GetComponent<RectTransform>().localPosition = Vector3.zero;
                _newLine.transform.FindChild("Image").GetComponent<RectTransform>().sizeDelta = new Vector2(70, 2f);
                 _newLine.transform.FindChild("Image").GetComponent<Image>().color = GREEN;
            }
        }
    }



    public void OnPointerClick(PointerEventData data)
    {
        // On level 3 the click first counts as a completed tutorial event. Then it is passed to
        // the info panel in every case.
        if (PlaySelectLevelNode.CurrentLevel == Level.level_3)
        {
            PlayTutorialManager.Instance.CompleteOneEvent(PlayCameraCtl.Instance._tutorial);
        }
        InfoPanelNode.Instance.ClickOneSpeedPanel(m_ThisAxis);
    }


    /// <summary>
    /// 设置并隐藏高亮的背景框
    /// </summary>
    /// <param name="highLighted"></param>
    public void SetHighLight(bool highLighted)
    {
        // Highlighted badges use the icon_bg_03 background and white right-area graphics.
        // Unhighlighted badges go back to icon_bg_01 and green.
        if (highLighted)
        {
            // 点击后改背景颜色
            Image bg = transform.FindChild("BG").GetComponent<Image>();
            bg.sprite = ResourceLoadUtils.Load<Sprite>("UI/InfoPanel/icon_bg_03");
            SetAllChildUIColor(transform.FindChild("BG/RightArea"), Color.white);
        }
        else
        {
            // 点击后改背景颜色
            Image bg = transform.FindChild("BG").GetComponent<Image>();
            bg.sprite = ResourceLoadUtils.Load<Sprite>("UI/InfoPanel/icon_bg_01");
            SetAllChildUIColor(transform.FindChild("BG/RightArea"), GREEN);
        }
    }

    /// <summary>
    /// 关闭当前节点
    /// </summary>
    public void Close()
    {
        m_RectMap.Remove(m_ThisAxis);
        m_AnchorMap.Remove(m_ThisAxis);
        m_NodeMap.Remove(m_ThisAxis);
        Destroy(gameObject);
    }

    void SetAllChildUIColor(Transform ts, Color color)
    {
        // The true argument includes inactive children. MaskableGraphic covers both Image and
        // Text, so digits and lines are recolored together.
        MaskableGraphic[] images = ts.GetComponentsInChildren<MaskableGraphic>(true);
        foreach (MaskableGraphic img in images)
        {
            img.color = color;
        }
    }

    /// <summary>
    /// 雷达按转速来修改面板位置获取UI位置
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static Vector3 GetPanelPostionByAxis(GearData.GearAxisData data)
    {
        // Unknown axles get the origin, so a caller cannot tell a missing badge from one placed at
        // zero.
        if (m_RectMap.ContainsKey(data))
        {
            // 说明传进来的数据是对的
            return m_RectMap[data].position;
        }
        else
        {
            // 否则返回为0
            return Vector2.zero;
        }
    }
    /// <summary>
    /// 重建按距离由近到远的地对应图标列表
    /// </summary>
    public static void CalcNearListOfPanels()
    {
        

        // This is an insertion sort by squared distance from the main camera. Squared lengths keep
        // the same order as real distances, without a square root.
        m_NearAnchorList.Clear();

        List<float> _nearLenList = new List<float>();
        foreach (KeyValuePair<GearData.GearAxisData, GameObject> pair in m_AnchorMap)
        {
            // 计算出距离
            float _newLen = (pair.Value.transform.position - Camera.main.transform.position).sqrMagnitude;
            bool _haveInserted = false;

            if (m_NearAnchorList.Count == 0)
            {
                // 直接放进去
                m_NearAnchorList.Add(pair.Key);
                _nearLenList.Add(_newLen);
            }
            else
            {

                // The scan runs from the farthest entry toward the nearest and inserts after the
                // first entry that is strictly closer. With distances [1, 4, 9], a new 4 stops at
                // index 0 and goes to index 1, ahead of the existing 4.
                for (int i = _nearLenList.Count - 1; i >= 0; i--)
                {
                    if (_newLen > _nearLenList[i])
                    {
                        // 放在这个值的后一个
                        m_NearAnchorList.Insert(i + 1, pair.Key);
                        _nearLenList.Insert(i + 1, _newLen);
                        _haveInserted = true;
                        break;
                    }
                }

                // Nothing already in the list was closer, so the new axle becomes the nearest.
                if (!_haveInserted)
                {
                    // 放在最前面
                    m_NearAnchorList.Insert(0, pair.Key);
                    _nearLenList.Insert(0, _newLen);
                }
            }

        }

        // 调换物体在Canvas上的显示先后顺序（如果比第0个还近，则跑到最后）
        for (int i = 0; i < m_NearAnchorList.Count; i++)
        {
            // The nearest badge gets the highest sibling index and so is drawn last, on top. With
            // three badges, the nearest gets 2 and the farthest gets 0.
            m_NodeMap[m_NearAnchorList[i]].transform.SetSiblingIndex(m_NearAnchorList.Count - 1 - i);
        }

        

        return;
    }

    /// <summary>
    /// 清空图标列表
    /// </summary>
    public static void ClearMaps()
    {
        // All three maps are cleared, so a later Init for the same axle can add it again.
        m_AnchorMap.Clear();
        m_RectMap.Clear();
        m_NodeMap.Clear();
        return;
    }

    /// <summary>
    /// 计算缩放分辨率的比例
    /// </summary>
    /// <returns></returns>
    public static float CalcRatio()
    {
        // The current screen height is divided by the current page canvas's reference height. For
        // example, 1080 / 720 = 1.5.
        m_Ratio = Screen.height / Miroza.UI.PageManager.Instance.CurrentPage.RootCanvas.GetComponent<CanvasScaler>().referenceResolution.y;
        return m_Ratio;
    }
}
