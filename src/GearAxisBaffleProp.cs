/*
 * Sets up a level board that pivots on a gear axis, either about its middle or about one end, and
 * is walkable on one side or both. SetExtraParam takes four editor floats, then sizes and places
 * the mesh, re-tiles its three box colliders and rebuilds the toothed strip. GetExtra0 to
 * GetExtra2 read the same values back, so the editor can round-trip them. Start registers ChgLayer
 * with the gear-operation state controller, and ChgLayer uses _lastReverse and _curReverse to
 * catch a one-sided board turning over. GetPredictedRot estimates where a point riding on the
 * board will be after a jump, from the axis speed.
 */
using UnityEngine;
using Miroza.UI;

//关卡机械-转轴档板
public class GearAxisBaffleProp : GearObstacleBase
{
    //转轴类型
    public enum AxisBaffleType
    {
        Right,
        Middle
    }

    //行走类型
    public enum AxisBaffleWalkType
    {
        TwoSide,
        OneSide
    }

    //转轴类型
    public AxisBaffleType _baffleType = AxisBaffleType.Middle;

    //行走类型
    public AxisBaffleWalkType _walkType;

    //最后反向
    private bool _lastReverse = false;
    //当前反向
    private bool _curReverse = false;

    /// <summary>
    /// Z scale given to the tooth strip copy in GenerateOneSide, and a divisor in GenerateTeeth.
    /// </summary>
    private float _exScale = 3f;

