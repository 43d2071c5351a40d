/*
 * Turns a UI image into a delete drop zone: while PropBtnBase._draging is set, pointer entry tints
 * it red and raises the static _delete flag, and pointer exit sets a black tint and clears the
 * flag.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class GearDelArea : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public static GearDelArea Instance;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void OnEnable()
    {
        // Keeps the current color and only resets its alpha to 0.47.
        Color temp = GetComponent<Image>().color;
        temp.a = 0.47f;
        GetComponent<Image>().color = temp;
    }
    public static bool _delete = false;
    //鼠标进入删除区域接受事件
    public void OnPointerEnter(PointerEventData eventData)   //当鼠标指针进入对象时调用
    {
        if (PropBtnBase._draging)
        {
            GetComponent<Image>().color = new Color(1, 0, 0, 0.47f);
            _delete = true;
        }
    }
    //鼠标移开删除区域不接受事件
    public void OnPointerExit(PointerEventData eventData)   //当鼠标指针退出对象时调用
    {
        GetComponent<Image>().color = new Color(0, 0, 0, 0.47f);
        _delete = false;
    }
}
