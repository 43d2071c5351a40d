/*
 * Holds a list of accepted tip-ball ids, which AddAttachTipball fills. When a collider carrying
 * PlayTipBallMove enters this trigger, that ball is switched to its complete state, but only if it
 * is not already complete and IsInGoalList accepts this list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 場地球的紙飛機
/// </summary>
public class PlayTipBallGoal : MonoBehaviour
{
    private List<int> _goalTipballList = new List<int>();

    public List<int> _RelaGoal
    {
        get
        {
            // Returns a new copy, so callers that edit the result cannot change the stored ids.
            return new List<int>(_goalTipballList);
        }
    }

    /// <summary>
    /// 綁到submit閥值的版子上
    /// </summary>
    private void OnTriggerEnter(Collider collider)
    {
        var pTipball = collider.GetComponent<PlayTipBallMove>();

        //碰到的是紙飛機
        if (pTipball != null)
        {
            //如果不是場上的版子,隱藏特效
            if (transform.GetComponent<PlayTipBallMove>() == null)
            {
                // This needs at least one child, because GetChild throws when there are none.
                transform.GetChild(0).gameObject.SetActive(false);
            }

            //碰到的不是完成過的紙飛機才繼續,並且包含在所需的綁定清單中
            if (!pTipball._IsComplete && pTipball.IsInGoalList(_goalTipballList))
            {
                //轉換為完成狀態
                collider.GetComponent<PlayTipBallMove>().ChangeToCompleteSts();
            }
        }
    }

    public void AddAttachTipball(int id)
    {
        // Skips ids already present, so each id is stored only once.
        if(!_goalTipballList.Contains(id))
        {
            _goalTipballList.Add(id);
        }
    }
}
