/*
 * Shows an animated formula for a chain of up to four axes. It starts from the starting axis's
 * speed, multiplies it by the tooth ratio of each meshing pair, and ends with the result axis's
 * speed. Init computes the background size from the axes' speeds. A coroutine then places each
 * symbol left to right from a running cursor, m_CurrentEnd. After each placement it waits until an
 * icon's animation callback clears m_Waiting. The two wheels of each pair flash while their pair
 * is drawn, and Close stops both the flashing and the coroutine.
 */
using Miroza.UI;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FormulaBoxNode : Node
{
    /// <summary>
    /// The chain runs backwards: index 0 is the axis whose speed is the result, and index
    /// m_FormulaLength - 1 is the axis the formula starts from. Entries after index 3 are never
    /// used.
    /// </summary>
    private List<GearData.GearAxisData> m_FormulaAxisList = new List<GearData.GearAxisData>();
    /// <summary>
    /// Factor from layout units to position units. Every layout width is multiplied by it before it
    /// moves m_CurrentEnd or places a symbol.
    /// </summary>
    private float m_Ratio;
    private int m_FormulaPadWidth;
    /// <summary>
    /// Number of axes shown: the list count capped at 4. Each pair of neighbouring axes gives one
    /// gear pair, so there are at most three pairs.
    /// </summary>
    private int m_FormulaLength;
    /// <summary>
    /// Holds the wheels of every pair found so far. Flash(true) lights the whole list each time,
    /// and only Flash(false) empties it.
    /// </summary>
    private List<GameObject> m_FlashGearList = new List<GameObject>();
    /// <summary>
    /// Set when the starting axis carries a motor, spring or escape wheel; the start speed is then
    /// shown as a whole number.
    /// </summary>
    private bool m_StartWithMotor;
    private int m_StartWidth;
    private int m_ResultWidth;
    private bool m_StartIsInt;
    /// <summary>
    /// Running cursor: the left edge, in position units, where the next symbol goes. Each placement
    /// centres a symbol at x + width * m_Ratio / 2 and then moves x by (width + SignInterval) *
    /// m_Ratio; y never changes.
    /// </summary>
    private Vector2 m_CurrentEnd;
    /// <summary>
    /// Raised before each wait loop in AnimationStream and cleared by AnimationCallback, which lets
    /// the coroutine move on.
    /// </summary>
    private bool m_Waiting;
    /// <summary>
    /// These sizes are in unscaled layout units; they are multiplied by m_Ratio wherever they move
    /// a position.
    /// </summary>
    private readonly int GearIconWidth = 156;
    private readonly int CrossWidth = 50;
    private readonly int SignInterval = 20;
    private readonly int EqualSignWidth = 74;
    private readonly int CharacterWidth = 53;
    private readonly int FormulaPadHeight = 423;
    private readonly int FormularPadWidthOffset = 130;
    private readonly int FormularStartOffset = 20;
    private readonly float ResultPanelScale = 1.5f;
    private readonly float StartPanelScale = 1.5f;

    /// <summary>
    /// Expects args[0] to be the axis list with the result axis first. The widths must be computed
    /// before the coroutine starts, because its first step reads the m_CurrentEnd that
    /// CalcFormulaWidth sets.
    /// </summary>
    public override void Init(params object[] args)
    {
        base.Init(args);
        m_FormulaAxisList = (List<GearData.GearAxisData>)args[0];
        m_FlashGearList.Clear();
        m_Ratio = TDRAxisRotateSpeedBoxNode.CalcRatio();
        CalcFormulaData();
        StartCoroutine(AnimationStream());
    }

    private void CalcFormulaData()
    {
        m_FormulaLength = 0;
        if (m_FormulaAxisList.Count > 4)
        {
            m_FormulaLength = 4;
        }
        else
        {
            m_FormulaLength = m_FormulaAxisList.Count;
        }
        // With zero or one axis there is no gear pair to show, so the node closes itself and no
        // widths are computed.
        if (m_FormulaLength <= 1)
        {
            Close(true);
            return;
        }
        // Order matters: CalcFormulaWidth adds m_StartWidth and m_ResultWidth, so both must be set
        // first.
        CalcStartWidth();
        CalcResultWidth();
        CalcFormulaWidth();
    }

    private void CalcStartWidth()
    {
        m_StartWithMotor = false;
        m_StartIsInt = false;
        // Only the starting axis, the last one in the formula, is checked. The first motor, spring
        // or escape wheel among its special objects ends the search.
        foreach (int gearSpecialIndex in m_FormulaAxisList[m_FormulaLength - 1]._relaSpecialList)
        {
            GearData.GearSpecialObjData gearSpecial = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(gearSpecialIndex);
            if (gearSpecial._objType == GearObjType.GearMotor ||
                gearSpecial._objType == GearObjType.GearSpring ||
                gearSpecial._objType == GearObjType.EscapeWheel)
            {
                m_StartWithMotor = true;
                break;
            }
        }
        // The start always takes one gear icon's width, whatever its speed.
        m_StartWidth = GearIconWidth;
        if (m_StartWithMotor)
        {
            m_StartIsInt = true;
        }
    }

    private void CalcResultWidth()
    {
        // The result is the speed of the axis at index 0. The numerator's sign is dropped so a
        // minus sign does not count as a character.
        GearMiscUtils.Fraction resultFrac = GearModuleManager.GetSpeedByGameObject(m_FormulaAxisList[0]._relaAxisGo);
        SetWidthByFraction(ref m_ResultWidth, new GearMiscUtils.Fraction(Mathf.Abs(resultFrac._numerator), resultFrac._denominator));
    }
    private void CalcFormulaWidth()
    {
        // Sums the two runs of symbols: the start, one gear icon with cross and spacing per pair,
        // and an equal sign; then the start again, each pair's ratio digits with cross and
        // spacing, a second equal sign and the result. Example with three axes, ratios 1/2 and 3,
        // result 3/2: 156 + 2 * 246 + 74 = 722, plus 156 is 878, plus (90 + 53) twice is 1164,
        // plus 40 + 74 + 53 is 1331, plus 130 gives 1461.
        int gearMatNumber = m_FormulaLength - 1;
        m_FormulaPadWidth = m_StartWidth + gearMatNumber * (GearIconWidth + SignInterval * 2 + CrossWidth) + EqualSignWidth;
        m_FormulaPadWidth += m_StartWidth;
        for (int i = 0; i < gearMatNumber; i++)
        {
            m_FormulaPadWidth += (SignInterval * 2 + CrossWidth);
            int temp = 0;
            // The pair shows its tooth ratio, which is the driven axis's speed over the driving one's.
            GearMiscUtils.Fraction driven = GearModuleManager.GetSpeedByGameObject(m_FormulaAxisList[i]._relaAxisGo);
            GearMiscUtils.Fraction driving = GearModuleManager.GetSpeedByGameObject(m_FormulaAxisList[i + 1]._relaAxisGo);
            // The absolute values keep minus signs out of the digit count.
            SetWidthByFraction(ref temp, new GearMiscUtils.Fraction(Mathf.Abs(driven._numerator * driving._denominator), Mathf.Abs(driven._denominator * driving._numerator)));
            m_FormulaPadWidth += temp;
        }
        m_FormulaPadWidth += SignInterval * 2 + EqualSignWidth + m_ResultWidth;

        m_FormulaPadWidth += FormularPadWidthOffset;
        // The cursor starts half the scaled width left of BG's position, plus FormularStartOffset,
        // so BG's pivot is taken to be its centre.
        RectTransform rectTf = transform.FindChild("BG").GetComponent<RectTransform>();
        rectTf.sizeDelta = new Vector2(m_FormulaPadWidth, FormulaPadHeight);
        m_CurrentEnd = new Vector2(rectTf.position.x - m_FormulaPadWidth * m_Ratio / 2 + FormularStartOffset, rectTf.position.y);
    }

    /// <summary>
    /// The width is the digit count of the longer part times CharacterWidth. A whole number
    /// (denominator 1) counts the numerator only and returns true. Example: 12/345 gives 3 * 53 =
    /// 159 and false; 7/1 gives 53 and true. The callers here use only the width.
    /// </summary>
    private bool SetWidthByFraction(ref int width, GearMiscUtils.Fraction endFrac)
    {
        int numeratorWidth = endFrac._numerator.ToString().Length;
        int denominatorWidth = endFrac._denominator.ToString().Length;
        if (endFrac._denominator == 1)
        {
            width = numeratorWidth * CharacterWidth;
            return true;
        }
        if (numeratorWidth > denominatorWidth)
        {
            width = numeratorWidth * CharacterWidth;
        }
        else
        {
            width = denominatorWidth * CharacterWidth;
        }
        return false;
    }

    /// <summary>
    /// Builds the formula in order: start panel, gear pairs, equal sign, numeric terms, second
    /// equal sign, result panel. Each step waits for m_Waiting to clear before the next one begins.
    /// </summary>
    private IEnumerator AnimationStream()
    {
        yield return new WaitForSeconds(0.2f);
        List<GearMiscUtils.Fraction> fracList = new List<GearMiscUtils.Fraction>();
        //1.
        GameObject firstObj = m_FormulaAxisList[m_FormulaLength - 1]._relaAxisGo;
        Vector3 firstEndPos = new Vector3(m_CurrentEnd.x + GearIconWidth * m_Ratio / 2, m_CurrentEnd.y, 0);
        GearMiscUtils.Fraction startFrac = GearModuleManager.GetSpeedByGameObject(firstObj);
        GameObject startPanel = Instantiate(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/StartPanel"));//窗口实例化的地方
        startPanel.transform.localScale *= 10;
        FormulaGearIcon startNode = startPanel.GetComponent<FormulaGearIcon>();
        // A motor start and an integer start both show only the absolute numerator over 1; any
        // other start keeps its denominator.
        if (m_StartWithMotor)
        {
            fracList.Add(new GearMiscUtils.Fraction(Mathf.Abs(startFrac._numerator), 1)); 
        }
        else if (m_StartIsInt)
        {
            fracList.Add(new GearMiscUtils.Fraction(Mathf.Abs(startFrac._numerator), 1));
        }
        else
        {
            fracList.Add(new GearMiscUtils.Fraction(Mathf.Abs(startFrac._numerator), Mathf.Abs(startFrac._denominator)));
        }
        GearData.GearAxisData axis = m_FormulaAxisList[m_FormulaLength - 1];
        // The start panel takes a copy of the starting axis's DirectionBg from that axis's row in
        // m_RectMap. It flies from the row's position to the first slot while the row bounces.
        Transform startTarget = TDRAxisRotateSpeedBoxNode.m_RectMap[axis].transform.FindChild("RightArea/DirectionBg");
        Transform startObj = Instantiate<Transform>(startTarget);
        startObj.transform.SetParent(startPanel.transform);
        // The copied element is enlarged by StartPanelScale inside the panel.
        startObj.GetComponent<RectTransform>().localScale = Vector3.one * StartPanelScale;
        startObj.GetComponent<RectTransform>().localPosition = Vector3.zero;
        Vector3 firstObjPos = startTarget.GetComponent<RectTransform>().position;
        startNode.Init(transform, FormulaGearIcon.FormulaGearIconType.StartPanel, firstObjPos, firstEndPos, AnimationCallback, 1f);
        UIBounceAnimaition.Bounce(TDRAxisRotateSpeedBoxNode.m_RectMap[axis].transform, 1.2f, 1.05f, 0.05f);
        // The cursor moves past the start by m_StartWidth and one SignInterval, scaled.
        m_CurrentEnd = new Vector2(m_CurrentEnd.x + (m_StartWidth + SignInterval) * m_Ratio, m_CurrentEnd.y);

        // m_Waiting is raised only after Init returns, so this loop ends only if the icon calls
        // AnimationCallback after Init, not during it.
        m_Waiting = true;
        while (m_Waiting)
        {

            yield return null;
        }
        //2.
        for (int i = m_FormulaLength - 1; i > 0; i--)
        {
            int lastTeethNumber = 0;
            int nextTeethNumber = 0;
            GameObject lastObj = null;
            GameObject nextObj = null;
            int lastLayer = 0;
            int nextLayer = 0;
            // First looks for a wheel on axis i that meshes directly with a wheel on axis i - 1.
            // Only if none does, it looks for a wheel linked to it by a chain. The first match
            // supplies both tooth counts, both wheel objects and both layers.
            foreach (int gearWheelIndex in m_FormulaAxisList[i]._relaWheelList)
            {
                GearData.GearWheelData gearWheel = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(gearWheelIndex);
                bool found = false;
                foreach (int nearWheelIndex in gearWheel._nearGearList)
                {
                    GearData.GearWheelData nearWheel = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(nearWheelIndex);
                    if (nearWheel._relaAxis == GearHelpManager.Instance.GearDataBase.GetGearAxisIndexByGameObject(m_FormulaAxisList[i - 1]._relaAxisGo))
                    {
                        // The tooth count is the int value of the wheel's _gearType.
                        lastTeethNumber = (int)gearWheel._gearType;
                        nextTeethNumber = (int)nearWheel._gearType;
                        lastObj = gearWheel._relaWheelGo;
                        nextObj = nearWheel._relaWheelGo;
                        lastLayer = gearWheel._layer;
                        nextLayer = nearWheel._layer;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    foreach (int relaChainIndex in gearWheel._relaChainList)
                    {
                        List<GearData.ChainData> chainDataList = GearHelpManager.Instance.GearDataBase.GetGearChainDataByIndex(relaChainIndex);
                        foreach (GearData.ChainData chain in chainDataList)
                        {
                            GearData.GearWheelData chainWheel = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(chain._gear);
                            if (chainWheel._relaAxis == GearHelpManager.Instance.GearDataBase.GetGearAxisIndexByGameObject(m_FormulaAxisList[i - 1]._relaAxisGo))
                            {
                                lastTeethNumber = (int)gearWheel._gearType;
                                nextTeethNumber = (int)chainWheel._gearType;
                                lastObj = gearWheel._relaWheelGo;
                                nextObj = chainWheel._relaWheelGo;
                                lastLayer = gearWheel._layer;
                                nextLayer = chainWheel._layer;
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            break;
                        }
                    }
                }
                // A non-zero tooth count marks a match and ends the search over axis i's wheels.
                if (lastTeethNumber != 0)
                {
                    break;
                }
            }

            // Both wheels join the flash list, and Flash(true) relights every pair added so far.
            // Earlier pairs therefore keep flashing until the first equal sign has appeared.
            m_FlashGearList.Add(lastObj);
            m_FlashGearList.Add(nextObj);
            Flash(true);
            // This cross keeps its prefab colour; the crosses between numeric terms are turned
            // white.
            GameObject cross = Instantiate(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/Cross"));//窗口实例化的地方
            FormulaGearIcon crossNode1 = cross.GetComponent<FormulaGearIcon>();
            Vector3 crossPos1 = new Vector3(m_CurrentEnd.x + CrossWidth * m_Ratio / 2, m_CurrentEnd.y, 0);
            crossNode1.Init(transform, FormulaGearIcon.FormulaGearIconType.Cross, crossPos1, crossPos1, AnimationCallback, 0.2f);
            m_CurrentEnd = new Vector2(m_CurrentEnd.x + (CrossWidth + SignInterval) * m_Ratio, m_CurrentEnd.y);

            m_Waiting = true;
            while (m_Waiting)
            {
                yield return null;
            }

            GameObject numerator = Instantiate(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/GearIcon"));//窗口实例化的地方
            FormulaGearIcon node2 = numerator.GetComponent<FormulaGearIcon>();
            // The wheel's world position becomes a screen point, so the icon starts over the 3D
            // gear. It flies to a slot 100 scaled units above the cursor's line; its partner flies
            // to a slot 100 below. Layers are halved with integer division before they are passed
            // on.
            Vector3 startPos = Camera.main.WorldToScreenPoint(lastObj.transform.position);
            Vector3 endPos = new Vector3(m_CurrentEnd.x + GearIconWidth * m_Ratio / 2, m_CurrentEnd.y + 100 * m_Ratio, 0);
            node2.Init(transform, FormulaGearIcon.FormulaGearIconType.GearIcon, startPos, endPos, AnimationCallback, 1f, lastLayer / 2, lastTeethNumber);

            GameObject denorminator = Instantiate(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/GearIcon"));//窗口实例化的地方
            FormulaGearIcon node3 = denorminator.GetComponent<FormulaGearIcon>();
            Vector3 startPos2 = Camera.main.WorldToScreenPoint(nextObj.transform.position);
            Vector3 endPos2 = new Vector3(m_CurrentEnd.x + GearIconWidth * m_Ratio / 2, m_CurrentEnd.y - 100 * m_Ratio, 0);
            node3.Init(transform, FormulaGearIcon.FormulaGearIconType.GearIcon, startPos2, endPos2, AnimationCallback, 1f, nextLayer / 2, nextTeethNumber);
            // The term saved for the numeric part is the raw tooth ratio and is not reduced: 12
            // and 36 teeth give 12/36.
            fracList.Add(new GearMiscUtils.Fraction(lastTeethNumber, nextTeethNumber));
            GameObject line = Instantiate(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/HorizontalLine"));//窗口实例化的地方
            line.transform.SetParent(transform);
            line.GetComponent<RectTransform>().localScale = Vector3.one;
            line.GetComponent<RectTransform>().position = new Vector3(m_CurrentEnd.x + GearIconWidth * m_Ratio / 2, m_CurrentEnd.y, 0);
            m_CurrentEnd = new Vector2(m_CurrentEnd.x + (GearIconWidth + SignInterval) * m_Ratio, m_CurrentEnd.y);

            // Both icons share one raised m_Waiting, so the wait ends as soon as the first of them
            // calls back.
            m_Waiting = true;
            while (m_Waiting)
            {
                yield return null;
            }
        }

        //3.
        GameObject equalSign = Instantiate(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/EqualSign"));//窗口实例化的地方
        FormulaGearIcon equalSignNode = equalSign.GetComponent<FormulaGearIcon>();
        Vector3 equalSignPos = new Vector3(m_CurrentEnd.x + EqualSignWidth * m_Ratio / 2, m_CurrentEnd.y, 0);
        equalSignNode.Init(transform, FormulaGearIcon.FormulaGearIconType.EqualSign, equalSignPos, equalSignPos, AnimationCallback, 0.2f);
        m_CurrentEnd = new Vector2(m_CurrentEnd.x + (EqualSignWidth + SignInterval) * m_Ratio, m_CurrentEnd.y);

        m_Waiting = true;
        while (m_Waiting)
        {
            yield return null;
        }
        // Stops and clears all flashing pairs before the numeric part.
        Flash(false);
        // Covers every term, SignInterval on both sides of each term and a cross between terms.
        // Example with 5/1, 12/36 and 20/10: 53 + 106 + 106 = 265, plus 20 * 3 * 2 = 120, plus 50
        // * 2 = 100, gives 485.
        int darkBGWidth = 0;
        for (int i = 0; i < m_FormulaLength; i++)
        {
            GearMiscUtils.Fraction frac = fracList[i];
            int width = 0;
            if (frac._numerator.ToString().Length >= frac._denominator.ToString().Length)
            {
                width = frac._numerator.ToString().Length * CharacterWidth;
            }
            else
            {
                width = frac._denominator.ToString().Length * CharacterWidth;
            }
            darkBGWidth += width;
        }
        darkBGWidth += SignInterval * m_FormulaLength * 2;
        darkBGWidth += CrossWidth * (m_FormulaLength - 1);
        GameObject formulaDarkBG = Instantiate(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/FormulaDarkBG"));//窗口实例化的地方
        formulaDarkBG.transform.SetParent(transform);
        formulaDarkBG.GetComponent<RectTransform>().localScale = Vector3.one;
        formulaDarkBG.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(darkBGWidth, 240);
        // In that example the centre lies 485 / 2 - 20 = 222 scaled units right of the cursor; the
        // integer halving drops the odd unit.
        formulaDarkBG.GetComponent<RectTransform>().position = new Vector2(m_CurrentEnd.x + (darkBGWidth / 2 - SignInterval) * m_Ratio, m_CurrentEnd.y);

        //4.
        for (int i = 0; i < m_FormulaLength; i++)
        {
            GearMiscUtils.Fraction frac = fracList[i];
            int width = 0;
            if (frac._numerator.ToString().Length >= frac._denominator.ToString().Length)
            {
                width = frac._numerator.ToString().Length * CharacterWidth;
            }
            else
            {
                width = frac._denominator.ToString().Length * CharacterWidth;
            }
            // A whole number is drawn as one centred string. Any other term gets its numerator 50
            // scaled units above the line, its denominator 50 below, and a white bar of the term's
            // width between them.
            if (frac._denominator == 1)
            {
                GameObject numerator = Instantiate(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/Character"));//窗口实例化的地方
                FormulaGearIcon node = numerator.GetComponent<FormulaGearIcon>();
                Vector3 firstPos = new Vector3(m_CurrentEnd.x + width * m_Ratio / 2, m_CurrentEnd.y, 0);
                node.Init(transform, FormulaGearIcon.FormulaGearIconType.Character, firstPos, firstPos, AnimationCallback, 0.2f, frac._numerator.ToString());
            }
            else
            {
                GameObject numerator = Instantiate(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/Character"));//窗口实例化的地方
                FormulaGearIcon node = numerator.GetComponent<FormulaGearIcon>();
                Vector3 numeratorPos = new Vector3(m_CurrentEnd.x + width * m_Ratio / 2, m_CurrentEnd.y + 50 * m_Ratio, 0);
                node.Init(transform, FormulaGearIcon.FormulaGearIconType.Character, numeratorPos, numeratorPos, AnimationCallback, 0.2f, frac._numerator.ToString());

                GameObject denorminator = Instantiate(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/Character"));//窗口实例化的地方
                FormulaGearIcon node2 = denorminator.GetComponent<FormulaGearIcon>();
                Vector3 denorminatorPos = new Vector3(m_CurrentEnd.x + width * m_Ratio / 2, m_CurrentEnd.y - 50 * m_Ratio, 0);
                node2.Init(transform, FormulaGearIcon.FormulaGearIconType.Character, denorminatorPos, denorminatorPos, AnimationCallback, 0.2f, frac._denominator.ToString());

                GameObject line = Instantiate(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/HorizontalLine"));//窗口实例化的地方
                line.transform.SetParent(transform);
                line.GetComponent<RectTransform>().localScale = Vector3.one;
                line.transform.FindChild("Image").GetComponent<RectTransform>().sizeDelta = new Vector2(width, 8);
                line.transform.FindChild("Image").GetComponent<Image>().color = Color.white;
                line.GetComponent<RectTransform>().position = new Vector3(m_CurrentEnd.x + width * m_Ratio / 2, m_CurrentEnd.y, 0);
            }

            m_CurrentEnd = new Vector2(m_CurrentEnd.x + (width + SignInterval) * m_Ratio, m_CurrentEnd.y);

            // In the fraction case two characters share this wait, and the first callback ends it.
            m_Waiting = true;
            while (m_Waiting)
            {
                yield return null;
            }
            //5.
            if (i != m_FormulaLength - 1)
            {
                GameObject cross = Instantiate(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/Cross"));//窗口实例化的地方
                cross.transform.GetChild(0).GetComponent<Image>().color = Color.white;
                cross.transform.GetChild(1).GetComponent<Image>().color = Color.white;
                FormulaGearIcon crossNode1 = cross.GetComponent<FormulaGearIcon>();
                Vector3 crossPos1 = new Vector3(m_CurrentEnd.x + CrossWidth * m_Ratio / 2, m_CurrentEnd.y, 0);
                crossNode1.Init(transform, FormulaGearIcon.FormulaGearIconType.Cross, crossPos1, crossPos1, AnimationCallback, 0.2f);
                m_CurrentEnd = new Vector2(m_CurrentEnd.x + (CrossWidth + SignInterval) * m_Ratio, m_CurrentEnd.y);

                m_Waiting = true;
                while (m_Waiting)
                {
                    yield return null;
                }
            }
        }

        //6.
        GameObject equalSign2 = Instantiate(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/EqualSign"));//窗口实例化的地方
        FormulaGearIcon equalSignNode2 = equalSign2.GetComponent<FormulaGearIcon>();
        Vector3 characterPos2 = new Vector3(m_CurrentEnd.x + EqualSignWidth * m_Ratio / 2, m_CurrentEnd.y, 0);
        equalSignNode2.Init(transform, FormulaGearIcon.FormulaGearIconType.EqualSign, characterPos2, characterPos2, AnimationCallback, 0.2f);
        m_CurrentEnd = new Vector2(m_CurrentEnd.x + (EqualSignWidth + SignInterval) * m_Ratio, m_CurrentEnd.y);

        m_Waiting = true;
        while (m_Waiting)
        {
            yield return null;
        }

        //End.
        GameObject resultPanel = Instantiate(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/ResultPanel"));
        GameObject characterParent = resultPanel.transform.FindChild("CharacterParent").gameObject;
        // The copied result element is enlarged by ResultPanelScale through its parent.
        characterParent.transform.localScale *= ResultPanelScale;
        FormulaGearIcon resultNode = resultPanel.GetComponent<FormulaGearIcon>();
        // The result slot is at least 140 units wide. Below that, the width is raised to 140 and
        // the background keeps its prefab size; otherwise the background is stretched to the
        // width.
        if (m_ResultWidth < 140)
        {
            m_ResultWidth = 140;
        }
        else
        {
            resultPanel.transform.FindChild("FormulaBGResult").GetComponent<RectTransform>().sizeDelta = new Vector2(m_ResultWidth, 240);
        }
        GearData.GearAxisData finalAxis = m_FormulaAxisList[0];
        // The result panel carries a copy of the result axis's DirectionBg and moves the opposite
        // way to the start panel: from the formula's end to that axis's row.
        Transform endObj = Instantiate<Transform>(TDRAxisRotateSpeedBoxNode.m_RectMap[finalAxis].transform.FindChild("RightArea/DirectionBg"));
        endObj.transform.SetParent(characterParent.transform);
        endObj.GetComponent<RectTransform>().localScale = Vector3.one;
        endObj.GetComponent<RectTransform>().localPosition = Vector3.zero;
        Vector3 resultStartPos = new Vector3(m_CurrentEnd.x + m_ResultWidth * m_Ratio / 2, m_CurrentEnd.y, 0);
        Vector3 resultTargetPos = (TDRAxisRotateSpeedBoxNode.m_RectMap[finalAxis].transform.FindChild("RightArea/DirectionBg").GetComponent<RectTransform>()).position;
        // Nothing waits after this step; the callback also bounces the result axis's row when the
        // panel arrives.
        resultNode.Init(transform, FormulaGearIcon.FormulaGearIconType.ResultPanel, resultStartPos, resultTargetPos, () => {
            AnimationCallback();
            UIBounceAnimaition.Bounce(TDRAxisRotateSpeedBoxNode.m_RectMap[finalAxis].transform, 1.2f, 1.05f, 0.05f);
        }, 1f);
    }

    /// <summary>
    /// Passed to every FormulaGearIcon.Init as the completion callback. Clearing m_Waiting ends
    /// whichever wait loop the coroutine is in.
    /// </summary>
    private void AnimationCallback()
    {
        m_Waiting = false;
    }

    /// <summary>
    /// Flashing is turned off before the coroutine stops, because a coroutine halted in the middle
    /// of the pairs never reaches its own Flash(false).
    /// </summary>
    private void StopFormulaAnimation()
    {
        Flash(false);
        StopAllCoroutines();
    }

    /// <summary>
    /// Each listed wheel needs a HighlightableObject. Turning on lights every listed wheel from red
    /// to yellow at 0.5. Turning off also restores each wheel's normal material and empties the
    /// list.
    /// </summary>
    private void Flash(bool show)
    {
        for (int i = 0; i < m_FlashGearList.Count; i++)
        {
            GameObject flashGo = m_FlashGearList[i];
            HighlightableObject ho = flashGo.GetComponent<HighlightableObject>();
            if (show)
            {
                ho.FlashingOn();
                Flashing.StartFlashing(flashGo, Color.red, Color.yellow, 0.5f);
            }
            else
            {
                ho.FlashingOff();
                Flashing.Stop(flashGo);
                GearMatUse.ResetNormalMatByObj(flashGo.transform);
            }
        }
        if (show == false)
        {
            m_FlashGearList.Clear();
        }
    }

    /// <summary>
    /// Every close first stops the flashing and the coroutine, then hands over to the base close.
    /// </summary>
    public override void Close(bool destroy = false)
    {
        StopFormulaAnimation();
        base.Close(destroy);
    }
}
