/*
 * Lets the player drag a release-catch prop from the button strip onto an escape wheel that has no
 * catch yet. _dragType is fixed in OnBeginDrag and sends later events either to the prop path or
 * to the strip's scroll view. BeginDrag takes its layer from an escape wheel in the scene, then
 * spawns a dragged copy and a shadow without a BoxCollider under that layer. Drag snaps the shadow
 * onto a free wheel, turns it into an 18-degree slot facing the finger, and rejects placements
 * that IsNewAxisThroughOtherGear flags. EndDrag stores the catch with a newly created axis, plus
 * an undo record covering both.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;
using Miroza;
using Miroza.UI;

public class ReleaseCatchOperateBtn : PropBtnBase, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public GearObjType _gearObjType;
    private GameObject _mineObj;
    private GameObject _shadowObj;

    /// <summary>
    /// Layer used for parenting, the touch-to-world mapping and the stored record; BeginDrag sets
    /// it again on every drag and uses 2 when no escape wheel exists.
    /// </summary>
    private int _layer = 2;

    /// <summary>
    /// Result of the last Drag after both the free-wheel test and the intersection test; EndDrag
    /// places the catch only when it is true.
    /// </summary>
    private bool _foundEscapeWheel;
    private GameObject _escapeWheel;

    /// <summary>
    /// Error相关
    /// </summary>
    private const int ErrorMat = 2;
    private const int NormalMat = 3;

    public void OnBeginDrag(PointerEventData eventData)
    {
        // The drag-or-scroll choice is made once from the first delta and kept in _dragType for
        // the rest of the gesture.
        if (IsDragAble(eventData.delta))
        {
            _dragType = OperateType.DragProp;
            BeginDrag();
        }
        else
        {
            _dragType = OperateType.DragScroll;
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
        switch (_dragType)
        {
            case OperateType.DragProp:
                EndDrag();
                break;
            case OperateType.DragScroll:
                PlayTutorialManager.Instance.CompleteOneEvent(false);
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>()._propBtnScroll.OnEndDrag(eventData);
                break;
        }
    }

    public void BeginDrag()
    {
        // FindObjectOfType returns one active EscapeWheel, with no defined choice among several,
        // and the catch is dragged on that wheel's layer.
        EscapeWheel _wheel = GameObject.FindObjectOfType<EscapeWheel>();

        if (_wheel != null)
        {
            GameObject _relaObj = _wheel.gameObject;
            _layer = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByGameObject(_relaObj)._layer;
        }
        else
        {
            _layer = 2;
        }


        _mineObj = Instantiate(ResourceLoadUtils.Load<GameObject>("Play/" + _gearObjType.ToString()));
        _mineObj.transform.localScale = Vector3.one;
        _shadowObj = Instantiate(_mineObj);
        // DestroyImmediate removes the first BoxCollider under the shadow at once, not at frame
        // end, so the shadow has no such collider during the following Drag casts.
        DestroyImmediate(_shadowObj.GetComponentInChildren<BoxCollider>());

        GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(false);

        // Both copies are parented under the chosen layer, so their local poses are relative to
        // that layer parent.
        _mineObj.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetLayerParent(_layer).transform);
        _shadowObj.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetLayerParent(_layer).transform);

        _draging = true;

        GearHelpManager.Instance.PageBase.DragWheelMode();

        GearHelpManager.Instance.CameraOperateBase.OnDragGear(() => 
        { 
            GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);

            OnDrag(null);
        });

        // Auto-rotation is paused through GearOperateBase here and resumed in EndDrag when
        // _ShouldAutoRoting is set.
        GearHelpManager.Instance.GearOperateBase.PauseAutoRot(true);
    }

    public void Drag()
    {
        if (_draging)
        {
            Vector2 _touchPos = InputUtils.GetTouchPosition(0) + new Vector2(0, Screen.height * PlayConstantData.Instance.DragOffsetUp);
            // The touch is mapped to a world point for _layer, and z is then taken from the layer
            // parent so both copies lie on its plane.
            Vector3 _tarPos = GearHelpManager.Instance.CameraOperateBase.GetWorldPosByTouch(_touchPos, _layer);
            _tarPos.z = GearHelpManager.Instance.CameraOperateBase.GetLayerParent(_layer).transform.position.z;

            _mineObj.transform.position = _tarPos;
            _mineObj.transform.localRotation = Quaternion.identity;


            _tarPos.z -= 0.01f;
            _shadowObj.transform.position = _tarPos;
            _shadowObj.transform.rotation = Quaternion.identity;


            // The cast starts from the dragged copy's "Obj" child, whose BoxCollider size and
            // rotation define the swept box.
            List<GameObject> _objList = GetAllContactObjs(_mineObj.transform.FindChild("Obj"), _shadowObj, _mineObj);


            _foundEscapeWheel = false;
            _escapeWheel = null;

            foreach (var item in _objList)
            {
                EscapeWheel _cs = item.GetComponent<EscapeWheel>();
                if (_cs != null)
                {
                    // Wheels that already have a catch are skipped, so a wheel takes at most one
                    // catch; the first free wheel in cast order is used.
                    if(!_cs.GotReleaseCatch)
                    {
                        _foundEscapeWheel = true;
                        _escapeWheel = item;
                        break;
                    }
                }
            }

            if(_foundEscapeWheel)
            {
                // The shadow is centred on the wheel and turned toward the finger before the
                // intersection test, which uses the shadow's rotated "Obj" child; a true result
                // cancels the match.
                _shadowObj.transform.position = _escapeWheel.transform.position;

                Vector3 _dir = _mineObj.transform.FindChild("Obj").position - _escapeWheel.transform.position;
                SetObjRotation(_dir);

                bool _hasIntersect = GearModuleManager.IsNewAxisThroughOtherGear(_shadowObj.transform.FindChild("Obj").gameObject, _mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, _escapeWheel);

                _foundEscapeWheel = !_hasIntersect;
            }

            if (_foundEscapeWheel)
            {
                SetMatByObj(_shadowObj.transform, NormalMat);
            }
            else
            {
                SetMatByObj(_shadowObj.transform, ErrorMat);
            }
        }
    }

    /// <summary>
    /// Gives the chosen material to each direct child of "Obj", using the array from GearMatUse on
    /// "Obj"; without an "Obj" child nothing changes.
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

        BoxCollider _collider = ts.GetComponentInChildren<BoxCollider>();

        // Sweeps the box 100 units along +z against the layer named "9", using the child's
        // rotation as the box orientation.
        RaycastHit[] _hitAry = Physics.BoxCastAll(ts.position, _collider.size, Vector3.forward, ts.rotation, 100, 1 << LayerMask.NameToLayer("9"));

        if (_hitAry.Length > 0)
        {
            for (int i = 0; i < _hitAry.Length; i++)
            {
                // The hit's grandparent is kept only if it is an escape wheel, or a gear wheel
                // stored on layer 2; Drag then keeps only objects with an EscapeWheel component,
                // so gear-wheel hits never produce a match.
                GameObject _child = _hitAry[i].transform.parent.parent.gameObject;

                if (_child != shadow && _child != own)
                {
                    if(_child.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.EscapeWheel)
                    {
                        result.Add(_child);
                    }
                    else if (_child.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearWheel)
                    {
                        if(GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(_child)._layer == 2)
                        {
                            result.Add(_child);
                        }
                    }
                }
            }
        }

        return result;
    }

    private void SetObjRotation(Vector3 dir)
    {
        float _angle = 0;
        // The angle runs clockwise from straight up over 0–360: the right side is measured from up
        // and the left side as 180 plus the angle from down. So (1,0) gives 90, (0,-1) gives 180
        // and (-1,0) gives 270.
        if (dir.x >= 0)
        {
            _angle = Vector2.Angle(new Vector2(dir.x, dir.y), Vector2.up);
        }
        else
        {
            _angle = 180 + Vector2.Angle(new Vector2(dir.x, dir.y), Vector2.down);
        }

        // Shifts by half a step so values round to the nearest 18° slot. Example: 100° → 109 → slot
        // 6 → -108°.
        _angle += 9;

        // Converts the angle to an int before dividing, so the slot is the whole number of 18°
        // steps.
        int _div = (int)_angle / 18;
        // The slot turns the shadow clockwise in 18-degree steps: (-1,0) gives 270, then 279, slot
        // 15 and -270 degrees, while 355 gives slot 20, the same pose as slot 0.
        _shadowObj.transform.eulerAngles = new Vector3(0, 0, -18 * _div);
    }



    public void EndDrag()
    {
        if (_draging)
        {
            // Local pose relative to the layer parent, stored in the catch record.
            Vector3 _finalPos = _shadowObj.transform.localPosition;
            // The child's world position is brought into the column parent's space, where the new
            // axis is placed.
            Vector3 _finalPos_World = GearHelpManager.Instance.CameraOperateBase.GetColumnParent().transform.InverseTransformPoint(_shadowObj.transform.GetChild(0).transform.position);
            Quaternion _finalRot = _shadowObj.transform.localRotation;

            Destroy(_mineObj);
            Destroy(_shadowObj);

            GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(true);

            // Nothing is stored when the drop is on the delete area or the last Drag did not
            // accept a wheel; cleanup below runs in both cases.
            if (!GearDelArea._delete && _foundEscapeWheel)
            {

                var _data = new GearData.GearSpecialObjData();
                _data._gearPos = _finalPos;
                _data._gearRot = _finalRot;
                _data._objType = GearObjType.EscapeReleaseCatch;
                _data._layer = _layer;

                GearHelpManager.Instance.GearDataBase.AddGearSpecialObj(_data, false);


                // A new axis is made for the catch at the shadow's first child, with identity
                // rotation, and does not reuse the wheel's axis.
                GearData.GearAxisData _axisData = null;
                /// 新生成一个轴
                _axisData = new GearData.GearAxisData();
                _axisData._axisPos = _finalPos_World;
                _axisData._axisRot = Quaternion.identity;



                // The axis is added before AddSpecialToAxis links the catch to it.
                GearHelpManager.Instance.GearDataBase.AddGearAxis(_axisData, false);
                GearHelpManager.Instance.GearDataBase.AddSpecialToAxis(_data, _axisData);

                if (PlaySelectLevelNode._saveEnabled)
                {
                    GearHelpManager.Instance.GearDataBase.Save();
                }

                // The undo record holds both the new catch and the new axis, keyed by their
                // looked-up indices, while _relaAxisId stays -1.
                GearData.OperateRecord _curOpRecord;
                _curOpRecord = new GearData.OperateRecord();
                _curOpRecord._isAdd = true;
                _curOpRecord._wheelIndex = -1;
                _curOpRecord._relaAxisId = -1;
                _curOpRecord._specialDic = new Dictionary<int, GearData.GearSpecialObjData>();
                _curOpRecord._specialDic.Add(GearHelpManager.Instance.GearDataBase.GetGearSpecialIndexByGameObject(_data._relaObj), _data);
                _curOpRecord._axisDic = new Dictionary<int, GearData.GearAxisData>();
                _curOpRecord._axisDic.Add(GearHelpManager.Instance.GearDataBase.GetGearAxisIndexByGameObject(_axisData._relaAxisGo), _axisData);
                GearHelpManager.Instance.AddOperateRecord(_curOpRecord);

                GearHelpManager.Instance.GearOperateBase.RefreshGearPropOperateBtn();

                // Integer division gives index 0 for layer 2 and 1 for layer 4.
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().UpEscapeColor(_data._layer / 2 - 1);

                AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Gear"), false, false);
            }

            // The callback switches camera dragging back on and resets the operate state once the
            // camera finishes.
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


            if (GearHelpManager.Instance.GearOperateBase._ShouldAutoRoting)
            {
                GearHelpManager.Instance.GearOperateBase.PlayAutoRot(true, true);
            }

            GearHelpManager.Instance.PageBase.CancelEspecialMode();


            // Here the tutorial is reported only for an active prop drag, with true when a wheel
            // was accepted.
            if(_foundEscapeWheel)
            {
                PlayTutorialManager.Instance.CompleteOneEvent(true);
            }
            else
            {
                PlayTutorialManager.Instance.CompleteOneEvent(false);
            }
        }

    }
}
