/*
 * Represents a movable platform surface that a walker stands on. It has helpers for the attach
 * point at its edge, the direction and speed it carries a walker along, and its slope. Prediction
 * and speed queries go to the obstacle two levels up the hierarchy; that obstacle's PlayGearData
 * entry decides whether the platform's own movement speed is added.
 */
using UnityEngine;

//可移动平台
public class GearMoveGround : MonoBehaviour
{
    public void SetParameter()
    {
        // Makes sure a GroundParent object exists, creating an empty one if none is found; the
        // result is not kept.
        var go = GameObject.Find("GroundParent");
        if (null == go)
        {
            go = new GameObject("GroundParent");
        }
    }

    //获取转轴附着位置
    public Vector3 GetBaffleAttachPos(int dir, float jumpTime, float height)
    {
        // Starts at the platform end opposite dir (for an upright platform, dir 1 gives the left
        // end), then lifts the point by half the thickness plus height on the side facing up.
        Vector3 attachPos = Vector3.zero;
        //模型中心点，在侧边的原点
        attachPos = transform.position - transform.localScale.x * 0.5f * dir * GetInverseUpInt() * transform.right;
        //根据高度向上/下偏移
        attachPos = attachPos + GetInverseUpInt() * transform.up * (transform.localScale.y * 0.5f + height);

        //向方向预判一位置
        RaycastHit forwardHit;
        // Casts back toward the platform for a distance of height on layer "12". Hitting any
        // collider other than this platform pushes the point 2 × height further along the walking
        // direction.
        if (Physics.Raycast(attachPos, (-GetInverseUpInt()) * transform.up, out forwardHit, height, 1 << LayerMask.NameToLayer("12")))
        {
            //预判位置的对象是其他移动平台
            if (forwardHit.collider.GetComponent<GearMoveGround>() != this)
            {
                //重新设置值
                attachPos = attachPos + height * 2 * dir * GetInverseUpInt() * transform.right;
            }
        }

        return attachPos;
    }

    public bool BaffleAttachAble(Vector3 orginPos, int dir, float jumpTime)
    {
        return true;
    }

    public int GetInverseUpInt()
    {
        // Returns 1 when the platform's up points above the horizon and -1 otherwise, including
        // when it is exactly sideways.
        return Vector3.Dot(Vector3.up, transform.up) > 0 ? 1 : -1;
    }

    public GearObstacleBase.PredictInfo GetPredictedInfo(Vector3 wdPos, float jumpTime)
    {
        //拿到对象
        var go = transform.parent.parent.gameObject;
        return go.GetComponent<GearObstacleBase>().GetPredictedRot(wdPos, jumpTime);
    }

    public struct SpeedResult
    {
        public Vector3 _fwdDir;
        public Vector3 _speedDir;
        public float _speedVal;
    }

    public SpeedResult GetCurSpeed(float cSpeed, int dir)
    {
        SpeedResult result = new SpeedResult();
        var go = transform.parent.parent.gameObject;
        var po = PlayGearData.Instance.GetPlayObstacleDataByGameObject(go);
        if (po._obType == PlayGearData.ObstacleType.GearWheelBaffle)
        {
            // For a wheel-driven board, the board's own speed is added: cSpeed 3, dir 1 and move
            // speed -5 give -2, so the direction flips and the speed becomes 2.
            result._speedVal = cSpeed + dir * go.GetComponent<GearWheelBaffleMove>()._MoveSpeed;

            result._fwdDir = (dir * GetInverseUpInt()) * transform.right;
            result._speedDir = (result._speedVal > 0 ? 1 : -1) * result._fwdDir;
            result._speedVal = Mathf.Abs(result._speedVal);
        }
        else
        {
            result._speedVal = cSpeed;
            result._speedDir = (dir * GetInverseUpInt()) * transform.right;
            result._fwdDir = result._speedDir;
        }

        if (GetHorizontalDeg() > 35f)
        {
            // Slopes steeper than 35 degrees override the speed with a fixed 5, in a direction set
            // by the sign of right.x × right.y.
            result._speedVal = 5f;
            result._speedDir = (((transform.right.x * transform.right.y) > 0f ? -1 : 1) * GetInverseUpInt()) * transform.right;
        }

        return result;
    }

    public float GetHorizontalDeg()
    {
        // Folded into 0 to 90 so both ends report the same slope.
        float angle = Vector3.Angle(transform.right, Vector3.right);
        if (angle > 90)
        {
            angle = 180f - angle;
        }
        return angle;
    }
}
