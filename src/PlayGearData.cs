/*
 * Extends the gear save data with play obstacles: prefabs placed on camera layers, optionally
 * bound to a gear axis, and saved in the same JSON. Each obstacle gets an integer key from the
 * inherited index counter and is held in two dictionaries, key to data and object to key, which
 * add, remove and load update together. Obstacle records are written as '_'-separated fields and
 * joined as "key^record|…" under playObstacleData. A second path builds a layout from JSON as
 * extra objects while hiding the current gear objects, and can later destroy them and show the
 * originals again.
 */
using System.Collections.Generic;
using LitJson;
using System;
using System.Globalization;
using UnityEngine;
using Miroza.SaveData;
using Miroza.UI;

public class PlayGearData : GearData, IGearDataBase {
	/// <summary>
	/// The int value of a member is what gets saved, so reordering members changes how saved levels
	/// load; the member name also picks the prefab path Play/&lt;name&gt;.
	/// </summary>
	public enum ObstacleType {
		ObstacleColumn,
		ObstacleCube,
		GearAxisBaffle,
		GearCapstan,
		GearWheelBaffle
	}
	public enum WheelBaffleType {
		Horizontal,
		Left,
		Right,
		// No placed baffle gets this type (placement stores 0, 1 or 2), so the tip ball's
		// "!= Vertical" checks hold for every baffle. Mid and UpFan are the top-rim baffle, stored as 0.
		Vertical,
		Mid = Horizontal,
		UpFan = Horizontal
	}
    public class PlayObstacleData
    {
        public GameObject _relaObj;
        public Vector3 _obPos;
        public Quaternion _obRot;
        public ObstacleType _obType;
        public int _layer;
        /// <summary>
        /// Key of the bound gear axis; every check treats values above zero as bound and 0 as free.
        /// </summary>
        public int _relaAxis;
        public float _extra;
        /// <summary>
        /// These defaults, and scale one, stay in place when a record has too few fields to hold
        /// them.
        /// </summary>
        public float _extra1 = 8;
        public float _extra2 = 5;
        public float _extra3 = 0.5f;
        public Vector3 _scale = Vector3.one;

		/// <summary>
		/// Copies the live transform and GearObstacleBase extras into the fields before writing, so
		/// the text matches the scene. Position is cast to Vector2, so z is not saved and loads
		/// back as 0.
		/// </summary>
		public override string ToString() {
			string str = string.Empty;
			_obPos = _relaObj.transform.localPosition;
			_obRot = _relaObj.transform.localRotation;
			_extra = _relaObj.GetComponent<GearObstacleBase>().GetExtra0();
            _extra1 = _relaObj.GetComponent<GearObstacleBase>().GetExtra1();
            _extra2 = _relaObj.GetComponent<GearObstacleBase>().GetExtra2();
            _extra3 = _relaObj.GetComponent<GearObstacleBase>().GetExtra3();
            _scale = _relaObj.transform.localScale;
			str += GearMiscUtils.Vector2ToString((Vector2)_obPos) + "_" + GearMiscUtils.QuaternionToString(_obRot) + "_" + (int)_obType + "_" + _layer
                + "_" + _relaAxis + "_" + _extra.ToString(CultureInfo.InvariantCulture) + "_" + _extra1.ToString(CultureInfo.InvariantCulture) + "_" + _extra2.ToString(CultureInfo.InvariantCulture) + "_" + _extra3.ToString(CultureInfo.InvariantCulture) + "_" + GearMiscUtils.Vector3ToString(_scale);
			return str;
		}

