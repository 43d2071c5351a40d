/*
 * Drives a capstan obstacle: a drum at the top, a rope hanging from one side of it, and a board on
 * the rope's end that moves up and down as the axis turns. SetExtraParam lays out rope side, board
 * width, rope length and drum radius from four editor floats, and GetExtra0 to GetExtra3 read them
 * back from the transforms. Start caches the rope and the board, which UpDown and GetPredictedRot
 * both need. UpDown lengthens or shortens the rope within the configured limits and cuts the
 * driving power when a limit is hit. It also stores the speed that GetPredictedRot later uses to
 * extrapolate the board's position.
 */
using UnityEngine;
using System;

//关卡机关-绞盘UD
public class GearCapstanUD : GearObstacleBase
{
    //左或右
    public enum LeftOrRight
    {
        Left,
        Right
    }

    //线
    private Transform _line;

    //档板
    private Transform _baffle;

    

    //左或右
    public LeftOrRight _lor = LeftOrRight.Left;

    //速度
    private float _speed = 0;

    void Start()
    {
        // UpDown and GetPredictedRot read these cached transforms, so neither may run before
        // Start.
        _line = transform.FindChild("Obj/Line");
        _baffle = transform.FindChild("Obj/Baffle");
    }

    //设置额外参数.这个方法需要保持！！要与编辑器保持一致
    public override void SetExtraParam(float param0, float param1, float param2, float param3)
    {
        base.SetExtraParam(param0, param1, param2, param3);

        //设置左右
        _lor = (LeftOrRight)((int)param0);

        // param0 picks the side the rope hangs from and param3 is the drum radius: Left puts the
        // rope at -param3, Right at +param3, and the drum is scaled to the diameter.
        float realX = 0f;
        switch (_lor)
        {
            case LeftOrRight.Left:
                realX = -param3;
                break;
            case LeftOrRight.Right:
                realX = param3;
                break;
        }
        //设置顶图片大小
        transform.FindChild("Obj/Top").localScale = new Vector3(param3 * 2f, param3 * 2f, 1f);
        //设置线位置
        transform.FindChild("Obj/Line").localPosition = new Vector3(realX, -param2 * 0.5f, 0f);
        //设置线大小
        var lineScale = transform.FindChild("Obj/Line").localScale;
        // param2 is the rope length: the rope is centred halfway down at -param2/2 with a y scale
        // of -param2, and the board hangs at -param2. UpDown keeps this same negative sign
        // convention.
        lineScale.y = -param2;
        transform.FindChild("Obj/Line").localScale = lineScale;
        //设置挡板位置
        transform.FindChild("Obj/Baffle").localPosition = new Vector3(0, -param2, 0f);
        //设置挡板大小
        var scale = transform.FindChild("Obj/Baffle").localScale;
        scale.x = param1;
        transform.FindChild("Obj/Baffle").localScale = scale;

        //设置碰撞器范围
        var mesh = transform.FindChild("Obj/Baffle");
        float subHeight = 0.3f;


        // Uses the same collider tiling as the pivot board, but with 0.3 end pieces: param1 = 3
        // gives a middle of 1 - 0.6/3 = 0.8 local and ends 0.1 wide centred at ±0.45. param1 must
        // be non-zero.
        mesh.GetComponent<BoxCollider>().size = new Vector3(1f - subHeight * 2f / param1, 1.6f, 1f);

        var lxValue = -0.5f + subHeight * 0.5f / param1;
        var zValue = subHeight / param1;
        var leftPos = mesh.GetChild(0).localPosition;
        leftPos.x = lxValue;
        mesh.GetChild(0).localPosition = leftPos;
        mesh.GetChild(0).GetComponent<BoxCollider>().size = new Vector3(zValue, 1.6f, 1f);

        var rightPos = mesh.GetChild(1).localPosition;
        rightPos.x = -lxValue;
        mesh.GetChild(1).localPosition = rightPos;
        mesh.GetChild(1).GetComponent<BoxCollider>().size = new Vector3(zValue, 1.6f, 1f);
    }

    //获得额外参数0
    public override float GetExtra0()
    {
        return (int)_lor;
    }

    //获得额外参数1
    public override float GetExtra1()
    {
        return transform.FindChild("Obj/Baffle").localScale.x;
    }

    //获得额外参数2
    public override float GetExtra2()
    {
        // The board's depth below the drum equals the rope length param2, so the value round-trips
        // through SetExtraParam.
        return Mathf.Abs(transform.FindChild("Obj/Baffle").localPosition.y);
    }

