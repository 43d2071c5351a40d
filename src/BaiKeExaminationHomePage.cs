/*
 * The page shows either encyclopedia entries or a run of questions for a step point.
 * ShowBaiKeTestUI chooses the panel. In Active mode it writes each entry's title and content and
 * records the entry as opened. In CustomQueue mode it queues the question ids and shows the first
 * one. Each option button calls Answer with its index, which takes the question off the queue,
 * records a right answer and moves on. When the queue is empty, the page closes.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;

/// <summary>
/// 百科和测试界面
/// </summary>
public class BaiKeExaminationHomePage : Page
{
    public enum BaiKeTestShowUI
    {
        /// <summary>
        /// 显示并打开棋格param中的百科词条
        /// </summary>
        Active,
        /// <summary>
        /// 依次回答棋格param中的题目
        /// </summary>
        CustomQueue,
    }

    public static BaiKeExaminationHomePage Instance;

    // Set in the page prefab.
    public GameObject _entryPanel;
    public Text _entryText;
    public GameObject _questionPanel;
    public Text _questionText;
    public Button[] _optionBtns;
    public GameObject _closeBtn;

    private StepPointConfigItem _item;
    private Queue<string> _questions = new Queue<string>();

    private void Awake()
    {
        Instance = this;
        // The close button is looked up by name under its parent and goes back to the previous
        // page.
        UIUtils.RegisterButton(_closeBtn.name, () => PageManager.Instance.OpenLastPage(), _closeBtn.transform.parent);
        for (int i = 0; i < _optionBtns.Length; i++)
        {
            // The loop variable is copied because the for loop shares one variable across
            // iterations. Without the copy, every listener would see the final value,
            // _optionBtns.Length.
            int index = i;
            _optionBtns[i].onClick.AddListener(() => Answer(index));
        }
    }

    public void ShowBaiKeTestUI(BaiKeTestShowUI type, StepPointConfigItem item)
    {
        _item = item;
        // Both panels are set on every call, so only the panel for the chosen type is left
        // showing.
        _entryPanel.SetActive(type == BaiKeTestShowUI.Active);
        _questionPanel.SetActive(type == BaiKeTestShowUI.CustomQueue);
        switch (type)
        {
            case BaiKeTestShowUI.Active:
                StringBuilder builder = new StringBuilder();
                // Each id in param is looked up, and an unknown id throws. Marking an entry opened
                // saves at once, once per entry.
                foreach (string id in item.param.Split('|'))
                {
                    BaiKeEntryConfig.BaiKeEntryConfigItem entry = BaiKeEntryConfig.Instance.Get(id);
                    builder.AppendLine(entry._title);
                    builder.AppendLine(entry._content);
                    CompleteBaiKeExamination.Instance.ActiveEntry(id);
                }
                _entryText.text = builder.ToString();
                break;
            case BaiKeTestShowUI.CustomQueue:
                // The queue is replaced, so any questions left from an earlier call are dropped.
                _questions = new Queue<string>(item.param.Split('|'));
                ShowQuestion();
                break;
        }
    }

    void ShowQuestion()
    {
        if (_questions.Count == 0)
        {
            // The Test point is finished only when every question was answered right; the reopened
            // page's score is refreshed to count it.
            PageManager.Instance.OpenLastPage();
            if (ExaminationConfig.Instance.IsQuestionsComplete(_item.param))
            {
                ModuleController.Instance.FinishStepByOtherPage(_item);
                ModulePage.Instance.ModuleTitleNode.Refresh();
            }
            return;
        }
        // Peek leaves the shown question at the head, so Answer's Dequeue removes exactly that
        // question.
        ExaminationConfig.ExaminationConfigItem question = ExaminationConfig.Instance.Get(_questions.Peek());
        _questionText.text = question._question;
        for (int i = 0; i < _optionBtns.Length; i++)
        {
            // Buttons beyond the option count are hidden. For example, 4 buttons with 3 options
            // hide the fourth.
            _optionBtns[i].gameObject.SetActive(i < question._options.Length);
            if (i < question._options.Length)
            {
                _optionBtns[i].GetComponentInChildren<Text>().text = question._options[i];
            }
        }
    }

    void Answer(int index)
    {
        string id = _questions.Dequeue();
        ExaminationConfig.ExaminationConfigItem question = ExaminationConfig.Instance.Get(id);
        // The button index is compared with the configured answer. A wrong answer records nothing,
        // and the question is not asked again.
        if (index == question._answer)
        {
            CompleteBaiKeExamination.Instance.CompleteQuestion(id, question._score);
        }
        ShowQuestion();
    }
}
