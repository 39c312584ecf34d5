/*
 * Hosts six popup panels under one root GameObject: alert, picture alert, input with button, two
 * confirm layouts and a titled confirm. Each public show or confirm method first calls initControl
 * to resolve child references by path. It then fills the panel's labels, turns its own panel on
 * and the other five off, activates the root and stores a callback. Button handlers run the stored
 * callback and hide the root. The callback fields and data are shared across all modes, so each
 * show call replaces whatever callback an earlier call left pending.
 */
using System;
using UnityEngine;

public class TipsScript : MonoBehaviour {
	public delegate	void	CallBack_before_Delegate();
	/// <summary>
	/// Run by close() just before hiding. Set by show and showAlertPic, and cleared by
	/// Click_yes_Callback so that a yes click does not also fire it.
	/// </summary>
	public CallBack_before_Delegate	callback;
	public delegate	void	CallBack_Comfirm_Delegate(bool yes, object data);
	/// <summary>
	/// Called as (true, data) by Click_yes_Callback; no shown handler calls it with false. It is
	/// not cleared after use, so it stays set until a later confirm call replaces it.
	/// </summary>
	public CallBack_Comfirm_Delegate comfirmCallback;
	public delegate	void	CallBack_LIptRBut_Delegate(string value);
	/// <summary>
	/// Receives the current uiInput.value when Click_Button_Callback runs.
	/// </summary>
	public CallBack_LIptRBut_Delegate LIptRButCallback;
	/// <summary>
	/// This and the other public references are reassigned from child paths on the first
	/// initControl call, replacing any value given in the Inspector.
	/// </summary>
	public	UILabel label;
	public UILabel labAlertBut;
	public	UILabel	confirmlabel;
	public	UILabel	confirm2PicLabel;
	public	GameObject	alertPanel;
	public	GameObject	confirmPanel;
	public	GameObject	confirm2PicPanel;
	public	UILabel	labConfirmBtn1;
	public	UILabel	labConfirmBtn2;
	public	GameObject	LIptRButPanel;
	public	UILabel	labInputTips;
	public	UILabel	labTips;
	public	UILabel	labButName;
	public	UIButton uiButton;
	public	UIInput	uiInput;
	/// <summary>
	/// Set by both showLIptRBut overloads; when true, Click_Button_Callback hides the root after
	/// running LIptRButCallback.
	/// </summary>
	private	bool bAutoClose = false;
	//-------------------tips礼物显示
	public GameObject alertPicPanel = null;
	public UISprite	sprGift1 = null;
	public UISprite	sprGift2 = null;
	public UISprite	sprGift3 = null;
	public UILabel labAward1 = null;
	public UILabel labAward2 = null;
	public UILabel labAward3 = null;


	/// <summary>
	/// Parts of the titled confirm panel, used only by the five-argument confirm overload.
	/// </summary>
	private GameObject goConfirmWithTitlePanel;
	private UIButton btnLeft;
	private UIButton btnRight;
	private UILabel labTitle;
	private UILabel labContent;

	private UILabel labBtnLeft;
	private UILabel labBtnRight;
	/// <summary>
	/// Guards initControl so the path lookups run once per component instance.
	/// </summary>
	private bool	bInitControl	=	false;
	/// <summary>
	/// Passed back through comfirmCallback. Only confirm(msg, data, callback) and confirm2Pic set
	/// it, so the button-name confirm overload reuses whatever data an earlier call stored.
	/// </summary>
	private object data;

	void Start()
    {
        
	}

	void Update() 
	{
		
	}

	/// <summary>
	/// InitStatus runs before initControl. On the first enable uiInput is resolved only if set in
	/// the Inspector, so clearing it can be skipped then; on later enables the input text is
	/// emptied.
	/// </summary>
	void OnEnable()
	{
        InitStatus();
        initControl();
    }

