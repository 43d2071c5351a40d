using UnityEngine;

/// <summary>
/// 模块棋格当前步骤效果脚本
/// </summary>
public class ModuleCurrentStepEffect : MonoBehaviour
{
    /// <summary>
    /// 是否激活效果
    /// </summary>
    public bool isCurrent = false;
    
    /// <summary>
    /// 是否绕y轴旋转
    /// </summary>
    public bool isYAxisRotate = false;
    
    /// <summary>
    /// 是否绕z轴旋转
    /// </summary>
    public bool isZAxisRotate = false;

    /// <summary>
    /// 激活效果
    /// </summary>
    /// <param name="b"></param>
    public void ActivateEffect(bool b)
    {
        // Marks the effect current so that Update spins it.
        isCurrent = b;
    }

    /// <summary>
    /// 设置是否激活
    /// </summary>
    /// <param name="b"></param>
    public void SetActivate(bool b)
    {
        gameObject.SetActive(b);
    }

    /// <summary>
    /// 每帧计算
    /// </summary>
    private void Update()
    {
        // Only the y rotation runs when both axes are set, because of the early return.
        if (isCurrent)
        {
            if (isYAxisRotate)
            {
                transform.Rotate(0f, ModuleConstantData.Instance.FinishEffectRotateSpeed*Time.deltaTime, 0f);
                return;
            }
            if (isZAxisRotate)
            {
                transform.Rotate(0f, 0f, ModuleConstantData.Instance.FinishEffectRotateSpeed * Time.deltaTime);
            }
        }
    }
}
