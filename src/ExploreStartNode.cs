/*
 * The explore start screen: it shows localized labels, the best score, an exceed percentage and
 * the daily gift button. The values come from the ExploreDataUtils delegates that
 * ExplorePage.LoadData sets. In Own mode, Open sets the start state, opens the like node,
 * refreshes and checks the daily gift through a receive-reward node. The gift is granted only when
 * the server time's date matches the local date; the date is then stored. Enter starts exploring
 * and closes this node; Back stops sound and returns to the last page.
 */
using System.Collections.Generic;
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;

public class ExploreStartNode : Node
{
    /// <summary>
    /// Each value is a localization id passed to GetStringById.
    /// </summary>
    private enum StartText
    {
        Exceed = 3081,
        NetCrashed = 3058,
        HasGift = 3062,
        LableName = 30020,
        LableEnter = 30021,
        LableRecord = 30022,
        LableHad = 30023,
    }

    /// <summary>
    /// The integer value picks the child named "Hat{n}", so Empty maps to "Hat0".
    /// </summary>
    private enum Hat
    {
        Empty,
        level1,
        level2,
        level3,
        level4
    }

    private Button _btnEnter;
    private Button _btnBack;
    private Button _btnGift;
    private Text _scoreText, _excceedText;
    private Transform _tipBall;

    /// <summary>
    /// Number of ids GetGiftIds draws.
    /// </summary>
    private readonly int _giftItemCount = 3;

    private void InitUI()
    {
        transform.Find("Background/Name/Text").GetComponent<Text>().text = LocalizationConfig.Instance.GetStringById((int)StartText.LableName);
        transform.Find("BtnEnter/Text").GetComponent<Text>().text = LocalizationConfig.Instance.GetStringById((int)StartText.LableEnter);
        transform.Find("BtnGift/HasDone/Text").GetComponent<Text>().text = LocalizationConfig.Instance.GetStringById((int) StartText.LableHad);
        transform.Find("Record/Lable").GetComponent<Text>().text = LocalizationConfig.Instance.GetStringById((int)StartText.LableRecord);

        _btnEnter = transform.Find("BtnEnter").GetComponent<Button>();
        _btnBack = transform.Find("BtnBack").GetComponent<Button>();
        _btnGift = transform.Find("BtnGift").GetComponent<Button>();
        _scoreText = transform.Find("Record/Score").GetComponent<Text>();
        _excceedText = transform.Find("Record/Excceed").GetComponent<Text>();

        _tipBall = transform.Find("TipBall");
    }

    public override void Init(params object[] args)
    {
        base.Init(args);

        InitUI();
        
        UIUtils.RegisterButton(_btnEnter.name, OnClickEnter, transform);
        UIUtils.RegisterButton(_btnBack.name, OnClickBack, transform);
        UIUtils.RegisterButton(_btnGift.name, OnClickGift, transform);
    }

    public override void Open()
    {
        base.Open();

        // In Other mode only the base Open runs: no state change, like node, refresh or gift
        // check.
        if (ExploreManager.Instance.Mode.Equals(ExploreManager.ExploreMode.Other))
        {
            return;
        }

        ExploreManager.Instance.SetState(ExploreManager.ExploreState.StartNode);

        ParentPage.GetNode<ExploreLikeNode>().Open();

        Refresh();

        CheckDailyGift();
    }

    public override void Close(bool destroy = false)
    {
        // The like node is closed with the same destroy flag as this node.
        ParentPage.GetNode<ExploreLikeNode>().Close(destroy);

        base.Close(destroy);
    }

    public override void Refresh()
    {
        base.Refresh();

        // Each property calls its ExploreDataUtils delegate anew, so the values are current at
        // every Refresh.
        SetScore(_score);
        SetExceed(_exceed);
        SetGift(_hasGift);
    }

    void OnClickEnter()
    {
       ExploreManager.Instance.StartExplore();

        Close();
    }

    void OnClickBack()
    {
        AudioManager.Instance.StopSound();

        PageManager.Instance.OpenLastPage();
    }

    void OnClickGift()
    {
        CheckDailyGift(false);
    }

    private void SetScore(int score)
    {
        _scoreText.text = score.ToString();
    }

    private void SetExceed(int count)
    {
        // The count is passed into the localized text for the exceed id.
        _excceedText.text = LocalizationConfig.Instance.GetStringById((int)StartText.Exceed, count);
    }

    /// <summary>
    /// Exactly one of the HasDone and Gift children is active.
    /// </summary>
    private void SetGift(bool hasDone = false)
    {
        _btnGift.transform.Find("HasDone").gameObject.SetActive(hasDone);
        _btnGift.transform.Find("Gift").gameObject.SetActive(!hasDone);
    }

    private void SetHat(Hat hat)
    {
        // Only activates the matching Hat child; other Hat children keep their state, and level4
        // also shows Reward.
        _tipBall.Find(string.Format("Hat{0}", (int)hat)).gameObject.SetActive(true);
        if (hat == Hat.level4)
        {
            _tipBall.Find("Reward").gameObject.SetActive(true);
        }
    }

