/*
 * Turns off the UIWidget on the same object at the first Update after Awake, and again at the
 * first Update after each reset. reset turns the widget back on and marks the object dirty, so it
 * gets one more frame of drawing before Update turns it off again.
 */
using UnityEngine;


/// <summary>
/// 背包栏位组件，用于优化背包表现
/// </summary>
public class GridAid : MonoBehaviour
{
    private UIWidget uiWidget;
    private bool bDisablWidget;

    private void Awake()
    {
        uiWidget = this.transform.GetComponent<UIWidget>();
    }

    void Start()
    {
    }

    void Update()
    {
        if (!bDisablWidget)
        {
            if (uiWidget != null)
            {
                uiWidget.enabled = false;
            }
            bDisablWidget = true;
        }
    }


    public void reset()
    {
        if (uiWidget != null)
        {
            uiWidget.enabled = true;
        }
        bDisablWidget = false;
        NGUITools.SetDirty(this.gameObject);
    }
}
