/*
 * Fades a UI Image's color through the entries of colorList, spending changeTime seconds on each
 * fade. Each frame it advances the progress and lerps between the current color and the next one.
 * With fewer than two colors it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI按钮颜色循环变化
/// </summary>
public class ColorChange : MonoBehaviour {
    //要改变的颜色列表
    public Color[] colorList;
    //当前颜色变化进度
    float progress = 0;
    //转换到下一个颜色需要的时间长短
    public float changeTime = 1.0f;
    //当前转换的颜色
    int currentColorId = 0;
    void Start()
    {
        //如果与此组件绑定的 UI 颜色循环列表数大于1
        if (colorList.Length > 1)
        {
            //默认是0号颜色
            currentColorId = 0;
        }
    }
    void Update()
    {
        //如果与此组件绑定的 UI 颜色循环列表数大于1
        if (colorList.Length > 1)
        {
            //当前转化的颜色进度为一帧的时间，除以转换颜色需要的时间
            progress += Time.deltaTime / changeTime;
            //前景色以当前进度，当前颜色到下一颜色
            GetComponent<Image>().color = Color.Lerp(colorList[currentColorId], colorList[currentColorId + 1], progress);
            //当转化的进度达到1时
            if (progress >= 1) { 
                //进度回归0
                progress = 0; 
                //当前的转化颜色的序列号，如果加一小于颜色列表长度减1
                if(currentColorId + 1 < colorList.Length - 1)
                {
                    //颜色的序列号加1
                    currentColorId ++;
                }
                //当前转化颜色的序列号等于0
                else
                {
                    // With 3 colors the index runs 0 then 1, so the fades are 0 to 1 and then 1 to
                    // 2. When the 1 to 2 fade ends, the index returns to 0 and the image restarts
                    // from color 0.
                    currentColorId = 0;
                }
            }
        }
    }
}
