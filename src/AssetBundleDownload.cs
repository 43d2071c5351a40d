/*
 * On start, opens a page built from a single AssetBundleDownloadNode.
 */
using UnityEngine;
using Miroza.Unity;
using Miroza.UI;

public class AssetBundleDownload : MonoBehaviour
{
    private void Start()
    {
         PageManager.Instance.OpenPageWithNodes(new System.Type[] {typeof(AssetBundleDownloadNode)});
    }
}
