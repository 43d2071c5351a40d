using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The hand-turn button: releasing it stops the manual rotation.
/// </summary>
public class AntiClockwiseBtn : MonoBehaviour, IPointerUpHandler
{
    public static AntiClockwiseBtn Instance;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        GearModuleManager.ResetManualRotDic();
    }
}
