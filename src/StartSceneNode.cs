/*
 * Start screen: it hides all children, shows a RawImage one frame later and makes StartGame load
 * the Module scene with ModulePage.
 */
using UnityEngine;
using System.Collections;
using Miroza.UI;
using UnityEngine.UI;

public class StartSceneNode : Node
{
    public override void Init(params object[] args)
    {
        base.Init(args);
        StartCoroutine(InitPlanet());
    }
    IEnumerator InitPlanet()
    {
        UIUtils.SetAllChildrenActive(transform, false);
        yield return null;
        // Passing true finds the image even though it was just deactivated.
        RawImage image = GetComponentInChildren<RawImage>(true);
        image.gameObject.SetActive(true);
        UIUtils.RegisterButton("StartGame", delegate ()
         {
             LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Module", "ModulePage", false);
         }, transform);
    }
}
