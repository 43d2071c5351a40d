/*
 * Lets the player drag an escape-pendulum prop from a button strip onto a placed release catch.
 * OnBeginDrag uses the first pointer delta to decide whether the gesture moves the prop or scrolls
 * the strip. It stores that choice in _dragType, so OnDrag and OnEndDrag send the rest of the
 * gesture the same way. For a prop drag, BeginDrag spawns a dragged copy and a shadow copy, and
 * Drag moves both each frame and looks for a release catch under the copy. EndDrag destroys both
 * copies and, on a valid drop, writes a pendulum record into the gear data on the catch's axis and
 * layer. _foundReleaseCatch and _releaseCatch carry the last Drag result into EndDrag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using Miroza;
using Miroza.UI;

public class PendulumOperateBtn : PropBtnBase, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// BeginDrag uses the enum name to pick the prefab it loads under the "Play/" resource path.
    /// </summary>
    public GearObjType _gearObjType;
    private GameObject _mineObj;
    private GameObject _shadowObj;

    /// <summary>
    /// Holds the result of the most recent Drag; EndDrag places the pendulum only when it is true,
    /// and _releaseCatch then holds the matched catch object.
    /// </summary>
    private bool _foundReleaseCatch;
    private GameObject _releaseCatch;

    /// <summary>
    /// Read from the gear data once per drag in BeginDrag; while true, Drag rejects every catch, so
    /// a pendulum already in the data blocks another from being placed.
    /// </summary>
    private bool _hasPendulum;

    /// <summary>
    /// Error相关
    /// </summary>
    private const int ErrorMat = 2;
    /// <summary>
    /// NormalMat and ErrorMat index GearMatUse._specialMatAry on the prefab's "Obj" child;
    /// SetMatByObj switches the shadow between them to show whether a drop would be accepted.
    /// </summary>
    private const int NormalMat = 3;

    public void OnBeginDrag(PointerEventData eventData)
    {
        // IsDragAble judges the gesture from its first movement delta, and the choice stays in
        // _dragType for the whole gesture.
        if (IsDragAble(eventData.delta))
        {
            _dragType = OperateType.DragProp;
            BeginDrag();
        }
        else
        {
            _dragType = OperateType.DragScroll;
            // When the gesture is a scroll, it goes to the strip's scroll view, so the strip still
            // scrolls when the drag starts on this button.
            PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>()._propBtnScroll.OnBeginDrag(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        switch (_dragType)  
        {
            case OperateType.DragProp:
                Drag();
                break;
            case OperateType.DragScroll:
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>()._propBtnScroll.OnDrag(eventData);
                break;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        switch(_dragType)
        {
            case OperateType.DragProp :
                EndDrag();
                break;
            case OperateType.DragScroll:
                // A scroll gesture reports the tutorial step with false before the scroll view
                // finishes the gesture.
                PlayTutorialManager.Instance.CompleteOneEvent(false);
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>()._propBtnScroll.OnEndDrag(eventData);
                break;
        }
    }

    public void BeginDrag()
    {
        // The prefab is found by enum name, so an EscapePendulum value loads
        // "Play/EscapePendulum"; the shadow is cloned from this instance and has the same child
        // layout, including "Obj".
        _mineObj = Instantiate(ResourceLoadUtils.Load<GameObject>("Play/" + _gearObjType.ToString()));
        _mineObj.transform.localScale = Vector3.one;
        _shadowObj = Instantiate(_mineObj);

        // Camera dragging stays off while the prop is held; EndDrag switches it back on.
        GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(false);

        _mineObj.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerParent().transform);
        _shadowObj.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerParent().transform);

        _draging = true;

        GearHelpManager.Instance.PageBase.DragWheelMode();

        // When the camera reports a gear drag, the callback sets the operate state and calls
        // OnDrag with null; that reaches Drag, which reads the touch position itself and ignores
        // the event data.
        GearHelpManager.Instance.CameraOperateBase.OnDragGear( () => 
        { 
            GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);

            OnDrag(null);
        });

        PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().PauseAutoRot(true);

        // Checked only here, so a pendulum added to the data during this drag has no effect until
        // the next drag.
        _hasPendulum = GearHelpManager.Instance.GearDataBase.GetEscapePendulum() != null;
    }

    public void Drag()
    {
        if(_draging)
        {
            // The target point is raised above the finger by a fraction of the screen height; a
            // DragOffsetUp of 0.1 on a 1920-pixel-high screen, for example, lifts it 192 pixels.
            Vector2 _touchPos = InputUtils.GetTouchPosition(0) + new Vector2(0, Screen.height * PlayConstantData.Instance.DragOffsetUp); 
            Vector3 _tarPos = GearHelpManager.Instance.CameraOperateBase.GetWorldPosByTouch(_touchPos, 0);
            _mineObj.transform.position = _tarPos;
            _mineObj.transform.localRotation = Quaternion.identity;


            // The shadow follows the same point but sits 0.01 units back along z from the dragged
            // copy.
            _tarPos.z -= 0.01f;
            _shadowObj.transform.position = _tarPos;
            _shadowObj.transform.rotation = Quaternion.identity;


            // Both copies are passed so that cast hits on them are dropped from the result.
            List<GameObject> _objList = GetAllContactObjs(_mineObj.transform, _shadowObj, _mineObj);


            // The match is cleared every frame, so moving off a catch switches the shadow back to
            // the error material.
            _foundReleaseCatch = false;
            _releaseCatch = null;

            // Only the first hit with a ReleaseCatch component is used, in the order the cast
            // returned the hits.
            foreach (var item in _objList)
            {
                ReleaseCatch _cs = item.GetComponent<ReleaseCatch>();
                if (_cs != null)
                {
                    _foundReleaseCatch = true;
                    _releaseCatch = item;
                    break;
                }
            }

            if(_hasPendulum)
            {
                _foundReleaseCatch = false;
            }

            // On a match the shadow snaps to the catch's "Obj" child; EndDrag later reads that
            // position from the shadow.
            if(_foundReleaseCatch)
            {
                _shadowObj.transform.position = _releaseCatch.transform.FindChild("Obj").position;
                SetMatByObj(_shadowObj.transform, NormalMat);
            }
            else
            {
                SetMatByObj(_shadowObj.transform, ErrorMat);
            }
        }
    }

    /// <summary>
    /// Gives the chosen material to the MeshRenderer of every direct child of "Obj", taking the
    /// array from the GearMatUse on "Obj" itself; a transform without an "Obj" child is left
    /// unchanged.
    /// </summary>
    private void SetMatByObj(Transform ts, int index)
    {
        Transform _child = ts.FindChild("Obj");
        if (_child != null)
        {
            for (int i = 0; i < _child.childCount; i++)
            {
                _child.GetChild(i).GetComponent<MeshRenderer>().sharedMaterial = _child.GetComponent<GearMatUse>()._specialMatAry[index];
            }
        }
    }

    private List<GameObject> GetAllContactObjs(Transform ts, GameObject shadow, GameObject own)
    {
        List<GameObject> result = new List<GameObject>();

        // Sweeps a sphere of radius 0.7 for 100 units along +z, starting 1 unit along +z from the
        // given position, against the single layer named "9".
        RaycastHit[] _hitAry = Physics.SphereCastAll(ts.position + new Vector3(0, 0, 1), 0.7f, Vector3.forward, 100, 1 << LayerMask.NameToLayer("9"));

        if (_hitAry.Length > 0)
        {
            for (int i = 0; i < _hitAry.Length; i++)
            {
                // Each hit counts as the grandparent of the hit collider; an object with several
                // hit colliders is added once per hit.
                GameObject _child = _hitAry[i].transform.parent.parent.gameObject;

                if (_child != shadow && _child != own)
                {
                    result.Add(_child);
                }
            }
        }

        return result;
    }


    public void EndDrag()
    {
        if(_draging)
        {
            // The shadow's local pose is read before both copies are destroyed; after a match it
            // is the snapped catch position.
            Vector3 _finalPos = _shadowObj.transform.localPosition;
            Quaternion _finalRot = _shadowObj.transform.localRotation;

            Destroy(_mineObj);
            Destroy(_shadowObj);

            GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(true);

            // Nothing is added when the drop is on the delete area or the last Drag found no
            // usable catch; camera, state and auto-rotation are restored in both cases.
            if (!GearDelArea._delete && _foundReleaseCatch)
            {

                var _data = new GearData.GearSpecialObjData();
                _data._gearPos = _finalPos;
                _data._gearRot = _finalRot;
                _data._objType = GearObjType.EscapePendulum;
                // The pendulum is stored on the layer of the release catch it hangs from.
                _data._layer = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByGameObject(_releaseCatch)._layer;

                // The pendulum joins the catch's existing axis and creates no axis of its own, so
                // the axis index comes from the catch's record.
                GearHelpManager.Instance.GearDataBase.AddGearSpecialObj(_data, false);


                int _axisIndex = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByGameObject(_releaseCatch)._relaAxis;
                GearData.GearAxisData _axisData = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(_axisIndex);
                GearHelpManager.Instance.GearDataBase.AddSpecialToAxis(_data, _axisData);

                if (PlaySelectLevelNode._saveEnabled)
                {
                    GearHelpManager.Instance.GearDataBase.Save();
                }

                // The undo record is built after the data is added, so the index lookup for
                // _data._relaObj runs against the stored entries; _relaAxisId is the catch's axis.
                GearData.OperateRecord _curOpRecord;
                _curOpRecord =  new GearData.OperateRecord();
                _curOpRecord._isAdd = true;
                _curOpRecord._wheelIndex = -1;
                _curOpRecord._relaAxisId = _axisIndex;
                _curOpRecord._specialDic = new Dictionary<int,GearData.GearSpecialObjData>();
                _curOpRecord._specialDic.Add(GearHelpManager.Instance.GearDataBase.GetGearSpecialIndexByGameObject(_data._relaObj), _data);
                GearHelpManager.Instance.AddOperateRecord(_curOpRecord);

                GearHelpManager.Instance.GearOperateBase.RefreshGearPropOperateBtn();


                // Integer division turns the layer into the index passed here: layers 2 and 3 give
                // 0, and layer 4 gives 1.
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().UpEscapeColor(_data._layer / 2 - 1);

                AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Gear"), false, false);
            }

            // EndDragGear's callback switches camera dragging back on and resets the operate state
            // once the camera finishes.
            GearHelpManager.Instance.CameraOperateBase.EndDragGear(() => 
            {
                GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(true);
                GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
            }); 

            _draging = false;

            if (GearDelArea.Instance != null)
            {
                GearDelArea.Instance.OnPointerExit(null);
            }


            // Auto-rotation, paused in BeginDrag, resumes only when GearOperateBase has
            // _ShouldAutoRoting set.
            if (GearHelpManager.Instance.GearOperateBase._ShouldAutoRoting)
            {
                GearHelpManager.Instance.GearOperateBase.PlayAutoRot(true, true);
            }

            GearHelpManager.Instance.PageBase.CancelEspecialMode();
           
        }

        // This tutorial report runs even when no prop drag was active, and uses the
        // _foundReleaseCatch value left by the last Drag.
        if (_foundReleaseCatch)
        {
            PlayTutorialManager.Instance.CompleteOneEvent(true);
        }
        else
        {
            PlayTutorialManager.Instance.CompleteOneEvent(false);
        }
    }
}
