/*
 * Tells a long press from a short click on an NGUI object. Pressing records the time, and Update
 * fires the long callback once the hold exceeds fLongPress. Releasing fires the short callback
 * only if the long callback has not already fired, and both callbacks get the stored mode.
 */
using UnityEngine;

public delegate void ButtonHelperDelegate(int nMode);

/// <summary>
/// 按键辅助功能
/// </summary>
public class ButtonHelper : MonoBehaviour {

    private float fPressTime;

    private bool bPressDown;

    //触发长按按键时间
    private float fLongPress = 0.4f;

    //长按回调
    private ButtonHelperDelegate longCallback;
    //单击回调
    private ButtonHelperDelegate shortCallback;

    private int m_nMode;

    public ButtonHelper(){
    }

    public void setClickDelegate(ButtonHelperDelegate longDelegate, ButtonHelperDelegate shortDelegate,int nMode) {
        longCallback = longDelegate;
        shortCallback = shortDelegate;
        m_nMode = nMode;
    }

    void Start() {
        // The assignment replaces any onPress handler already set on this object's listener.
        UIEventListener.Get(this.gameObject).onPress = buttonPress;
    }

    void Update() {
        if (bPressDown) {
            float t = Time.time - fPressTime;
            // For example, with a press at 10.0 s and an Update at 10.45 s, 0.45 > 0.4, so the
            // long callback fires, and clearing bPressDown suppresses the click on release.
            if (t > fLongPress) {
                bPressDown = false;
                fPressTime = 0;
                if (longCallback != null) {
                    longCallback(m_nMode);
                }
            }
        }
    }

    private void buttonPress(GameObject go, bool bState){
        if (bState) {//按下
            fPressTime = Time.time;
            bPressDown = true;
        }
        else {
            //已松开
            if (bPressDown) {
                bPressDown = false;
                if (shortCallback != null) {
                    shortCallback(m_nMode);
                }
            }
        }
    }
}