    private int _score
    {
        get
        {
            return ExploreDataUtils._getScore();
        }
    }

    private int _exceed
    {
        get
        {
            return ExploreDataUtils._getPointExceed();
        }
    }

    private bool _hasGift
    {
        get
        {
            return ExploreDataUtils._hasGotTodayProp();
        }
    }

    /// <summary>
    /// When called from Open, the request goes through a receive-reward node; a button click
    /// requests directly. If the gift is already taken, the button is marked done, and only a click
    /// shows the "already have" tip.
    /// </summary>
    void CheckDailyGift(bool whenOpen = true)
    {
        if (!_hasGift)
        {
            Action action = () => { SetGift(true); };
            if (whenOpen)
            {
                RequestGiftInRRNode(action);
            }
            else
            {
                RequestGift(action);
            }
        }
        else
        {
            SetGift(true);
            if (!whenOpen)
            {
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById((int)StartText.HasGift), null);
            }
        }
    }

    private bool _isRequestingGift;
    /// <summary>
    /// The flag drops repeat calls until the response callback clears it at its end.
    /// </summary>
    private void RequestGift(Action callback, Action close = null)
    {
        if (_isRequestingGift)
        {
            return;
        }

        _isRequestingGift = true;

        HttpResponse response = new HttpResponse((done, success, data, parameters) =>
        {
            if (success)
            {
                // The server's time stamp is turned into a "yy-MM-dd" date and compared with the
                // local date; the gift is granted only if they match.
                int time = int.Parse(data["time"].ToString());
                string timeString = MiscUtils.GetDateTimeByTimeStamp(time).ToString("yy-MM-dd");
                string nowTimeString = DateTime.Now.ToString("yy-MM-dd");
                if (timeString == nowTimeString)
                {
                    List<int> ids = GetGiftIds();
                    // When ReceivedGift is 0 the node adds an item and shows it without ids;
                    // otherwise the three weighted ids drawn above are shown.
                    if (ExploreDataBase.Instance.ReceivedGift.Equals(0))
                    {
                        ExplorePage.Instance._exploreGetItemNode.AddItem();
                        ExplorePage.Instance._exploreGetItemNode.ShowGiftItem();
                    }
                    else
                    {
                        //展示物品
                        ExplorePage.Instance._exploreGetItemNode.ShowGiftItem(ids);
                    }
                    // Stores the server date, which the _hasGift check compares against today's
                    // date.
                    ExploreDataBase.Instance.SetDailyGiftTime(timeString);
                    if (callback != null)
                    {
                        callback();
                    }
                }
                else
                {
                    // On a date mismatch only a network tip is shown; the callback does not run,
                    // so the button stays in its gift state.
                    PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById((int)StartText.NetCrashed), null);
                }
                
                
            }
            else
            {
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById((int)StartText.NetCrashed), null);
                // A failed request still shows the net tip, may add the item, and runs the
                // callback, which marks the button done.
                if (ExploreDataBase.Instance.ReceivedGift.Equals(0))
                {
                    ExplorePage.Instance._exploreGetItemNode.AddItem();
                    ExplorePage.Instance._exploreGetItemNode.ShowGiftItem();
                }
                if (callback != null)
                {
                    callback();
                }
            }

            // Runs on every path, so the reward node's close action is always called once the
            // response arrives.
            if (close != null)
            {
                close();
            }

            _isRequestingGift = false;
        });
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_GetServerTime, response);
    }

    private void RequestGiftInRRNode(Action callback)
    {
        // The reward node hands its own close action to RequestGift as the close parameter.
        ReceiveRewardNode.CreateReceiveRewardNode(ParentPage, (RRCallback) =>
        {
            RequestGift(callback, RRCallback);
        }, ReceiveRewardNode.RewardType.ExploreGift);
    }

    private List<int> GetGiftIds()
    {
        List<int> ids = new List<int>();

        // Builds cumulative weights in key order; for example weights A=2, B=0, C=3 give 2, 2, 5.
        Dictionary<int, BuildingConfigItem> battleDic = BuildingConfig.Instance._items;
        int totalWeight = 0;
        Dictionary<int, int> weightDic = new Dictionary<int, int>();
        foreach (int key in battleDic.Keys)
        {
            totalWeight += battleDic[key]._giftWeight;
            weightDic[key] = totalWeight;
        }
        while (ids.Count < _giftItemCount)
        {
            // Random.Range with ints excludes the top value, so the draw is 0 to totalWeight-1;
            // with the example, 0–1 picks A and 2–4 picks C, and the zero-weight B is never
            // picked.
            int randomWeight = UnityEngine.Random.Range(0, totalWeight);
            foreach (int key in weightDic.Keys)
            {
                if (randomWeight < weightDic[key])
                {
                    // The same key can be added more than once; the loop runs until three ids are
                    // drawn.
                    ids.Add(key);
                    break;
                }
            }
        }

        return ids;
    }
}
