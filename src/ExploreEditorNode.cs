/*
 * Debug editor panel for the explore scene: Init wires its buttons (level up, add buildings, play
 * and pause rotation, export, save and load), and Open closes the node again unless the debug flag
 * is set. Layouts are the gear database serialized to JSON and written as .txt files under the
 * persistent data folder. Each time the save or load panel opens, LoadFolder rereads every file
 * into _fileDatas as (file name, content) pairs, and one slot button per allowed save count is
 * rebuilt. Saving writes through ExportTxt and updates the matching pair. Loading hands the pair's
 * JSON to ExplorePage and loads the Explore scene.
 */
using UnityEngine;
using System.IO;
using Miroza.UI;
using System.Collections.Generic;
using StructUtils;
using UnityEngine.UI;

public class ExploreEditorNode : Node
{
    public GameObject _switchBtn;
    public GameObject _buttons;

    public GameObject _upLevelBtn;

    public InputField _idField;
    public InputField _countField;
    public GameObject _addItemBtn;
    /// <summary>
    /// Relative folder until Init prefixes Application.persistentDataPath; every file method relies
    /// on that, so Init must run before any of them and only once.
    /// </summary>
    private string _path = "/Explore/";

    public GameObject _savePanel;
    public Transform _saveGrid;
    public GameObject _savePrefabBtn;

    public GameObject _loadPanel;
    public Transform _loadGrid;
    public GameObject _loadPrefabBtn;

    /// <summary>
    /// Pairs of (file name with .txt, file text), filled by LoadFolder and updated after each save;
    /// slots read it by position and look entries up by name.
    /// </summary>
    private List<Tuple<string, string>> _fileDatas = new List<Tuple<string, string>>();

    /// <summary>
    /// Panel visibility flags that let the open buttons toggle; dismissing a panel resets its flag.
    /// </summary>
    private bool _showSavePanel = false;
    private bool _showLoadPanel = false;

    public GameObject _inputNamePanel;
    public InputField _inputNameField;
    public GameObject _inputNameBtn;

    public override void Init(params object[] args)
    {
        base.Init(args);

        // Button paths resolve relative to this node; those under Buttons/ sit in the container
        // that SwitchButtons shows and hides.
        UIUtils.RegisterButton(_switchBtn.name, () =>
        {
            SwitchButtons();
        }, transform);

        UIUtils.RegisterButton("Buttons/"+_upLevelBtn.name, () =>
        {
            LevelUp();
        }, transform);

        UIUtils.RegisterButton("Buttons/" + _addItemBtn.name, () =>
        {
            AddItem();
        }, transform);

        UIUtils.RegisterButton("Buttons/ExportTxt", () =>
        {
            ExportTxt();
        }, transform);

        UIUtils.RegisterButton("Buttons/ImportTxt", () =>
        {
            ImportTxt("1706281845.txt");
        }, transform);

        UIUtils.RegisterButton("Buttons/SaveFile", () =>
        {
            OpenSaveFliePanel();
        }, transform);

        UIUtils.RegisterButton("Buttons/LoadFile", () =>
        {
            OpenLoadFliePanel();
        }, transform);

        // Clicking the panel itself dismisses it and clears its flag, so the next press of the
        // open button shows it again.
        UIUtils.RegisterButton("SavePanel", () =>
        {
            _showSavePanel = false;
            _savePanel.SetActive(false);
        }, transform);

        UIUtils.RegisterButton("LoadPanel", () =>
        {
            _showLoadPanel = false;
            _loadPanel.SetActive(false);
        }, transform);

        UIUtils.RegisterButton("Buttons/Play", () =>
        {
            ExplorePage.Instance._exploreOperateNode.PlayAutoRot(true, true);
        }, transform);
        UIUtils.RegisterButton("Buttons/Pause", () =>
        {
            ExplorePage.Instance._exploreOperateNode.PauseAutoRot(false);
        }, transform);

        _path = Application.persistentDataPath + _path;

        _savePanel.SetActive(false);
        _loadPanel.SetActive(false);
        _inputNamePanel.SetActive(false);
    }

    public override void Open()
    {
        base.Open();

		// Without the debug flag the node closes right after opening, so none of its tools are
		// reachable.
		if (!DebugConfigController.Instance._Debug)
		{
			Close(false);
			return;
		}
    }

