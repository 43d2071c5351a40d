/*
 * Drives a phone-login panel: it checks the phone number format, asks the server for a
 * verification code, then sends the phone and code to log in. Each request disables the send-code
 * button until its reply arrives. A successful code request starts a countdown that shows the
 * remaining seconds on that button, and a successful login saves the phone and loads the module
 * scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using LitJson;

/// <summary>
/// 登录面板
/// </summary>
public class LoginPanel : MonoBehaviour {

    #region Param
    private static LoginPanel _instance;

    public static LoginPanel Instance
    {
        get
        {
            return _instance;
        }
    }
    public InputField _Phone;

    public InputField _Code;

    public Button _sendCode;

    public Button _ConfirmBtn;

    public Button _CancelBtn;

    private Text _sendTxt;
    private string btnTxt = "发送验证码";

    private int _countTimer;

    //重新发送验证码最大时间
    private int _ct = 60;
    #endregion

    #region Function

    void Awake()
    {
        _instance = this;
        // The panel starts hidden, so on the first show OnEnable runs before Start has found
        // _sendTxt and its null check skips the resume.
        gameObject.SetActive(false);
    }
    void OnDestroy()
    {
        _instance = null;
    }

    // Resumes a countdown that was interrupted when the panel was hidden.
    void OnEnable()
    {
        // Unity stops coroutines when the object is deactivated; button text other than the
        // default label means a countdown was showing.
        if (_sendTxt != null && _sendTxt.text != btnTxt)
            StartCoroutine(CountDown());
    }

    // Use this for initialization
    void Start()
    {
        _sendTxt = _sendCode.GetComponentInChildren<Text>();
        _sendTxt.text = btnTxt;
    }

    /// <summary>
    /// 获取验证码
    /// </summary>
    public void getCode()
    {
        string phone = _Phone.text;
        //校验是否按照规则输入
        if(!IsTelephone(phone))
        {
            PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, "请输入正确的手机号");
        }
        else
        {
            HttpResponse _r = new HttpResponse(delegate(bool done,bool success,JsonData data,JsonData parameters)
            {
                // The button is re-enabled whatever the outcome; on success resetSendTime disables
                // it again for the countdown.
                _sendCode.interactable = true;
                if (success)
                {
                    //重新记时重发
                    resetSendTime();
                }
                else
                { 
                    if(data == null)
                    {
                        PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, "连接失败");
                    }
                    else
                    {
                        // On failure a null reply means no connection; otherwise the server's
                        // "extra" field is shown as the message.
                        PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, data["extra"].ToString());
                    }
                }

            }
            );
            _sendCode.interactable = false;
            HttpConnection.Instance.Request(HttpConnection.Instance.Url_PhoneGetCode, _r, new string[] { phone });
        }
    }

    /// <summary>
    /// 取消按钮
    /// </summary>
    public void cancel()
    {
        gameObject.SetActive(false);
    }

    public void show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 确认登录
    /// </summary>
    public void confirm()
    {
        string phone = _Phone.text;
        string vc = _Code.text;
        //校验手机号格式
        if(!IsTelephone(phone))
        {
            PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, "请输入正确的手机号");
        }
        //验证码不能为空
        else if(vc == string.Empty)
        {
            PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, "请输入验证码");
        }
        else
        {
            HttpResponse _r = new HttpResponse(delegate(bool done, bool success, JsonData data, JsonData parameters)
            {
                _sendCode.interactable = true;
                if (success)
                {
                    //成功进入登录界面
                    var _pd = Miroza.SaveData.SaveDataUtils.GetSaveData<PlayerInfo>();
                    _pd.LoginPhone = phone;
                    Miroza.SaveData.SaveDataUtils.Save<PlayerInfo>();
                    LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Module", "ModulePage", false);
                    // The callback is cleared after it runs, so it fires only on the first
                    // successful login.
                    if(LoginPage._initExploreDataCallback!=null)
                    {
                        LoginPage._initExploreDataCallback();
                        LoginPage._initExploreDataCallback = null;
                    }
                }
                else
                {
                    if (data == null)
                    {
                        PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, "连接失败");
                    }
                    else
                    {
                        PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, data["extra"].ToString());
                    }
                    
                }

            }
            );
            _sendCode.interactable = false;
            HttpConnection.Instance.Request(HttpConnection.Instance.Url_PhoneVerifyCode, _r, new string[] { phone, vc });
        }

    }
    /// <summary>
    /// 验证手机号格式
    /// </summary>
    bool IsTelephone(string str)
    {
        // The start of the text must be one or more 1s, one or more digits 3 to 9, then nine
        // digits. There is no end anchor, so anything after that is not checked. "13812345678"
        // matches as 1, 3 and 812345678.
        return Regex.IsMatch(str, @"^[1]+[3-9]+\d{9}");
    }

    //重置发送相关数值
    void resetSendTime()
    {
        _countTimer = _ct;
        _sendCode.interactable = false;
        // Stopping first keeps an older countdown from running alongside the new one and
        // decrementing twice per second.
        StopAllCoroutines();
        StartCoroutine(CountDown());
    }

    IEnumerator CountDown()
    {
        
        // Each pass shows the value, decrements it and restarts itself a second later. From 60 the
        // button shows 60 down to 1, and the pass that finds 0 restores the label, re-enables the
        // button and resets the count.
        if(_countTimer == 0)
        {
            _countTimer = _ct;
            _sendCode.interactable = true;
            _sendTxt.text = btnTxt;
            yield break;
        }
        else
            _sendTxt.text = string.Format("{0}",_countTimer--);
        yield return new WaitForSeconds(1f);
        StartCoroutine(CountDown());
    }
    #endregion
}
