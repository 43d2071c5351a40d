/*
 * Drives the visual state of a module map: it styles each step point by its type and pass state,
 * starts gear rotations, places markers above passed steps, and plays a fly-in animation for each
 * center building part waiting to be revealed. Awake subscribes to three static events on
 * ModuleController and ModuleCameraAnimation and builds lookup tables from ModuleDataBase and the
 * step point config, and OnDestroy removes the same subscriptions. When a module starts or the
 * camera entry animation ends, pending level ids from the save data go through AnimationStream,
 * which launches one BuildingPartAnimation per level. Each finished part calls back to mark its
 * level done and reactivate the matching building children. Two id lists track gear rotation so
 * that each gear is started only once.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;
using System.Collections.Generic;
using Miroza.Config;

public class StepPointArtProcess : MonoBehaviour
{
    Transform m_ModuleTransform;
    /// <summary>
    /// Lazily caches ModuleDataBase.Instance.transform as the root under which CenterBuildingPath
    /// is resolved; the getter refetches only while the cached value is null.
    /// </summary>
    Transform ModuleTransform
    {
        get
        {
            if (m_ModuleTransform == null)
            {
                m_ModuleTransform = ModuleDataBase.Instance.transform;
            }
            return m_ModuleTransform;
        }
    }
    /// <summary>
    /// RefreshBuildingMat expects the first twelve children of this object to map by index to level
    /// ids 1 through 12.
    /// </summary>
    public const string CenterBuildingPath = "Grid/33/CenterBuilding";
    /// <summary>
    /// Scaling divides this by the config modelScale because the model root already carries
    /// modelScale; e.g. modelScale 0.5 gives a child scale of 0.734, and 0.5 × 0.734 = 0.367.
    /// </summary>
    const float BigBuildingComponentScale = 0.367f;
    /// <summary>
    /// Local x offset from the group's center for each digit of a two-digit step number.
    /// </summary>
    const float CharacterWidth = 2f;
    /// <summary>
    /// A single digit character is appended to this prefix to form each texture load path.
    /// </summary>
    const string CharacterResourcePath = "FrameworkEx/Module/Module/Texture/app_icon_shuzi";

    /// <summary>
    /// Body material per step type; Awake replaces the map with values read from ModuleDataBase.
    /// </summary>
    Dictionary<StepPointType, Material> m_MatMap = new Dictionary<StepPointType, Material>();
    /// <summary>
    /// Holds no Play or Explore entry: Play steps show number digits instead, and Explore returns
    /// before any lookup.
    /// </summary>
    Dictionary<StepPointType, Material> m_TextureMap = new Dictionary<StepPointType, Material>();
    /// <summary>
    /// Ids whose gear rotation has already started; StartRotate checks it so each id starts at most
    /// once while this component lives.
    /// </summary>
    public List<int> m_StartRotateArray = new List<int>();
    /// <summary>
    /// Config ids of all Play steps in ascending order; a step's index plus one is the number drawn
    /// on it.
    /// </summary>
    List<int> m_PlayStepItemList = new List<int>();
    /// <summary>
    /// Ids that get MoveObj with newAdd false: Box, Explore and Start ids, plus ids that were saved
    /// with a non-Unpass state when Awake ran.
    /// </summary>
    List<int> m_ShouldRotateArray = new List<int>();
    /// <summary>
    /// Number of building parts still flying in; while it is non-zero, StartModuleAnimationCheck
    /// does not start a second AnimationStream.
    /// </summary>
    int m_AnimatingLevelCount = 0;

    /// <summary>
    /// The subscriptions are to static events, so they keep a reference to this component until
    /// OnDestroy removes them.
    /// </summary>
    void Awake()
    {
        ModuleController.SetExtraArtCallback += CustomPlaySetArtPresent;
        ModuleController.StartModuleCallback += StartModuleAnimationCheck;
        ModuleCameraAnimation.m_EndEnterAnimationCallback += StartModuleAnimationCheck;
        CalcShouldRotateList();
        m_StartRotateArray.Clear();
        m_MatMap = new Dictionary<StepPointType, Material>()
        {
            { StepPointType.Play,ModuleDataBase.Instance.PlayMaterial },
            { StepPointType.Empty,ModuleDataBase.Instance.EmptyMaterial },
            { StepPointType.Start,ModuleDataBase.Instance.StartMaterial },
            { StepPointType.Explore,ModuleDataBase.Instance.ExploreMaterial },
            { StepPointType.Class,ModuleDataBase.Instance.ClassMaterial },
            { StepPointType.Wiki,ModuleDataBase.Instance.WikiMaterial },
            { StepPointType.Test,ModuleDataBase.Instance.TestMaterial },
            { StepPointType.Box,ModuleDataBase.Instance.BoxMaterial }
        };
        m_TextureMap = new Dictionary<StepPointType, Material>()
        {
            { StepPointType.Empty,ModuleDataBase.Instance.EmptyTexture},
            { StepPointType.Start,ModuleDataBase.Instance.StartTexture},
            { StepPointType.Class,ModuleDataBase.Instance.ClassTexture},
            { StepPointType.Wiki,ModuleDataBase.Instance.WikiTexture},
            { StepPointType.Test,ModuleDataBase.Instance.TestTexture},
            { StepPointType.Box,ModuleDataBase.Instance.BoxTexture}
        };
        GetPlayItemList();
    }
    /// <summary>
    /// Rebuilds the list from every config item of type Play and leaves it sorted by id, so Play
    /// ids 5, 9 and 14 are numbered 1, 2 and 3.
    /// </summary>
    void GetPlayItemList()
    {
        m_PlayStepItemList.Clear();
        foreach (StepPointConfigItem item in ConfigUtils.GetConfig<StepPointConfig>()._items.Values)
        {
            if (Equals(item.stepPointType, StepPointType.Play))
            {
                m_PlayStepItemList.Add(item.id);
            }
            m_PlayStepItemList.Sort();
        }
    }
    /// <summary>
    /// Both the module start event and the end of the entry animation call this, so it can run
    /// twice; the count check stops a second call from replaying levels that are still in flight.
    /// If the application is not opened, or no levels are pending, it only syncs building
    /// visibility.
    /// </summary>
    void StartModuleAnimationCheck()
    {
        if (ModuleInfo.isOpenedApplication)
        {
            if (m_AnimatingLevelCount > 0)
            {
                return;
            }
            if (ModuleCenterBuildingSaveData.Instance.m_WaitingForAnimateLevelList.Count > 0)
            {
                // Set to the pending count before the coroutine starts; each finished part's
                // callback decrements it, so with three pending levels the guard lifts after the
                // third part lands.
                m_AnimatingLevelCount = ModuleCenterBuildingSaveData.Instance.m_WaitingForAnimateLevelList.Count;
                StartCoroutine(AnimationStream((int levelID) =>
                {
                    m_AnimatingLevelCount--;
                    ModuleCameraAnimation.Instance.EndExtraAnimation();
                    ModuleCameraAnimation.Instance.LoadUI();
                    ModuleCameraShake.Instance.Shake();
                    ModuleCenterBuildingSaveData.Instance.LevelDone(levelID);
                    RefreshBuildingMat();
                }));
            }
            else
            {
                RefreshBuildingMat();
            }
        }
        else
        {
            RefreshBuildingMat();
        }
    }
    /// <summary>
    /// Shows building child levelID − 1 for each level id from 1 to 12 found in m_AlreadyDoneList
    /// and hides the rest; e.g. a done list of {1, 3} leaves children 0 and 2 active.
    /// </summary>
    void RefreshBuildingMat()
    {
        Transform centerbuilding = ModuleTransform.FindChild(CenterBuildingPath);
        for (int levelID = 1; levelID <= 12; levelID++)
        {
            if (ModuleCenterBuildingSaveData.Instance.m_AlreadyDoneList.Contains(levelID))
            {
                centerbuilding.GetChild(levelID - 1).gameObject.SetActive(true);
            }
            else
            {
                centerbuilding.GetChild(levelID - 1).gameObject.SetActive(false);
            }
        }

    }
    /// <summary>
    /// Launches one BuildingPartAnimation per pending level in ascending id order, 0.3 seconds
    /// apart, so several parts can be in flight at once; it does not wait for any of them to
    /// finish.
    /// </summary>
    IEnumerator AnimationStream(Action<int> callback)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        ModuleCameraAnimation.Instance.PlayExtraAnimation();
        ModuleCameraAnimation.Instance.HideUI();

        // This is the save data's own list object, so Sort reorders the stored list in place.
        List<int> levelList = ModuleCenterBuildingSaveData.Instance.m_WaitingForAnimateLevelList;
        levelList.Sort();
        Transform centerbuilding = ModuleTransform.FindChild(CenterBuildingPath);
        for (int i = 0; i < levelList.Count; i++)
        {
            StepArtConfigItem item = ConfigUtils.GetConfig<GearStepArtConfig>().Get(levelList[i]);
            int currentLevel = item.modelId;
            // Hides every Zhongxin_ child from this level's modelId up to MainLevelList.Count,
            // using two-digit names; e.g. modelId 4 with 12 main levels hides _04 through _12
            // while the part flies.
            for (int j = currentLevel; j <= ModuleCenterBuildingSaveData.Instance.MainLevelList.Count; j++)
            {
                Transform target = centerbuilding.FindChild("Zhongxin_" + j.ToString("00"));
                target.gameObject.SetActive(false);
            }

            // A hand-written IEnumerator: StartCoroutine calls its MoveNext once per frame until
            // it returns false.
            BuildingPartAnimation animation = new BuildingPartAnimation(levelList[i], callback);
            StartCoroutine(animation);

            yield return new WaitForSeconds(0.3f);
        }

    }
    /// <summary>
    /// Handler for ModuleController.SetExtraArtCallback. Explore, Start and Box steps only toggle
    /// their collider or rotation and then return; every other type gets its marker refreshed and
    /// then its body and texture materials set according to its state.
    /// </summary>
    void CustomPlaySetArtPresent(StepPointConfigItem item, StepPointState _state, Transform tran)
    {
        switch (item.stepPointType)
        {
            case StepPointType.Explore:
                // The collider belongs to the sibling named body under tran's parent; it stays off
                // while the step is Unpass, and rotation starts only once the step has moved past
                // Unpass.
                var col = tran.parent.FindChild("body").GetComponent<BoxCollider>();
                if (_state != StepPointState.Unpass)
                {
                    col.enabled = true;
                    StartRotate(item);
                }
                else
                    col.enabled = false;
                return;
            case StepPointType.Start:
            case StepPointType.Box:
                StartRotate(item);
                return;
        }
        // Only a Pass step of a non-Empty type shows a marker above it; Unpass, Ready and Finish
        // remove any existing marker.
        switch (_state)
        {
            case StepPointState.Unpass:
            case StepPointState.Ready:
            case StepPointState.Finish:
                RefreshPassUnfinishStar(item.id, false);
                break;
            case StepPointState.Pass:
                if (!item.stepPointType.Equals(StepPointType.Empty))
                {
                    RefreshPassUnfinishStar(item.id, true);
                }
                break;
        }
        switch (_state)
        {
            case StepPointState.Unpass:
                // While Unpass, non-Empty steps get the play body and the Unpass texture, and all
                // three BlackStar children are hidden for any type that reaches this case.
                if (!item.stepPointType.Equals(StepPointType.Empty))
                {
                    tran.FindChild("body").GetComponent<MeshRenderer>().material = ModuleDataBase.Instance.PlayMaterial;
                    tran.FindChild("Texture").GetComponent<MeshRenderer>().material = ModuleDataBase.Instance.UnpassTexture;
                }
                tran.FindChild("BlackStar0").gameObject.SetActive(false);
                tran.FindChild("BlackStar1").gameObject.SetActive(false);
                tran.FindChild("BlackStar2").gameObject.SetActive(false);
                break;
            case StepPointState.Pass:
            case StepPointState.Ready:
            case StepPointState.Finish:
                // Play steps hide their Texture child and spawn a NumberGroup at the same position
                // and rotation, showing the step's 1-based rank among the Play ids.
                if (item.stepPointType == StepPointType.Play)
                {
                    tran.FindChild("body").GetComponent<MeshRenderer>().material = m_MatMap[item.stepPointType];

                    GameObject texture = tran.FindChild("Texture").gameObject;
                    GameObject numberGroup = Instantiate(ResourceLoadUtils.Load<GameObject>("FrameworkEx/Module/Module/Prefabs/NumberGroup"));
                    numberGroup.transform.position = texture.transform.position;
                    numberGroup.transform.eulerAngles = texture.transform.eulerAngles;
                    texture.SetActive(false);
                    // If the id is missing from m_PlayStepItemList, IndexOf returns −1 and the
                    // number becomes "0".
                    string number = (m_PlayStepItemList.IndexOf(item.id) + 1).ToString();
                    // A single digit reuses the prefab's Number object; two digits clone it so
                    // each character gets its own renderer and material.
                    if (number.Length == 1)
                    {
                        Texture2D NumberTexture = ResourceLoadUtils.Load<Texture2D>(CharacterResourcePath + number);
                        GameObject Number = numberGroup.transform.FindChild("Circle/Number").gameObject;
                        Renderer ren = Number.GetComponent<Renderer>();
                        ren.material.mainTexture = NumberTexture;
                    }
                    else
                    {
                        // Indexing the string yields a char, and concatenation appends the digit
                        // itself, so "12" loads the prefix plus "1" and the prefix plus "2".
                        Texture2D NumberTexture = ResourceLoadUtils.Load<Texture2D>(CharacterResourcePath + number[0]);
                        Texture2D NumberTexture1 = ResourceLoadUtils.Load<Texture2D>(CharacterResourcePath + number[1]);

                        GameObject Number = numberGroup.transform.FindChild("Circle/Number").gameObject;

                        GameObject Number1 = Instantiate(Number);
                        Renderer ren = Number.GetComponent<Renderer>();
                        ren.material.mainTexture = NumberTexture;
                        Renderer ren1 = Number1.GetComponent<Renderer>();
                        ren1.material.mainTexture = NumberTexture1;
                        // With the copy under the same parent, the local position, scale and
                        // rotation set next line it up with the original; for "12" the first digit
                        // sits at x +2 and the second at −2.
                        Number1.transform.SetParent(Number.transform.parent);


                        Number.transform.localPosition = new Vector3(CharacterWidth, 0, 0);
                        Number1.transform.localPosition = new Vector3(-CharacterWidth, 0, 0);
                        Number1.transform.localScale = Number.transform.localScale;
                        Number1.transform.localEulerAngles = Number.transform.localEulerAngles;
                    }
                }
                else
                {
                    // Any type with no entry in either map throws KeyNotFoundException here.
                    tran.FindChild("body").GetComponent<MeshRenderer>().material = m_MatMap[item.stepPointType];
                    tran.FindChild("Texture").GetComponent<MeshRenderer>().material = m_TextureMap[item.stepPointType];
                }
                // Every type that reaches this case has its rotation started; StartRotate itself
                // ignores ids that have already started.
                StartRotate(item);
                break;
        }
    }

    /// <summary>
    /// 刷新指定上方的星星
    /// </summary>
    /// <param name="step">地块的id</param>
    /// <param name="isShow">是否显示</param>
    public void RefreshPassUnfinishStar(int step, bool isShow)
    {
        // Main-level steps get a Play_Box marker; all other steps get the PassUnfinishStar prefab
        // from ModuleDataBase.
        GameObject passStep = null;
        if (ModuleCenterBuildingSaveData.Instance.MainLevelList.Contains(step))
        {
            passStep = ResourceLoadUtils.Load<GameObject>("Play/Play_Box");
        }
        else
        {
            passStep = ModuleDataBase.Instance.PassUnfinishStar;
        }
        if (isShow)
        {
            // Markers are kept in ModuleController's dictionary keyed by step id, so showing a
            // step that already has a marker, or hiding one that has none, does nothing.
            if (!ModuleController.Instance.GetStarGameObjects.ContainsKey(step))
            {
                GameObject newStep = Instantiate(passStep, ModuleController.Instance.GetStepTrans[step].position, Quaternion.identity);
                // The marker floats 2 units above the step's transform.
                newStep.transform.position += new Vector3(0f, 2f, 0f);
                ModuleController.Instance.GetStarGameObjects.Add(step, newStep);
            }
        }
        else
        {
            if (ModuleController.Instance.GetStarGameObjects.ContainsKey(step))
            {
                Destroy(ModuleController.Instance.GetStarGameObjects[step]);
                ModuleController.Instance.GetStarGameObjects.Remove(step);
            }
        }

    }
    /// <summary>
    /// Built once in Awake from the config and the saved states, so it separates steps that were
    /// already past Unpass at load time from steps first started later.
    /// </summary>
    void CalcShouldRotateList()
    {
        m_ShouldRotateArray.Clear();
        foreach (var pair in ConfigUtils.GetConfig<StepPointConfig>()._items)
        {
            if (pair.Value.stepPointType == StepPointType.Box
                || pair.Value.stepPointType == StepPointType.Explore
                || pair.Value.stepPointType == StepPointType.Start)
            {
                // The Contains checks keep ids unique across both passes; e.g. a Start id that is
                // also saved as Pass appears only once.
                if (!m_ShouldRotateArray.Contains(pair.Key))
                {
                    m_ShouldRotateArray.Add(pair.Key);
                }
            }
        }
        foreach (int id in ModuleLocalData.Instance.StepPointStates.Keys)
        {
            if (ModuleLocalData.Instance.StepPointStates[id] != StepPointState.Unpass)
            {
                if (!m_ShouldRotateArray.Contains(id))
                {
                    m_ShouldRotateArray.Add(id);
                }
            }
        }
    }
    /// <summary>
    /// Finds the step's gear and starts it once per id. Explore uses the Zhongxin_01 child of that
    /// step's own center building, Box always uses the single Grid/Box/Gear object, and every other
    /// type uses Grid/&lt;id&gt;/Gear.
    /// </summary>
    void StartRotate(StepPointConfigItem item)
    {
        if (!m_StartRotateArray.Contains(item.id))
        {
            Transform target = null;
            if (item.stepPointType == StepPointType.Explore)
            {
                target = ModuleDataBase.Instance.transform.FindChild("Grid/" + item.id + "/CenterBuilding/Zhongxin_01");
            }
            else if (item.stepPointType == StepPointType.Box)
            {
                target = ModuleDataBase.Instance.transform.FindChild("Grid/Box/Gear");
            }
            else
            {
                target = ModuleDataBase.Instance.transform.FindChild("Grid/" + item.id + "/Gear");
            }
            if (target != null)
            {
                ModuleGearRotate rotate = target.GetComponent<ModuleGearRotate>();
                // The id is recorded before the rotation starts, so repeated callbacks for the
                // same id stop at the Contains check.
                m_StartRotateArray.Add(item.id);
                if (item.stepPointType == StepPointType.Explore)
                {
                    rotate.StartRotate(item, false);
                }
                else if (item.stepPointType == StepPointType.Box)
                {
                    rotate.StartRotate(item, false);
                }
                else
                {
                    // Other gears first rise in MoveObj. Ids not yet in m_ShouldRotateArray pass
                    // newAdd true and are then added to that list.
                    if (m_ShouldRotateArray.Contains(item.id))
                    {
                        StartCoroutine(MoveObj(target.gameObject, rotate, item, false));
                    }
                    else
                    {
                        StartCoroutine(MoveObj(target.gameObject, rotate, item, true));
                        m_ShouldRotateArray.Add(item.id);
                    }
                }
            }
            else
            {
                // If no matching object exists under the module root, this only logs, and the id
                // stays out of m_StartRotateArray so a later call can try again.
                LogManager.Log("the empty step is:" + item.id);
            }
        }
    }
    /// <summary>
    /// Raises obj by about one unit over about one second, because position and progress grow by
    /// the same deltaTime each frame; then the gear starts. The last frame can push both slightly
    /// past 1.
    /// </summary>
    IEnumerator MoveObj(GameObject obj, ModuleGearRotate rotate, StepPointConfigItem item, bool newAdd)
    {
        float progress = 0;
        while (progress < 1)
        {
            progress += Time.deltaTime;
            obj.transform.position += new Vector3(0, Time.deltaTime, 0);
            yield return null;
        }
        rotate.StartRotate(item, newAdd);
    }
    /// <summary>
    /// Stops this component's coroutines, including running BuildingPartAnimations, then detaches
    /// from the static events so none of the handlers reach this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        StopAllCoroutines();
        ModuleController.SetExtraArtCallback -= CustomPlaySetArtPresent;
        ModuleController.StartModuleCallback -= StartModuleAnimationCheck;
        ModuleCameraAnimation.m_EndEnterAnimationCallback -= StartModuleAnimationCheck;
    }
    /// <summary>
    /// Frame-driven state machine for one level's building part. A box opens above the step, the
    /// model rises and turns, flies to the center building anchor while scaling up, bounces down,
    /// and then a Clock effect plays. Timed states count deltaTime, while tween-driven states wait
    /// in Waiting until a DOTween OnComplete sets the next state.
    /// </summary>
    private class BuildingPartAnimation : IEnumerator
    {
        bool m_Complete = false;
        int m_ID = 0;

        Status m_Status = Status.Instantiating;
        float m_Timer = 0;
        /// <summary>
        /// 建筑物的游戏对象
        /// </summary>
        GameObject m_Obj;
        StepArtConfigItem m_StepArtConfigItem;
        GameObject m_Target;
        GameObject m_PlayBox;
        Action<int> m_Callback;


        /// <summary>
        /// Height above the step at which the box and the model spawn.
        /// </summary>
        const float m_Distance = 4f;
        /// <summary>
        /// 建筑物体绕Y轴的旋转角
        /// </summary>
        float m_ObjRotateAngle;

        /// <summary>
        /// Seconds BoxGap waits after the box's open animation starts before the model rises.
        /// </summary>
        const float BoxAnimationLength = 2f;

        GameObject m_FinalEffect;
        float FinalEffectLength = 2f;
        /// <summary>
        /// Resolves the art config and the landing anchor up front; modelId is formatted to two
        /// digits, so modelId 7 targets Zhongxin_07/Anchor.
        /// </summary>
        public BuildingPartAnimation(int id, Action<int> callback)
        {
            m_Callback = callback;
            m_ID = id;
            m_StepArtConfigItem = ConfigUtils.GetConfig<GearStepArtConfig>().Get(m_ID);
            m_Target = ModuleDataBase.Instance.transform.FindChild("Grid/33/CenterBuilding/Zhongxin_" + m_StepArtConfigItem.modelId.ToString("00") + "/Anchor").gameObject;
            m_Status = Status.Instantiating;
        }

        
        /// <summary>
        /// Rewinds only the state and the timer; objects that were already spawned are left as they
        /// are.
        /// </summary>
        public void Reset()
        {
            m_Complete = false;
            m_Status = Status.Instantiating;
            m_Timer = 0;
        }

        /// <summary>
        /// Returning true while Current is null makes Unity call again on the next frame; Waiting
        /// does nothing, so progress from that state depends on a tween callback.
        /// </summary>
        public bool MoveNext()
        {
            if (!m_Complete)
            {
                switch (m_Status)
                {

                    case Status.Instantiating:
                        Instantiating();
                        break;
                    case Status.BoxAnimation:
                        BoxAnimation();
                        break;
                    case Status.ModelComingOut:
                        ModelComingOut();
                        break;
                    case Status.MovingTop:
                        MovingTop();
                        break;
                    case Status.Scaling:
                        Scaling();
                        break;
                    case Status.Falling:
                        Falling();
                        break;
                    case Status.TurningBack:
                        TurningBack();
                        break;
                    case Status.Crashing:
                        Crashing();
                        break;
                    case Status.ScalingGap:
                        ScalingGap();
                        break;
                    case Status.BoxGap:
                        BoxGap();
                        break;
                    case Status.Waiting:
                        break;
                    case Status.FinalEffect:
                        FinalEffect();
                        break;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Spawns the box and the model, loaded from Module/Level&lt;modelId&gt;, at the same point
        /// above the step, with the model at its config scale.
        /// </summary>
        void Instantiating()
        {
            string name = "Level" + m_StepArtConfigItem.modelId.ToString();
            m_PlayBox = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Play/Play_Box"));
            m_PlayBox.transform.localScale = Vector3.one;
            m_PlayBox.transform.position = ModuleController.Instance.GetStepTrans[m_ID].position+new Vector3(0,m_Distance,0);
            m_Obj = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Module/" + name));
            m_Obj.name = name;
            m_Obj.transform.position = ModuleController.Instance.GetStepTrans[m_ID].position + new Vector3(0, m_Distance, 0);
            m_Obj.transform.localScale = Vector3.one * m_StepArtConfigItem.modelScale;
            GameObject m_center = GameObject.FindObjectOfType<ModuleCameraRotate>().m_Center;

            // Computes a yaw on the XZ plane from the box toward the ModuleCameraRotate's
            // m_Center. For a direction of (1, 0), the angle to up is 90, giving −90; for (−1, 0),
            // the angle to down is 90, giving 90.
            var ownerPosition = m_center.transform.position - m_PlayBox.transform.position;
            Vector2 ownerVector = new Vector2(ownerPosition.x, ownerPosition.z);
            m_ObjRotateAngle = 0f;
            if (ownerVector.x > 0)
            {
                m_ObjRotateAngle = Vector2.Angle(ownerVector, Vector2.up) - 180;
            }
            else
            {
                m_ObjRotateAngle = Vector2.Angle(ownerVector, Vector2.down);
            }
            // The inner child starts tipped to −170 on x; MovingTop later tweens it to −90.
            m_Obj.transform.GetChild(0).localEulerAngles = new Vector3(-170, 0, 0);
            m_Obj.transform.eulerAngles = new Vector3(0, m_ObjRotateAngle, 0);
            
            m_PlayBox.GetComponent<PlayBoxAnimator>().PlayAnimator("open");
            ModuleBuildingComponentRotate rotate = m_Obj.GetComponent<ModuleBuildingComponentRotate>();
            // The model's ModuleBuildingComponentRotate stays disabled for the whole flight;
            // nothing here enables it again before the model is destroyed.
            rotate.enabled = false;
            m_Status = Status.BoxGap;
            m_Timer = 0;
        }
        void BoxGap()
        {
            m_Timer += Time.deltaTime;
            if (m_Timer >= BoxAnimationLength)
            {
                m_Status = Status.BoxAnimation;
                m_Timer = 0;
            }
        }
        /// <summary>
        /// Turns the model 180 degrees from its spawn yaw over 0.8 s and lifts it 5 units over 0.5
        /// s; the lift's completion, not the turn's, moves the state to ModelComingOut.
        /// </summary>
        void BoxAnimation()
        {
            m_Obj.transform.DORotate(new Vector3(0, m_ObjRotateAngle + 180, 0), 0.8f, RotateMode.Fast);
            Tweener tweener = m_Obj.transform.DOMoveY(m_Obj.transform.position.y + 5, 0.5f);
            tweener.OnComplete(() =>
            {
                m_Status = Status.ModelComingOut;
            });
            m_Status = Status.Waiting;
        }
        /// <summary>
        /// One second after the lift completes, the box is destroyed and the flight begins.
        /// </summary>
        void ModelComingOut()
        {
            m_Timer += Time.deltaTime;
            if (m_Timer >= 1.0f)
            {
                GameObject.Destroy(m_PlayBox);
                m_Status = Status.MovingTop;
                AudioManager.Instance.PlaySfx("Fly");
                m_Timer = 0;
            }
        }
        /// <summary>
        /// Starts a 1.2 s linear move to 2 units above the anchor and a 1.5 s tilt of the inner
        /// child. The move's completion sets Falling, and because 1.2 s is longer than the 0.2 s
        /// gap, that happens after Scaling has parked the state in Waiting.
        /// </summary>
        void MovingTop()
        {
            m_Obj.transform.GetChild(0).DORotate(new Vector3(-90, 0, 0), 1.5f);
            Tweener tweener = m_Obj.transform.DOMove(m_Target.transform.position + new Vector3(0, 2, 0), 1.2f);
            tweener.OnComplete(() =>
            {
                m_Status = Status.Falling;
                m_Timer = 0;
            });
            tweener.SetEase(DG.Tweening.Ease.Linear);
            m_Status = Status.ScalingGap;
        }
        void ScalingGap()
        {
            m_Timer += Time.deltaTime;
            if (m_Timer >= 0.2f)
            {
                m_Status = Status.Scaling;
                m_Timer = 0;
            }
        }

        /// <summary>
        /// Scales the child named like the model, not the root (whose scale is already modelScale),
        /// over 1 s.
        /// </summary>
        void Scaling()
        {
            float biggerScale = BigBuildingComponentScale / m_StepArtConfigItem.modelScale;
            Tweener tweener = m_Obj.transform.FindChild(m_Obj.name).transform.DOScale(new Vector3(biggerScale, biggerScale, biggerScale), 1f);
            tweener.SetEase(DG.Tweening.Ease.Linear);
            m_Timer = 0;
            m_Status = Status.Waiting;
        }
        /// <summary>
        /// Drops to 1 unit above the anchor in 1 s; TurningBack then rises back to 2 units in 0.3
        /// s, and Crashing reaches the anchor in 0.2 s.
        /// </summary>
        void Falling()
        {
            Tweener tweener = m_Obj.transform.DOMove(m_Target.transform.position + new Vector3(0, 1, 0), 1f);
            tweener.OnComplete(() =>
            {
                m_Timer = 0;
                m_Status = Status.TurningBack;
            });
            m_Status = Status.Waiting;

        }
        void TurningBack()
        {
            Tweener tweener = m_Obj.transform.DOMove(m_Target.transform.position + new Vector3(0, 2, 0), 0.3f);
            tweener.OnComplete(() =>
            {
                m_Timer = 0;
                m_Status = Status.Crashing;
            });
            m_Status = Status.Waiting;

        }
        /// <summary>
        /// On impact, the flying model is destroyed, the Clock effect appears at the anchor, and
        /// the outer callback runs with this level id, which shows the real building part.
        /// </summary>
        void Crashing()
        {
            Tweener tweener = m_Obj.transform.DOMove(m_Target.transform.position, 0.2f);
            tweener.OnComplete(() =>
            {
                GameObject.Destroy(m_Obj);
                AudioManager.Instance.PlaySfx("Land");
                m_Status = Status.FinalEffect;
                m_Timer = 0;
                
                m_FinalEffect = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Module/Clock"));
                m_FinalEffect.transform.position = m_Target.transform.position;
                if (m_Callback != null)
                {
                    m_Callback(m_ID);
                }
            });
            m_Status = Status.Waiting;
        }
        /// <summary>
        /// Keeps the coroutine alive for FinalEffectLength seconds after impact, then removes the
        /// effect and completes.
        /// </summary>
        void FinalEffect()
        {
            m_Timer += Time.deltaTime;
            if (m_Timer >= FinalEffectLength)
            {
                GameObject.Destroy(m_FinalEffect);
                m_Complete = true;
            }
        }
        /// <summary>
        /// Null tells Unity to resume on the next frame.
        /// </summary>
        public object Current
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// States in run order: Instantiating, BoxGap, BoxAnimation, ModelComingOut, MovingTop,
        /// ScalingGap, Scaling, Falling, TurningBack, Crashing, FinalEffect, with Waiting between
        /// the tween-driven steps.
        /// </summary>
        enum Status
        {
            None,
            Instantiating,
            BoxAnimation,
            ModelComingOut,
            MovingTop,
            Scaling,
            Falling,
            TurningBack,
            Crashing,
            Done,
            Waiting,
            ScalingGap,
            BoxGap,
            FinalEffect,
        }
    }
}