    private void InitLocalData()
    {
        // The file list is reloaded before the slots are rebuilt, so labels match what is on disk.
        LoadFolder();

        // Old slots are destroyed before new ones are made; Unity's Destroy takes effect at frame
        // end, so childCount does not shrink while this loop runs.
        for (int i = 0; i < _saveGrid.childCount; i++)
        {
            Destroy(_saveGrid.GetChild(i).gameObject);
            Destroy(_loadGrid.GetChild(i).gameObject);
        }

        // One save slot and one load slot per MaxSaveCount; with 3 files and a count of 5, slots 0
        // to 2 show file names and slots 3 and 4 keep the prefab's label.
        for (int i = 0; i < ExploreConstantData.Instance.MaxSaveCount; i++)
        {
            InitSaveView(_saveGrid, _savePrefabBtn, i);
            InitLoadView(_loadGrid, _loadPrefabBtn, i);
        }
    }
    private void InitSaveView(Transform grid, GameObject prefab, int i)
    {
        GameObject item = GameObject.Instantiate(prefab);
        item.transform.SetParent(grid);
        item.transform.localScale = Vector3.one;
        item.transform.localRotation = Quaternion.identity;
        item.SetActive(true);

        if (i < _fileDatas.Count)
        {
            item.name = i.ToString();

            item.transform.GetChild(0).GetComponent<Text>().text = _fileDatas[i]._item1;
        }

        item.GetComponent<Button>().onClick.RemoveAllListeners();
        item.GetComponent<Button>().onClick.AddListener(() => {
            _inputNamePanel.SetActive(true);
            _inputNameField.text = string.Empty;

            _inputNameBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            _inputNameBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                // An empty name field makes ExportTxt fall back to a timestamp name.
                string name = string.Empty;
                if (!string.IsNullOrEmpty(_inputNameField.text))
                {
                    name = _inputNameField.text;
                }
                Tuple<string, string> data = ExportTxt(name);
                name = data._item1;
                // ExportTxt returns the normalized name with .txt, so this lookup matches
                // LoadFolder's file names; an existing pair gets its text replaced, and an unknown
                // name is appended.
                int index = FileNameContains(data._item1);
                if (index.Equals(-1))
                {
                    _fileDatas.Add(new Tuple<string, string>(data._item1, data._item2));
                }
                else
                {
                    _fileDatas[index]._item2 = data._item2;
                }

                // The clicked slot is relabelled with the saved file name.
                item.name = name;
                item.transform.GetChild(0).GetComponent<Text>().text = name;

                _inputNamePanel.SetActive(false);
            });
        });
    }

    private void InitLoadView(Transform grid, GameObject prefab, int i)
    {
        GameObject item = GameObject.Instantiate(prefab);
        item.transform.SetParent(grid);
        item.transform.localScale = Vector3.one;
        item.transform.localRotation = Quaternion.identity;
        item.SetActive(true);

        if (i < _fileDatas.Count)
        {
            item.name = i.ToString();

            item.transform.GetChild(0).GetComponent<Text>().text = _fileDatas[i]._item1;
        }

        item.GetComponent<Button>().onClick.RemoveAllListeners();
        item.GetComponent<Button>().onClick.AddListener(()=>{
            // The slot is resolved by its label text, not its index, so a slot still showing the
            // prefab label matches no file and only closes the panel.
            int index= FileNameContains(item.transform.GetChild(0).GetComponent<Text>().text);
            if (!index.Equals(-1))
            {
                string json = _fileDatas[index]._item2;

                if (!string.IsNullOrEmpty(json))
                {
                    // The JSON is handed over through a static field before the Explore scene
                    // loads and ExplorePage opens.
                    ExplorePage._json = json;
                    LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Explore", "ExplorePage", false);
                }
                else
                {
                    // Logs a warning that the content is empty when the file had no text.
                    Debug.LogWarning("内容为空");
                }
            }

            _loadPanel.SetActive(false);
        });
    }

    private void SwitchButtons()
    {
        _buttons.SetActive(!_buttons.activeSelf);
    }

    private void LevelUp()
    {
        ExploreManager.Instance.ExploreLevelUp();
    }

    private void AddItem()
    {
        // Both fields are required; non-numeric text makes int.Parse throw FormatException. The
        // operate buttons are refreshed afterwards so the new build count shows.
        if (string.IsNullOrEmpty(_countField.text) ||
            string.IsNullOrEmpty(_idField.text))
        {
            return;
        }
        ExploreDataBase.Instance.ChangeBuildCount(int.Parse(_idField.text), int.Parse(_countField.text));
        ExplorePage.Instance._exploreOperateNode.RefreshGearPropOperateBtn();
    }

    private void OpenSaveFliePanel()
    {
        InitLocalData();

        // The press toggles this panel and always closes the other; the file list is reloaded even
        // when the press hides the panel.
        _showSavePanel = !_showSavePanel;
        _savePanel.SetActive(_showSavePanel);

        _showLoadPanel = false;
        _loadPanel.SetActive(false);
    }

    private void OpenLoadFliePanel()
    {
        InitLocalData();

        _showLoadPanel = !_showLoadPanel;
        _loadPanel.SetActive(_showLoadPanel);

        _showSavePanel = false;
        _savePanel.SetActive(false);
    }

    private Tuple<string, string> ExportTxt(string name = null)
    {
        // With no name a timestamp is used; spaces, colons and dashes are then stripped and .txt
        // is appended, so a name like "a b:c-d" becomes "abcd.txt".
        if (string.IsNullOrEmpty(name))
            name = System.DateTime.Now.ToString("yy-MM-dd HH:mm");

        name = name.Replace(" ", string.Empty);
        name = name.Replace(":", string.Empty);
        name = name.Replace("-", string.Empty);
        name = name + ".txt";
        string path = _path + name;
        // The whole current gear database is serialized, and the same text is returned so callers
        // need not reread the file.
        string str = GearHelpManager.Instance.GearDataBase.SaveAsJson();
        Directory.CreateDirectory(_path);
        // On Windows the forward slashes in the path are swapped for backslashes.
        if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT)
        {
            path = path.Replace("/", "\\");
        }
        // FileMode.Create overwrites a file of the same name, so saving under an existing name
        // replaces its content.
        FileStream fs = new FileStream(path, FileMode.Create);
        StreamWriter sw = new StreamWriter(fs);
        sw.Write(str);
        sw.Flush();
        sw.Close();
        fs.Close();

        return new Tuple<string, string>(name, str);
    }

    private string ImportTxt(string fileName)
    {
        // Lines are concatenated with their line breaks dropped; a missing file yields an empty
        // string.
        string path = _path + fileName;
        FileInfo fi = new FileInfo(path);
        string str = string.Empty;
        if (fi.Exists == true)
        {
            StreamReader r = new StreamReader(path, System.Text.Encoding.UTF8);
            string line;
            while ((line = r.ReadLine()) != null)
            {
                str += line.ToString();
            }
            r.Close();
        }

        return str;
    }

    /// <summary>
    /// ContextMenu lets this run from the component's menu in the Unity editor.
    /// </summary>
    [ContextMenu("test")]
    private void LoadFolder()
    {
        // The list is rebuilt from scratch: files whose names contain .meta are skipped, and every
        // other file's full text is read through ImportTxt.
        _fileDatas.Clear();

        string path = _path;
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);

        DirectoryInfo folder = new DirectoryInfo(path);
        foreach (FileInfo file in folder.GetFiles())
        {
            if (file.Name.Contains(".meta"))
            {
                continue;
            }
            string data = ImportTxt(file.Name);
            _fileDatas.Add(new Tuple<string, string>(file.Name, data));
        }
    }

    /// <summary>
    /// Returns the index of the first pair whose file name equals name exactly, or -1 when none
    /// does.
    /// </summary>
    private int FileNameContains(string name)
    {
        for (int i = 0; i < _fileDatas.Count; i++)
        {
            if (_fileDatas[i]._item1.Equals(name))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Removes pairs whose file name equals name from the in-memory list only; the file on disk is
    /// left as it is.
    /// </summary>
    private void RemoveWithFileName(string name)
    {
        for (int i = 0; i < _fileDatas.Count; i++)
        {
            if (_fileDatas[i]._item1.Equals(name))
            {
                _fileDatas.RemoveAt(i);
            }
        }
    }
}
