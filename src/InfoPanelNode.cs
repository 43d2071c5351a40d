/*
 * Runs a single info panel that reacts to gear-scene events and tracks a status: not rotating,
 * ready to show speed, showing speed panels, or showing a speed formula. Init registers the
 * instance and hooks the pause, play, selection, click-nothing and layer-change events. Selecting
 * a gear wheel opens a tip panel for it. While speeds are shown, that selection also rebuilds one
 * speed panel per rotating axis. Clicking a speed panel dims the scene, hides other nodes,
 * searches the gear graph from that axis to a motor, spring or escape wheel, highlights that path
 * and opens a formula box. Clicking empty space takes that view down again.
 */
using System.Collections.Generic;
using UnityEngine;
using Miroza.UI;
using static GearData;

public class InfoPanelNode : Node
{
    #region members

    public enum InfoPanelStatus
    {
        Idle,                 //静止状态
        NotRotating,          //尚未开始旋转
        ReadyToShowSpeed,     //开始旋转，准备显示转速
        ShowSpeed,            //显示转速
        ShowSpeedFormula,     //显示转速算式
    }

    public static InfoPanelNode Instance;

    /// <summary>
    /// Because the list is static, it outlives any one instance. CreateSpeedNodes fills it and only
    /// ClearAllSpeedNode empties it.
    /// </summary>
    static public List<TDRAxisRotateSpeedBoxNode> m_SpeedNodeList = new List<TDRAxisRotateSpeedBoxNode>();
    /// <summary>
    /// Holds the axes that currently have a speed panel. ClickOneSpeedPanel accepts only these.
    /// </summary>
    List<GearAxisData> m_ShowSpeedAxisList = new List<GearAxisData>();
    List<GearAxisData> m_AllRotatingAxis = new List<GearAxisData>();
    /// <summary>
    /// Holds the path that FindAxisList found from the clicked axis to its driving source, and is
    /// handed to the formula box.
    /// </summary>
    List<GearAxisData> m_FormulaAxisList = new List<GearAxisData>();

    InfoPanelStatus m_ShowStatus;
    GearWheelData m_CurrentShowWheel = null;
    GearAxisData m_CurrentShowAxis = null;
    public GearAxisData CurrentShowAxis
    {
        get { return m_CurrentShowAxis; }
    }
    TDRAxisBoxNode m_CurrentStaticTipPanel = null;
    FormulaBoxNode m_CurrentFormularBoxNode = null;
    const string AnchorName = "TipBoxAnchor";
    // 齿轮轴的一半高度，转速值的面板需要显示在轴的正上方，需要根据齿轮轴的高度向上移动到齿轮顶端。具体移动高度为齿轮轴高度的一半
    const float HalfAxisLength = 8f;
    #endregion members

    public override void Init(params object[] args)
    {
        base.Init(args);

        // A duplicate is destroyed and the rest of Init is skipped.
        if (Instance != null)
        {
            Debug.LogError("there must be only one InfoPanelNode exist!");
            Destroy(gameObject);
            return;
        }
        else
        {
            Instance = this;
        }

        // 开始旋转之前，将当前齿轮设为空
        m_CurrentStaticTipPanel = null;
        m_CurrentShowAxis = null;

        // These handlers are added once, by the one live instance, and never removed here.
        GearHelpManager.Instance.GearOperateBase.PauseAutoRotCallback += PauseRot;
        GearHelpManager.Instance.GearOperateBase.PlayAutoRotCallback += StartRot;
        GearHelpManager.Instance.GearOperateBase.SelectGameObjectCallback += SetCurrentShowGameObject;
        GearHelpManager.Instance.GearOperateBase.ClickNothing += ClickNothing;
        GearHelpManager.Instance.GearOperateBase.ChangeLayerCallback += ChangeLayerCallback;

        m_ShowStatus = InfoPanelStatus.NotRotating;
        // Ratios are computed here so they exist before any speed panel. ShowSpeedNodes recomputes
        // them on each rebuild.
        TDRAxisRotateSpeedBoxNode.CalcRatio();
    }

