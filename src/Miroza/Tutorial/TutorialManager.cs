using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using LitJson;
using UnityEngine;

namespace Miroza.Tutorial
{
    /// <summary>
    /// Runs a tutorial script, the TextAsset Tutorial/&lt;path&gt;:
    /// {"steps":[{"event":{"type":"PlayMouseEvent",...},"actions":[{"type":"MaskWaitTutorialAction",...}]}]}.
    /// "type" names a TutorialEvent or TutorialAction class; the other keys fill its [Json] fields.
    /// A step's actions start, then its event waits; when the event shoots, both are cancelled and
    /// the next step starts. A step may also wait for a "fail" event: when that shoots, the script
    /// goes "back" steps (1 unless given) and runs on from there. After the last step the end callback
    /// runs on the next frame, once the game has done with the operation that ended the script.
    /// </summary>
    public class TutorialManager : Manager
    {
        public static TutorialManager Instance
        {
            get { return GetManager<TutorialManager>(); }
        }

        private JsonData _script;
        private int _step;
        private TutorialEvent _event;
        private TutorialEvent _failEvent;
        private List<TutorialAction> _actions = new List<TutorialAction>();
        private Action _onEnd;

        /// <summary>
        /// Stops any running script first. Returns false, and never calls onEnd, when there is no
        /// script at that path.
        /// </summary>
        public bool StartTutorial(string path, Action onEnd = null)
        {
            TextAsset text = Resources.Load<TextAsset>("Tutorial/" + path);
            if (text == null)
            {
                return false;
            }
            StopTutorial();
            _script = JsonMapper.ToObject(text.text);
            _onEnd = onEnd;
            StartStep(0);
            return true;
        }

        /// <summary>
        /// Cancels the running step; the end callback does not run.
        /// </summary>
        public void StopTutorial()
        {
            if (_script == null)
            {
                return;
            }
            CancelStep();
            _script = null;
            _onEnd = null;
        }

        /// <summary>
        /// The running script, or null.
        /// </summary>
        public JsonData GetCurrentScript()
        {
            return _script;
        }

        private void StartStep(int step)
        {
            JsonData steps = _script["steps"];
            if (step >= steps.Count)
            {
                // Cleared before the callback, which may start another script.
                Action onEnd = _onEnd;
                _script = null;
                _onEnd = null;
                if (onEnd != null)
                {
                    TutorialUIManager.Instance.StartCoroutine(EndNextFrame(onEnd));
                }
                return;
            }
            _step = step;
            if (steps[step].ContainsKey("actions"))
            {
                foreach (JsonData data in steps[step]["actions"])
                {
                    TutorialAction action = (TutorialAction)Create(data);
                    _actions.Add(action);
                    action.Start();
                }
            }
            _event = (TutorialEvent)Create(steps[step]["event"]);
            _event.Init(this, OnShoot);
            if (steps[step].ContainsKey("fail"))
            {
                _failEvent = (TutorialEvent)Create(steps[step]["fail"]);
                _failEvent.Init(this, OnShoot);
            }
        }

        private IEnumerator EndNextFrame(Action onEnd)
        {
            yield return null;
            onEnd();
        }

        private void OnShoot(TutorialEvent tutorialEvent)
        {
            if (tutorialEvent != _event && tutorialEvent != _failEvent)
            {
                return;
            }
            JsonData step = _script["steps"][_step];
            int next = tutorialEvent == _event ? _step + 1 : Math.Max(0, _step - (step.ContainsKey("back") ? (int)step["back"] : 1));
            CancelStep();
            StartStep(next);
        }

        private void CancelStep()
        {
            _event.Cancel();
            _event = null;
            if (_failEvent != null)
            {
                _failEvent.Cancel();
                _failEvent = null;
            }
            foreach (TutorialAction action in _actions)
            {
                action.Stop();
            }
            _actions.Clear();
        }

        /// <summary>
        /// Makes the named class (global or in this namespace) and fills its [Json] fields.
        /// </summary>
        private static object Create(JsonData data)
        {
            string name = (string)data["type"];
            Type type = Type.GetType(name) ?? Type.GetType(typeof(TutorialManager).Namespace + "." + name);
            object obj = Activator.CreateInstance(type);
            foreach (FieldInfo field in type.GetFields())
            {
                JsonAttribute json = (JsonAttribute)Attribute.GetCustomAttribute(field, typeof(JsonAttribute));
                if (json != null && data.ContainsKey(json.Key))
                {
                    field.SetValue(obj, Convert.ChangeType(data[json.Key].ToString(), field.FieldType, CultureInfo.InvariantCulture));
                }
            }
            return obj;
        }
    }
}
