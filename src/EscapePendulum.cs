/*
 * Each frame, copies the local rotation of the "Obj" child of the escape release catch, finding
 * that child once the release catch exists.
 */
using UnityEngine;

/// <summary>
/// 自由模式下跟随擒纵轮释放卡爪的摆的脚本
/// </summary>
public class EscapePendulum : MonoBehaviour
{
    private Transform _followTran;

    private void Update()
    {

        //自身跟随释放卡爪同旋转
        if (_followTran == null && GearHelpManager.Instance.GearDataBase.GetEscapeReleaseCatch() != null)
        {
            _followTran = GearHelpManager.Instance.GearDataBase.GetEscapeReleaseCatch().transform.FindChild("Obj");
        }


        if (_followTran != null)
        {
            transform.localRotation = _followTran.localRotation;
        }

    }
}