    #region EVENT_HANDLE

    /// <summary>
    /// A click on empty space steps back one level. In NotRotating or ReadyToShowSpeed, only the
    /// tip panel closes. In ShowSpeed, the tip panel also closes and, if an axis was chosen, the
    /// panels are rebuilt without it. In ShowSpeedFormula, the formula view is taken down and the
    /// status returns to ShowSpeed, with the tip panel left as it was.
    /// </summary>
    private void ClickNothing()
    {
        switch (m_ShowStatus)
        {
            case InfoPanelStatus.NotRotating:
            case InfoPanelStatus.ReadyToShowSpeed:
                ClearCurrentStaticPanel();
                break;

            case InfoPanelStatus.ShowSpeed:
                ClearCurrentStaticPanel();
                if (m_CurrentShowAxis != null)
                {
                    m_CurrentShowAxis = null;
                    ShowSpeedNodes();
                }
                break;

            case InfoPanelStatus.ShowSpeedFormula:
                StopFormulaStream();
                m_ShowStatus = InfoPanelStatus.ShowSpeed;
                break;
            default: break;
        }
    }

    private void ChangeLayerCallback()
    {
        ClearCurrentStaticPanel();
    }

    void ClearCurrentStaticPanel()
    {
        if (m_CurrentStaticTipPanel != null)
        {
            m_CurrentStaticTipPanel.Close(true);
            m_CurrentStaticTipPanel = null;
        }
        // Clearing the wheel lets a later selection of the same wheel open a new tip panel,
        // because SetCurrentShowGear skips a wheel that is already shown.
        m_CurrentShowWheel = null;
    }

    /// <summary>
    /// set current gear panel and speed panel when a gear be selected.
    /// </summary>
    public void SetCurrentShowGameObject(GameObject obj)
    {
        // Only gear wheels count, and other objects are ignored. The axis is recorded in every
        // status, but panels are rebuilt only in ShowSpeed.
        CylinderMeshGenerator gear = obj.GetComponent<CylinderMeshGenerator>();
        if (gear != null && gear._objType == GearObjType.GearWheel) // select gear wheel, but not escape wheel
        {
            GearWheelData wheelData = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(obj);
            SetCurrentShowGear(wheelData);

            GearAxisData axisData = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(wheelData._relaAxis);
            m_CurrentShowAxis = axisData;
            SetCurrentShowAxis(m_CurrentShowAxis);
        }
    }

    /// <summary>
    /// set current gear panel when a gear be selected.
    /// </summary>
    public void SetCurrentShowGear(GameObject obj)
    {
        CylinderMeshGenerator gear = obj.GetComponent<CylinderMeshGenerator>();
        if (gear != null && gear._objType == GearObjType.GearWheel)
        {
            GearWheelData data = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(obj);
            SetCurrentShowGear(data);
        }
    }

    /// <summary>
    /// delete gear speed panel when axis had been deleted.
    /// </summary>
    public void DeleteGear()
    {
        // Only ShowSpeed and NotRotating react. Dropping to ReadyToShowSpeed keeps panels off
        // until StartShowSpeedNodes runs again.
        if (m_ShowStatus == InfoPanelStatus.ShowSpeed)
        {
            m_ShowStatus = InfoPanelStatus.ReadyToShowSpeed;// set speed panels to not show status
            ClearAllSpeedNode();
            ClearCurrentStaticPanel();
        }
        else if (m_ShowStatus == InfoPanelStatus.NotRotating)
        {
            ClearCurrentStaticPanel();
        }
    }
    #endregion EVENT_HANDLE

    #region preview

    /// <summary>
    /// called when "preivew" was be pressed.
    /// </summary>
    public void HeldButtonOnCheck()
    {
        // The status is set before the selection is handled, so SetCurrentShowAxis sees ShowSpeed
        // and builds the panels. If the selection is not a gear wheel, the status still becomes
        // ShowSpeed, but no panels are built.
        if (GearHelpManager.Instance._select)
        {
            m_ShowStatus = InfoPanelStatus.ShowSpeed;

            SetCurrentShowGameObject(GearHelpManager.Instance._select);
        }

    }

