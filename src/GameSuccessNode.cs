using System;
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;

/// <summary>
/// The popup shown when a level is completed: its title and message, the score panel and the
/// reward panel when asked for, and the buttons the caller wires with SetAction.
/// </summary>
public class GameSuccessNode : Node
{
    public void SetAttribute(string title, bool showScore, string content, string score, string bestScore,
        bool showReward, string reward, bool showShare)
    {
        SetText("Title", title);
        SetText("Content", content);
        transform.Find("Score").gameObject.SetActive(showScore);
        SetText("Score/Score", score);
        SetText("Score/Best", bestScore);
        transform.Find("Reward").gameObject.SetActive(showReward);
        SetText("Reward/Text", reward);
        transform.Find("BtnGroup/BtnShare").gameObject.SetActive(showShare);
    }

    /// <summary>
    /// A click on the button at childPath closes the popup and then runs action.
    /// </summary>
    public void SetAction(string childPath, Action action)
    {
        UIUtils.RegisterButton(childPath, () =>
        {
            Close(true);
            action();
        }, transform);
    }

    private void SetText(string childPath, string text)
    {
        transform.Find(childPath).GetComponent<Text>().text = text;
    }
}