    /// <summary>
    /// Every show method calls this before activating the root, because OnEnable has not yet run
    /// when the popup starts inactive.
    /// </summary>
    void initControl()
    {
        if (bInitControl)
        {
            return;
        }

        bInitControl = true;

        // Paths are relative to this transform, so the child hierarchy names must match these
        // strings.
        label = Extends.findComponent<UILabel>(transform, "alert/widget/Label");
        labAlertBut = Extends.findComponent<UILabel>(transform, "alert/widget/ok/Label");
        confirmlabel = Extends.findComponent<UILabel>(transform, "confirm/Label");
        confirm2PicLabel = Extends.findComponent<UILabel>(transform, "confirm2Pic/Label");
        alertPanel = Extends.findGameObject(transform, "alert");
        confirmPanel = Extends.findGameObject(transform, "confirm");
        confirm2PicPanel = Extends.findGameObject(transform, "confirm2Pic");
        labConfirmBtn1 = Extends.findComponent<UILabel>(transform, "confirm/cancle/Label");
        labConfirmBtn2 = Extends.findComponent<UILabel>(transform, "confirm/yes/Label");
        LIptRButPanel = Extends.findGameObject(transform, "LIptRBut");
        labInputTips = Extends.findComponent<UILabel>(transform, "LIptRBut/Input/Label");
        labTips = Extends.findComponent<UILabel>(transform, "LIptRBut/tip");
        labButName = Extends.findComponent<UILabel>(transform, "LIptRBut/Button/Label");
        uiButton = Extends.findComponent<UIButton>(transform, "LIptRBut/Button");
        uiInput = Extends.findComponent<UIInput>(transform, "LIptRBut/Input");

        alertPicPanel = Extends.findGameObject(transform, "alertPic");
        sprGift1 = Extends.findComponent<UISprite>(transform, "alertPic/Gift1bg/Gift1");
        sprGift2 = Extends.findComponent<UISprite>(transform, "alertPic/Gift2bg/Gift2");
        sprGift3 = Extends.findComponent<UISprite>(transform, "alertPic/Gift3bg/Gift3");
        labAward1 = Extends.findComponent<UILabel>(transform, "alertPic/award1");
        labAward2 = Extends.findComponent<UILabel>(transform, "alertPic/award2");
        labAward3 = Extends.findComponent<UILabel>(transform, "alertPic/award3");

        goConfirmWithTitlePanel = Extends.findGameObject(transform, "confirmWithLabel");
        btnLeft = Extends.findComponent<UIButton>(transform, "confirmWithLabel/btnLeft");
        btnRight = Extends.findComponent<UIButton>(transform, "confirmWithLabel/btnRight");
        labTitle = Extends.findComponent<UILabel>(transform, "confirmWithLabel/labTitle");
        labContent = Extends.findComponent<UILabel>(transform, "confirmWithLabel/labContent");
        labBtnLeft = Extends.findComponent<UILabel>(transform, "confirmWithLabel/btnLeft/Label");
        labBtnRight = Extends.findComponent<UILabel>(transform, "confirmWithLabel/btnRight/Label");
    }

    void InitStatus()
    {
        if (uiInput != null)
        {
	        uiInput.value = string.Empty;
        }
    }

	/// <summary>
	/// Sets the three gift sprites and award labels, stores the callback and shows only the picture
	/// panel. If alertPicPanel was not found it logs an error and returns without storing the
	/// callback or showing anything.
	/// </summary>
	public	void showAlertPic(string pic1, string pic2, string pic3, string lab1, string lab2, string lab3, CallBack_before_Delegate callback) {
        initControl();
        if (alertPicPanel != null) {
            if (sprGift1 != null) sprGift1.spriteName = pic1;
            if (sprGift2 != null) sprGift2.spriteName = pic2;
            if (sprGift3 != null) sprGift3.spriteName = pic3;
            if(labAward1 != null) labAward1.text = lab1;
            if(labAward2 != null) labAward2.text = lab2;
            if(labAward3 != null) labAward3.text = lab3;
            this.callback	=	callback;
            if (alertPicPanel != null) {
                alertPicPanel.SetActive(true);
            }

			if (alertPanel != null) {
				alertPanel.SetActive(false);
			}

			if (confirmPanel != null) {
				confirmPanel.SetActive(false);
			}

			if (confirm2PicPanel != null) {
				confirm2PicPanel.SetActive(false);
			}

			if (LIptRButPanel != null) {
				LIptRButPanel.SetActive(false);
			}

			if (goConfirmWithTitlePanel != null) {
				goConfirmWithTitlePanel.SetActive(false);
			}

            base.gameObject.SetActive(true);
        } else {
            Debug.LogError("alertPicPanel is Null");
        }
	}

	/// <summary>
	/// Shows the picture panel again with whatever sprites, labels and callback it already holds.
	/// </summary>
	public	void showAlertPic() {
        initControl();
        if (alertPicPanel != null) {
            alertPicPanel.SetActive(true);
        }

		if (alertPanel != null) {
			alertPanel.SetActive(false);
		}

		if (confirmPanel != null) {
			confirmPanel.SetActive(false);
		}

		if (confirm2PicPanel != null) {
			confirm2PicPanel.SetActive(false);
		}

		if (LIptRButPanel != null) {
			LIptRButPanel.SetActive(false);
		}

		if (goConfirmWithTitlePanel != null) {
			goConfirmWithTitlePanel.SetActive(false);
		}

        base.gameObject.SetActive(true);
    }