    /// <summary>
    /// called when "preivew" was be released.
    /// </summary>
    public void HeldButtonReleased()
    {
        // Release always returns to NotRotating, whatever the status was before the press.
        m_ShowStatus = InfoPanelStatus.NotRotating;
        ClearAllSpeedNode(); // clear all speed panel
    }

    #endregion preview

    #region dataNode method

    /// <summary>
    /// mouse click on a speed ui panel.
    /// </summary>
    public void ClickOneSpeedPanel(GearAxisData data)
    {
        // Axes without a panel are refused. So are axes whose own special objects include a motor,
        // spring or escape wheel, since FindAxisList would end at once with that axis alone.
        if (m_ShowSpeedAxisList.Contains(data))
        {
            // check if it belongs to motor branch
            bool isBelongMotor = false;
            if (data._relaSpecialList.Count > 0)
            {
                foreach (int index in data._relaSpecialList)
                {
                    GearSpecialObjData specData = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(index);
                    if (specData._objType == GearObjType.GearMotor
                        || specData._objType == GearObjType.GearSpring || specData._objType == GearObjType.EscapeWheel)
                    {
                        isBelongMotor = true;
                        break;
                    }
                }
            }
            if (isBelongMotor)
            {
                return;
            }

            m_CurrentShowAxis = data;
        }
        else
        {
            return;
        }

        // Clicking again while a formula shows closes the old box and builds a new one, keeping
        // the status. From ShowSpeed, the status moves to ShowSpeedFormula. From any other status,
        // the stream starts and the status stays unchanged.
        if (m_ShowStatus == InfoPanelStatus.ShowSpeedFormula)
        {
            // need to close current formula stream
            m_CurrentFormularBoxNode.Close(true);
        }
        else if (m_ShowStatus == InfoPanelStatus.ShowSpeed)
        {
            m_ShowStatus = InfoPanelStatus.ShowSpeedFormula;
        }
        // Panels are rebuilt before the stream starts, so ResetHighLightPanel highlights the fresh
        // node for the new m_CurrentShowAxis.
        ShowSpeedNodes();
        StartFormulaStream();

    }
    #endregion dataNode action


    #region private API

    private void SetCurrentShowGear(GearWheelData data)
    {
        if (data == null)
        {
            return;
        }

        // A different wheel replaces the tip panel, while the same wheel keeps the one already
        // open.
        if (m_CurrentShowWheel == null || data != m_CurrentShowWheel)
        {
            if (m_CurrentStaticTipPanel != null)
            {
                m_CurrentStaticTipPanel.Close(true);
            }
            m_CurrentShowWheel = data;
            m_CurrentStaticTipPanel = PageManager.Instance.CurrentPage.AddNode<TDRAxisBoxNode>(true, data);
        }
    }

    public void SetCurrentShowAxis(GearAxisData data)
    {
        if (data == null)
        {
            return;
        }

        // Outside ShowSpeed, the axis change takes effect the next time panels are rebuilt.
        if (m_ShowStatus == InfoPanelStatus.ShowSpeed)
        {
            ShowSpeedNodes();
        }
    }

    private void StartRot()
    {
        // Only NotRotating advances. Starting rotation while panels or a formula are showing
        // leaves the status alone.
        if (m_ShowStatus == InfoPanelStatus.NotRotating)
        {
            m_ShowStatus = InfoPanelStatus.ReadyToShowSpeed;
        }
    }

    private void PauseRot()
    {
        // Pausing drops to NotRotating from any status and removes the speed panels.
        m_ShowStatus = InfoPanelStatus.NotRotating;
        ClearAllSpeedNode();
    }

