/*
 * Plane geometry helpers for gears and chains, working on x and y and mostly ignoring z.
 * GetPointOnLine supplies the foot of the perpendicular that CircleInSegment and CircleInLine
 * measure against a gear's radius, which they look up through GearHelpManager by gear index.
 * PointsSameSideOfLine is built on the sign test in GetPointAsLinePosition.
 * GetChainPointByGameObject scans every stored chain for pieces that start or end on one gear,
 * measured at its internal radius scaled by _grooveScale, the only shared state.
 */
using System.Collections.Generic;
using UnityEngine;


public static class ChainUtils
{
    /// <summary>
    /// Shrinks the internal radius used to match chain endpoints in GetChainPointByGameObject; an
    /// internal radius of 2 gives a match distance of 1.72.
    /// </summary>
    public static readonly float _grooveScale = 0.86f; //计算用

    private static bool FloatEquals(float a, float b)
    {
        // Fixed absolute tolerance of 0.01 whatever the magnitude, so 1.005 equals 1.0 but 1.02
        // does not.
        return Mathf.Abs(a - b) < 0.01f;
    }

    public static float GetAngle(Vector3 from, Vector3 to)
    {
        if (from.Equals(Vector3.zero) ||
            to.Equals(Vector3.zero))
        {
            return 0;
        }

        // The z of the cross product is from.x*to.y - from.y*to.x, so a positive value keeps the
        // short angle and otherwise the reflex one is used: from (1,0) to (0,1) gives 90, to
        // (0,-1) gives 270, and parallel vectors in the same direction give 360.
        if (Vector3.Cross(from, to).z > 0)
        {
            return Vector3.Angle(from, to);
        }
        else
        {
            return 360 - Vector3.Angle(from, to);
        }
    }

    public static CircleRelaLine CircleInSegment(int index, Vector3 lineStartPoint, Vector3 lineEndPoint)
    {
        var data = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(index);
        // The segment test uses the gear's internal radius, while CircleInLine uses the real
        // radius.
        float r = GearModuleManager.GetInternalRadiusByGear(data._relaWheelGo);
        return CircleInSegment(data._gearPos, r, lineStartPoint, lineEndPoint);
    }

    public static CircleRelaLine CircleInSegment(Vector3 circlePos, float circleRadius, Vector3 lineStartPoint, Vector3 lineEndPoint)
    {
        float rsc = (lineStartPoint - circlePos).magnitude;
        float rec = (lineEndPoint - circlePos).magnitude;
        float r = circleRadius;

        Vector3 nPoint = GetPointOnLine(lineStartPoint, lineEndPoint, circlePos);
        float d = Vector3.Distance(nPoint, circlePos);
        // The foot lies inside the segment exactly when its distances to both ends add up to the
        // segment length, which the dsn + den checks below test within the tolerance.
        float dsn = (nPoint - lineStartPoint).magnitude;
        float den = (nPoint - lineEndPoint).magnitude;
        float mlen = (lineStartPoint - lineEndPoint).magnitude;

        // Beyond the radius the segment misses; at the radius it is tangent if the foot is on the
        // segment or an endpoint sits on the circle; inside, it intersects if the foot is on the
        // segment or an endpoint is inside. Circle at the origin with radius 1 against
        // (2,0.5)-(3,0.5): d is 0.5, but dsn + den is 5 against a length of 1 and both ends are
        // outside, so the result is Leave.
        if (d > r)
        {
            return CircleRelaLine.Leave;
        }
        else if (FloatEquals(d, r))
        {
            if (FloatEquals(dsn + den, mlen))
            {
                return CircleRelaLine.Tangent;
            }
            else if (FloatEquals(rsc, r) || FloatEquals(rec, r))
            {
                return CircleRelaLine.Tangent;
            }
            else
            {
                return CircleRelaLine.Leave;
            }
        }
        else if (FloatEquals(dsn + den, mlen) || rsc < r || rec < r)
        {
            return CircleRelaLine.Intersect;
        }
        else
        {
            return CircleRelaLine.Leave;
        }
    }

    public static CircleRelaLine CircleInLine(int index, Vector3 lineStartPoint, Vector3 lineEndPoint)
    {
        var data = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(index);
        float r = GearModuleManager.GetRealRadiusByGear(data._relaWheelGo);
        Vector3 nPoint = GetPointOnLine(lineStartPoint, lineEndPoint, data._gearPos);
        float d = Vector3.Distance(nPoint, data._gearPos);

        // Tangent is tested first, so a distance up to 0.01 under the radius counts as tangent
        // rather than intersecting.
        if (FloatEquals(d, r))
        {
            return CircleRelaLine.Tangent;
        }
        else if (d > r)
        {
            return CircleRelaLine.Leave;
        }
        else if (d < r)
        {
            return CircleRelaLine.Intersect;
        }
        else
        {
            return CircleRelaLine.Tangent;
        }
    }

