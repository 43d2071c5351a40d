/*
 * Makes a baffle obstacle ride on whatever gear wheel lies under its mesh and slide along that
 * wheel's rim at the wheel's surface speed while the game is in the OperateGear state. Start
 * caches the mesh and the box used for every wheel lookup, and registers Move as the action for
 * that state; OnDestroy removes it. SetExtraParam builds the level-defined width, teeth and
 * colliders, and GetExtra0 and GetExtra1 report type and width back. GetPredictedRot runs a
 * similar motion ahead of time to shift a given world position by how far the baffle would travel
 * within a jump time.
 */
using UnityEngine;
using Miroza.UI;

public class GearWheelBaffleMove : GearObstacleBase
{
    /// <summary>
    /// Wheel found under the mesh box on the last Move; null when the baffle rests on no wheel,
    /// which makes _MoveSpeed zero.
    /// </summary>
    GameObject _attachWheel;
    Vector3 _halfExtend;
    PlayGearData.WheelBaffleType _baffleType;
    /// <summary>
    /// The Obj/Mesh child; its position, not the root's, is the centre of every attachment test.
    /// </summary>
    Transform _centerTran;
    /// <summary>
    /// Attached wheel's speed after Move's scaling, escape factor and sign flip; GetPredictedRot
    /// also writes this field.
    /// </summary>
    float _speed;
    /// <summary>
    /// Scale for tooth size and spacing; with the 0.168 base step, teeth sit 0.504 apart.
    /// </summary>
    float _exScale = 3F;

