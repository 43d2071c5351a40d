/*
 * Builds the explore page and chooses whose explore data it shows. Open loads the building and
 * park configs, then starts a coroutine. The coroutine adds the gear info and operate nodes and
 * waits one frame. It then registers this page, the camera, those nodes and the database with
 * GearHelpManager, loads data and adds the rest of the nodes. The static _json string picks the
 * source: empty means the player's own save (Own mode), anything else is another player's data
 * (Other mode). LoadData ends by wiring the ExploreDataUtils delegates that ExploreStartNode reads
 * for score, exceed percentage and daily gift state.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;
using Miroza.Config;
using Miroza.Unity;

public class ExplorePage : Page, IPageBase
{
    /// <summary>
    /// Set in Awake, so the most recently awakened page wins; ExploreStartNode reaches
    /// _exploreGetItemNode through it.
    /// </summary>
    public static ExplorePage Instance;
    /// <summary>
    /// Static, so it outlives a page instance; within this class it is only assigned in
    /// ShowOtherExplore.
    /// </summary>
    public static string _json;
    public ExploreStartNode _exploreStartNode;
    public ExploreOperateNode _exploreOperateNode;
    public ExploreGearInfoNode _exploreGearInfoNode;
    public ExploreInfoNode _exploreInfoNode;
    public ExploreGetItemNode _exploreGetItemNode;

    /// <summary>
    /// Divisor in GetPointExceed that turns a score into a percentage.
    /// </summary>
    private readonly float _exceedParam = 10000.0f;

    private void Awake()
    {
        Instance = this;
    }

    public override void Open()
    {
        base.Open();
        
        ConfigUtils.LoadConfig(typeof(BuildingConfig));
        ConfigUtils.LoadConfig(typeof(ParkConfig));

        StartCoroutine(DelayOpen());
    }

    IEnumerator DelayOpen()
    {
        _exploreGearInfoNode = this.AddNode<ExploreGearInfoNode>();
        _exploreOperateNode = this.AddNode<ExploreOperateNode>();
        // Waits one frame after adding the two nodes before fetching them with GetNode and
        // registering them.
        yield return null;

        SetHelpInterface(this, ExploreCameraControl.Instance, GetNode<ExploreGearInfoNode>(), GetNode<ExploreOperateNode>(),
          ExploreDataBase.Instance);

        GearHelpManager.Instance._autoDragGear = false;

        // LoadData must run before InitNode, because InitNode opens the start node and its Refresh
        // reads the ExploreDataUtils delegates that LoadData sets.
        LoadData();
        InitNode();
    }

    void InitNode()
    {
        this.AddNode<ExploreLikeNode>();
        this.AddNode<ExploreEditorNode>(true);
        _exploreStartNode = this.AddNode<ExploreStartNode>();
        // After both SetAsFirstSibling calls the info node is first and the start node second, so
        // both sit behind the later nodes.
        _exploreStartNode.transform.SetAsFirstSibling();
        _exploreInfoNode = this.AddNode<ExploreInfoNode>(true);
        _exploreInfoNode.transform.SetAsFirstSibling();
        _exploreGetItemNode = this.AddNode<ExploreGetItemNode>();
        this.AddNode<ExploreShareBtnNode>();

        // Opens the work show node with ShowOtherExplore as its callback and moves it last so it
        // draws above the other nodes.
        Node.AddAndOpen<ExploreWorkShowNode>(this, false, new Action<string>(ShowOtherExplore)).transform.SetAsLastSibling();

        _exploreStartNode.Open();
    }

    public void SetHelpInterface(IPageBase pb, ICameraOperateBase cb, IGearInfoBase ib, IGearOperateBase ob,
        IGearDataBase db)
    {
        GearHelpManager.Instance.SetHelpInterface(pb, cb, ib, ob, db);
    }

    public void DragWheelMode()
    {
        _exploreOperateNode.DragGearState();
    }

    public void CancelEspecialMode()
    {
        _exploreOperateNode.IdleState();
    }

    public void DrawChainMode()
    {
        _exploreOperateNode._bottomBar.gameObject.SetActive(false);
        _exploreOperateNode._cancelDrawChainBtn.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
    }

    public void ShowOtherExplore(string component)
    {
        // A null or empty string is ignored and the current explore is left as it is.
        if (string.IsNullOrEmpty(component))
        {
            return;
        }
        _json = component;

        // The order matters: clear the old explore, reload (LoadData now sees _json and picks
        // Other mode), hide the start and work show nodes, then start.
        ExploreManager.Instance.ClearExplore();
        LoadData();
        _exploreStartNode.Close(false);
        GetNode<ExploreWorkShowNode>().Close(false);
        ExploreManager.Instance.StartExplore();
    }

    public int GetPointExceed()
    {
        // Score / 10000 * 100, capped at 99 and truncated; for example 2500 gives 25, and 15000
        // gives 150, which is capped to 99; there is no lower clamp.
        var exceed = ExploreDataBase.Instance.Score / _exceedParam;

        exceed *= 100;
        if (exceed > 99)
        {
            exceed = 99;
        }

        return (int) exceed;
    }

    private void InitExplorDataUtils()
    {
        // Today's gift counts as taken when DailyGift equals today's local date as "yy-MM-dd", for
        // example "24-03-05"; a null DailyGift counts as not taken.
        ExploreDataUtils.InitHasGotTodayPropFunc(() => ExploreDataBase.Instance.DailyGift == null ? false : ExploreDataBase.Instance.DailyGift.Equals(DateTime.Now.ToString("yy-MM-dd")));
        ExploreDataUtils.InitExploreGetDataFunc(() => ExploreDataBase.Instance.Score, () => GetPointExceed(), null);
    }

    private static ExploreDataUtils.HasGotTodayProp jp;
    private static ExploreDataUtils.GetScore jq;

    public void LoadData()
    {
        // The database is loaded before either init call, whichever mode is chosen.
        ExploreDataBase.Instance.Load();

        if (string.IsNullOrEmpty(ExplorePage._json))
        {
            ExploreManager.Instance.SetMode(ExploreManager.ExploreMode.Own);
            ExploreDataBase.Instance.InitObjFromSaveJson();
        }
        else
        {
            ExploreManager.Instance.SetMode(ExploreManager.ExploreMode.Other);
            ExploreDataBase.Instance.InitObjFromConditionJson(ExplorePage._json, true);
        }

        InitExplorDataUtils();
    }
}