    /// <summary>
    /// Returns the x where the line through the two points reaches height y, by linear
    /// interpolation: for (0,0)-(4,2) and y = 1 the result is 1/2 * 4 = 2; a vertical line returns
    /// its own x.
    /// </summary>
    public static float GetIntersectPoint(Vector3 lineStartPoint, Vector3 lineEndPoint, float y)
    {
        if (lineStartPoint.x.Equals(lineEndPoint.x))
        {
            return lineStartPoint.x;
        }

        float ret = (y - lineStartPoint.y) /
            (lineEndPoint.y - lineStartPoint.y) *
            (lineEndPoint.x - lineStartPoint.x) +
            lineStartPoint.x;

        return ret;
    }

    /// <summary>
    /// y = kx + b
    /// </summary>
    public static float GetSlope(Vector3 point_1, Vector3 point_2)
    {
        if (point_1.x.Equals(point_2.x))
        {
            return 90;
        }
        else
        {
            return (point_2.y - point_1.y) / (point_2.x - point_1.x);
        }
    }

    /// <summary>
    /// 点到直线的距离
    /// </summary>
    public static float GetMinDistance(Vector3 pos, Vector3 lineStartPoint, Vector3 lineEndPoint)
    {
        float ret = 0;

        // Vertical and horizontal lines are handled first with exact float equality, which keeps
        // the slope below from dividing by zero.
        if (lineStartPoint.x == lineEndPoint.x)
        {
            ret = Mathf.Abs(pos.x - lineStartPoint.x);
            return ret;
        }

        if (lineStartPoint.y == lineEndPoint.y)
        {
            ret = Mathf.Abs(pos.y - lineStartPoint.y);
            return ret;
        }

        // _k is the slope and _n the intercept of y = kx + b, and the distance is |kx - y + b| /
        // sqrt(k*k + 1); for the line through (0,1) and (1,2), k = 1 and b = 1, so the origin lies
        // 1/sqrt(2), about 0.707, away.
        float _k = (lineEndPoint.y - lineStartPoint.y) / (lineEndPoint.x - lineStartPoint.x);
        float _n = (lineEndPoint.x * lineStartPoint.y - lineStartPoint.x * lineEndPoint.y) / (lineEndPoint.x - lineStartPoint.x);
        //k*x + b = y

        ret = Mathf.Abs(_k * pos.x - pos.y + _n) / Mathf.Sqrt(_k * _k + 1);

        return ret;
    }


    /// <summary>
    /// 判断点到直线的哪一边
    /// </summary>
    /// <returns>-1左侧，1右侧</returns>
    public static int GetPointAsLinePosition(Vector3 pos, Vector3 lineStartPoint, Vector3 lineEndPoint)
    {
        int type = 0;

        float a = lineEndPoint.y - lineStartPoint.y;
        float b = lineStartPoint.x - lineEndPoint.x;
        float d = (lineStartPoint.y) * (lineEndPoint.x - lineStartPoint.x) - (lineStartPoint.x) * (lineEndPoint.y - lineStartPoint.y);

        // r equals (y2-y1)(x-x1) - (x2-x1)(y-y1); for start (0,0), end (0,1) and pos (1,0) it is
        // 1, so a point right of the direction start to end gives 1, and points on the line give
        // 0.
        float r = pos.x * a + pos.y * b + d;

        if (r > 0)
        {
            type = 1; //右侧
        }
        else if (r < 0)
        {
            type = -1; //左侧
        }
        else
        {
            type = 0;
        }

        return type;
    }

    /// <summary>
    /// 计算点到直线的垂点坐标
    /// 直线：y=kx+b, 垂直于直线的直线为：y=-x/k+c，（垂点同时存在于这两条直线上）
    /// 代入(pos.x, pos.y)求出c，得到垂直于所给直线且经过点pos的直线；联立得到的直线和所给直线，解方程组得到垂点的坐标为：((k*b+x)/(1/k+k), -1/k*(x-x床)+y); 
    /// </summary>
    public static Vector3 GetPointOnLine(Vector3 startPoint, Vector3 endPoint, Vector3 pos)
    {
        Vector3 nPoint = new Vector3();

        if (startPoint.x == endPoint.x)
        {
            nPoint.x = startPoint.x;
            nPoint.y = pos.y;
        }
        else if (startPoint.y == endPoint.y)
        {
            nPoint.x = pos.x;
            nPoint.y = startPoint.y;
        }
        else
        {
            float k = (endPoint.y - startPoint.y) / (endPoint.x - startPoint.x);
            nPoint.x = (k * startPoint.x + pos.x / k + pos.y - startPoint.y) / (1 / k + k);
            nPoint.y = -1 / k * (nPoint.x - pos.x) + pos.y;
        }

        nPoint.z = pos.z;

        return nPoint;
    }