		/// <summary>
		/// The first five fields must be present; the extras and scale are read only when the
		/// record is long enough. Example: a six-field record sets _extra and keeps _extra1 8,
		/// _extra2 5, _extra3 0.5 and scale one.
		/// </summary>
		public static PlayObstacleData GetDataFromString(string str) {
			if (string.IsNullOrEmpty(str))
				str = string.Empty;
			string[] strAry = str.Split('_');
			PlayObstacleData obData = new PlayObstacleData();
			obData._obPos = GearMiscUtils.StringToVector2(strAry[0]);
			obData._obRot = GearMiscUtils.StringToQuaternion(strAry[1]);
			obData._obType = (ObstacleType)int.Parse(strAry[2]);
			obData._layer = int.Parse(strAry[3]);
			obData._relaAxis = int.Parse(strAry[4]);
            if (strAry.Length > 5)
                obData._extra = float.Parse(strAry[5], CultureInfo.InvariantCulture);
            if (strAry.Length > 6)
                obData._extra1 = float.Parse(strAry[6], CultureInfo.InvariantCulture);
            if (strAry.Length > 7)
                obData._extra2 = float.Parse(strAry[7], CultureInfo.InvariantCulture);
            if (strAry.Length > 8)
                obData._extra3 = float.Parse(strAry[8], CultureInfo.InvariantCulture);
            if (strAry.Length > 9)
                obData._scale = GearMiscUtils.StringToVector3(strAry[9]);
			return obData;
		}
	}
    /// <summary>
    /// Both maps must stay in step: key to data here, and spawned object back to key below.
    /// </summary>
    Dictionary<int, PlayObstacleData>
        _playObstacleQueueDic = new Dictionary<int, PlayObstacleData>();
	Dictionary<GameObject, int>
		_playObstacleDic = new Dictionary<GameObject, int>();
	public List<int> GetAllPlayObstacle() {
		List<int> ids = new List<int> ();
		foreach (int id in _playObstacleQueueDic.Keys) {
			ids.Add (id);
		}
		return ids;
	}
	/// <summary>
	/// A bound obstacle's saved position is replaced by its axis position. With isInit false the
	/// obstacle is registered under the current index, which is then incremented; with isInit true
	/// nothing is registered and the caller adds both map entries under the saved key.
	/// </summary>
	public GameObject AddPlayObstacle(PlayObstacleData pod, bool isInit = false) {
		GameObject go = GameObject.Instantiate (ResourceLoadUtils.Load<GameObject> ("Play/" + pod._obType.ToString(), false));
		go.transform.SetParent (GearHelpManager.Instance.CameraOperateBase.GetLayerParent(pod._layer).transform);
		go.transform.localPosition = pod._obPos;
		go.transform.localRotation = pod._obRot;

		if (pod._relaAxis > 0)
			go.transform.localPosition = GetGearAxisDataByIndex (pod._relaAxis)._axisPos;
        go.transform.localScale = pod._scale;
		go.GetComponent<GearObstacleBase> ().SetExtraParam (pod._extra, pod._extra1, pod._extra2, pod._extra3);
		pod._relaObj = go;
		if (!isInit) {
			_playObstacleQueueDic.Add (index, pod);
			_playObstacleDic.Add (go, index);
			index++;
		}
		return go;
	}
	public bool IsObstacleContainGo(GameObject go) {
		return _playObstacleDic.ContainsKey (go);
	}

	/// <summary>
	/// The obstacle must already be registered, since its key is read from _playObstacleDic; the
	/// axis stores that key in its _relaObstacleList.
	/// </summary>
	public void AddObstacleToAxis(PlayObstacleData pod, GearAxisData xd) {
		pod._relaAxis = GetGearAxisIndexByGameObject (xd._relaAxisGo);
		xd._relaObstacleList.Add (_playObstacleDic[pod._relaObj]);
	}

	/// <summary>
	/// The axis entry is removed while the object's key can still be looked up; then both maps drop
	/// the obstacle and the object is destroyed.
	/// </summary>
	public void RemovePlayObstacle(PlayObstacleData pod) {
		GameObject go = pod._relaObj;

		if (pod._relaAxis > 0) {
			GetGearAxisDataByIndex (pod._relaAxis)._relaObstacleList.Remove (_playObstacleDic [pod._relaObj]);
		}
		_playObstacleQueueDic.Remove (GetPlayObstacleIndexByGameObject(go));
		_playObstacleDic.Remove (go);
		UnityEngine.Object.Destroy (go);
	}

	public PlayObstacleData GetPlayObstacleDataByGameObject(GameObject go) {
		return GetPlayObstacleDataByIndex (GetPlayObstacleIndexByGameObject (go));
	}
	/// <summary>
	/// Returns -1 for an object that is not a registered obstacle.
	/// </summary>
	public int GetPlayObstacleIndexByGameObject(GameObject go) {
		if (!_playObstacleDic.ContainsKey (go))
			return -1;
		return _playObstacleDic [go];
	}
	public PlayObstacleData GetPlayObstacleDataByIndex(int index) {
		if (!_playObstacleQueueDic.ContainsKey (index))
			return null;
		return _playObstacleQueueDic[index];
	}

	public static PlayGearData Instance
	{
		get { return SaveDataUtils.GetSaveData<PlayGearData>();}
	}

