/*
 * Shows the building-part reward for the current level. StartGetBuildingPart opens the node; if
 * the level config names no part, it runs the callback and closes right away. Otherwise it loads
 * the current model and a light effect. DelayCreate then waits 2.5 seconds and renders the model
 * through a private camera into a RenderTexture shown on the RawImage. BuildingPartAnimBegin
 * places the image at the success point and spawns a trail effect. Update then eases both toward
 * their targets every frame until the image is within 10 units of the centre, and then reveals the
 * light and the receive panel. Pressing Receive closes the node, and Close fires the stored
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Miroza.UI;
using UnityEngine.UI;

/// <summary>
/// 关卡心得建筑物
/// </summary>
public class PlayGetBuildingPartNode : Node
{
    /// <summary>
    /// Created in DelayCreate at the RawImage's rect size, truncated to whole pixels; a new texture
    /// is made on each run that has a model.
    /// </summary>
    private RenderTexture _renderTexture;
    private RawImage _rawImage;
    /// <summary>
    /// Child camera that renders only layer 14 into _renderTexture.
    /// </summary>
    private Camera _rtCamera;
    /// <summary>
    /// Model instance for the current level; StartGetBuildingPart destroys and replaces it on each
    /// run.
    /// </summary>
    private GameObject _lookObj;
    private GameObject _uiPanel;
    /// <summary>
    /// Stored by StartGetBuildingPart, then invoked and cleared by Close, so a stored callback runs
    /// at most once.
    /// </summary>
    private Action _receiveCallback;

    private RectTransform _rawImageRt
    {
        get
        {
            return _rawImage.transform as RectTransform;
        }
    }

    /// <summary>
    /// Screen-space start point of the image's flight, computed above the success position.
    /// </summary>
    private Vector3 _beginPos;
    /// <summary>
    /// Both target and start sizes are square, because the config value scales Vector2.one.
    /// </summary>
    private Vector2 _rawImageTargetSize;
    private Vector2 _rawImageOrginSize;

    //建筑物拖尾动画
    private bool _isBuildingPartAnim = false;
    /// <summary>
    /// Lerp factor per second: each frame covers speed * deltaTime of the remaining distance, e.g.
    /// about 2.5% at 60 fps.
    /// </summary>
    private float _speed = 1.5f;
    private GameObject _tailEffect;

    /// <summary>
    /// World point the trail effect flies toward, set in BuildingPartAnimBegin.
    /// </summary>
    private Vector3 _tailEffectTarPos;

    /// <summary>
    /// Light effect parented under the UI panel and parked off-screen until ShowLightEffect moves
    /// it in.
    /// </summary>
    private GameObject m_Light;

    /// <summary>
    /// Parks the RawImage at 10000 on every axis so it stays out of view until
    /// BuildingPartAnimBegin positions it.
    /// </summary>
    public override void Init(params object[] args)
    {
        base.Init(args);

        // The handler closes the node through Receive, then destroys any scene object named
        // "PlayEffect".
        UIUtils.RegisterButton("UIPanel/Receive", delegate ()
        {
            Receive();
            GameObject tempEffect = GameObject.Find("PlayEffect");
            if (tempEffect != null)
            {
                UnityEngine.Object.Destroy(tempEffect);
            }
        }, this.transform);

        _rawImage = transform.FindChild("RawImage").GetComponent<RawImage>();
        _rtCamera = this.transform.FindChild("ModelCamera").GetComponent<Camera>();
        _uiPanel = transform.Find("UIPanel").gameObject;
        _uiPanel.SetActive(false);

        _rawImage.transform.localPosition = Vector3.one * 10000;
    }

    public override void Close(bool destroy = false)
    {
        // Running the callback before base.Close means every close path, not only the button,
        // delivers it.
        if (_receiveCallback != null)
        {
            _receiveCallback();
            _receiveCallback = null;
        }

        base.Close(destroy);
    }

    void Update()
    {
        // True only between BuildingPartAnimBegin and the arrival check in BuildingPartAnim.
        if (_isBuildingPartAnim)
        {
            BuildingPartAnim();
        }
    }

    public void StartGetBuildingPart(Action callback = null)
    {
        base.Open();

        GearLevelConfig.GearLevelConfigItem item = GearLevelConfig.Instance.Get((int)PlaySelectLevelNode.CurrentLevel);
        // A zero build id means the level gives no part. The callback runs here without being
        // stored, so Close does not run it a second time.
        if (item._receiveBuildId.Equals(0))//没有建筑残件
        {
            if (callback != null) callback();

            Close();

            return;
        }

        // Dims the background to 0.4 alpha; the panel stays hidden until the flight ends.
        transform.Find("UIPanel/Bg").GetComponent<Image>().color = new Color(0, 0, 0, 0.4f);
        _uiPanel.SetActive(false);
        _receiveCallback = callback;

        _rawImageTargetSize = Vector2.one * item._receiveBuildEndSize;
        _rawImageOrginSize = Vector2.one * item._receiveBuildBeginSize;

        // Takes the success position, lifts it by half of _finalBoxPos, and converts it to screen
        // coordinates.
        _beginPos = Camera.main.WorldToScreenPoint(PlayTaskData.Instance.GetSuccessFinalPos() + Vector3.up * PlayConstantData.Instance._finalBoxPos * 0.5f);

        //拿到当前齿轮control模型Id
        int currentModelId = PlayTaskData.Instance.GetCurrentModelId();

        // Destroys the objects from a previous run so repeated calls do not accumulate them.
        if (_lookObj != null)
        {
            UnityEngine.Object.Destroy(_lookObj);
            _lookObj = null;
        }

        if (m_Light != null)
        {
            UnityEngine.Object.Destroy(m_Light);
            m_Light = null;
        }

        // A model id of 0 leaves _lookObj null; DelayCreate then logs an error, no flight starts,
        // and the receive panel stays hidden.
        if (currentModelId != 0)
        {
            string resPath = "Level" + currentModelId.ToString();
            _lookObj = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Module/" + resPath));
        }

        m_Light = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Play/Success"));
        m_Light.transform.SetParent(_uiPanel.transform);
        m_Light.transform.localPosition = Vector3.one * 10000;

        this.StartCoroutine(this.DelayCreate());
    }

    private IEnumerator DelayCreate()
    {
        yield return new WaitForSeconds(2.5f);

        //创建心得模型
        if (_lookObj != null)
        {
            _renderTexture = new RenderTexture((int)_rawImageRt.rect.width, (int)_rawImageRt.rect.height, 24, RenderTextureFormat.ARGB32);
            _renderTexture.useMipMap = false;
            _renderTexture.antiAliasing = 4;
            _renderTexture.filterMode = FilterMode.Trilinear;
            _renderTexture.Create();
            _rtCamera.clearFlags = CameraClearFlags.SolidColor;
            _rtCamera.backgroundColor = new Color();
            // Layer 14 only, matching the layer given to the model below; the default Color is
            // transparent black, so only the model shows.
            _rtCamera.cullingMask = 1 << 14;
            _rtCamera.farClipPlane = 10f;
            _rtCamera.targetTexture = _renderTexture;

            // The model sits at the origin of the "LookAt" child, which is placed 2 units ahead of
            // the camera and tilted -30 degrees about x.
            Transform lookAt = _rtCamera.transform.Find("LookAt");
            _lookObj.transform.SetParent(lookAt, false);
            _lookObj.transform.localPosition = Vector3.zero;
            lookAt.localPosition = new Vector3(0, 0, 2);
            lookAt.localRotation = Quaternion.Euler(-30, 0, 0);
            // SetTransformLayer only changes descendants that have a MeshRenderer, so the root's
            // layer is set separately on the next line.
            SetTransformLayer(_lookObj.transform);

            _lookObj.layer = 14;

            _rawImage.enabled = true;
            _rawImage.texture = _renderTexture;

            // Moves the camera to 1000 on every axis; with far clip 10 it sees only what is placed
            // near it.
            _rtCamera.transform.position = Vector3.one * 1000;

            BuildingPartAnimBegin();
        }
        else
        {
            _rawImage.texture = null;
            Debug.LogError("EffectPrefab can't be null");
        }
    }

    /// <summary>
    /// Walks the descendants depth first. Only a child with a MeshRenderer gets layer 14, but the
    /// children of every child are still visited.
    /// </summary>
    private void SetTransformLayer(Transform t)
    {
        for (int i = 0; i < t.transform.childCount; i++)
        {
            if (t.transform.GetChild(i).GetComponent<MeshRenderer>() != null)
            {
                t.transform.GetChild(i).gameObject.layer = (14);
            }
            if (t.transform.GetChild(i).childCount > 0)
            {
                SetTransformLayer(t.transform.GetChild(i));
            }
        }
    }

    private void Receive()
    {
        Close();//自动调用callback
    }

    private void BuildingPartAnimBegin()
    {
        // Uses the screen x and y of the start point with z set to 0.
        _rawImage.transform.position = new Vector3(_beginPos.x, _beginPos.y, 0);

        _rawImageRt.sizeDelta = _rawImageOrginSize;

        _tailEffect = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Play/tuo_wei"));
        _tailEffect.transform.position = PlayTaskData.Instance.GetSuccessFinalPos();

        // Target is 10 units short of _currentDis along the play camera's forward direction.
        _tailEffectTarPos = PlayCameraCtl.Instance.transform.position + PlayCameraCtl.Instance.transform.forward * (PlayCameraCtl.Instance._currentDis - 10);

        _isBuildingPartAnim = true;
    }

    private void BuildingPartAnim()
    {
        // Exponential easing never quite reaches zero, which is why arrival is tested against a
        // 10-unit threshold and then snapped.
        _rawImage.transform.localPosition = Vector3.Lerp(_rawImage.transform.localPosition, Vector3.zero, _speed * Time.deltaTime);
        _rawImageRt.sizeDelta = Vector3.Lerp(_rawImageRt.sizeDelta, _rawImageTargetSize, _speed * Time.deltaTime);

        _tailEffect.transform.position = Vector3.Lerp(_tailEffect.transform.position, _tailEffectTarPos, _speed * Time.deltaTime);

        if ((_rawImage.transform.localPosition - Vector3.zero).magnitude < 10)
        {
            _isBuildingPartAnim = false;

            _rawImageRt.sizeDelta = _rawImageTargetSize;
            _rawImage.transform.localPosition = Vector3.zero;

            //光特效答案完成
            ShowLightEffect();

            _uiPanel.SetActive(true);

            if (_tailEffect != null)
            {
                UnityEngine.Object.Destroy(_tailEffect);
                _tailEffect = null;
            }
        }
    }

    private void ShowLightEffect()
    {
        // Scale comes from a Vector2, so z scale becomes 0. Sibling index 1 draws the light after
        // the panel's first child.
        m_Light.transform.localPosition = Vector3.zero;
        m_Light.transform.localScale = Vector2.one * 7;
        m_Light.transform.localRotation = Quaternion.identity;
        m_Light.transform.SetSiblingIndex(1);
    }
}