    /// <summary>
    /// Also applies a character limit and validation mode to uiInput. These settings persist until
    /// the other overload resets them.
    /// </summary>
    public	void showLIptRBut(string sInputTips, string sTips, string sButName,bool autoClose, CallBack_LIptRBut_Delegate callback,int iCharacterLimit,UIInput.Validation validation) {
        initControl();
        if (LIptRButPanel != null) {
            if(labInputTips != null) labInputTips.text = sInputTips;
			// Puts the same prompt text on the input's defaultText, looked up again from the
			// panel's Input child.
			if(LIptRButPanel != null) Extends.findComponent<UIInput>(LIptRButPanel.transform, "Input").defaultText = sInputTips;
            if(labTips != null) labTips.text = sTips;
            if(labButName != null) labButName.text = sButName;
            if (alertPicPanel != null) {
                alertPicPanel.SetActive(false);
            }

			if (alertPanel != null) {
				alertPanel.SetActive(false);
			}

			if (confirmPanel != null) {
				confirmPanel.SetActive(false);
			}

			if (confirm2PicPanel != null) {
				confirm2PicPanel.SetActive(false);
			}

			if (LIptRButPanel != null) {
				LIptRButPanel.SetActive(true);
			}

			if (goConfirmWithTitlePanel != null) {
				goConfirmWithTitlePanel.SetActive(false);
			}

			if(uiInput != null){
				uiInput.characterLimit = iCharacterLimit; 
				uiInput.validation = validation;
			}
            base.gameObject.SetActive(true);
            LIptRButCallback = callback;

			this.bAutoClose = autoClose;
        } else {
            Debug.LogError("LIptRBut is Null");
        }
	}

	/// <summary>
	/// Same as the overload above, but it resets characterLimit to 0 and validation to None, so
	/// constraints from an earlier call do not carry over.
	/// </summary>
	public	void showLIptRBut(string sInputTips, string sTips, string sButName,bool autoClose, CallBack_LIptRBut_Delegate callback) {
		initControl();
		if (LIptRButPanel != null) {
			if(labInputTips != null) labInputTips.text = sInputTips;
			if(LIptRButPanel != null) Extends.findComponent<UIInput>(LIptRButPanel.transform, "Input").defaultText = sInputTips;
			if(labTips != null) labTips.text = sTips;
			if(labButName != null) labButName.text = sButName;
			if (alertPicPanel != null) {
				alertPicPanel.SetActive(false);
			}

			if (alertPanel != null) {
				alertPanel.SetActive(false);
			}

			if (confirmPanel != null) {
				confirmPanel.SetActive(false);
			}

			if (confirm2PicPanel != null) {
				confirm2PicPanel.SetActive(false);
			}

			if (LIptRButPanel != null) {
				LIptRButPanel.SetActive(true);
			}

			if (goConfirmWithTitlePanel != null) {
				goConfirmWithTitlePanel.SetActive(false);
			}

			if(uiInput != null) {
				uiInput.characterLimit = 0; 
				uiInput.validation = UIInput.Validation.None;
			}
			base.gameObject.SetActive(true);
			LIptRButCallback = callback;

			this.bAutoClose = autoClose;
		} else {
			Debug.LogError("LIptRBut is Null");
		}
	}

	/// <summary>
	/// The button label is reset to the fixed text "确认", overwriting any name the three-argument
	/// overload set. Because callback defaults to null, calling this without one drops a previously
	/// stored alert callback. label is used without a null check.
	/// </summary>
	public	void show(string msg, CallBack_before_Delegate callback = null) {
        initControl();
        label.text = processMsg(msg);
        if (alertPicPanel != null) {
            alertPicPanel.SetActive(false);
        }

		if (alertPanel != null) {
			if (labAlertBut != null) {
				labAlertBut.text = "确认";
			}

			alertPanel.SetActive(true);
		}

		if (confirmPanel != null) {
			confirmPanel.SetActive(false);
		}

		if (confirm2PicPanel != null) {
			confirm2PicPanel.SetActive(false);
		}

		if (LIptRButPanel != null) {
			LIptRButPanel.SetActive(false);
		}

		if (goConfirmWithTitlePanel != null) {
			goConfirmWithTitlePanel.SetActive(false);
		}

		base.gameObject.SetActive(true);
		this.callback	=	callback;
	}

