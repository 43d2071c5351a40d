/*
 * Base for level obstacles, holding the editor parameter hooks and the jump prediction that
 * subclasses override. By default GetExtra0 to GetExtra2 all return the mesh's x scale, GetExtra3
 * returns 0, and GetPredictedRot returns a zeroed PredictInfo.
 */
using UnityEngine;

public class GearObstacleBase : MonoBehaviour
{
    public struct PredictInfo
    {
        public Vector3 wdPos;
        //与水平面的角度
        public float angle;
    }

    //设置额外参数
    public virtual void SetExtraParam(float param0, float param1, float param2, float param3)
    {
    }

    //获得额外参数0.在编辑器下使用
    public virtual float GetExtra0()
    {
        return transform.FindChild("Obj/Mesh").localScale.x;
    }

    //获得额外参数1.在编辑器下使用
    public virtual float GetExtra1()
    {
        return transform.FindChild("Obj/Mesh").localScale.x;
    }

    //获得额外参数2.在编辑器下使用
    public virtual float GetExtra2()
    {
        return transform.FindChild("Obj/Mesh").localScale.x;
    }

    //获得额外参数3.在编辑器下使用
    public virtual float GetExtra3()
    {
        return 0f;
    }

    //获取预测值
    public virtual PredictInfo GetPredictedRot(Vector3 wdPos, float jumpTime)
    {
        PredictInfo _predictInfo = new PredictInfo();
        return _predictInfo;
    }
}
