/*
 * Swaps and tunes materials on placed gear parts. Each part is a transform whose "Obj" child
 * carries this component with its normal and special material arrays; the static helpers walk the
 * Obj children and give their mesh renderers the first normal material or a chosen special one.
 * Layer-wide helpers walk the children of layer parents supplied by CameraOperateBase, using
 * layers 2, 4 and 6, while NormalGearMaterial hands the reset to GearOperateBase.SelectLayer.
 * SetWholeSceneLight pushes a _DefaultPower value into part materials under the camera's look-at
 * object. All of these reach the scene through GearHelpManager.Instance, so its interfaces must be
 * set first.
 */
using UnityEngine;

public class GearMatUse : MonoBehaviour
{
    public Material[] _normalMatAry;
    public Material[] _specialMatAry;

    public static Material _colomnMat = null;

    // Slots of _specialMatAry: 2 marks an invalid placement and 3 a valid one.
    public enum MatType { ErrorColor = 2, LightColor = 3 }

    /// <summary>
    /// Applies normal materials to every part under the current layer parent and shows their
    /// grooves.
    /// </summary>
    public static void ResetCurrentNormalMat()
    {
        for (int i = 0; i < GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerParent().transform.childCount; i++)
        {
            Transform temp = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerParent().transform.GetChild(i);
            if (temp != null)
            {
                ResetNormalMatByObj(temp);
            }
        }
    }

    public static void ShowAllNormalMat()
    {
        // x steps by 2 from 2 to 6, covering layers 2, 4 and 6.
        for (int x = 2; x <= 6; x = x + 2)
        {
            Transform ftemp = GearHelpManager.Instance.CameraOperateBase.GetLayerParent(x).transform;
            for (int i = 0; i < ftemp.childCount; i++)
            {
                Transform temp = ftemp.GetChild(i);
                ResetNormalMatByObj(temp);
            }
        }
    }

    public static void SetMatByLayer(int layer, int specialIndex = 0)
    {
        for (int i = 0; i < GearHelpManager.Instance.CameraOperateBase.GetLayerParent(layer).transform.childCount; i++)
        {
            Transform temp = GearHelpManager.Instance.CameraOperateBase.GetLayerParent(layer).transform.GetChild(i);
            if (temp != null)
            {
                SetMatByObj(temp,specialIndex);
            }
        }
    }

    public static void ResetNormalMatByObj(Transform current,bool showGroove = true)
    {
        // current is rebound to the Obj child, so current.parent below is the part itself; a part
        // without an Obj child is left unchanged.
        current = current.FindChild("Obj");
        if (current != null)
        {
            for (int i = 0; i < current.childCount; i++)
            {
                // Children that have no mesh renderer are skipped. The Material overload of
                // SetMatByObj has no such check.
                if (current.GetChild(i).GetComponentInChildren<MeshRenderer>() == null)
                {
                    continue;
                }
                current.GetChild(i).GetComponentInChildren<MeshRenderer>().sharedMaterial =
                    current.GetComponent<GearMatUse>()._normalMatAry[0];
                // A child named Texture has its texture tiled along x by the part's x scale; for
                // example, a scale of 3 repeats it three times, while chain arc links keep their
                // scale. Reading .material gives that renderer its own material instance, so the
                // tiling affects only that renderer.
                if (current.GetChild(i).name == "Texture")
                {
                    float xx = current.parent.localScale.x;
                    if (!current.parent.name.Equals("ChainArcLink(Clone)"))
                    {
                        current.GetChild(i).GetComponentInChildren<MeshRenderer>().material.mainTextureScale = new Vector2(xx, 1);
                    }
                }
            }
            Transform groove = current.parent.FindChild("Groove");
            if (groove != null)
            {
                groove.gameObject.SetActive(showGroove);
                // Only one groove child is shown, and its index is layer / 2 - 1, so layers 2, 4
                // and 6 give children 0, 1 and 2.
                GearUIUtils.ShowOneChild(groove, GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex() / 2 - 1);
            }
        }
    }

    public static void SetMatByObj(Transform current, int specialIndex)
    {
        current = current.FindChild("Obj");
        if (current != null)
        {
            for (int i = 0; i < current.childCount; i++)
            {
                if (current.GetChild(i).GetComponentInChildren<MeshRenderer>() == null)
                {
                    continue;
                }
                // specialIndex selects a slot in _specialMatAry, for example the MatType values 2
                // and 3; the groove is always hidden in this overload.
                current.GetChild(i).GetComponentInChildren<MeshRenderer>().sharedMaterial = 
                    current.GetComponent<GearMatUse>()._specialMatAry[specialIndex];
                if (current.GetChild(i).name == "Texture")
                {
                    float xx = current.parent.localScale.x;
                    if (!current.parent.name.Equals("ChainArcLink(Clone)"))
                    {
                        current.GetChild(i).GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(xx, 1);
                    }
                }
            }
            Transform groove = current.parent.FindChild("Groove");
            if (groove != null)
            {
                groove.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Assigns one given material to every Obj child and leaves textures and grooves untouched.
    /// </summary>
    public static void SetMatByObj(Transform current, Material mat)
    {
        current = current.FindChild("Obj");
        if (current != null)
        {
            for (int i = 0; i < current.childCount; i++)
            {
                current.GetChild(i).GetComponentInChildren<MeshRenderer>().sharedMaterial = mat;
            }
        }
    }
    public static void SetWholeSceneLight(float power)
    {
        Transform rot = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform;
        // Walks two levels below the look-at object and calls SetLight on each grandchild,
        // treating it as a part.
        foreach (Transform item in rot)
        {
            foreach(Transform layer in item)
            {
                SetLight(layer,power);
            }
        }
    }
    public static void SetLight(Transform ts,float power)
    {
        Transform current = ts.FindChild("Obj");
        if (current != null)
        {
            for (int i = 0; i < current.childCount; i++)
            {
                // The check uses the part's parent name, not the name of the Obj child. Children
                // that have no mesh renderer are skipped.
                if (!ts.parent.name.Equals("ChainArcLink(Clone)") && current.GetChild(i).GetComponentInChildren<MeshRenderer>() != null)
                {
                    current.GetChild(i).GetComponentInChildren<MeshRenderer>().material.SetFloat("_DefaultPower", power);
                }
            }
        }
        else
        {
            // A transform with no Obj child is checked for a direct Texture child instead.
            Transform texture = ts.FindChild("Texture");
            if(texture != null && !ts.parent.name.Equals("ChainArcLink(Clone)"))
            {
                texture.GetComponentInChildren<MeshRenderer>().material.SetFloat("_DefaultPower", power);
            }
        }
    }

    public static void NormalGearMaterialIgnoreLayer()
    {
        // Any selection is cancelled first, and then the parts on layers 2, 4 and 6 get normal
        // materials with their grooves hidden.
        if (GearHelpManager.Instance._select != null)
        {
            GearHelpManager.Instance.GearOperateBase.CancelSelectObj();
        }
        for (int i = 2; i < 7; i += 2)
        {
            Transform layerRot = GearHelpManager.Instance.CameraOperateBase.GetLayerParent(i).transform;
            for (int j = 0; j < layerRot.childCount; j++)
            {
                ResetNormalMatByObj(layerRot.GetChild(j), false);
            }
        }
    }

    public static void NormalGearMaterial()
    {
        int index = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();
        GearHelpManager.Instance.GearOperateBase.SelectLayer(index);
    }
}