	/// <summary>
	/// Like the two-argument show, but the caller supplies the button text.
	/// </summary>
	public	void show(string msg, string butName, CallBack_before_Delegate callback) {
        initControl();
        if (label != null) label.text = processMsg(msg);
        if (labAlertBut != null) {
            labAlertBut.text = butName;
        }

        if (alertPicPanel != null) {
            alertPicPanel.SetActive(false);
        }

		if (alertPanel != null) {
			alertPanel.SetActive(true);
		}

		if (confirmPanel != null) {
			confirmPanel.SetActive(false);
		}

		if (confirm2PicPanel != null) {
			confirm2PicPanel.SetActive(false);
		}

		if (LIptRButPanel != null) {
			LIptRButPanel.SetActive(false);
		}

		if (goConfirmWithTitlePanel != null) {
			goConfirmWithTitlePanel.SetActive(false);
		}

		base.gameObject.SetActive(true);
		this.callback	=	callback;
	}

	/// <summary>
	/// Wraps the message in an NGUI color tag unless it already contains a closing "[-]". For
	/// example, "Hi" becomes "[582100]Hi[-]", while "[ff0000]Hi[-]" is returned unchanged and ""
	/// becomes "[582100][-]".
	/// </summary>
	private	string	processMsg(string msg)
	{
		if (msg.Contains ("[-]")) {
			return msg;
		}else{
			return string.Format ("[582100]{0}[-]", msg);
		}
	}

	/// <summary>
	/// Stores data and callback before filling the text, then shows only the confirm panel.
	/// </summary>
	public	void confirm(string msg, object data, CallBack_Comfirm_Delegate callback) {
        initControl();
        this.data					=	data;
		comfirmCallback				=	callback;
        if (confirmlabel != null) {
            confirmlabel.text = processMsg(msg);
        }

        if (alertPicPanel != null) {
            alertPicPanel.SetActive(false);
        }

		if (alertPanel != null) {
			alertPanel.SetActive(false);
		}

		if (confirmPanel != null) {
			confirmPanel.SetActive(true);
		}

		if (confirm2PicPanel != null) {
			confirm2PicPanel.SetActive(false);
		}

		if (LIptRButPanel != null) {
			LIptRButPanel.SetActive(false);
		}

		if (goConfirmWithTitlePanel != null) {
			goConfirmWithTitlePanel.SetActive(false);
		}

		base.gameObject.SetActive(true);
	}

	/// <summary>
	/// Renames the two confirm buttons (cancle and yes). It leaves data untouched, so the callback
	/// receives the last stored data.
	/// </summary>
	public	void confirm(string msg, string btn1Name, string btn2Name, CallBack_Comfirm_Delegate rightButCallback) {
        initControl();
        if (confirmlabel != null) confirmlabel.text = processMsg(msg);
        if (labConfirmBtn1 != null) labConfirmBtn1.text = btn1Name;
        if (labConfirmBtn2 != null) labConfirmBtn2.text = btn2Name;
		comfirmCallback				=	rightButCallback;
        if (alertPicPanel != null) {
            alertPicPanel.SetActive(false);
        }

		if (alertPanel != null) {
			alertPanel.SetActive(false);
		}

		if (confirmPanel != null) {
			confirmPanel.SetActive(true);
		}

		if (confirm2PicPanel != null) {
			confirm2PicPanel.SetActive(false);
		}

		if (LIptRButPanel != null) {
			LIptRButPanel.SetActive(false);
		}

		if (goConfirmWithTitlePanel != null) {
			goConfirmWithTitlePanel.SetActive(false);
		}

		base.gameObject.SetActive(true);
	}

	/// <summary>
	/// Same flow as confirm(msg, data, callback), but it targets the confirm2Pic panel and label.
	/// </summary>
	public void confirm2Pic(string msg, object data, CallBack_Comfirm_Delegate callback) {
        initControl();
		this.data					 =  data;
		comfirmCallback				 =  callback;

        if (confirm2PicLabel != null) {
            confirm2PicLabel.text = processMsg(msg);
        }

		if (alertPicPanel != null) {
			alertPicPanel.SetActive(false);
		}

		if (alertPanel != null) {
			alertPanel.SetActive(false);
		}

		if (confirmPanel != null) {
			confirmPanel.SetActive(false);
		}

		if (confirm2PicPanel != null) {
			confirm2PicPanel.SetActive(true);
		}

		if (LIptRButPanel != null) {
			LIptRButPanel.SetActive(false);
		}

		if (goConfirmWithTitlePanel != null) {
			goConfirmWithTitlePanel.SetActive(false);
		}

        base.gameObject.SetActive(true);
	}

