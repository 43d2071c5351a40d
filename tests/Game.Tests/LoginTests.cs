/*
 * Drives the start screen's login panel through its buttons and input fields against a game server
 * that each test instance starts and Dispose stops. Console output is redirected to _log, so Code
 * can read back the verification codes the server prints. Open resets the engine, starts the
 * program, lets ten frames pass and opens the panel. From there the tests type into fields, click,
 * and use Engine.Until to wait for the server's asynchronous replies.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The login on the start screen, its buttons wired by the prefab's persistent calls, against the
/// game-server stand-in, which logs each code it sends.
/// </summary>
[Collection("Engine")]
public class LoginTests : IDisposable
{
    readonly GameServer _server = GameServer.Start();
    readonly StringWriter _log = new StringWriter();

    public void Dispose()
    {
        _server.Stop();
    }

    void Open()
    {
        Engine.Reset();
        // Output is redirected before any code can be requested, so Code finds every code the
        // server prints.
        Console.SetOut(_log);
        Program.Start();
        Program.Frames(10);
        Click("Login", 1);
    }

    static void Click(string path, int frames)
    {
        Program.FindButton(path).onClick.Invoke();
        Program.Frames(frames);
    }

    static void Type(string path, string text)
    {
        Program.Find<InputField>(path).text = text;
    }

    /// <summary>
    /// The message of the prompt shown now, then frames enough for it to fade away.
    /// </summary>
    static string Prompt()
    {
        string text = Program.Find<Text>("PromptNode/Text").text;
        // Seventy frames let the prompt fade out, and the Null check makes sure a later Prompt
        // call reads a new prompt rather than this one.
        Program.Frames(70);
        Assert.Null(Program.Find<Text>("PromptNode/Text"));
        return text;
    }

    string Code(string phone)
    {
        // Takes the last code printed for this phone, so after a resend the newest one is used;
        // for example, with codes 1111 and then 2222 in the log it returns 2222, and with none it
        // returns null.
        MatchCollection sent = Regex.Matches(_log.ToString(), "verification code for " + phone + ": (\\d+)");
        return sent.Count == 0 ? null : sent[sent.Count - 1].Groups[1].Value;
    }

    [Fact]
    public void RightCodeSavesThePhoneOpensTheBoardAndLaterRequestsCarryTheSession()
    {
        Open();
        Type("LoginPanel/Phone", "13812345678");
        Click("LoginPanel/SendCode", 1);
        // Sending a code is asynchronous, so the test waits until the server has printed it.
        Engine.Until(() => Code("13812345678") != null);
        Type("LoginPanel/Code", Code("13812345678"));
        Click("LoginPanel/Confirm", 1);
        Engine.Until(() => SceneManager.GetActiveScene().name == "Module");
        // The saved PlayerInfo is read straight from PlayerPrefs as JSON to confirm that the login
        // stored the phone.
        Assert.Equal("13812345678", JsonMapper.ToObject(PlayerPrefs.GetString("PlayerInfo"))["loginPhone"].ToString());

        // The park's upload and score, as leaving the park sends them, are kept as this player's work.
        bool stored = false;
        JsonData works = null;
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_UpdateData, (d, success, data, p) => stored = success, "{}");
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_UpdateScore, null, "42");
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_GetWorks, (d, success, data, p) => works = data["works"]);
        // Waiting only for the works reply is enough here, because the checks then expect the
        // upload to have succeeded and the score of 42 to be recorded.
        Engine.Until(() => works != null);
        Assert.True(stored);
        Assert.Equal(1, works.Count);
        Assert.True((bool)works[0]["mine"]);
        Assert.Equal(42, (int)works[0]["score"]);
    }

    [Fact]
    public void BadPhoneEmptyCodeAndAnotherPhonesCodeAreRefusedAndTheSendButtonCountsDown()
    {
        Open();
        Button send = Program.FindButton("LoginPanel/SendCode");
        Text label = send.GetComponentInChildren<Text>();
        Assert.Equal("发送验证码", label.text);

        // This number is refused on the client, and the DoesNotContain check confirms no code was
        // sent.
        Type("LoginPanel/Phone", "12345678901");
        Click("LoginPanel/SendCode", 1);
        Assert.Equal("请输入正确的手机号", Prompt());
        Assert.DoesNotContain("verification code", _log.ToString());

        Type("LoginPanel/Phone", "13812345678");
        Click("LoginPanel/SendCode", 1);
        // The label switching to 60 marks the start of the countdown after a successful send.
        Engine.Until(() => label.text == "60");
        Assert.NotNull(Code("13812345678"));
        Assert.False(send.interactable);
        // Closed and opened again during the countdown, the panel counts on.
        Click("LoginPanel/Cancel", 100);
        Click("Login", 1);
        Assert.False(send.interactable);
        // Two thousand frames outlast the countdown, after which the button is enabled again and
        // shows its first label.
        Program.Frames(2000);
        Assert.True(send.interactable);
        Assert.Equal("发送验证码", label.text);

        Type("LoginPanel/Phone", "13912345678");
        Click("LoginPanel/SendCode", 1);
        Engine.Until(() => label.text == "60");
        // Each phone gets its own code, so the first phone's code must be refused for the second.
        Assert.NotEqual(Code("13812345678"), Code("13912345678"));

        Click("LoginPanel/Confirm", 1);
        Assert.Equal("请输入验证码", Prompt());
        Type("LoginPanel/Code", Code("13812345678"));
        Click("LoginPanel/Confirm", 1);
        Engine.Until(() => Program.Find<Text>("PromptNode/Text") != null);
        Assert.Equal("验证码错误", Prompt());
        // A wrong code keeps the player on SelectScene, and nothing is saved under PlayerInfo.
        Assert.Equal("SelectScene", SceneManager.GetActiveScene().name);
        Assert.Equal("", PlayerPrefs.GetString("PlayerInfo"));

        Click("LoginPanel/Cancel", 1);
        // Cancel closes the panel, so its fields can no longer be found.
        Assert.Null(Program.Find<InputField>("LoginPanel/Phone"));
    }
}
