/*
 * Makes a list of NGUI buttons act as a single-choice group: clicking one marks it as current,
 * restyles every button and reports the new index to a callback. In Enable mode only the current
 * button stays enabled; in Button mode the others are faded through their sprite and state
 * colours. Each OnEnable assigns click handlers if needed and resets the selection to nStartToggle
 * without calling the callback.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 按键类型，enable或button图片
/// </summary>
public enum CToggleType {
	Enable = 1,
	Button = 0
}

/// <summary>
/// UIButton的封装类，
/// 
/// 列表中选择toggle的顺序，如果go名称后接#数字，则push在相应位置，不接数字则push在最后
/// 
/// 例如
/// 列表中btn '1',希望在第2个位置显示按键，则将go名称设置为'1#2'，会自动按照这个位置显示，但是不会覆盖原来的go，只是选择的时候见的名字改变
/// 如果push不接数字则多了一个，会在最后
/// </summary>
public class CToggle : MonoBehaviour {
	//开始默认选中第几个按键,从0开始计数
	public int nStartToggle;

	public CToggleType oType;

	// 值修改
	private System.Action<GameObject, int> m_oValueChangeCallback;

	/// <summary>
	/// The order of this list defines the indices used by updateToggle and passed to the callback.
	/// </summary>
	public List<UIButton> btnToggleList = new List<UIButton> ();

    //当前选中的按钮
    private int m_nCurToggle = -1;

	private bool m_bInitControl = false;

	private bool m_bInitListener = false;

	public CToggle () {
	}

	#region 初始化数据

	private void initControl() {
		if (m_bInitControl) {
			return;
		}

		m_bInitControl = true;
	}

	private void addListener() {
		if (m_bInitListener) {
			return;
		}
		m_bInitListener = true;
		for (int i = 0; i < btnToggleList.Count; i++) {
			UIEventListener.Get (btnToggleList [i].gameObject).onClick = onClickToggle;
		}
	}

	private void removeListener(){
		// Clearing the flag makes the next OnEnable assign the click handlers again.
		m_bInitListener = false;
	}

	private void initData() {
		// If nStartToggle is not below the list size, for example 5 with 3 buttons, the first
		// button is selected instead.
		if (btnToggleList.Count > nStartToggle) {
			//选中默认按键
			updateToggle (nStartToggle);
			m_nCurToggle = nStartToggle;
		} else {
			updateToggle (0);
			m_nCurToggle = 0;
		}
	}

	#endregion

	#region listener

	/// <summary>
	/// 检测toggle的按下
	/// </summary>
	private void onClickToggle(GameObject go) {
		bool bGOHavePosition = true;
		//检测是否是#开头，如果是则继续|#|拆分
		string goName = go.name;
		string[] sArray = goName.Split (new char[1]{'#'});
		string position = string.Empty;
		if (sArray.Length < 2) {
			bGOHavePosition = false;
		} else {
			bGOHavePosition = true;
			position = goName.Split (new char[1]{'#'}) [1];
		}
		int nGivenPosition = 0;
		int nCurrentIndex = 0;
		//先检查是否是指定位置，如果指定位置，直接下标是指定位置-1
		if (bGOHavePosition && int.TryParse (position, out nGivenPosition)) {
			// A name such as '1#2' splits into '1' and '2', giving index 1, whatever the button's
			// actual place in the list.
			nCurrentIndex = nGivenPosition - 1;
		} else {
			//指定位置失败，则按照列表中的位置为准
			for (int i = 0; i < btnToggleList.Count; i++) {
				// Without a parsable position, the last button whose name equals the clicked one
				// wins, and no match leaves index 0.
				if (btnToggleList [i].name == go.name){
					nCurrentIndex = i;
				}
			}
		}
		//已经选中了返回不重复选中
		if (nCurrentIndex == m_nCurToggle) {
			print ("单击的是当前toggle");
			return;
		}
		m_nCurToggle = nCurrentIndex;
		updateToggle (nCurrentIndex);
		//执行回调函数
		if (m_oValueChangeCallback != null) {
			m_oValueChangeCallback (go, nCurrentIndex);
		}
	}

	#endregion

	public void setValueChangeCallback( System.Action<GameObject,int> callback) {
		m_oValueChangeCallback = callback;
	}

	private void updateToggle(int i){
		// Rejects indices outside the list, leaving every button unchanged.
		if (i < 0 || i > btnToggleList.Count - 1) {
			YZDebug.Log ("CToggle's updateToggle's i is over the range");
			return;
		}
		if (oType == CToggleType.Enable) {
			for (int j = 0; j < btnToggleList.Count; j++) {
				btnToggleList [j].isEnabled = (i == j);
			}
		}
		else if (oType == CToggleType.Button){
            for (int j = 0; j < btnToggleList.Count; j++)
            {
                //将按钮 alpha设置为0.004，同时只更改enable的按钮的alpha为1，边框会还是有的
                //可能是ngui的bug，alpha值为0.004f，是综合考虑了边框的显示和min alpha的，
                Color old = Color.white;
                UISprite sprite = btnToggleList[j].GetComponent<UISprite>();
                if (sprite != null)
                {
                    old = sprite.color;
                    // Only alpha changes; RGB is kept, so the current button returns to its own
                    // colour at alpha 1.
                    sprite.color = (i != j) ? new Color(old.r, old.g, old.b, 0.004f) : new Color(old.r, old.g, old.b, 1.0f);
                }
                old = btnToggleList[j].hover;
                btnToggleList[j].hover = (i != j) ? new Color(old.r, old.g, old.b, 0.004f) : new Color(old.r, old.g, old.b, 1.0f);
                old = btnToggleList[j].pressed;
                btnToggleList[j].pressed = (i != j) ? new Color(old.r, old.g, old.b, 0.004f) : new Color(old.r, old.g, old.b, 1.0f);
                old = btnToggleList[j].defaultColor;
                btnToggleList[j].defaultColor = (i != j) ? new Color(old.r, old.g, old.b, 0.004f) : new Color(old.r, old.g, old.b, 1.0f);
            }
		}
	}

	void OnEnable() {
		initControl ();
		addListener ();
		initData ();
	}

	void OnDisable() {
		removeListener ();
	}
}