	/// <summary>
	/// Updates the confirm2Pic text in place without changing which panel is visible.
	/// </summary>
	public	void	setConfirm2PicLabel(string msg)
	{
        if (confirm2PicLabel != null)
        {
            confirm2PicLabel.text = processMsg(msg);
        }
	}


	/// <summary>
	/// callback is nulled first so close() does not also fire a pending alert callback. The confirm
	/// callback then runs before the root is hidden.
	/// </summary>
	public	void	Click_yes_Callback() 
	{
		callback = null;
		if(comfirmCallback != null) 
		{
			comfirmCallback(true, data);
		}
		close(this.gameObject);
	}

	/// <summary>
	/// Hides the root through close(), which runs the stored alert callback first.
	/// </summary>
	public	void	Click_ok_Callback() 
	{
		close(this.gameObject);
	}

	/// <summary>
	/// The callback is not cleared after running, so it fires again on the next close unless a
	/// later show call replaces it.
	/// </summary>
	public void close(UnityEngine.GameObject o) 
	{
		if(callback != null) {
			callback();
		}
		o.SetActive(false);
    }

	public void	open(UnityEngine.GameObject o) 
	{
		o.SetActive(true);
		
	}

	/// <summary>
	/// Hides the root directly, bypassing close(), so no callback runs.
	/// </summary>
	public void	reset() 
	{
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Does nothing unless both LIptRButCallback and uiInput are set. In that case the root stays
	/// visible even when bAutoClose is true.
	/// </summary>
	public	void	Click_Button_Callback()
	{
		if(LIptRButCallback != null && uiInput != null)
		{
			LIptRButCallback(uiInput.value);
			if(bAutoClose)
				this.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Hides the root without running any callback.
	/// </summary>
	public	void	closeTips()
	{
		Debug.Log("gameObject is " + this.gameObject.name);
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides only the input panel. The root GameObject stays active.
	/// </summary>
	public	void	closeLIptRButPanel()
	{
		if(LIptRButPanel != null)
		{
			LIptRButPanel.SetActive(false);
		}
	}

	/// <summary>
	/// Replaces the tip text under the input box, for example to show a validation message while
	/// the panel stays open.
	/// </summary>
	public	void	setLIptRButPanelTips(string value)
	{
		if(LIptRButPanel != null)
		{
			labTips.text = value;
		}

	}

	/// <summary>
	/// Wraps both the title and the content in the fixed color [562500] regardless of existing
	/// tags, unlike processMsg. The buttons call the Action directly and do not go through callback
	/// or close().
	/// </summary>
	public void confirm(string strTitle, string strContent, string strBtnLeft, string strBtnRight, System.Action<bool> callback)
	{
		initControl ();
		if (labTitle != null)
			labTitle.text = string.Format("[562500]{0}[-]", strTitle);
		if (labContent != null)
			labContent.text = string.Format("[562500]{0}[-]", strContent);
        if (labBtnLeft != null)
            labBtnLeft.text = strBtnLeft;
        if (labBtnRight != null)
            labBtnRight.text = strBtnRight;
        if (btnLeft != null)
        {
            // onClick is assigned, not added to, so each call replaces the previous listener. The
            // left button reports false, the right reports true, and then the root is hidden.
            UIEventListener.Get(btnLeft.gameObject).onClick = delegate(GameObject a) { callback(false); gameObject.SetActive(false); };
        }
        if (btnRight != null)
        {
            UIEventListener.Get(btnRight.gameObject).onClick = delegate(GameObject a) { callback(true); gameObject.SetActive(false); };
        }

        if (alertPicPanel != null)
        {
            alertPicPanel.SetActive(false);
        }

        if (alertPanel != null)
        {
            alertPanel.SetActive(false);
        }

        if (confirmPanel != null)
        {
            confirmPanel.SetActive(false);
        }

        if (confirm2PicPanel != null)
        {
            confirm2PicPanel.SetActive(false);
        }

        if (LIptRButPanel != null)
        {
            LIptRButPanel.SetActive(false);
        }

        if (goConfirmWithTitlePanel != null)
        {
            goConfirmWithTitlePanel.SetActive(true);
        }

        base.gameObject.SetActive(true);
	}
}
