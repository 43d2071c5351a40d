/*
 * Shows a popup of gift items laid out in a grid and then pops each cell in with a grow, shrink
 * and fade-in animation. Each gift becomes one clone of the item prefab, with its icon loaded by
 * building id and a count badge. There are two entry points. One shows the current level's
 * level-up gift from the park config for display only; the public AddItem grants it separately,
 * once per level. The other shows a list of building ids and grants each one at once. A callback
 * passed in is stored and fired once when the popup closes.
 */
using Miroza.UI;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ExploreGetItemNode : Node
{
    public GameObject itemPrefab;
    public Transform grid;
    public Action _closeEvent;

    private float largeSize = 350;
    private float bestSize = 310;
    private float largeTimer = .3f;
    private float lessTimer = .2f;

    public override void Init(params object[] args)
    {
        base.Init(args);

        // The grid is cleared before closing, so the next ShowGiftItem starts with an empty grid.
        // The tutorial starts only when the tutorial step is 1 and exploring is in the Running
        // state.
        UIUtils.RegisterButton("goOn", () =>
        {
            ClearAll();
            Close();
            if (ExploreDataBase.Instance.TutorialStep.Equals(1))
            {
                if (ExploreManager.Instance.State.Equals(ExploreManager.ExploreState.Running))
                {
                    ExploreManager.Instance.StartTutorial();
                }
            }
        }, transform);
    }


    /// <summary>
    /// Runs the base close first, then invokes the stored callback and clears it, so a later Close
    /// does not call it again.
    /// </summary>
    public override void Close(bool destroy = false)
    {
        base.Close(destroy);
        if (_closeEvent != null)
        {
            _closeEvent();
            _closeEvent = null;
        }
    }

    /// <summary>
    /// Adds one cell per level-up gift entry with its configured count. This only displays the
    /// gift; granting is done by the public AddItem.
    /// </summary>
    public void ShowGiftItem(Action callback = null)
    {
        Open();
        // A null callback leaves any callback stored by an earlier call in place.
        if (callback != null)
        {
            _closeEvent = callback;
        }
        var configItem = ParkConfig.Instance.Get(ExploreDataBase.Instance.Level);
        for (int i = 0; i < configItem._levelUpGift.Count; i++ )
        {
            InstantiateItem(configItem._levelUpGift[i]._item1, configItem._levelUpGift[i]._item2);
        }
        StartCoroutine(ShowGiftAnimation());
    }

    public void ShowGiftItem(List<int> buildIds, Action callback = null)
    {
        Open();
        if (callback != null)
        {
            _closeEvent = callback;
        }

        // Each id is shown as a single-count cell and granted immediately, with a save and a
        // button refresh per id.
        for( int i = 0; i < buildIds.Count; i++ )
        {
            InstantiateItem(buildIds[i], 1);
            AddItem(buildIds[i], 1);
        }

        StartCoroutine(ShowGiftAnimation());
    }


    private void InstantiateItem(int id, int count)
    {
        var go = Instantiate(itemPrefab);
        // Cells start inactive, so they stay hidden until their own animation step enables them.
        go.SetActive(false);
        go.transform.SetParent(grid);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;

        var icon = go.transform.FindChild("icon").GetComponent<Image>();
        icon.sprite = ResourceLoadUtils.Load<Sprite>("Explore/Icon/icon_building_" + id);
        // A count of 1 hides the number badge; any other count is written into it.
        if (count.Equals(1))
        {
            go.transform.FindChild("numberBg").gameObject.SetActive(false);
        }
        else
        {
            var number = go.transform.FindChild("numberBg/number").GetComponent<Text>();
            number.text = count.ToString();
        }
    }


    /// <summary>
    /// Starts one pop-in per grid child, waiting a frame between starts. The i * 0.15 s delay
    /// staggers them, so the third cell begins 0.3 s plus two frames after the first.
    /// </summary>
    IEnumerator ShowGiftAnimation()
    {
        for (int i = 0; i < grid.childCount; i++)
        {
            StartCoroutine(ShowOneGiftAnimation(i * .15f, grid.GetChild(i).gameObject));
            yield return null;
        }
    }

    IEnumerator ShowOneGiftAnimation(float delay, GameObject go)
    {
        yield return new WaitForSeconds(delay);
        // With the field values, size grows at 350 / 0.3 ≈ 1167 per second up to 350, then shrinks
        // at 40 / 0.2 = 200 per second down to 310. Alpha rises at 1 / 0.5 = 2 per second. The
        // last two lines snap to exactly 310 and alpha 1, because per-frame steps overshoot.
        float largeSpeed = largeSize / largeTimer;
        float lessSpeed = (largeSize - bestSize) / lessTimer;
        float alphSpeed = 1f / (largeTimer + lessTimer);

        go.SetActive(true);
        CanvasGroup cg = go.GetComponent<CanvasGroup>();
        RectTransform t = go.GetComponent<RectTransform>();
        cg.alpha = 0;
        t.sizeDelta = Vector2.zero;
        while (t.sizeDelta.x < largeSize)
        {
            t.sizeDelta += Vector2.one * largeSpeed * Time.deltaTime;
            cg.alpha += alphSpeed * Time.deltaTime;
            yield return null;
        }
        while (t.sizeDelta.x > bestSize)
        {
            t.sizeDelta -= Vector2.one * lessSpeed * Time.deltaTime;
            cg.alpha += alphSpeed * Time.deltaTime;
            yield return null;
        }
        t.sizeDelta = Vector2.one * bestSize;
        cg.alpha = 1;
    }

    private void ClearAll()
    {
        for (int i = 0; i < grid.childCount; i++)
        {
            Destroy(grid.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Grants the level-up gift at most once per level. For example, with Level 3 and ReceivedGift
    /// 2, it adds the configured counts and raises ReceivedGift to 3, so a second call returns
    /// unchanged. It then saves and refreshes the operate buttons.
    /// </summary>
    public void AddItem()
    {
        if (ExploreDataBase.Instance.ReceivedGift >= ExploreDataBase.Instance.Level)
        {
            return;
        }

        var configItem = ParkConfig.Instance.Get(ExploreDataBase.Instance.Level);
        for( int i = 0; i < configItem._levelUpGift.Count; i ++ )
        {
            ExploreDataBase.Instance.ChangeBuildCount(configItem._levelUpGift[i]._item1, configItem._levelUpGift[i]._item2);
        }
        ExploreDataBase.Instance.ReceivedGift += 1;
        ExploreDataBase.Instance.Save();
        ExplorePage.Instance._exploreOperateNode.RefreshGearPropOperateBtn();
    }

    void AddItem(int buildId, int count)
    {
        ExploreDataBase.Instance.ChangeBuildCount(buildId, count);
        ExploreDataBase.Instance.Save();
        ExplorePage.Instance._exploreOperateNode.RefreshGearPropOperateBtn();
    }
}
