/*
 * A two-button confirm popup. showWidget looks up its labels and buttons under the "widget" child
 * once, fills in the texts and activates the object. Either button hides the popup and passes true
 * (ok) or false (cancel) to the stored callback. The click handlers read the callback field at
 * click time, so each later showWidget call replaces the callback they report to.
 */
using UnityEngine;
public class RechargeConfirmWidget : MonoBehaviour {
	private GameObject btnCancle;
	private GameObject btnOk;
	//control
	private UILabel labContent;
	private UILabel labCancleText;
	private UILabel labOkText;
	private UILabel labCancleDesc;
	private UILabel labOkDesc;
	//logic
	private bool bInitControl = false;
	private EndWidgetDelegate callback;
	
	void initControl()
	{
		btnCancle = Extends.findGameObject(transform, "widget/cancle");
		btnOk = Extends.findGameObject(transform, "widget/ok");
		
		labCancleText = Extends.findComponent<UILabel>(transform, "widget/cancle/text");
		labOkText = Extends.findComponent<UILabel>(transform, "widget/ok/text");
		labContent = Extends.findComponent<UILabel>(transform, "widget/content");
		labCancleDesc = Extends.findComponent<UILabel>(transform, "widget/cancle_desc");
		labOkDesc = Extends.findComponent<UILabel>(transform, "widget/ok_desc");
		

		addButtonListener();
	}
	
	// 按钮监听
	void addButtonListener()
	{
		// Returns before wiring the buttons when no callback is set; initControl runs only once,
		// so the first showWidget call decides whether handlers are attached at all.
		if (callback == null) return;
		
		if(btnCancle != null)
		{
			UIEventListener.Get(btnCancle).onClick = delegate(GameObject go)
		   	{
				// The popup is hidden before the callback runs, so a callback that calls
				// showWidget again leaves it visible.
				gameObject.SetActive(false);
				callback(false);
			};
		}
		if(btnOk != null)
		{
			UIEventListener.Get(btnOk).onClick = delegate(GameObject go)
		   	{
				gameObject.SetActive(false);
				callback(true);
			};
		}
	}
	
	public void showWidget(string strContent, string strCancleText, string strOKText, string strCancleDesc, string strOkDesc, EndWidgetDelegate closeCallback)
	{
		// Stored before initControl so addButtonListener sees it on the first call.
		callback = closeCallback;
		if(!bInitControl)
		{
			initControl();
			
			bInitControl = true;
		}
		if(labContent != null)
		{
			labContent.text = strContent;
		}
		if(labCancleText != null)
			labCancleText.text = string.Format("[b]{0}[-]", strCancleText);
		if(labCancleDesc != null)
			labCancleDesc.text = strCancleDesc;
		if(labOkText != null)
			labOkText.text = string.Format("[b]{0}[-]", strOKText);
		if(labOkDesc != null)
			labOkDesc.text = strOkDesc;
		
		gameObject.SetActive(true);
	}
	
	public void showWidget(string strContent, EndWidgetDelegate closeCallback)
	{
		// Short form with the default cancel and ok captions and empty descriptions.
		showWidget(strContent, "取消", "确定", string.Empty, string.Empty, closeCallback);
	}
}