	/// <summary>
	/// Each bound obstacle is checked against its axis: if the axis is gone, a GearAxisBaffle is
	/// unbound and kept while any other type is left out and destroyed; otherwise the obstacle is
	/// moved onto the axis.
	/// </summary>
	public override string SaveAsJson() {
		string json = base.SaveAsJson ();
		JsonData data = JsonMapper.ToObject(json);
		string obStr = string.Empty;
		int count = 0;
		int total = _playObstacleQueueDic.Keys.Count;

		// Removal waits until after the loop because changing a dictionary while enumerating its
		// keys throws.
		List<GameObject> deleteGoList = new List<GameObject>();

		foreach (int index in _playObstacleQueueDic.Keys){
			if (_playObstacleQueueDic [index]._relaAxis > 0) {
				GearAxisData gad = GetGearAxisDataByIndex (_playObstacleQueueDic [index]._relaAxis);
				if (gad == null) {
					if (_playObstacleQueueDic[index]._obType == ObstacleType.GearAxisBaffle)
						_playObstacleQueueDic [index]._relaAxis = 0;
					else {
						deleteGoList.Add (_playObstacleQueueDic [index]._relaObj);
						continue;
					}
				} else {
					_playObstacleQueueDic [index]._relaObj.transform.localPosition = gad._relaAxisGo.transform.localPosition;
				}
			}
			// A skipped entry does not advance count, so the last written entry then gets a
			// trailing '|'. Example: three obstacles with the middle one dropped give
			// "k0^…|k2^…|"; the loader's RemoveEmptyEntries ignores the empty tail.
			obStr += index + "^" + _playObstacleQueueDic[index].ToString();
			if (count != total - 1)
				obStr += "|";
			count++;
		}

		foreach (GameObject go in deleteGoList) {
			_playObstacleQueueDic.Remove (_playObstacleDic [go]);
			_playObstacleDic.Remove (go);
			UnityEngine.Object.DestroyImmediate (go);
		}
		data ["playObstacleData"] = obStr;

		return data.ToJson();
	}
	/// <summary>
	/// Both maps are cleared first, since Add would throw on keys left from an earlier load. The
	/// base load runs before obstacles are built because AddPlayObstacle looks up axis data for
	/// bound obstacles.
	/// </summary>
	public override void InitObjFromConditionJson(string json, bool isFree) {
		_playObstacleQueueDic.Clear ();
		_playObstacleDic.Clear ();
		base.InitObjFromConditionJson (json, isFree);
		JsonData data = JsonMapper.ToObject(json);
		string obStr = data.TryGetString ("playObstacleData", string.Empty);
		int local_index = 0;
		if (!string.IsNullOrEmpty (obStr)) {
			string[] obDatas = obStr.Split (new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < obDatas.Length; i++) {
				string[] objStrAry = obDatas [i].Split ('^');
				int relaIndex = int.Parse (objStrAry [0]);

				PlayObstacleData obData = PlayObstacleData.GetDataFromString (objStrAry [1]);
				_playObstacleQueueDic.Add (relaIndex, obData);

				// isInit is true so no fresh key is taken; the next line maps the object to its
				// saved key.
				AddPlayObstacle (obData, true);
				_playObstacleDic.Add (obData._relaObj, relaIndex);
				if (relaIndex > local_index)
					local_index = relaIndex;
			}
		}

		// Moves the counter past every loaded key so new obstacles cannot reuse one. Example:
		// saved keys 3 and 7 with index at 5 give index 8.
		index = Mathf.Max (local_index, index);
		index++;
	}

    public void Save()
    {
        SaveDataUtils.Save<PlayGearData>();
    }

    public void Load()
    {
        SaveDataUtils.Load<PlayGearData>();
    }
    public override string SaveTag() {
        return "PlayGearData";
    }


    /// <summary>
    /// Obstacles are not shown or hidden here.
    /// </summary>
    void SetShowSts(bool val) {
        foreach (int index in GetAllGearAxis())
        {
            GetGearAxisDataByIndex(index)._relaAxisGo.SetActive(val);
        }
        foreach (int index in GetAllGearWheel())
        {
            GetGearWheelDataByIndex(index)._relaWheelGo.SetActive(val);
        }
        foreach (int index in GetAllGearSpecial())
        {
            GetGearSpecialDataByIndex(index)._relaObj.SetActive(val);
        }
        foreach (List<ChainData> datas in GetAllGearChain().Values)
        {
            foreach (ChainData cd in datas)
            {
                cd._chainModle.SetActive(val);
            }
        }
    }

