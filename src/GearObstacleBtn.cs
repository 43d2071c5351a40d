/*
 * Lets the player drag an obstacle from a scrollable button list into the gear scene and place it
 * there. Each drag first decides between moving a preview object and scrolling the list, and that
 * choice holds for the whole gesture. BeginDrag spawns a preview from the prefab named after
 * _obstacleType, and Drag moves it under the touch, snapping it to a wheel or axis where possible
 * and colouring it by validity. EndDrag destroys the preview and, if the last spot was valid and
 * not over the delete area, records the obstacle (and its axis link) in the play data. It then
 * restores camera dragging and auto-rotation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Miroza.UI;

public class GearObstacleBtn : PropBtnBase, 
    IDragHandler, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Picks the prefab "Play/&lt;enum name&gt;" and, through _IsGearObj, both the layer and which
    /// snapping branch Drag uses.
    /// </summary>
    public PlayGearData.ObstacleType _obstacleType;
    /// <summary>
    /// Read only when _obstacleType is GearWheelBaffle, to choose which side of the wheel to snap
    /// to, and stored as _extra in EndDrag unless it is UpFan.
    /// </summary>
    public PlayGearData.WheelBaffleType _baffleType;

    /// <summary>
    /// _Layer returns this value for non-gear obstacles and _obstacleGearLayer for gear ones; the
    /// same number is used to parent the preview, to project the touch and as the stored _layer.
    /// </summary>
    private int _obstacleLayer = 8;
    private int _obstacleGearLayer = 9;

    /// <summary>
    /// Preview instance, created in BeginDrag and destroyed in EndDrag; it only shows where the
    /// obstacle would go.
    /// </summary>
    private GameObject _mineObj;
    /// <summary>
    /// Whether the current preview spot is placeable; each Drag recomputes it, ChgLocalization
    /// shows it and EndDrag commits only when it is true.
    /// </summary>
    private bool _localization;
    /// <summary>
    /// Axis column found by the last Drag in the axis branch; EndDrag joins that existing axis
    /// instead of creating a new one.
    /// </summary>
    private GameObject _relaColumn;

    #region BeginDrag
    /// <summary>
    /// The first delta decides the gesture type; storing it in _dragType makes OnDrag and OnEndDrag
    /// forward to the same handler until the gesture ends.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (IsDragAble(eventData.delta))
        {
            _dragType = OperateType.DragProp;
            BeginDrag();
        }
        else
        {
            _dragType = OperateType.DragScroll;
            PageManager.Instance.
                CurrentPage.GetNode<PlayOperateNode>()._propBtnScroll.OnBeginDrag(eventData);
        }
    }
    public void OnDrag(PointerEventData eventData)
    {
        switch (_dragType)
        {
            case OperateType.DragProp: Drag(); break;
            case OperateType.DragScroll: PageManager.Instance.
                    CurrentPage.GetNode<PlayOperateNode>()._propBtnScroll.OnDrag(eventData); break;
        }
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        switch (_dragType)
        {
            case OperateType.DragProp: EndDrag(); break;
            case OperateType.DragScroll: PageManager.Instance.
                    CurrentPage.GetNode<PlayOperateNode>()._propBtnScroll.OnEndDrag(eventData); break;
        }
    }

    private int _Layer
    {
        get
        {
            return _IsGearObj ? _obstacleGearLayer : _obstacleLayer;
        }
    }
    /// <summary>
    /// Substring test on the enum name, e.g. GearCapstan or GearWheelBaffle give true and so use
    /// layer 9.
    /// </summary>
    private bool _IsGearObj
    {
        get
        {
            return _obstacleType.ToString().Contains("Gear");
        }
    }
    public void BeginDrag()
    {
        // The prefab must be named exactly like the enum value or Load finds nothing.
        _mineObj = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Play/" + _obstacleType.ToString()));
        _mineObj.transform.localScale = Vector3.one;

        // Camera dragging stays off until EndDrag turns it back on, so the finger moves the
        // preview and not the view.
        GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(false);
        _mineObj.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetLayerParent(_Layer).transform);
        // DestroyImmediate removes the first child BoxCollider at once, before the first Drag
        // call.
        GameObject.DestroyImmediate(_mineObj.transform.GetComponentInChildren<BoxCollider>());
        if (_IsGearObj)
        {
            GameObject.DestroyImmediate(_mineObj.GetComponent<GearWheelBaffleMove>());
        }
        GearHelpManager.Instance.PageBase.DragWheelMode();

        // The callback calls OnDrag(null); when reached from OnBeginDrag, _dragType is already
        // DragProp, so it goes to Drag, which never reads the event data.
        if (GearHelpManager.Instance._autoDragGear)
        {
            GearHelpManager.Instance.CameraOperateBase.OnDragGear(() =>
            {
                GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
                OnDrag(null);
            });
        }

        // Drag and EndDrag ignore calls until this flag is set, so the flag comes after the
        // preview exists.
        _draging = true;
        GearHelpManager.Instance.GearOperateBase.PauseAutoRot(true);
    }

    /// <summary>
    /// Material index 3 when placeable, 2 otherwise, applied to the whole preview hierarchy.
    /// </summary>
    private void ChgLocalization()
    {
        int mat = _localization ? 3 : 2;
        GearMatUse.SetMatByObj(_mineObj.transform, mat);
    }

    /// <summary>
    /// Positions the preview for the current touch and recomputes _localization, which starts false
    /// so any branch that finds no valid spot leaves it false.
    /// </summary>
    public void Drag()
    {
        if (_draging)
        {
            _localization = false;
            // Lifts the sample point above the finger by a screen fraction, e.g. height 1920 and
            // DragOffsetUp 0.1 give 192 pixels.
            Vector2 touchPos = InputUtils.GetTouchPosition()
                + new Vector2(0, Screen.height * PlayConstantData.Instance.DragOffsetUp);

            Vector3 worldPos = GearHelpManager.Instance.
                CameraOperateBase.GetWorldPosByTouch(touchPos, _Layer);

            // With no valid projection the preview stays where it was; _localization is already
            // false, so releasing now places nothing.
            if (float.IsNaN(worldPos.x))
            {
                return;
            }

            // The offset is added before snapping, so the wheel baffle positions below keep it.
            worldPos.z += 0.01f;
            _mineObj.transform.position = worldPos;
            _mineObj.transform.localRotation = Quaternion.identity;

            // Plain obstacles take their validity from their own trigger component; gear wheel
            // baffles snap to a wheel; any other gear type snaps to an axis column.
            if (!_IsGearObj)
            {
                _localization = _mineObj.GetComponent<PlayObstacleTrigger>()._NoTriggerIn;
            }
            else if (_obstacleType == PlayGearData.ObstacleType.GearWheelBaffle)
            {
                if (_baffleType == PlayGearData.WheelBaffleType.UpFan)
                {
                    // UpFan sits on top of the wheel: e.g. wheel centre y 2 with external radius
                    // 1.5 puts the baffle at y 3.5.
                    Transform gear = GearModuleManager.GetAttachGearWheel(worldPos,
                        new Vector3(4, 0.5f, 3.5f), Vector3.forward, _mineObj.transform.rotation, 0, "9");
                    if (gear != null)
                    {
                        worldPos.y = gear.position.y + GearModuleManager.GetExternalRadiusByGear(gear.gameObject);
                        _mineObj.transform.position = worldPos;
                        _localization = true;
                    }
                }
                else if (_baffleType == PlayGearData.WheelBaffleType.Left)
                {
                    Transform gear = GearModuleManager.GetAttachGearWheel(worldPos,
                                        new Vector3(0.5f, 4, 3.5f), Vector3.forward, _mineObj.transform.rotation, 0, "9");
                    if (gear != null)
                    {
                        // Left sits at the wheel's left edge and is turned 90 degrees: centre x 2
                        // and radius 1.5 give x 0.5.
                        worldPos.x = gear.position.x - GearModuleManager.GetExternalRadiusByGear(gear.gameObject);
                        _mineObj.transform.position = worldPos;
                        _mineObj.transform.localRotation = Quaternion.Euler(0, 0, 90);
                        _localization = true;
                    }
                }
                else if (_baffleType == PlayGearData.WheelBaffleType.Right)
                {
                    Transform gear = GearModuleManager.GetAttachGearWheel(worldPos,
                        new Vector3(0.5f, 4, 3.5f), Vector3.forward, _mineObj.transform.rotation, 0, "9");
                    if (gear != null)
                    {
                        // Mirror of Left: centre x 2 and radius 1.5 give x 3.5, turned -90
                        // degrees.
                        worldPos.x = gear.position.x + GearModuleManager.GetExternalRadiusByGear(gear.gameObject);
                        _mineObj.transform.position = worldPos;
                        _mineObj.transform.localRotation = Quaternion.Euler(0, 0, -90);
                        _localization = true;
                    }
                }
            }
            else
            {
                // Placement is valid only on an existing column, and the preview copies its local
                // position.
                _relaColumn = GearModuleManager.GetAxisGearAttachTo(_mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, touchPos);
                if (_relaColumn != null)
                {
                    _mineObj.transform.localPosition = _relaColumn.transform.localPosition;
                }
                _localization = _relaColumn != null;
            }

            ChgLocalization();
        }
    }

    /// <summary>
    /// Reads local position and rotation before Destroy so the stored data matches the last preview
    /// pose.
    /// </summary>
    public void EndDrag()
    {
        if (_draging)
        {
            Vector3 pos = _mineObj.transform.localPosition;
            Quaternion rot = _mineObj.transform.localRotation;

            GameObject.Destroy(_mineObj);
            GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(true);

            // Placement needs both a valid last Drag and a release outside the delete area;
            // otherwise only the teardown below runs.
            if (!GearDelArea._delete && _localization)
            {
                PlayGearData.PlayObstacleData o = new PlayGearData.PlayObstacleData();
                o._obPos = pos;
                o._obRot = rot;
                o._obType = _obstacleType;
                // Axis baffles start with _extra 1, but for any baffle type other than UpFan the
                // next check replaces it with the enum value.
                if (o._obType == PlayGearData.ObstacleType.GearAxisBaffle)
                {
                    o._extra = 1.0f;
                }
                o._layer = _Layer;
                if (_baffleType != PlayGearData.WheelBaffleType.UpFan)
                {
                    o._extra = (float)_baffleType;
                }
                PlayGearData.Instance.AddPlayObstacle(o);

                // These types live on an axis: with no column a new axis is created at the drop
                // position with no rotation; otherwise the existing axis's data is looked up from
                // the column.
                if (_obstacleType == PlayGearData.ObstacleType.GearAxisBaffle || _obstacleType == PlayGearData.ObstacleType.GearCapstan)
                {

                    GearData.GearAxisData newAxis = null;
                    if (_relaColumn == null)
                    {
                        newAxis = new GearData.GearAxisData();
                        newAxis._axisPos = pos;
                        newAxis._axisRot = Quaternion.identity;
                        GearHelpManager.Instance.GearDataBase.AddGearAxis(newAxis);
                    }
                    else
                    {
                        newAxis = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(_relaColumn);
                    }
                    PlayGearData.Instance.AddObstacleToAxis(o, newAxis);
                }

                // The data base is written to storage only when saving is enabled.
                if (PlaySelectLevelNode._saveEnabled)
                {
                    GearHelpManager.Instance.GearDataBase.Save();
                }
                AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Gear"));
            }

            // Teardown runs whether or not anything was placed, undoing each change BeginDrag
            // made.
            if (GearHelpManager.Instance._autoDragGear)
            {
                GearHelpManager.Instance.CameraOperateBase.EndDragGear(() =>
                {
                    GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(true);
                    GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
                });
            }

            if (GearDelArea.Instance != null)
            {
                GearDelArea.Instance.OnPointerExit(null);
            }

            // Auto-rotation was paused in BeginDrag and resumes only if it should still be
            // running.
            if (GearHelpManager.Instance.GearOperateBase._ShouldAutoRoting)
            {
                GearHelpManager.Instance.GearOperateBase.PlayAutoRot(true, true);
            }
            GearHelpManager.Instance.PageBase.CancelEspecialMode();
        }
    }

    #endregion
}