    //获得额外参数3
    public override float GetExtra3()
    {
        // Halving the drum scale gives back the radius param3.
        return transform.FindChild("Obj/Top").localScale.x * 0.5f;
    }

    //上下
    public void UpDown(float speed, float time)
    {
        // Kept so GetPredictedRot can extrapolate with the latest speed.
        _speed = speed;
        float distance = _speed * time;

        //1上-1下
        int dir = ((int)_lor) == 0 ? -1 : 1;

        bool isFailure = false;
        //绞盘线
        var line = _line.transform.localPosition;
        // The rope's centre sits at half its length, so only half the distance is applied to it.
        // Example: Left (dir -1), rope y -1, speed 2, time 0.5 give distance 1 and target 1 + 0.5
        // = 1.5. That is stored as -1.5, so the rope scale and board y become -3.
        float targetY = Mathf.Abs(line.y);
        targetY -= dir * distance * 0.5f;
        // Failure is judged on the unclamped value; the clamp then keeps the rope within the
        // half-limits.
        isFailure = targetY < PlayConstantData.Instance._CapstanMin * 0.5f || targetY > PlayConstantData.Instance._CapstanMax * 0.5f;
        targetY = Mathf.Clamp(targetY, PlayConstantData.Instance._CapstanMin * 0.5f, PlayConstantData.Instance._CapstanMax * 0.5f);
        targetY *= -1;
        line.y = targetY;

        var lineScale = _line.transform.localScale;
        var lyValue = targetY * 2f;
        lineScale.y = lyValue;

        //绞盘档板
        var baffle = _baffle.transform.localPosition;
        baffle.y = lyValue;

        //失败
        if (isFailure)
        {
            // On failure, finds the power source driving this obstacle's axis and stops it.
            // Auto-rotated power is removed through GearModuleManager; manual power is stopped by
            // simulating a release of the anticlockwise button.
            GameObject colGo = PlayGearData.Instance.GetGearAxisDataByIndex(PlayGearData.Instance.GetPlayObstacleDataByGameObject(gameObject)._relaAxis)._relaAxisGo;
            GameObject powerGo = GearModuleManager.GetSpeedByGameObject(colGo)._powerObj;
            if (powerGo != null)
            {
                if (GearModuleManager.AutoRotateDic.ContainsKey(powerGo))
                {
                    GearModuleManager.RemoveRelaRotObjByPower(powerGo, 2);
                }
                else if (GearModuleManager.ManualRotateDic.ContainsKey(powerGo))
                {
                    AntiClockwiseBtn.Instance.OnPointerUp(null);
                }
            }
            GearHelpManager.Instance.GearOperateBase.PauseAutoRot(false);
        }

        // Positions are written back only after failure handling, using the clamped values.
        _line.transform.localPosition = line;
        _line.transform.localScale = lineScale;
        _baffle.transform.localPosition = baffle;
    }

    //获取预测值
    public override PredictInfo GetPredictedRot(Vector3 wdPos, float jumpTime)
    {
        PredictInfo _predictInfo = new PredictInfo();
        // Uses _speed from the last UpDown call; in the Free level or with a spring engine the
        // board is treated as still.
        float distance = _speed * jumpTime;

        //关卡没转起来
        if (PlaySelectLevelNode.CurrentLevel.Equals(Level.Free) ||
            GearLevelConfig.Instance.Get((int)PlaySelectLevelNode.CurrentLevel)._engine == GearLevelConfig.EngineType.Spring)
        {
            distance = 0f;
        }

        //1上-1下
        int dir = ((int)_lor) == 0 ? -1 : 1;

        //绞盘线
        var line = _line.transform.localPosition;
        // Repeats UpDown's clamp without writing anything back, so a prediction never moves the
        // rope.
        float targetY = Mathf.Abs(line.y);
        targetY -= dir * distance * 0.5f;
        targetY = Mathf.Clamp(targetY, PlayConstantData.Instance._CapstanMin * 0.5f, PlayConstantData.Instance._CapstanMax * 0.5f);
        targetY *= -1;

        // Only the change in baffle y is added, so the baffle's world position moves by twice the
        // predicted line offset.
        wdPos.y += (targetY - line.y) * 2f;

        _predictInfo.wdPos = wdPos;
        // The board only translates, so the predicted slope is always 0.
        _predictInfo.angle = 0f;

        return _predictInfo;
    }
}