    void Start()
    {
        // Registers ChgLayer with the controller for the OperateGear state; nothing else in this
        // class calls it.
        GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.OperateGear, ChgLayer);
    }

    //设置额外参数.这个方法需要保持！！要与编辑器保持一致
    public override void SetExtraParam(float param0, float param1, float param2, float param3)
    {
        base.SetExtraParam(param0, param1, param2, param3);

        //设置缩放
        var localScale = transform.FindChild("Obj/Mesh").localScale;
        // param1 is the board length: it becomes the mesh's x scale and divides the collider math
        // below, so it must be non-zero.
        localScale.x = param1;
        transform.FindChild("Obj/Mesh").localScale = localScale;
        //设置转轴类型
        _baffleType = (AxisBaffleType)((int)param0);
        // param0 is cast through int, so 0 selects Right and 1 selects Middle, and a fractional
        // value truncates.
        if (_baffleType == AxisBaffleType.Middle)
        {
            transform.FindChild("Obj/Mesh").localPosition = Vector3.zero;
        }
        else if (_baffleType == AxisBaffleType.Right)
        {
            // A Right pivot shifts the mesh by half its length, so the board reaches out to one
            // side of the axis instead of centring on it; the tooth parent moves with it.
            transform.FindChild("Obj/Mesh").localPosition = new Vector3(param1 * 0.5f, 0f, 0f);
            transform.FindChild("OneSide/Parent").localPosition = new Vector3(param1 * 0.5f, 0.4f, 0f);
        }
        //设置行走类型
        _walkType = (AxisBaffleWalkType)((int)param2);
        // param2 picks the walk type the same way (0 TwoSide, 1 OneSide); only a one-sided board
        // shows the OneSide strip and is raised by 0.12.
        bool isOneSide = _walkType == AxisBaffleWalkType.OneSide;
        transform.FindChild("OneSide").gameObject.SetActive(isOneSide);
        if (isOneSide)
        {
            transform.FindChild("Obj").transform.localPosition = Vector3.up * 0.12f;
            transform.FindChild("OneSide").transform.localPosition = Vector3.up * 0.12f;
        }
        //设置碰撞器范围
        var mesh = transform.FindChild("Obj/Mesh");
        float subHeight = 0.4f;
        
           
        // Splits the unit-width mesh into a middle collider and two end colliders, each subHeight
        // wide in scaled units: with param1 = 4 the middle is 1 - 0.8/4 = 0.8 local (-0.4 to 0.4)
        // and each end is 0.1 local centred at ±0.45, so together they cover -0.5 to 0.5.
        mesh.GetComponent<BoxCollider>().size = new Vector3(1f - subHeight * 2f / param1, 1.6f, 1f);

        var lxValue = -0.5f + subHeight * 0.5f / param1;
        var zValue = subHeight / param1;
        // Child 0 is treated as the left end collider and child 1 as the right, so the mesh must
        // keep that child order.
        var leftPos = mesh.GetChild(0).localPosition;
        leftPos.x = lxValue;
        mesh.GetChild(0).localPosition = leftPos;
        mesh.GetChild(0).GetComponent<BoxCollider>().size = new Vector3(zValue, 1.6f, 1f);

        var rightPos = mesh.GetChild(1).localPosition;
        rightPos.x = -lxValue;
        mesh.GetChild(1).localPosition = rightPos;
        mesh.GetChild(1).GetComponent<BoxCollider>().size = new Vector3(zValue, 1.6f, 1f);

        //只有一边裸露的档板强行生成一些齿
        GenerateTeeth(param1);
    }

    void ChgLayer()
    {
        if (_walkType == AxisBaffleWalkType.TwoSide)
        {
            return;
        }

        // The board counts as upside down when its up vector points below the horizon; a board
        // exactly on its side counts as upright.
        _curReverse = Vector3.Dot(transform.up, Vector3.up) < 0f;
        //正转反
        if (_curReverse && !_lastReverse)
        {
            var tran = transform.FindChild("Obj/Mesh");
            // Layers change only on transitions: to "13" on turning over and back to "12" on
            // turning upright. _lastReverse stops repeated calls in the same pose from reapplying
            // the layer.
            DoChgLayer(tran, "13");
        }
        //反转正
        else if (!_curReverse && _lastReverse)
        {
            var tran = transform.FindChild("Obj/Mesh");
            DoChgLayer(tran, "12");
        }

        _lastReverse = _curReverse;
    }

    void DoChgLayer(Transform tran, string layer)
    {
        // Only the transform and its direct children change layer; deeper descendants keep theirs.
        tran.gameObject.layer = LayerMask.NameToLayer(layer);
        for (var i = 0; i < tran.childCount; i++)
        {
            tran.GetChild(i).gameObject.layer = LayerMask.NameToLayer(layer);
        }
    }

    //获得额外参数0
    public override float GetExtra0()
    {
        // GetExtra0 to GetExtra2 return the values in the order SetExtraParam takes them, so
        // passing them back rebuilds the same board.
        return (int)_baffleType;
    }

    //获得额外参数1
    public override float GetExtra1()
    {
        return transform.FindChild("Obj/Mesh").localScale.x;
    }

    //获得额外参数2
    public override float GetExtra2()
    {
        return _walkType == AxisBaffleWalkType.OneSide ? 1 : 0;
    }

    //获取潜在信息
    public override PredictInfo GetPredictedRot(Vector3 wdPos, float jumpTime)
    {
        PredictInfo _predictInfo = new PredictInfo();
        Vector3 orginPos = wdPos - transform.position;

        // This is the number of degrees the axis turns per unit time. While auto-rotation is on it
        // is the module speed times 6; otherwise it is 0, and the prediction is just the current
        // pose. Example: speed 10 and jumpTime 0.5 give 60 × 0.5 = 30 degrees.
        float deltaRot = PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>()._IsAutoRotating ? GearModuleManager.GetSpeedByGameObject(gameObject)._floatVal * 6f : 0;

        float targetRot = deltaRot * jumpTime;
        if (GearModuleManager.EscapeRotDic.ContainsKey(gameObject) && Mathf.Abs(deltaRot) > 0)
        {
            // While this object is in the escape table and turning, the prediction uses a fixed -5
            // degrees instead of the speed.
            targetRot = -5;
        }

        // Rotates the point's offset from the pivot about the board's forward axis; the pivot
        // position is added back below.
        orginPos = Quaternion.AngleAxis(targetRot, transform.forward) * orginPos;

        _predictInfo.wdPos = transform.position + orginPos;
        // Compares the rotated right axis with world right and folds the result into 0 to 90 (e.g.
        // 120 becomes 60), giving the board's slope whichever end is up.
        _predictInfo.angle = Vector3.Angle(Quaternion.AngleAxis(targetRot, transform.forward) * transform.right, Vector3.right);
        if (_predictInfo.angle > 90f)
        {
            _predictInfo.angle = 180f - _predictInfo.angle;
        }

        return _predictInfo;
    }

    //生成齿
    private void GenerateTeeth(float dis)
    {
        var baffle = transform.FindChild("OneSide/JiGuan-GearBoard").gameObject;
        var parent = transform.FindChild("OneSide/Parent");

        // Clears earlier copies so each SetExtraParam call leaves a single strip.
        GearUIUtils.DestroyChildren(parent);

        int cnt = (int)(dis / (0.168f * _exScale));

        if (cnt % 2 == 0)
        {
            cnt++;
        }


        
            GenerateOneSide(baffle, parent, 0f);
        
    }

    //生成单边
    private void GenerateOneSide(GameObject prefab, Transform parent, float zPos)
    {
        var go = Object.Instantiate(prefab);
        go.transform.SetParent(parent);

        // The width follows GetExtra1, which reads the mesh scale, so the mesh must be resized
        // before GenerateTeeth runs, as SetExtraParam does.
        go.transform.localScale = new Vector3(5.78f * GetExtra1(), 3.6f, _exScale);
        go.transform.localPosition = new Vector3(0f, 0, zPos);
        go.transform.localRotation = Quaternion.Euler(0f, -90f, 0f);

        // The copy is activated explicitly, whatever the active state of the board it was cloned
        // from.
        go.SetActive(true);
    }
}
