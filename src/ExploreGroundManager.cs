/*
 * Lays out and updates the ground of the explore scene as the park level changes, and answers
 * placement questions for buildings. Start must run first: it finds the scene objects by name,
 * loads the area and light prefabs, and caches the area list for the current level. InitArea sets
 * up the starting state. It raises the ground pieces up to the current level and builds gear-layer
 * pieces for every higher level. OpenArea advances one level: it removes that level's gear piece,
 * animates its ground piece up and plays a ring of light effects. The public CheckOverFlow caches
 * the target point, radius and distance in fields that its private overload then reads; positions
 * are treated as angle and flat radius around the origin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XLSDK;

public class ExploreGroundManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before this component wakes and after
    /// it is destroyed.
    /// </summary>
    public static ExploreGroundManager Instance;

    private GameObject _mountain;
    private GameObject _areaPrefab_45;
    private GameObject _areaPrefab_45_Depth;
    private GameObject _areaPrefab_90;
    private GameObject _areaPrefab_90_Depth;
    private GameObject _levelUpEffect;


    [HideInInspector]
    public Transform _gearGround;

    private Transform _buildingAreaParent;
    private Transform _gearGroundParent;
    private Transform _levelArea;

    /// <summary>
    /// Cached by CheckOverFlow(Vector3, float) and read by CheckOverFlow(float, float, float); they
    /// only hold meaningful values after the public overload has run.
    /// </summary>
    private Vector3 _targetPoint;
    private float _targetRaduis;
    private float _targetDis;

    /// <summary>
    /// Each gear piece is named with its level number as a string, which is how OpenGearArea finds
    /// the one to remove.
    /// </summary>
    private List<GameObject> _gearAreaList = new List<GameObject>();
    /// <summary>
    /// CheckOverFlow indexes this at 0, 1 and 5, so for levels that reach those branches it must
    /// hold at least that many entries.
    /// </summary>
    private List<ParkConfigItem> _areaList = new List<ParkConfigItem>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    private void Start()
    {
        // GameObject.Find only sees active objects, so these named objects must exist and be
        // active when Start runs, or the .transform access throws.
        _gearGroundParent = GameObject.Find("GearGroundLayer").transform;
        _gearGround = GameObject.Find("explore_underground").transform;
        _gearGround.SetParent(_gearGroundParent);
        _gearGround.localPosition = new Vector3(0.0f, -2.1f, 0.0f);

        // 原有地面区域改动
        GameObject buildingAreaObj = new GameObject();
        buildingAreaObj.name = "BuildingArea";
        _buildingAreaParent = buildingAreaObj.transform;
        _buildingAreaParent.position = new Vector3(0, 0.5f, 0);

        _mountain = GameObject.Find("CL_EXP_ZhouWeiZZ");
        // Reparenting under BuildingArea makes these pieces take part in the material swap that
        // SetGroundAlpha and SetGroundOrgin apply to that parent.
        GameObject.Find("CL_EXP_WeiKaiQi").transform.SetParent(_buildingAreaParent);
        _levelArea = GameObject.Find("CL_EXP_LeveUp").transform;
        _levelArea.SetParent(_buildingAreaParent);

        _levelUpEffect = ResourceLoadUtils.Load<GameObject>("Explore/LevelUpEffectLine");

        _areaPrefab_45 = ResourceLoadUtils.Load<GameObject>("Explore/Area_45");
        _areaPrefab_45_Depth = ResourceLoadUtils.Load<GameObject>("Explore/Area_45Depth");
        _areaPrefab_90 = ResourceLoadUtils.Load<GameObject>("Explore/Area_90");
        _areaPrefab_90_Depth = ResourceLoadUtils.Load<GameObject>("Explore/Area_90Depth");

        // Also reloaded in OpenArea and InitArea, because the list depends on the level at the
        // time of the call.
        _areaList = ParkConfig.Instance.GetAreaList(ExploreDataBase.Instance.Level);
    }

    public void OpenArea()
    {
        // The list is refreshed before anything else, so that later boundary checks use the newly
        // opened level.
        _areaList = ParkConfig.Instance.GetAreaList(ExploreDataBase.Instance.Level);
        OpenGearArea(ExploreDataBase.Instance.Level);
        OpenBuildingArea();
        OpenAreaEffect(ExploreDataBase.Instance.Level);
    }
    
    public void InitArea()
    {
        // Level 1 is never moved here. For example, with Level 3 and MaxLevel 13, ground pieces 2
        // and 3 are raised and gear pieces 4 to 13 are built.
        for (int i = 2; i <= ExploreDataBase.Instance.Level; i++)
        {
            LoadBuildingArea(i);
        }
        for (int i = ExploreDataBase.Instance.Level + 1; i <= ExploreDataBase.MaxLevel; i++)
        {
            InstantiateGearArea(i);
        }
        _areaList = ParkConfig.Instance.GetAreaList(ExploreDataBase.Instance.Level);
    }

    public void ResetArea()
    {
        // Drops every ground piece from 2 to MaxLevel to local y -1. That is below the height of 1
        // used for open pieces, so LevelUpAreaAnim can raise them again.
        for(int i = 2;i <= ExploreDataBase.MaxLevel;i++)
        {
            Transform area = _levelArea.FindChild(i.ToString());
            area.localPosition = new Vector3(area.localPosition.x,-1,area.localPosition.z);
        }
        for(int i = 0;i < _gearAreaList.Count;i++)
        {
            Destroy(_gearAreaList[i]);
        }
        _gearAreaList.Clear();
    }

    #region 修改地面区域

    // 原有地面区域
    private void OpenGearArea(int level)
    {
        for (int i = 0; i < _gearAreaList.Count; i++)
        {
            // Only the first match is removed; the break stops the loop right after the list has
            // shrunk.
            if (_gearAreaList[i].name.Equals(level.ToString()))
            {
                Destroy(_gearAreaList[i]);
                _gearAreaList.Remove(_gearAreaList[i]);
                break ;
            }
        }
    }

    // 生成齿轮界面地面
    private void InstantiateGearArea(int level)
    {
        ParkConfigItem configItem = ParkConfig.Instance.Get(level);
        GameObject gearArea;
        // Levels 2 to 5 use the 90° pieces and levels 6 to 13 use the 45° pieces. The Depth
        // variant goes to odd levels in the first group and to even levels in the second.
        switch (configItem._level)
        {
            case 3:
            case 5:
                gearArea = GameObject.Instantiate(_areaPrefab_90_Depth);
                break;
            case 2:
            case 4:
                gearArea = GameObject.Instantiate(_areaPrefab_90);
                break;
            case 6:
            case 8:
            case 10:
            case 12:
                gearArea = GameObject.Instantiate(_areaPrefab_45_Depth);
                break;
            case 7:
            case 9:
            case 11:
            case 13:
                gearArea = GameObject.Instantiate(_areaPrefab_45);
                break;
            default:
                gearArea = null;
                break;
        }
        gearArea.name = level.ToString();
        gearArea.transform.SetParent(_gearGroundParent);
        gearArea.transform.localPosition = Vector3.zero;
        // The piece's x and z scale equal the area's outer radius.
        gearArea.transform.localScale = new Vector3(configItem._externalRadius, 1.0f, configItem._externalRadius);
        // This is the diagonal of an r by r square, r√2. For r = 10 it is 14.14, and half of it,
        // 7.07, becomes the distance from the centre.
        float halfSqrDiagonalLineLength = Mathf.Sqrt(configItem._externalRadius * configItem._externalRadius + configItem._externalRadius * configItem._externalRadius);
        // The offset is turned about Vector3.down by _endAngle - 45, which is 45° before the
        // area's end angle. Rotating about y keeps the height at 0.2 below the gear layer.
        Vector3 pos = Quaternion.AngleAxis(configItem._endAngle - 45.0f, Vector3.down) * new Vector3(halfSqrDiagonalLineLength * 0.5f, _gearGroundParent.position.y - 0.2f, 0.0f);
        gearArea.transform.position = pos;
        // The look target is at the same height as the piece, so the piece turns only about y and
        // faces the centre.
        gearArea.transform.LookAt(new Vector3(_gearGroundParent.position.x, _gearGroundParent.position.y - 0.2f, _gearGroundParent.position.z));
        _gearAreaList.Add(gearArea);
    }

    // 公园区域加载
    private void LoadBuildingArea(int level)
    {
        Transform area = _levelArea.FindChild(level.ToString());
        // Puts the piece straight at the open height without animation, unlike OpenBuildingArea.
        area.localPosition = new Vector3(area.localPosition.x, 1, area.localPosition.z);
    }

    // 公园升级后地面区域改变
    private void OpenBuildingArea()
    {
        string levelName = ExploreDataBase.Instance.Level.ToString();
        StartCoroutine(LevelUpAreaAnim(_levelArea.FindChild(levelName)));
    }

    //公园升级，地面区域升起来的动画
    private IEnumerator LevelUpAreaAnim(Transform t)
    {
        while (t.localPosition.y < 1)
        {
            // Each step adds the last frame's deltaTime, so the speed is about one unit per second
            // of frame time. The final assignment below clamps any overshoot to exactly 1.
            t.localPosition += new Vector3(0, Time.deltaTime, 0);
            yield return new WaitForSeconds(0.02f);
        }
        t.localPosition = new Vector3(t.localPosition.x, 1, t.localPosition.z);
    }
    #endregion

    #region 判断位置是否非法
    // 检查建筑物是否出边界
    public bool CheckOverFlow(Vector3 point, float radius)
    {
        _targetPoint = point;
        // The height is dropped, so _targetDis is the distance in the ground plane.
        _targetPoint.y = 0;
        // CheckOverFlow(float, float, float) reads these cached fields, so they must be set before
        // any branch that calls it.
        _targetRaduis = radius;
        _targetDis = _targetPoint.magnitude;
        // The circle lies wholly inside area 0's outer radius. For example, with an outer radius
        // of 10, a circle of radius 2 at distance 7 gives 7 <= 8, which is not an overflow.
        if (_targetDis <= _areaList[0]._externalRadius - _targetRaduis)
        {
            return false;
        }
        else
        {
            // At level 1 this branch is only reached when the first test failed, so the expression
            // is always true here.
            if (ExploreDataBase.Instance.Level.Equals(1))
                return _targetDis > _areaList[0]._externalRadius - _targetRaduis;
            else if (ExploreDataBase.Instance.Level < 6)
            {
                if (ExploreDataBase.Instance.Level.Equals(5))
                {
                    // At level 5, area 1's outer radius is used as a full circle with no angle
                    // limit.
                    return _targetDis > _areaList[1]._externalRadius - _targetRaduis;
                }
                // At levels 2 to 4, the allowed region is the wedge from 0° up to the largest end
                // angle among areas from index 1 on, at area 1's outer radius.
                float maxAngle = 0;
                for (int i = 1; i < _areaList.Count; i++)
                {
                    if (_areaList[i]._endAngle > maxAngle)
                    {
                        maxAngle = _areaList[i]._endAngle;
                    }
                }
                return CheckOverFlow(0, maxAngle, _areaList[1]._externalRadius);
            }
            else
            {
                // From level 6 on, a circle wholly within area 1's outer radius is always
                // accepted.
                if (_targetDis <= _areaList[1]._externalRadius - _targetRaduis)
                {
                    return false;
                }
                else
                {
                    if (ExploreDataBase.Instance.Level.Equals(13))
                        return _targetDis > _areaList[5]._externalRadius - _targetRaduis;
                    // Below level 13, the outer region is the wedge from 0° to the largest end
                    // angle among areas from index 5 on, at area 5's outer radius.
                    float maxAngle = 0;
                    for (int i = 5; i < _areaList.Count; i++)
                    {
                        if (_areaList[i]._endAngle > maxAngle)
                        {
                            maxAngle = _areaList[i]._endAngle;
                        }
                    }
                    return CheckOverFlow(0, maxAngle, _areaList[5]._externalRadius);
                }
            }
        }
    }

    // 检查建筑物是否出边界，拆除此边界范围的建筑
    public bool CheckOverFlowOneArea(int level,Vector3 Pos,float radius)
    {
        ParkConfigItem config = ParkConfig.Instance.Get(level);

        // The radial test uses the 3D distance to the camera's look-at object, while the angular
        // margin below uses the flat distance from the world origin.
        float currentDis = Vector3.Distance(Pos, ExploreCameraControl.Instance.GetLookAtObj().transform.position);
        if(currentDis < config._internalRadius + radius || currentDis > config._externalRadius - radius)
        {
            return true;
        }

        float currentAngle = ExploreUtils.GetAngle(Vector3.right, Pos);
        // The angular margin follows this building's own radius and flat distance from the centre.
        float offsetAngle = Mathf.Atan(radius / new Vector3(Pos.x, 0, Pos.z).magnitude) * Mathf.Rad2Deg;
        // For example, a radius of 1 at a flat distance of 10 gives atan(0.1) = 5.71°. A building
        // at 30° then spans 24.29° to 35.71°, which must lie inside the area's start and end
        // angles.
        float leftAngle = currentAngle - offsetAngle;
        float rightAngle = currentAngle + offsetAngle;
        
        if(config._startAngle > leftAngle || config._endAngle < rightAngle)
        {
            return true;
        }
        else
        {
            return false;
        }

    }

    // 检查是否建造出边界
    public bool CheckBuildOutOfBounds(int buildId,Vector3 pos)
    {
        // True when the building's configured radius does not fit inside the unlocked ground at
        // pos.
        if(BuildIsOutOfBounds(buildId,pos))
        {
            return true;
        }
        return false;
    }

    //对应的控制树、草的放置
    public bool CheckBoomBuild(int buildId,Vector3 pos)
    {
        if(CheckCollideOtherBuild(buildId, pos))
        {
            return true;
        }
        return false;
    }

    public bool BuildIsOutOfBounds(int buildId,Vector3 pos)
    {
        BuildingConfigItem buildItem = BuildingConfig.Instance.Get(buildId);
        // This overwrites the cached target fields as a side effect of the check.
        return CheckOverFlow(pos, buildItem._radius);
    }

    // 检查建筑是否重叠
    private bool CheckCollideOtherBuild(int buildId,Vector3 pos)
    {
        BuildingConfigItem buildItem = BuildingConfig.Instance.Get(buildId);

        Dictionary<int, ExploreDataBase.BuildData> buildDataDic = ExploreDataBase.Instance.GetBuildDataDic();
        // The values are copied to a list before the loop runs.
        List<ExploreDataBase.BuildData> dataList = new List<ExploreDataBase.BuildData>(buildDataDic.Values);
        for (int i = 0; i < dataList.Count; i++)
        {
            BuildingConfigItem temp = BuildingConfig.Instance.Get(dataList[i]._buildId);
            // A Building only collides with other Buildings, and a Decorate collides with any
            // placed item. Every other type never collides. Any circle relation except Leave
            // counts as overlap.
            switch (buildItem._buildingType)
            {
                case BuildType.Building:
                    if (temp._buildingType.Equals(BuildType.Building))
                    {
                        var relaType = ExploreUtils.GetCircleRelaCircle(pos, buildItem._radius, dataList[i]._obj.transform.position, temp._radius);
                        if (!relaType.Equals(ExploreUtils.CircleRelaCircle.Leave))
                        {
                            return true;
                        }
                    }
                    break;
                case BuildType.Decorate:
                    {
                        var relaType = ExploreUtils.GetCircleRelaCircle(pos, buildItem._radius, dataList[i]._obj.transform.position, temp._radius);
                        if (!relaType.Equals(ExploreUtils.CircleRelaCircle.Leave))
                        {
                            return true;
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        return false;
    }

    //拆除周围包含的饰品
    public void ClearCoverDecorate(int buildId,Vector3 pos)
    {
        BuildingConfigItem buildItem = BuildingConfig.Instance.Get(buildId);

        Dictionary<int, ExploreDataBase.BuildData> buildDataDic = ExploreDataBase.Instance.GetBuildDataDic();
        // The loop runs over a snapshot list, so deleting items does not change the list being
        // walked.
        List<ExploreDataBase.BuildData> dataList = new List<ExploreDataBase.BuildData>(buildDataDic.Values);
        for (int i = 0; i < dataList.Count; i++)
        {
            BuildingConfigItem temp = BuildingConfig.Instance.Get(dataList[i]._buildId);
            if (temp._buildingType.Equals(BuildType.Decorate))
            {
                var relaType = ExploreUtils.GetCircleRelaCircle(pos, buildItem._radius,dataList[i]._obj.transform.position, temp._radius);
                if (!relaType.Equals(ExploreUtils.CircleRelaCircle.Leave))
                {
                    ExplorePage.Instance._exploreOperateNode.DeleteBuilding(dataList[i]._obj);
                }
            }
        }
    }
    // 检查是否出边界，且不与建筑物重叠时，建造的时候判断最坏条件
    private bool CheckOverFlow(ParkConfigItem area)
    {
        // Inverts the private overload: true means the cached target fits inside this area.
        if (CheckOverFlow(area._startAngle, area._endAngle, area._externalRadius))
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    // 检查超出边界是否出边界，且不与建筑物重叠时，建造的时候判断最坏条件
    private bool CheckOverFlow(float minAngle, float maxAngle, float externalRaduis)
    {
        float angle = ExploreUtils.GetAngle(Vector3.right, _targetPoint);
        // This is the angular half-width of the target circle as seen from the centre. For
        // example, at 40° with r = 1 and distance 10, the circle spans 34.29° to 45.71°. With
        // limits of 0° to 90° and an outer radius of 15 it fits, since 11 < 15. At 88° the span
        // would exceed 90°.
        float angleTemp = Mathf.Atan(_targetRaduis / _targetDis) * Mathf.Rad2Deg;

        float minTemp = angle - angleTemp;
        float maxTemp = angle + angleTemp;
        
        return minAngle > minTemp || maxAngle < maxTemp || externalRaduis < _targetDis + _targetRaduis;
    }
    #endregion

    #region 公园升级手感的实现
    // 公园升级手感的实现
    private void OpenAreaEffect(int level)
    {
        ParkConfigItem configItem = ParkConfig.Instance.Get(level);
        List<Vector3> pointPosList = new List<Vector3>();
        int effectLen = 5;//点光源的距离
        float height = 5;
        //计算圆上点光源的位置，从左到右计算
        //根据点光源的距离计算：2 * asin(点光源距离2分之一 / 半径)
        Vector3 point1 = new Vector3(configItem._internalRadius, _buildingAreaParent.position.y + height, 0);
        Vector3 point4 = new Vector3(configItem._externalRadius, _buildingAreaParent.position.y + height, 0);
        // This is the angle that subtends a chord of effectLen. For R = 10, 2·asin(0.25) = 28.96°.
        // Over a 0° to 90° sector that gives 3 lights at 14.48°, 43.44° and 72.40°, plus one at
        // 75.52° from the end. Asin needs R ≥ 2.5.
        float forwardAngle = 2 * Mathf.Asin(effectLen / (2 * configItem._internalRadius)) * Mathf.Rad2Deg;
        float halfAngle = forwardAngle * 0.5f;
        float calcAngle = (configItem._endAngle - configItem._startAngle) / forwardAngle;
        for(int i = 0; i < (int)calcAngle; i++)
        {
            Vector3 pos = Quaternion.AngleAxis(configItem._startAngle + halfAngle + i * forwardAngle, Vector3.down) * point1;
            pointPosList.Add(pos);
        }
        // An extra light is always placed half a step before the end angle, so the end of the arc
        // is covered even when the steps do not divide the sector evenly.
        pointPosList.Add(Quaternion.AngleAxis(configItem._endAngle - halfAngle, Vector3.down) * point1);
        //外部圆
        float forwardAngle4 = 2 * Mathf.Asin(effectLen / (2 * configItem._externalRadius)) * Mathf.Rad2Deg;
        float halfAngle4 = forwardAngle4 * 0.5f;
        float calcAngle4 = (configItem._endAngle - configItem._startAngle) / forwardAngle4;
        for (int i = 0; i < (int)calcAngle4; i++)
        {
            Vector3 pos = Quaternion.AngleAxis(configItem._startAngle + halfAngle4 + i * forwardAngle4, Vector3.down) * point4;
            pointPosList.Add(pos);
        }
        pointPosList.Add(Quaternion.AngleAxis(configItem._endAngle - halfAngle4, Vector3.down) * point4);
        //计算两边竖行的效果，两边一模一样，一边画出来就行了
        for (int i = 0; i < pointPosList.Count; i++)
        {
            // Arc lights face the building area's centre.
            InstantiateLevelUpEffect(pointPosList[i], _buildingAreaParent.position);
        }
        float halfLen = effectLen * 0.5f;
        // Radial lights are spaced 5 apart, starting 2.5 out from the inner radius. For radii 10
        // to 25 they sit at 12.5, 17.5 and 22.5.
        float calcLen = (configItem._externalRadius - configItem._internalRadius) / effectLen;
        for (int i = 0; i < (int)calcLen; i++)
        {
            Vector3 pos = Quaternion.AngleAxis(configItem._startAngle, Vector3.down) * new Vector3(configItem._internalRadius + halfLen + i * effectLen, _buildingAreaParent.position.y + height, 0);
            // Each light looks at its own position turned 0.1° about y, so it faces almost along
            // the arc rather than toward the centre.
            InstantiateLevelUpEffect(pos, Quaternion.AngleAxis(0.1f, Vector3.down) * pos);
        }
        for (int i = 0; i < (int)calcLen; i++)
        {
            Vector3 pos = Quaternion.AngleAxis(configItem._endAngle, Vector3.down) * new Vector3(configItem._internalRadius + halfLen + i * effectLen, _buildingAreaParent.position.y + height, 0);
            InstantiateLevelUpEffect(pos, Quaternion.AngleAxis(0.1f, Vector3.down) * pos);
        }
        //让动效延迟执行
        StopLevelUpEffect();
    }

    // 光源
    private void InstantiateLevelUpEffect(Vector3 pos,Vector3 parent)
    {
        GameObject levelEffectObj = GameObject.Instantiate(_levelUpEffect);
        // DestroyLeveUpEffect finds effects by this exact name, so the two must match.
        levelEffectObj.name = "LevelUpEffect";
        levelEffectObj.transform.SetParent(_buildingAreaParent);
        levelEffectObj.transform.position = pos;
        levelEffectObj.transform.rotation = Quaternion.identity;
        levelEffectObj.transform.LookAt(parent);
    }

    #region 地面区域升级光效
    // 停靠点光，升级后2秒光线消失
    public void StopLevelUpEffect()
    {
        StartCoroutine(DestroyLeveUpEffect());
    }

    private IEnumerator DestroyLeveUpEffect()
    {
        // After 2 seconds, every child named LevelUpEffect is faded. This includes effects left by
        // an earlier call. Each effect prefab must have the two named children holding a
        // ParticleSystem and an Animator.
        yield return new WaitForSeconds(2f);
        List<GameObject> templist = new List<GameObject>();
        for (int i = 0; i < _buildingAreaParent.childCount; i++)
        {
            if (_buildingAreaParent.GetChild(i).name.Equals("LevelUpEffect"))
            {
                templist.Add(_buildingAreaParent.GetChild(i).gameObject);
                _buildingAreaParent.GetChild(i).FindChild("dian_li_zi").GetComponent<ParticleSystem>().Stop();
                _buildingAreaParent.GetChild(i).FindChild("guang_xian").GetComponent<Animator>().SetBool("IsFadeOut", true);
            }
        }
        // The extra 3 seconds let the fade play out before the collected objects are destroyed.
        yield return new WaitForSeconds(3);
        for (int i = 0; i < templist.Count; i++)
        {
            Destroy(templist[i]);
        }
    }
    #endregion
    #endregion

    #region 地面区域配置方法：主要用于建造时传入的点坐标，与建造半径比对判断是否出边界
    // 获取建筑物坐标系下玩家操作的坐标
    public Vector3 GetLevelPosition()
    {
        return GetLevelPosition(ExploreDataBase.Instance.Level);
    }

    // 获取等级坐标系下玩家操作的坐标
    public Vector3 GetLevelPosition(int level)
    {
        ParkConfigItem configItem = ParkConfig.Instance.Get(level);
        // This gives the middle of the area's ring and arc. For radii 10 to 20 and angles 0° to
        // 90°, that is radius 15 at 45°, which is (10.61, 0, 10.61) after the turn about
        // Vector3.down.
        float radius = (configItem._externalRadius - configItem._internalRadius) * 0.5f + configItem._internalRadius;
        float angle = (configItem._endAngle - configItem._startAngle) * 0.5f + configItem._startAngle;
        Vector3 pos = Quaternion.AngleAxis(angle, Vector3.down) * (Vector3.right * radius);
        return pos;
    }
    #endregion

    public void SetGearLayerActive(bool b)
    {
        // Showing the gear layer makes the ground transparent, shows the look-at object and hides
        // the mountain; hiding it reverses all three.
        if (b)
        {
            SetGroundAlpha();
        }
        else
        {
            SetGroundOrgin();
        }
        ExploreCameraControl.Instance.GetLookAtObj().SetActive(b);
        _mountain.SetActive(!b);
    }

    private void SetGroundAlpha()
    {
        ExploreUtils.SetMaterial(_buildingAreaParent, ExploreMatSet.State.Alpha);
    }

    private void SetGroundOrgin()
    {
        ExploreUtils.SetMaterial(_buildingAreaParent, ExploreMatSet.State.Orgin);
    }
}