    /// <summary>
    /// 判断两点跟直线的位置关系
    /// </summary>
    public static bool PointsSameSideOfLine(Vector3 p1, Vector3 p2, Vector3 lStart, Vector3 lEnd)
    {
        // Two points lying on the line both give 0 and count as the same side, while one on the
        // line and one off it do not.
        return GetPointAsLinePosition(p1, lStart, lEnd).Equals(GetPointAsLinePosition(p2, lStart, lEnd));
    }

    /// <summary>
    /// 判断线段相交
    /// </summary>
    public static bool SegMentIntersect(Vector3 aStart, Vector3 aEnd, Vector3 bStart, Vector3 bEnd)
    {
        if(!FloatEquals(aStart.z, bStart.z))
        {
            return false;
        }
        // The four box checks reject segments whose x or y extents do not overlap, which also
        // rules out collinear segments lying apart that the sign test alone would accept.
        if (Mathf.Max(aStart.x, aEnd.x) < Mathf.Min(bStart.x, bEnd.x))
        {
            return false;
        }

        if (Mathf.Max(aStart.y, aEnd.y) < Mathf.Min(bStart.y, bEnd.y))
        {
            return false;
        }

        if (Mathf.Max(bStart.x, bEnd.x) < Mathf.Min(aStart.x, aEnd.x))
        {
            return false;
        }

        if (Mathf.Max(bStart.y, bEnd.y) < Mathf.Min(aStart.y, aEnd.y))
        {
            return false;
        }

        Vector3 ab_1 = aEnd - aStart;
        Vector3 ab_2 = bStart - aStart;
        Vector3 ab_3 = bEnd - aStart;

        Vector3 cd_1 = bEnd - bStart;
        Vector3 cd_2 = aStart - bStart;
        Vector3 cd_3 = aEnd - bStart;

        float t1 = Vector3.Cross(ab_1, ab_2).z;
        float t2 = Vector3.Cross(ab_1, ab_3).z;

        float t3 = Vector3.Cross(cd_1, cd_2).z;
        float t4 = Vector3.Cross(cd_1, cd_3).z;

        // Each segment's endpoints must lie on opposite sides of, or on, the other's line; for
        // (0,0)-(2,2) against (0,2)-(2,0), t1 is 4 and t2 is -4, t3 is -4 and t4 is 4, so both
        // products are negative and the result is true.
        if((t1 * t2 <= 0) && (t3 * t4 <= 0))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 通过齿轮GameObject获取链条前后边
    /// 返回链条前后边的起始和结束位置
    /// </summary>
    public static List<StructUtils.Tuple<GearData.ChainLine, GearData.ChainLine>> GetChainPointByGameObject(GameObject go)
    {
        // For each chain one tuple pairs the piece whose start lies on the gear with the piece
        // whose end lies on it, both measured from go's local position.
        var ret = new List<StructUtils.Tuple<GearData.ChainLine, GearData.ChainLine>>();

        float r = GearModuleManager.GetInternalRadiusByGear(go) * _grooveScale; //齿轮的内半径，只能靠近中间，不能覆盖

        foreach (var chainList in GearHelpManager.Instance.GearDataBase.GetAllGearChain().Values)
        {
            var tmpTuple = new StructUtils.Tuple<GearData.ChainLine, GearData.ChainLine>(default(GearData.ChainLine), default(GearData.ChainLine));

            for (int i = 0; i < chainList.Count; ++i)
            {
                // Vector3.Equals compares exactly, unlike ==; within one chain a later matching
                // piece overwrites an earlier one.
                if (chainList[i]._gear.transform.parent.position.Equals(go.transform.parent.position)) //是否参与计算的关联判定 
                {
                    if (FloatEquals(Vector3.Distance(chainList[i]._line.StartPoint, go.transform.localPosition), r)) //链条前条边是否靠近该齿轮
                    {
                        tmpTuple._item1 = chainList[i]._line;
                    }

                    if (FloatEquals(Vector3.Distance(chainList[i]._line.EndPoint, go.transform.localPosition), r)) //链条后条边是否靠近该齿轮
                    {
                        tmpTuple._item2 = chainList[i]._line;
                    }
                }
            }

            // A chain is returned only when both a starting and an ending piece were found, judged
            // by their points being away from the zero vector.
            if (!tmpTuple._item1.StartPoint.Equals(Vector3.zero) && !tmpTuple._item2.EndPoint.Equals(Vector3.zero))
            {
                ret.Add(tmpTuple);
            }
        }

        return ret;
    }
}
