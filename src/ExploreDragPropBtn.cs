/*
 * Drives one build menu button. It shows an item's icon and stock, opens the item's info panel
 * after a long press, and lets the player drag the item into the explore scene; when IsDragAble
 * rejects the gesture, it scrolls the building or decoration list instead. A drag creates two
 * objects: a hidden instance passed to the axis lookup, and a visible shadow copy that is moved,
 * snapped and recoloured. The shadow's final local transform is what gets placed. Buildings must
 * sit on an axis and pass the bounds and overlap checks, while decorations only need the latter.
 * EndDragProp records the placement, lowers stock, saves and restores the scene state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExploreDragPropBtn : PropBtnBase,
        IDragHandler,
        IBeginDragHandler,
        IEndDragHandler,
        IPointerDownHandler,
        IPointerUpHandler
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static ExploreDragPropBtn Instance = null;

    /// <summary>
    /// Used on the shadow while the spot is valid; _errorShadowMaterial is used while it is not.
    /// </summary>
    public Material _shadowMaterial;
    public Material _errorShadowMaterial;

    /// <summary>
    /// _buildType and _buildId are set by Init and choose the prefab, the icon, the scroll list and
    /// the placement rules.
    /// </summary>
    private BuildType   _buildType;
    private int         _buildId;

    /// <summary>
    /// Folder from which the prefab "Build_" plus the id is loaded.
    /// </summary>
    private string      _path;

    private GameObject  _mineObj;
    /// <summary>
    /// Visible copy of _mineObj that follows the finger, snaps to axes and changes colour;
    /// EndDragProp saves its transform.
    /// </summary>
    private GameObject  _mineShadow;

    private bool        _localization;
    private GameObject  _relaColumn;
    /// <summary>
    /// Derived from the camera's tilt in BeginDragProp, in the range 0.2 to 0.4.
    /// </summary>
    private float       _rotV3Time;

    private Text        _countText;
    private Image       _icon;

    /// <summary>
    /// _isPress and timer drive the long-press info panel in Update; both are reset on pointer up
    /// and when a drag begins.
    /// </summary>
    private bool        _isPress;
    private float       _showInfoDelay;
    private float       timer;

    /// <summary>
    /// Reasons for the last failed check; EndDragProp reads them to choose which tip to show.
    /// </summary>
    private bool _errorOverFlow;
    private bool _errorBoomBuilding;
    private bool _errorNotAxis;

    /// <summary>
    /// These hooks are static, so one set by any code serves whichever button drags next; each
    /// fires once and is then cleared.
    /// </summary>
    public static System.Action _putEvent = null;               // 放置成功
    public static System.Action _putFailEvent = null;           // 放置失败
    public static System.Action _dragOutEvent = null;           // 建造物从菜单摸出事件

    private void Awake()
    {
        Instance = this;

        // The button needs children at numberbg/number and icon, because Init and Refresh use
        // both.
        _countText = transform.FindChild("numberbg/number").GetComponent<Text>();
        _icon = transform.FindChild("icon").GetComponent<Image>();
        // The delay is read once here; later config changes do not reach an existing button.
        _showInfoDelay = ExploreConstantData.Instance.ShowInfoDelay;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    private void Update()
    {
        // 信息显示
        if (_isPress)
        {
            timer += Time.deltaTime;
            // Once the press outlasts the delay, the top panel is set again on every frame until
            // release or drag start.
            if (timer > _showInfoDelay)
            {
                // 信息显示
                ExplorePage.Instance._exploreOperateNode.SetTopPanel(_buildId, null);
            }
        }
    }

    /// <summary>
    /// Must run after Awake because it uses _icon and _countText. Buildings show their stock count,
    /// and decorations hide the count badge.
    /// </summary>
    public void Init(int id, BuildType type, string path, int count)
    {
        _buildId = id;
        _buildType = type;
        _path = path;

        switch (_buildType)
        {
            case BuildType.Building:
                _icon.sprite = ResourceLoadUtils.Load<Sprite>("Explore/Icon/icon_building_" + id);
                _countText.text = count.ToString();
                break;
            case BuildType.Decorate:
                _icon.sprite = ResourceLoadUtils.Load<Sprite>("Explore/Icon/icon_decorate_" + id);
                _countText.transform.parent.gameObject.SetActive(false);
                break;
        }

    }

    // 刷新对象在快捷操作面板中的数量
    public void Refresh(int count, bool active = true)
    {
        // Sets the shown count and visibility directly, without reading the database.
        _countText.text = count.ToString();
        gameObject.SetActive(active);
    }

    // 刷新对象在快捷操作面板中的数量
    public void Refresh()
    {
        switch (_buildType)
        {
            case BuildType.Building:
                // Buildings hide the button when stock is zero; for example, stock 0 hides it and
                // stock 2 shows "2". Decorations only keep the badge hidden.
                gameObject.SetActive(!ExploreDataBase.Instance.GetBuildCount(_buildId).Equals(0));
                _countText.text = ExploreDataBase.Instance.GetBuildCount(_buildId).ToString();
                break;
            case BuildType.Decorate:
                _countText.transform.parent.gameObject.SetActive(false);
                break;
        }
    }


    #region 事件回调
    public void OnPointerDown(PointerEventData data)
    {
        // Starts the long-press timer and blocks camera dragging while the finger is down.
        _isPress = true;
        ExploreCameraControl.Instance.DragOther = false;

        GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(false);
    }

    public void OnPointerUp(PointerEventData data)
    {
        _isPress = false;
        timer = 0;
        // On release, the top panel is reset with id 0 and camera dragging is turned back on.
        ExplorePage.Instance._exploreOperateNode.SetTopPanel(0, null);

        GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(true);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // A drag cancels the long press, so Update stops showing the info panel.
        _isPress = false;
        timer = 0;

        // The mode is fixed here for the whole gesture; a pending drag-out hook forces prop mode.
        if (IsDragAble(eventData.delta))
        {
            _dragType = OperateType.DragProp;
        }
        else
        {
            _dragType = OperateType.DragScroll;
        }

        // Tips：在拖动模式下，又拽出去了
        if (_dragOutEvent != null)
        {
            _dragType = OperateType.DragProp;
        }

        switch (_dragType)
        {
            case OperateType.DragProp:
                BeginDragProp();
                break;
            case OperateType.DragScroll:
                // Scroll mode forwards the event to the list that matches the item's type.
                switch (_buildType)
                {
                    case BuildType.Building:
                        Miroza.UI.PageManager.Instance.CurrentPage.GetNode<ExploreOperateNode>()._buildScrollView.OnBeginDrag(eventData);
                        break;
                    case BuildType.Decorate:
                        Miroza.UI.PageManager.Instance.CurrentPage.GetNode<ExploreOperateNode>()._decorateScrollView.OnBeginDrag(eventData);
                        break;
                }
                break;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        switch (_dragType)
        {
            case OperateType.DragProp:
                DragProp();
                break;
            case OperateType.DragScroll:
                switch (_buildType)
                {
                    case BuildType.Building:
                        Miroza.UI.PageManager.Instance.CurrentPage.GetNode<ExploreOperateNode>()._buildScrollView.OnDrag(eventData);
                        break;
                    case BuildType.Decorate:
                        Miroza.UI.PageManager.Instance.CurrentPage.GetNode<ExploreOperateNode>()._decorateScrollView.OnDrag(eventData);
                        break;
                }
                break;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        switch (_dragType)
        {
            case OperateType.DragProp:
                EndDragProp();
                break;
            case OperateType.DragScroll:
                switch (_buildType)
                {
                    case BuildType.Building:
                        Miroza.UI.PageManager.Instance.CurrentPage.GetNode<ExploreOperateNode>()._buildScrollView.OnEndDrag(eventData);
                        break;
                    case BuildType.Decorate:
                        Miroza.UI.PageManager.Instance.CurrentPage.GetNode<ExploreOperateNode>()._decorateScrollView.OnEndDrag(eventData);
                        break;
                }
                break;
        }
    }
    #endregion

    #region Logic
    // 切换颜色
    private void ChgLocalization()
    {
        // Recolours the shadow's first child, its children and their children via sharedMaterial;
        // deeper descendants keep their own material.
        Material newMat = _localization ? _shadowMaterial : _errorShadowMaterial;

        Transform parent = _mineShadow.transform.GetChild(0);

        if (parent.GetComponent<MeshRenderer>() != null)
        {
            parent.GetComponent<MeshRenderer>().sharedMaterial = newMat;
        }

        // 遍历子物体
        for (int i = 0; i < parent.childCount; i++)
        {
            if (parent.GetChild(i).GetComponent<MeshRenderer>() != null)
            {
                parent.GetChild(i).GetComponent<MeshRenderer>().sharedMaterial = newMat;
            }

            for (int j = 0; j < parent.GetChild(i).childCount; j++)
            {
                if (parent.GetChild(i).GetChild(j).GetComponent<MeshRenderer>() != null)
                {
                    parent.GetChild(i).GetChild(j).GetComponent<MeshRenderer>().sharedMaterial = newMat;
                }
            }
        }
    }

    // 开始拖动建造物
    private void BeginDragProp()
    {
        // A building with zero stock cannot be dragged, and _draging stays false so DragProp and
        // EndDragProp do nothing. Decorations have no stock limit here.
        if (ExploreDataBase.Instance.GetBuildCount(_buildId).Equals(0) && _buildType.Equals(BuildType.Building))
        {
            return;
        }

        // 下面有调用 SetTopPanel
        ExplorePage.Instance._exploreOperateNode.ResetBuildingState();

        // Build id 11 reuses an object held by ExploreManager instead of a new instance;
        // EndDragProp moves it away instead of destroying it.
        if (_buildId.Equals(11))
        {
            _mineObj = ExploreManager.Instance._build_11;
        }
        else
        {
            _mineObj = Instantiate(ResourceLoadUtils.Load<GameObject>(_path + "/Build_" + _buildId));
        }
        // The real object is hidden before it is copied, so only the shadow, activated after
        // Instantiate, is seen during the drag.
        _mineObj.SetActive(false);
        _mineObj.transform.SetParent(ExploreManager.Instance._buildLayer.transform);

        _mineShadow = Instantiate(_mineObj);
        _mineShadow.SetActive(true);
        _mineShadow.name = _mineObj.name + "Shadow";
        _mineShadow.transform.SetParent(ExploreManager.Instance._buildLayer.transform);

        _relaColumn = null;
        _localization = false;


        // 计算朝向稀释度
        _rotV3Time = Vector3.Dot(Vector3.up, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.up);
        // Maps the dot of world up and the camera's up, which lies in -1..1, to 0.2..0.4. A dot of
        // 1 gives 0 and then 0.2, a dot of 0 gives 0.5 and then 0.3, and a dot of -1 gives 1 and
        // then 0.4.
        _rotV3Time = 1f - ((_rotV3Time + 1f) * 0.5f);
        _rotV3Time = (_rotV3Time + 1f) * 0.2f;

        _draging = true;

        // The shadow faces the build layer's centre at its own height, so it turns only about the
        // vertical; build 11 keeps its rotation.
        Vector3 lookAtPos = ExploreManager.Instance._buildLayer.transform.position;
        lookAtPos.y = _mineShadow.transform.position.y;
        if (!_buildId.Equals(11))
        {
            _mineShadow.transform.LookAt(lookAtPos);
        }

        switch (_buildType)
        {
            case BuildType.Building:
                // A building drag makes placed buildings transparent and shows the axis layer;
                // EndDragProp undoes both.
                ExploreUtils.SetMaterial(ExploreManager.Instance._buildLayer.transform, ExploreMatSet.State.Alpha);   // 建造物设置透明

                ExploreGroundManager.Instance.SetGearLayerActive(true);                     // 轴组开启

                // 工具菜单拖出事件
                if (_dragOutEvent != null)
                {
                    // The drag-out hook fires only for buildings.
                    _dragOutEvent.Invoke();
                    _dragOutEvent = null;
                }
                break;
            case BuildType.Decorate:
                // 装饰物没有特殊处理
                break;
        }

        // Puts the operate node into drag mode and shows this item's axis state and info;
        // EndDragProp returns the node to idle.
        ExplorePage.Instance._exploreOperateNode.DragBuildState();
        ExplorePage.Instance._exploreOperateNode.SetDragBuildingAxisState(_buildId);
        ExplorePage.Instance._exploreOperateNode.SetTopPanel(_buildId, null);
        ExploreCameraControl.Instance.CheckEdge(true);
    }

    // 拖动
    private void DragProp()
    {
        if (_draging)
        {
            // The touch is raised by DragOffsetUp times the screen height so the item sits above
            // the finger.
            Vector2 mp = InputUtils.GetTouchPosition(0);
            // 使齿轮处于手指拖动位置偏上位置
            mp += new Vector2(0, Screen.height * ExploreConstantData.Instance.DragOffsetUp);
            Vector3 pos = ExploreCameraControl.Instance.GetWorldPosByTouch(mp, ExploreManager.Instance._buildLayer.transform);

            // 射线没有点击到目标物体时返回
            if (float.IsNaN(pos.x))
            {
                // A NaN from GetWorldPosByTouch means the ray missed the build layer, so the last
                // position and validity are kept.
                return;
            }

            _mineObj.transform.position = pos;
            _mineObj.transform.localRotation = Quaternion.identity;

            // 阴影
            pos += GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward * 0.1f;
            // The shadow sits 0.1 along the camera's forward from the real object.
            _mineShadow.transform.position = pos;
            _mineShadow.transform.localRotation = Quaternion.identity;

            // The hidden object fully faces the layer's centre, while the shadow below turns only
            // horizontally.
            _mineObj.transform.LookAt(ExploreManager.Instance._buildLayer.transform);

            Vector3 lookAtPos = ExploreManager.Instance._buildLayer.transform.position;
            lookAtPos.y = _mineShadow.transform.position.y;
            if (!_buildId.Equals(11))
            {
                _mineShadow.transform.LookAt(lookAtPos);
            }

            // The spot starts valid, and each branch below may clear it.
            _localization = true;


            // 获得对准的轴轮
            _relaColumn = GearModuleManager.GetAxisGearAttachTo(_mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, mp);

            switch (_buildType)
            {
                case BuildType.Building:
                    // A building without an axis is invalid. With one, the shadow snaps to the
                    // axis's x and z but keeps its own height, and the bounds and overlap checks
                    // then run at the snapped point.
                    _errorNotAxis = _relaColumn == null;
                    if (_relaColumn == null)
                    {
                        _localization = false;
                    }
                    else
                    {
                        _mineShadow.transform.position = new Vector3(_relaColumn.transform.position.x, _mineShadow.transform.position.y, _relaColumn.transform.position.z);

                        _errorOverFlow = ExploreGroundManager.Instance.CheckBuildOutOfBounds(_buildId, _mineShadow.transform.position);
                        _errorBoomBuilding = ExploreGroundManager.Instance.CheckBoomBuild(_buildId, _mineShadow.transform.position);

                        _localization = !_errorOverFlow && !_errorBoomBuilding;
                    }
                    break;
                case BuildType.Decorate:
                    // Decorations are checked where they are, with no axis needed.
                    _errorOverFlow = ExploreGroundManager.Instance.CheckBuildOutOfBounds(_buildId, _mineShadow.transform.position);
                    _errorBoomBuilding = ExploreGroundManager.Instance.CheckBoomBuild(_buildId, _mineShadow.transform.position);

                    _localization = !_errorOverFlow && !_errorBoomBuilding;
                    break;
            }

            ChgLocalization();
        }
    }

    // 拖动结束
    private void EndDragProp()
    {
        if (_draging)
        {
            // The final facing is set before the transform is read.
            Vector3 lookAtPos = ExploreManager.Instance._buildLayer.transform.position;
            lookAtPos.y = _mineShadow.transform.position.y;
            if (!_buildId.Equals(11))
            {
                _mineShadow.transform.LookAt(lookAtPos);
            }

            // The position and rotation come from the shadow, so a building lands on the snapped
            // axis point.
            Vector3 pos = _mineShadow.transform.localPosition;
            Quaternion rot = _mineShadow.transform.localRotation;

            // Build 11's shared object is moved to 10000 on every axis instead of being destroyed.
            if (!_buildId.Equals(11))
            {
                Destroy(_mineObj);
            }
            else
            {
                _mineObj.transform.position = Vector3.one * 10000;
            }

            Destroy(_mineShadow);

            // Nothing is placed while the delete area is flagged, but a pending fail hook still
            // fires in the else branch.
            if (!GearDelArea._delete)
            {
                if (_localization)
                {
                    // 创建建造物信息并摆放位置
                    ExploreDataBase.BuildData bdPut = new ExploreDataBase.BuildData();
                    bdPut._position = pos;
                    bdPut._rotation = rot;
                    bdPut._buildId = _buildId;
                    if (_relaColumn != null)
                    {
                        // Links the item to the axis by its database index; a decoration also gets
                        // this link when an axis was found.
                        bdPut._relaAxis = GearHelpManager.Instance.GearDataBase.GetGearAxisIndexByGameObject(_relaColumn);
                    }

                    // 实例建造物
                    bdPut._obj = ExploreManager.Instance.InstantiateBuild(bdPut);
                    
                    // The instance is created and recorded, and stock drops by one, before the put
                    // hook, score recalculation and save.
                    ExploreDataBase.Instance.PutBuilding(bdPut);

                    // 数量刷新
                    ExploreDataBase.Instance.ChangeBuildCount(bdPut._buildId, -1);

                    // 放置建造物的事件
                    if (_putEvent != null)
                    {
                        _putEvent.Invoke();
                        _putEvent = null;
                    }

                    ExploreDataBase.Instance.CalculateScore();

                    GearHelpManager.Instance.GearDataBase.Save();

                    GearHelpManager.Instance.GearOperateBase.RefreshGearPropOperateBtn();

                    switch (_buildType)
                    {
                        case BuildType.Building:
                            // A placed building clears the decorations it covers and is handed to
                            // the info node.
                            ExploreGroundManager.Instance.ClearCoverDecorate(_buildId, bdPut._obj.transform.position);

                            ExplorePage.Instance._exploreInfoNode.DragEndBuilding(bdPut._obj);
                            break;
                        case BuildType.Decorate:
                            break;
                    }
                    AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Drop"));
                }
                else
                {
                    // 放置建造物失败的事件
                    if (_putFailEvent != null)
                    {
                        // The fail hook fires once and flags the delete area.
                        _putFailEvent.Invoke();
                        _putFailEvent = null;
                        GearDelArea._delete = true;
                    }

                    // Tips: 提示不能摆放建造物
                    if (_errorNotAxis)
                    {
                        // Only one tip is shown, chosen in this order: no axis, overlap, out of
                        // bounds.
                        PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(30100)); 
                    }
                    else if (_errorBoomBuilding)
                    {
                        PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(30101));
                    }
                    else if (_errorOverFlow)
                    {
                        PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(30102));
                    }
                }
            }
            else
            {
                // In the delete-area case nothing is placed, and a pending fail hook fires once
                // and keeps the area flagged.
                if (_putFailEvent != null)
                {
                    _putFailEvent.Invoke();
                    _putFailEvent = null;
                    GearDelArea._delete = true;
                }
            }

            // The cleanup below runs whether or not anything was placed.
            _draging = false;

            // Resets the delete area as if the pointer had left it.
            if (GearDelArea.Instance != null)
            {
                GearDelArea.Instance.OnPointerExit(null);
            }

            // 材质解开
            switch (_buildType)
            {
                case BuildType.Building:
                    // Undoes the transparency and the axis layer set in BeginDragProp.
                    ExploreUtils.SetMaterial(ExploreManager.Instance._buildLayer.transform, ExploreMatSet.State.Orgin);         // 建造物还原

                    // 显伪装方块
                    ExploreGroundManager.Instance.SetGearLayerActive(false);
                    break;
                case BuildType.Decorate:
                    // 装饰物没有特殊处理
                    break;
            }


            // Returns the operate node to idle, resets the top panel and axis display, and turns
            // off edge checking.
            ExplorePage.Instance._exploreOperateNode.IdleState();
            ExplorePage.Instance._exploreOperateNode.SetTopPanel(0, null);
            ExplorePage.Instance._exploreOperateNode.SetIdleAxisState();
            
            ExploreCameraControl.Instance.CheckEdge(false);
        }
    }
    #endregion
}
