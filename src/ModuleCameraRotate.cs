/*
 * Turns this object about the Y axis so the view orbits a center while the camera is in its
 * overall state, either following a horizontal drag or turning to face the tip ball while it
 * moves. Static callbacks from the controller and camera animation switch a three-state field that
 * Update reads each frame, and the start and enter-animation callbacks tween the view once toward
 * the ball. Each direct rotation also copies the main camera's pose onto the object found by name
 * in Awake, so that object must exist in the scene.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ModuleCameraRotate : MonoBehaviour
{
    private enum Status
    {
        None,
        OverAllRotating,
        TipBallMoving
    }

    public float m_RotateSpeed = 0.1f;
    private Status m_Status;
    private Vector2 m_LastPosition;
    private Vector3 m_LastEuler;
    public GameObject m_Center;
    private GameObject m_TipBall;

    private GameObject CameraOverAllTransform;

    /// <summary>
    /// Searched for once and then cached, so the scene-wide lookup is not repeated on every frame
    /// of following.
    /// </summary>
    private GameObject TipBall {
        get {
            if (m_TipBall == null) {
                m_TipBall = FindObjectOfType<ModuleTipBallAnimator>().gameObject;
            }
            return m_TipBall;
        }
    }

	private void Awake () {
        m_Status = Status.None;

        CameraOverAllTransform = GameObject.Find("CameraOverallTransform");

        // These static subscriptions are removed in OnDestroy so the static events stop calling
        // into a destroyed component.
        ModuleController.BeginTipBallMoveCallback += BeginTipBall;
        ModuleController.TipBallMoveDoneCallback += EndTipBall;

        ModuleCameraAnimation.m_StartCameraCallback += StartCamera;

        ModuleCameraAnimation.m_EndEnterAnimationCallback += EndEnterAnimation;
    }

    private void OnDestroy() {
        ModuleController.BeginTipBallMoveCallback -= BeginTipBall;
        ModuleController.TipBallMoveDoneCallback -= EndTipBall;

        ModuleCameraAnimation.m_StartCameraCallback -= StartCamera;

        ModuleCameraAnimation.m_EndEnterAnimationCallback -= EndEnterAnimation;
    }

    private void StartCamera() {
        if (ModuleInfo.isOpenedApplication)
            StartCoroutine (FocusTipBallNextFrame ());
    }

    private void EndEnterAnimation() {
        StartCoroutine (FocusTipBallNextFrame ());
    }

    private IEnumerator FocusTipBallNextFrame() {
        yield return new WaitForEndOfFrame ();

        var dir = new Vector2 (TipBall.transform.position.x - m_Center.transform.position.x,
                                                              TipBall.transform.position.z - m_Center.transform.position.z);
         
        float angle = 0;
        // Vector2.Angle is unsigned (0 to 180), so the side is taken from x: an offset of (-1, 1)
        // gives 45, negated to -45.
        if (dir.x < 0) {
            angle = -Vector2.Angle (dir, Vector2.up);
        } else {
            angle = Vector2.Angle (dir, Vector2.up);
        }

        // Tweens over 0.3 seconds instead of snapping, and unlike SetEuler it does not copy the
        // camera pose to the overall transform.
        transform.DORotate (new Vector3 (10f, angle, 0f), 0.3f);
    }

	private void Update () {
        if(ModuleCameraAnimation.cameraState == ModuleCameraAnimation.CameraState.Overall)
        {
            if (InputUtils.OnPressed())
            {
                if (m_Status == Status.None)
                {
                    m_Status = Status.OverAllRotating;
                    m_LastPosition = InputUtils.GetTouchPosition();
                    m_LastEuler = transform.eulerAngles;
                }
            }
            if (InputUtils.OnReleased())
            {
                if (m_Status == Status.OverAllRotating)
                {
                    m_Status = Status.None;
                }
            }

            if (m_Status == Status.OverAllRotating)
            {
                // Measured from the press point and the angles saved at press time rather than
                // accumulated, so a 200-pixel drag at speed 0.1 always gives 20 degrees past the
                // starting yaw.
                float offset = (InputUtils.GetTouchPosition() - m_LastPosition).x;
                SetEuler(m_LastEuler + new Vector3(0, offset * m_RotateSpeed, 0));
            }

            if (m_Status == Status.TipBallMoving)
            {
                FocusTipBall();
            }
        }
	}

    private void FocusTipBall()
    {
        var dir = new Vector2( TipBall.transform.position.x - m_Center.transform.position.x, TipBall.transform.position.z - m_Center.transform.position.z);

        float angle = 0;
        if (dir.x < 0)  
        {
            angle = -Vector2.Angle(dir, Vector2.up);
        }
        else
        {
            angle = Vector2.Angle(dir, Vector2.up);
        }
        SetEuler(new Vector3(10, angle, 0));          
    }

    private void SetEuler(Vector3 euler)
    {
        transform.eulerAngles = euler;
        // Copied after the rotation is set, so the overall transform records the camera's pose
        // after this change.
        CameraOverAllTransform.transform.position = Camera.main.transform.position;
        CameraOverAllTransform.transform.eulerAngles = Camera.main.transform.eulerAngles;
    }

    private void BeginTipBall()
    {
        m_Status = Status.TipBallMoving;
    }

    private void EndTipBall()
    {
        m_Status = Status.None;
    }
}