    public void StartShowSpeedNodes()
    {
        ShowSpeedNodes();
        // CalcNearListOfPanels stays registered for every operate state while panels are shown.
        // StopShowSpeedNodes removes the same delegate.
        GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.All, TDRAxisRotateSpeedBoxNode.CalcNearListOfPanels);
        m_ShowStatus = InfoPanelStatus.ShowSpeed;
    }

    public void StopShowSpeedNodes()
    {
        m_ShowStatus = InfoPanelStatus.ReadyToShowSpeed;
        ClearAllSpeedNode();
        GearOperateStateController.Instance.UnRegisterStateAction(GearOperateStateController.GearOperateState.All, TDRAxisRotateSpeedBoxNode.CalcNearListOfPanels);
    }

    private void ShowSpeedNodes()
    {
        // recalculate every time for line direction description generate
        TDRAxisRotateSpeedBoxNode.ClearMaps();
        TDRAxisRotateSpeedBoxNode.CalcRatio();

        // The axis list is rebuilt from both the auto-rotate and escape-rotate dictionaries.
        // Duplicates and objects without axis data are skipped, and old panels are closed before
        // new ones are made.
        m_ShowSpeedAxisList.Clear();

        List<GameObject> autoRotObjList = new List<GameObject>(GearModuleManager.AutoRotateDic.Keys);
        foreach (GameObject obj in autoRotObjList)
        {
            GearAxisData animData = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(obj);
            if (animData != null && !m_ShowSpeedAxisList.Contains(animData))
            {
                m_ShowSpeedAxisList.Add(animData);
            }
        }
        List<GameObject> escapeRotObjList = new List<GameObject>(GearModuleManager.EscapeRotDic.Keys);
        foreach (GameObject obj in escapeRotObjList)
        {
            GearAxisData escapeData = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(obj);
            if (escapeData != null && !m_ShowSpeedAxisList.Contains(escapeData))
            {
                m_ShowSpeedAxisList.Add(escapeData);
            }
        }
        ClearAllSpeedNode();
        CreateSpeedNodes(m_ShowSpeedAxisList);
    }

    void CreateSpeedNodes(List<GearAxisData> axisList)
    {
        foreach (GearAxisData data in axisList)
        {
            GameObject anchor = new GameObject();
            anchor.name = AnchorName;
            anchor.transform.SetParent(data._relaAxisGo.transform);
            // The anchor is a child of the axis object, so the panel follows the axis. Its offset
            // is the axis forward vector times -HalfAxisLength.
            anchor.transform.localPosition = -data._relaAxisGo.transform.forward * HalfAxisLength;

            // Each panel is a fresh prefab instance under the PanelParent child. It is tracked in
            // m_SpeedNodeList so it can be closed later.
            TDRAxisRotateSpeedBoxNode node = Instantiate(ResourceLoadUtils.Load<GameObject>("UI/Nodes/TDRAxisRotateSpeedBoxNode", false)).GetComponent<TDRAxisRotateSpeedBoxNode>();
            node.transform.SetParent(transform.FindChild("PanelParent"));
            node.Init(data, anchor, false);
            m_SpeedNodeList.Add(node);
        }
    }

    void ClearAllSpeedNode()
    {
        TDRAxisRotateSpeedBoxNode.ClearMaps();

        foreach (TDRAxisRotateSpeedBoxNode node in m_SpeedNodeList)
        {
            node.Close();
        }
        // The static list is emptied after closing, so no closed node is closed a second time.
        m_SpeedNodeList.Clear();
    }

    #endregion private API

    #region ShowFormula API

    public List<GearAxisData> CurrentRotatingAxis
    {
        // This returns the live list, so callers see later refills.
        get { return m_AllRotatingAxis; }
    }

    void GetAllRotatingAxises()
    {
        // Collects distinct axis data for the column objects in the auto-rotate and manual-rotate
        // dictionaries.
        m_AllRotatingAxis.Clear();
        foreach (KeyValuePair<GameObject, GearMiscUtils.Fraction> pair in GearModuleManager.AutoRotateDic)
        {
            if (pair.Key.GetComponent<CylinderMeshGenerator>().IsColumn
                && !m_AllRotatingAxis.Contains(GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(pair.Key)))
            {
                m_AllRotatingAxis.Add(GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(pair.Key));
            }
        }
        foreach (KeyValuePair<GameObject, GearMiscUtils.Fraction> pair in GearModuleManager.ManualRotateDic)
        {
            if (pair.Key.GetComponent<CylinderMeshGenerator>().IsColumn
                && !m_AllRotatingAxis.Contains(GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(pair.Key)))
            {
                m_AllRotatingAxis.Add(GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(pair.Key));
            }
        }

    }

    void StartFormulaStream()
    {
        // The whole scene is dimmed to 0.2. SetHighLightObjs then lights only the path objects to
        // 1.0, and NormalGearMaterial(true) turns on all axis shader flags.
        GearMatUse.SetWholeSceneLight(0.2f);
        CloseAllOtherNode();

        // The group camera is hidden only while no formula box reference is held.
        if (m_CurrentFormularBoxNode == null)
        {
            PlayCameraCtl.Instance.ShowGroupCamera(false);
        }

        // The list is cleared first because FindAxisList only appends to it.
        m_FormulaAxisList.Clear();
        FindAxisList(m_CurrentShowAxis, ref m_FormulaAxisList);
        ResetHighLightPanel();
        GearHelpManager.Instance.GearOperateBase.CancelSelectObj();
        // Camera dragging stays off until StopFormulaStream turns it back on.
        GearHelpManager.Instance.CameraOperateBase.DragEnable = false;
        SetHighLightObjs(m_FormulaAxisList);


        GearHelpManager.Instance.CameraOperateBase.TransToFormulaView();
        m_CurrentFormularBoxNode = PageManager.Instance.CurrentPage.AddNode<FormulaBoxNode>(true, m_FormulaAxisList);

        NormalGearMaterial(true);

    }

    void ResetHighLightPanel()
    {
        foreach (TDRAxisRotateSpeedBoxNode node in m_SpeedNodeList)
        {
            // Only the panel for m_CurrentShowAxis is lit. The others are set off explicitly, so
            // an earlier highlight does not linger.
            if (node.RelativeAxis == m_CurrentShowAxis)
            {
                node.SetHighLight(true);
            }
            else
            {
                node.SetHighLight(false);
            }
        }
    }

    void SetHighLightObjs(List<GearAxisData> list)
    {
        // For each path axis, this lights the axis object, every wheel on it, every chain attached
        // to those wheels and every special object on the axis.
        foreach (GearAxisData axisData in list)
        {
            GearMatUse.SetLight(axisData._relaAxisGo.transform, 1.0f);
            foreach (int key in axisData._relaWheelList)
            {
                GearWheelData data = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(key);
                GearMatUse.SetLight(data._relaWheelGo.transform, 1.0f);
                foreach (int chainIndex in data._relaChainList)
                {
                    List<ChainData> chainList = GearHelpManager.Instance.GearDataBase.GetGearChainDataByIndex(chainIndex);
                    foreach (ChainData chainData in chainList)
                    {
                        GearMatUse.SetLight(chainData._chainModle.transform, 1.0f);
                    }
                }
            }
            foreach (int i in axisData._relaSpecialList)
            {
                GearSpecialObjData specData = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(i);
                GearMatUse.SetLight(specData._relaObj.transform, 1.0f);
            }
        }
    }

    void StopFormulaStream()
    {
        // get the light back
        NormalGearMaterial(false);
        GearMatUse.SetWholeSceneLight(1.0f);
        ResetAllOtherNode();


        m_CurrentFormularBoxNode.Close(true);
        GearHelpManager.Instance.CameraOperateBase.DragEnable = true;

        GearHelpManager.Instance.CameraOperateBase.RecoverFromFormulaView();
        PlayCameraCtl.Instance.ShowGroupCamera(true);
    }


    void CloseAllOtherNode()
    {
        // PlayOperateNode is hidden but PlayInfoNode is closed, and ResetAllOtherNode opens both.
        // The tip panel is deactivated rather than closed, so it can be shown again.
        PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().Hide();
        PageManager.Instance.CurrentPage.GetNode<PlayInfoNode>().Close(false);
        if (m_CurrentStaticTipPanel != null)
        {
            m_CurrentStaticTipPanel.gameObject.SetActive(false);
        }
        transform.FindChild("MissionPanelParent").gameObject.SetActive(false);
    }

    void ResetAllOtherNode()
    {
        PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().Open();
        PageManager.Instance.CurrentPage.GetNode<PlayInfoNode>().Open();
        if (m_CurrentStaticTipPanel != null)
        {
            m_CurrentStaticTipPanel.gameObject.SetActive(true);
        }
        transform.FindChild("MissionPanelParent").gameObject.SetActive(true);
    }

    /// <summary>
    /// find the moitvated axis list. return true in success find
    /// </summary>
    bool FindAxisList(GearAxisData data, ref List<GearAxisData> dataList)
    {
        // This is a depth-first search with backtracking. It returns true as soon as an axis holds
        // a motor, spring or escape wheel. Otherwise it recurses into the axes of meshing wheels
        // and chain-linked wheels that are not on the path yet. For example, if A meshes with B
        // and B has a motor, the list grows from [A] to [A, B], B returns true, and [A, B]
        // remains. If no source is reachable, the list ends empty.
        dataList.Add(data);

        // find special nodes. if a special node, it must be the end of a branch
        foreach (int index in data._relaSpecialList)
        {
            GearSpecialObjData specData = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(index);
            if (specData._objType == GearObjType.GearMotor
                || specData._objType == GearObjType.GearSpring || specData._objType == GearObjType.EscapeWheel)
            {
                return true;
            }
        }

        // find near gear nodes
        foreach (int key in data._relaWheelList)
        {
            GearWheelData wheelData = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(key);
            foreach (int gearIndex in wheelData._nearGearList)
            {
                GearWheelData nearWheelData = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(gearIndex);
                GearAxisData nearAxisData = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(nearWheelData._relaAxis);

                if (!dataList.Contains(nearAxisData))
                {
                    bool isMotivatedFind = FindAxisList(nearAxisData, ref dataList);
                    if (isMotivatedFind)
                    {
                        return true;
                    }
                }
            }

            // find chain nodes
            foreach (int chainIndex in wheelData._relaChainList)
            {
                List<ChainData> chainList = GearHelpManager.Instance.GearDataBase.GetGearChainDataByIndex(chainIndex);
                foreach (ChainData chainData in chainList)
                {
                    // Chain links are followed through the gear object stored in each ChainData.
                    GearWheelData chainGearData = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(chainData._gear);
                    GearAxisData nearAxisData = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(chainGearData._relaAxis);

                    if (!dataList.Contains(nearAxisData))
                    {
                        bool isMotivatedFind = FindAxisList(nearAxisData, ref dataList);
                        if (isMotivatedFind)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        dataList.Remove(data);
        return false;
    }

    void NormalGearMaterial(bool ignoreLayer)
    {
        // With ignoreLayer, all three flags become 1. Otherwise only the flag for the current
        // layer is set: layer 4 gives _C1 = 0, _C2 = 1 and _C3 = 0, and any layer other than 2, 4
        // or 6 gives all zeros.
        if (ignoreLayer)
        {
            GearMatUse.NormalGearMaterialIgnoreLayer();
        }
        else
        {
            GearMatUse.NormalGearMaterial();
        }

        List<int> keyList = GearHelpManager.Instance.GearDataBase.GetAllGearAxis();

        int layerIndex = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();
        for (int i = 0; i < keyList.Count; ++i)
        {
            GearAxisData data = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(keyList[i]);
            MeshRenderer mr = data._relaAxisGo.transform.FindChild("Obj/CL_zhuzi").GetComponent<MeshRenderer>();
            // This writes to sharedMaterial, so every renderer that uses the same material picks
            // up these values.
            mr.sharedMaterial.SetInt("_C1", ((layerIndex == 2 || ignoreLayer) ? 1 : 0));
            mr.sharedMaterial.SetInt("_C2", ((layerIndex == 4 || ignoreLayer) ? 1 : 0));
            mr.sharedMaterial.SetInt("_C3", ((layerIndex == 6 || ignoreLayer) ? 1 : 0));
        }
    }

    #endregion ShowFormula API
}
