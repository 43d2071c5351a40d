using LitJson;
using Miroza.SaveData;

/// <summary>
/// The player's account on this device: the phone number of the last login.
/// </summary>
public class PlayerInfo : ISaveData
{
    public string LoginPhone { get; set; }

    public string SaveTag()
    {
        return "PlayerInfo";
    }

    public string SaveAsJson()
    {
        JsonData jsonData = new JsonData();
        jsonData["loginPhone"] = LoginPhone;
        return jsonData.ToJson();
    }

    public void LoadFromJson(string json)
    {
        LoginPhone = JsonMapper.ToObject(json).TryGetString("loginPhone", null);
    }
}