    List<GameObject> _correctData = new List<GameObject>();

    /// <summary>
    /// Hides the current layout, then builds axes, wheels, chains and special objects from the
    /// JSON, recording each in _correctData for CancelCorrectData. Wheels are read before chains
    /// because relaDic maps a saved wheel key to its layer.
    /// </summary>
    public void InitObjFromCorrectJson(string json)
    {

        SetShowSts(false);
        _correctData.Clear();
        JsonData data = JsonMapper.ToObject(json);
        string axisStr = data.TryGetString("axisData", string.Empty);
        if (!string.IsNullOrEmpty(axisStr))
        {
            string[] axisDatas = axisStr.Split('|');
            for (int i = 0; i < axisDatas.Length; i++)
            {
                string[] axisStrAry = axisDatas[i].Split('^');
                GearAxisData gad = GearAxisData.GetDataFromString(axisStrAry[1]);
                _correctData.Add( AddGearAxis(gad, true, -1, true));
            }
        }
        Dictionary<int, int> relaDic = new Dictionary<int, int>();
        string wheelStr = data.TryGetString("wheelData", string.Empty);
        if (!string.IsNullOrEmpty(wheelStr))
        {
            string[] wheelDatas = wheelStr.Split('|');
            for (int i = 0; i < wheelDatas.Length; i++)
            {
                string[] wheelStrAry = wheelDatas[i].Split('^');
                GearWheelData gad = GearWheelData.GetDataFromString(wheelStrAry[1]);
                _correctData.Add(AddGearWheel(gad, true, -1, true));
                relaDic.Add(int.Parse(wheelStrAry[0]), gad._layer);
            }
        }
        string drawStr = data.TryGetString("drawData", string.Empty);
        if (!string.IsNullOrEmpty(drawStr))
        {
            string[] drawDatas = drawStr.Split('|');
            for (int i = 0; i < drawDatas.Length; i++)
            {
                string[] drawStrAry = drawDatas[i].Split('^');
                string[] drawingStrAry = drawStrAry[1].Split('$');

                List<ChainData> allData = new List<ChainData>();
                List<int> parentList = new List<int>();
                foreach (var drawing in drawingStrAry)
                {
                    if (!string.IsNullOrEmpty(drawing))
                    {
                        ChainData cd = ChainData.GetDataFromString(drawing);
                        allData.Add(cd);
                        // The number before the first '#' is the saved wheel key; its layer
                        // becomes this chain piece's entry in parentList.
                        string[] chainStrAry = drawing.Split('#');
                        int wheelIndex = int.Parse(chainStrAry[0]);
                        parentList.Add(relaDic[wheelIndex]);
                    }
                }
                _correctData.AddRange (ChainManager.Instance.GenerateModel(allData, parentList));
            }
        }
        string specialStr = data.TryGetString("specialData", string.Empty);
        if (!string.IsNullOrEmpty(specialStr))
        {
            string[] spDatas = specialStr.Split('|');
            for (int i = 0; i < spDatas.Length; i++)
            {
                string[] drawStrAry = spDatas[i].Split('^');
                GearSpecialObjData sd = GearSpecialObjData.GetDataFromString(drawStrAry[1]);
                _correctData.Add(AddGearSpecialObj(sd, true, -1, true));
                if (sd._objType == GearObjType.EscapeWheel) {
                    PlayOperateNode pon = PageManager.Instance.CurrentPage.GetNode<PlayOperateNode> ();
                    // Layers map to texture slots by halving minus one: layer 4 gives slot 1,
                    // layer 2 gives slot 0.
                    int escapeLayerIndex = sd._layer / 2 - 1;
                    pon._escapeMat.SetTexture ("_MainTex", pon._escapeLayTex [escapeLayerIndex]);
                    pon._escapeTranMat.SetTexture ("_MainTex", pon._escapeLayTex [escapeLayerIndex]);
                }

            }
        }
    }

    /// <summary>
    /// Destroys the created objects in reverse order, then shows the layout that
    /// InitObjFromCorrectJson hid.
    /// </summary>
    public void CancelCorrectData()
    {
        for (int i = _correctData.Count - 1; i >= 0; i--)
        {
            UnityEngine.Object.DestroyImmediate(_correctData[i]);
        }
        _correctData.Clear();
        SetShowSts(true);


    }

}