    void Start()
    {
        _centerTran = transform.FindChild("Obj/Mesh");
        // Half extents at 45% of the mesh scale, a box a tenth smaller than the mesh on each axis;
        // captured once here, so a width set by SetExtraParam only counts if it ran before Start.
        _halfExtend = _centerTran.localScale * 0.45F;
        GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.OperateGear, Move);
    }

    void OnDestroy()
    {
        if (GearOperateStateController.Instance != null)
            GearOperateStateController.Instance.UnRegisterStateAction(GearOperateStateController.GearOperateState.OperateGear, Move);
    }

    public PlayGearData.WheelBaffleType GetBaffleType()
    {
        return _baffleType;
    }

    public override void SetExtraParam(float param0, float param1, float param2, float param3)
    {
        base.SetExtraParam(param0, param1, param2, param3);
        // param0 carries the baffle type as a number, param1 the width written into the mesh x
        // scale.
        _baffleType = (PlayGearData.WheelBaffleType)((int)param0);
        Vector3 v = transform.FindChild("Obj/Mesh").localScale;
        v.x = param1;
        transform.FindChild("Obj/Mesh").localScale = v;

        GenerateTeeth(param1);

        Transform mesh = transform.FindChild("Obj/Mesh");
        float selfWidth = 0.2F;
        // Sizes and positions are in the mesh's scaled space, so dividing by param1 keeps the end
        // pieces 0.2 units wide: with param1 = 2 the middle collider is 0.8 wide locally, and each
        // end collider is 0.1 wide centred at x = ±0.45, covering 0.4 to 0.5 on both sides.
        mesh.GetComponent<BoxCollider>().size = new Vector3(1 - selfWidth * 2 / param1, 1.6F, 1);
        float newPos = -0.5F + selfWidth * 0.5F / param1;
        float size = selfWidth / param1;
        Vector3 colliderPos = mesh.GetChild(0).localPosition;
        colliderPos.x = newPos;
        mesh.GetChild(0).localPosition = colliderPos;
        mesh.GetChild(0).GetComponent<BoxCollider>().size = new Vector3(size, 1.6F, 1);
        Vector3 colliderPos1 = mesh.GetChild(1).localPosition;
        colliderPos1.x = -newPos;
        mesh.GetChild(1).localPosition = colliderPos1;
        mesh.GetChild(1).GetComponent<BoxCollider>().size = new Vector3(size, 1.6F, 1);
        // Any type other than the one with value 0 lifts both end colliders to local y 0.4.
        if ((int)_baffleType != 0)
        {
            colliderPos.y = 0.4F;
            mesh.GetChild(0).localPosition = colliderPos;
            colliderPos1.y = 0.4F;
            mesh.GetChild(1).localPosition = colliderPos1;
        }
    }

    /// <summary>
    /// Returns the value SetExtraParam took as param0; GetExtra1 returns the width it took as
    /// param1.
    /// </summary>
    public override float GetExtra0()
    {
        return (int)(_baffleType);
    }

    public override float GetExtra1()
    {
        return transform.FindChild("Obj/Mesh").localScale.x;
    }

    /// <summary>
    /// Linear rim speed in degrees times Deg2Rad times the wheel's external radius, negated; Move
    /// negates it again, so its step has the sign of _speed.
    /// </summary>
    public float _MoveSpeed
    {
        get {
            if (_attachWheel == null)
                return 0;
            else
                return - _speed * Mathf.Deg2Rad * GearModuleManager.GetExternalRadiusByGear(_attachWheel);
        }
    }

    public void Move()
    {
        // In view mode nothing changes, neither position nor _speed.
        if (GearModuleManager.IsViewMode)
            return;
        // Re-attaches on every call, so a baffle that has moved onto another wheel follows that
        // wheel.
        Transform trans = GearModuleManager.GetAttachGearWheel(_centerTran.position, _halfExtend, transform.forward, transform.rotation);

        if (trans != null)
            _attachWheel = trans.gameObject;
        else
            _attachWheel = null;
        if (_attachWheel != null)
        {
            // Wheel speed times 6, kept only while auto-rotation runs and the wheel is in the auto
            // or escape rotation table; otherwise the baffle stays still.
            _speed = PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>()._IsAutoRotating ? GearModuleManager.GetSpeedByGameObject(_attachWheel)._floatVal * 6f : 0f;
            if (!PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>()._IsAutoRotating || (!GearModuleManager.AutoRotateDic.ContainsKey(_attachWheel) && !GearModuleManager.EscapeRotDic.ContainsKey(_attachWheel)))
                _speed = 0f;
            if (_speed == 0)
                return;

            if (GearModuleManager.EscapeRotDic.ContainsKey(_attachWheel))
                _speed *= GearModuleManager.EscapeTimes;
            if (PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().IsReverse)
                _speed *= -1;
            // Example: wheel value 10 gives 60, and with radius 1 and a 0.02 frame the step is 60
            // × 0.01745 × 1 × 0.02 ≈ 0.021 units.
            float moveLengthPerFrame = -_MoveSpeed * Time.deltaTime;

            // Mid moves along world x against the step, Left along y against it, Right along y
            // with it; each moves only if a wheel is still under the shifted box, otherwise the
            // baffle stops and _speed is cleared.
            if (_baffleType == PlayGearData.WheelBaffleType.Mid)
            {
                Vector3 detectPos = _centerTran.position - new Vector3(moveLengthPerFrame, 0, 0);
                if (GearModuleManager.GetAttachGearWheel(detectPos, _halfExtend, transform.forward, transform.rotation) != null)
                {
                    Vector3 pos = transform.position;
                    // Only one axis of the root position is set, taken from the mesh centre; the
                    // other two are kept.
                    pos.x = detectPos.x;
                    transform.position = pos;
                }
                else
                    _speed = 0;
            }
            else if (_baffleType == PlayGearData.WheelBaffleType.Left)
            {
                Vector3 detectPos = _centerTran.position - new Vector3(0, moveLengthPerFrame, 0);
                if (GearModuleManager.GetAttachGearWheel(detectPos, _halfExtend, transform.forward, transform.rotation) != null)
                {
                    Vector3 pos = transform.position;
                    pos.y = detectPos.y;
                    transform.position = pos;
                }
                else
                    _speed = 0;
            }
            else if (_baffleType == PlayGearData.WheelBaffleType.Right)
            {
                Vector3 detectPos = _centerTran.position - new Vector3(0, -moveLengthPerFrame, 0);
                if (GearModuleManager.GetAttachGearWheel(detectPos, _halfExtend, transform.forward, transform.rotation) != null)
                {
                    Vector3 pos = transform.position;
                    pos.y = detectPos.y;
                    transform.position = pos;
                }
                else
                    _speed = 0;
            }
        }
    }

    public override PredictInfo GetPredictedRot(Vector3 wdPos, float jumpTime)
    {
        PredictInfo pi = new PredictInfo();
        // Uses the wheel's speed without the auto-rotation, escape or reverse handling of Move,
        // and zero for Free levels or Spring engines.
        _speed = GearModuleManager.GetSpeedByGameObject(_attachWheel)._floatVal * 6f;
        if (PlaySelectLevelNode.CurrentLevel.Equals(Level.Free) || GearLevelConfig.Instance.Get((int)PlaySelectLevelNode.CurrentLevel)._engine == GearLevelConfig.EngineType.Spring)
        {
            _speed = 0f;
        }
        Vector3 pos = _centerTran.position;
        float timer = 0;
        // Steps with the current deltaTime along x; the do-while takes at least one step and stops
        // once the box leaves every wheel or jumpTime is used up.
        do
        {
            float moveLengthPerFrame = _speed * Mathf.Deg2Rad * Time.deltaTime * GearModuleManager.GetExternalRadiusByGear(_attachWheel);
            timer += Time.deltaTime;
            pos -= new Vector3(moveLengthPerFrame, 0, 0);
        } while (GearModuleManager.GetAttachGearWheel(pos, _halfExtend, transform.forward, transform.rotation) != null && timer < jumpTime);
        pi.wdPos = wdPos + (pos - _centerTran.position);
        // Angle between the baffle's right axis and world right, folded into 0 to 90: 120 becomes
        // 60.
        pi.angle = Vector3.Angle(transform.right, Vector3.right);
        if (pi.angle > 90)
        {
            pi.angle = 180 - pi.angle;
        }
        return pi;
    }

    void GenerateTeeth(float dis)
    {
        GameObject teeth = transform.FindChild("Tooth/JiGuan-GearBoard").gameObject;
        Transform parent = transform.FindChild("Tooth/Parent");
        // Clears earlier teeth so repeated SetExtraParam calls do not stack them.
        GearUIUtils.DestroyChildren(parent);
        // Count fits the width at 0.504 spacing, forced odd for a symmetric row: width 2 gives 3
        // teeth at 0 and ±0.504; width 2.1 gives 4, raised to 5, adding ±1.008.
        int count = (int)(dis / (0.168F * _exScale));
        if (count % 2 == 0)
            count += 1;
        int mid = count / 2;
        GenerateTooth(teeth, parent, 0);
        for (int i = 1; i <= mid; ++i)
        {
            GenerateTooth(teeth, parent, -0.168F * i * _exScale);
            GenerateTooth(teeth, parent, 0.168F * i * _exScale);
        }
    }
    void GenerateTooth(GameObject prefab, Transform parent, float zPos)
    {
        // The copy is activated only after its scale, position along the parent's z and -90° turn
        // about y are set.
        GameObject obj = Instantiate(prefab);
        obj.transform.SetParent(parent);
        obj.transform.localScale = new Vector3(_exScale, 6.1F, _exScale);
        obj.transform.localPosition = new Vector3(0, 0, zPos);
        obj.transform.localRotation = Quaternion.Euler(0, -90, 0);
        obj.SetActive(true);
    }
}
