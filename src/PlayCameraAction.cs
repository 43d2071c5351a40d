/// <summary>
/// Turns off camera dragging while this tutorial action runs and turns it back on when cancelled.
/// </summary>
public class PlayCameraAction:Miroza.Tutorial.TutorialAction
{
    protected override void Init()
    {
        PlayCameraCtl.Instance.DragEnable = false;
    }

    protected override void Cancel()
    {
        PlayCameraCtl.Instance.DragEnable = true;
    }
}
