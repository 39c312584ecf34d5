/*
 * A purchase-count popup for one mode. showBuyMoreBetWidget stores the mode and callback, then
 * activates the object. On activation, OnEnable resets the count to zero, finds the child controls
 * and wires their handlers on the first enable only, and then refreshes the view. The step buttons
 * and the text input all change m_nNum and then call updateUI, which enables each button from the
 * count and writes the count back to the input.
 */
using UnityEngine;

/// <summary>
/// 用于玩法界面，玩法购买界面，支持自己输入数量。
/// </summary>
public class BuyMoreBetWidget : MonoBehaviour {

	private UIButton btnMinus;

	private UIButton btnAdd;

	private UIButton btnMinus10;

	private UIButton btnAdd10;

	private UIInput inputNum;

	private UISprite spritePoke;

	private UIButton btnOk;

	private UIButton btnClose;

    public TipsScript tipsWidget;

	/// <summary>
	/// Set after the first initControl so control lookups and listener wiring run only once per
	/// instance.
	/// </summary>
	private bool bInitControl = false;

	//购买的回调，玩法，数量
	private buyBetDelegate buyCallback;

    //哪个玩法
    private int m_nMode;

	private int m_nNum;

	public BuyMoreBetWidget () {
	}

	/// <summary>
	/// Set the mode and callback before SetActive, because OnEnable reads m_nMode through initUI.
	/// </summary>
	public void showBuyMoreBetWidget(int nMode, buyBetDelegate callback) {
		m_nMode = nMode;
		buyCallback = callback;
		this.gameObject.SetActive (true);
	}

	private void addButtonListener() {

		if (btnAdd != null) {
			UIEventListener.Get (btnAdd.gameObject).onClick = addOne;
		}
		if (btnMinus != null) {
			UIEventListener.Get (btnMinus.gameObject).onClick = minusOne;
		}
		if (btnAdd10 != null) {
			UIEventListener.Get (btnAdd10.gameObject).onClick = addTen;
		}
		if (btnMinus10 != null) {
			UIEventListener.Get (btnMinus10.gameObject).onClick = minusTen;
		}
        if (btnOk != null)
        {
			UIEventListener.Get (btnOk.gameObject).onClick = buy;
		}
		if (btnClose != null) {
			UIEventListener.Get (btnClose.gameObject).onClick = close;
		}
		if (inputNum != null) {
			EventDelegate.Add (inputNum.onChange, numberChange);
		}
	}

	void OnEnable(){
		// Each activation starts from zero, so a reopened widget shows no earlier count.
		m_nNum = 0;
		if (!bInitControl) {
			initControl();
			bInitControl = true;
		}
       
        initUI();
	}

	void OnDisable(){
	}

	private void initControl(){
		btnAdd = transform.findComponent<UIButton> ("btnAdd");
		btnMinus = transform.findComponent<UIButton> ("btnMinus");
		btnAdd10 = transform.findComponent<UIButton> ("btnAdd10");
		btnMinus10 = transform.findComponent<UIButton> ("btnMinus10");
		btnOk = transform.findComponent<UIButton> ("ok");
		btnClose = transform.findComponent<UIButton> ("btnClose");
        spritePoke = transform.findComponent<UISprite>("icon");
		inputNum = transform.findComponent<UIInput> ("num");

		addButtonListener();
	}

	private void addOne(GameObject go) {
		if (m_nNum > 9999) {
			return;
		}
		m_nNum = m_nNum + 1;
		updateUI ();
	}

	/// <summary>
	/// There is no guard here; the lower bound comes from updateUI disabling this button whenever
	/// the count is 0.
	/// </summary>
	private void minusOne(GameObject go) {
		m_nNum = m_nNum - 1;
		updateUI ();
	}

	private void addTen(GameObject go) {
		if (m_nNum >= 9990) {
			return;
		}
		m_nNum = m_nNum + 10;
		updateUI ();
	}

	private void minusTen(GameObject go) {
		m_nNum = m_nNum - 10;
		updateUI ();
	}

	/// <summary>
	/// A count of 0 never reaches the callback; it shows a tip instead.
	/// </summary>
	private void buy(GameObject go) {
		if (m_nNum > 0) {
			if (buyCallback != null) {
				buyCallback (m_nMode, m_nNum);
			}
		} else {
			if (tipsWidget != null) {
                tipsWidget.show("请输入您需要购买的彩票数量", null);
			}
		}
	}

	private void close(GameObject go) {
		this.gameObject.SetActive (false);
	}
	
	private void initUI() {
        if (spritePoke!=null){
            // The icon name is built from the mode, so mode 3 gives "poker3".
            spritePoke.spriteName = string.Format("poker{0}", m_nMode);
        }
		updateUI ();
	}

	void Update () {

	}

	private void numberChange() {
		//获取输入框字符
		string temp = inputNum.value;
		//判断是否为空
		if (string.IsNullOrEmpty (temp)) {
			inputNum.value = "0";
			return;
		}
		int nInputNum = ConvertUtil.ToInt32 (temp);
		if (nInputNum < 0) {
			inputNum.value = "0";
			nInputNum = 0;
			return;
		}
		inputNum.value = nInputNum.ToString ();
		m_nNum = nInputNum;
		updateUI ();
	}

	private void updateUI(){
		if (btnAdd != null) {
			btnAdd.isEnabled = m_nNum < 9999;
		}
		if (btnMinus != null) {
			btnMinus.isEnabled = m_nNum > 0;
		}
		if (btnAdd10 != null) {
			btnAdd10.isEnabled = m_nNum < 9990;
		}
		if (btnMinus10 != null) {
			// For a count of 9995, the add button stays enabled but the add-ten button is
			// disabled, since 9995 is at least 9990.
			btnMinus10.isEnabled = m_nNum >= 10;
		}
		if (btnOk != null) {
            //有输入的时候才能提交
            btnOk.isEnabled = m_nNum > 0;
        }
		if (inputNum != null) {
			inputNum.value = m_nNum.ToString ();
		}
	}
}
