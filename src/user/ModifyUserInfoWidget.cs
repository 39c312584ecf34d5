/*
 * Lets the signed-in user edit their profile and sends the changes to the server. On enable it
 * subscribes to socket events and fills the inputs and combo boxes from the UserInfo singleton.
 * submitUseInfo gathers the fields into a Hashtable and sends command 3101; excuteModifyName sends
 * command 3102. Replies are queued by dataCallbackDispatch and handled from Update, at most one
 * per frame, by handleUIMessage. The reply handlers write the values kept at send time into
 * UserInfo and show a result tip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using YZDedug;
using UnityEngine;
using LitJson;
using YZSocket;

namespace SYNEVAN
{
	/// <summary>
	/// 修改个人资料位置
	/// </summary>
	public class ModifyUserInfoWidget : AbstractNetCallback {
		public NameModifyWidget nameWidget;
		public SexSwitch sexSwitch;
		public UIInput inputComment;
		public UIInput inputContact;
		public UIInput inputAddr;
		public GameObject loadingWidget;

		public ComboxButton comboxYear;
		public ComboxButton comboxMonth;
		public ComboxButton comboxDays;
		public ComboxButton comboxSext;

		/// <summary>
		/// Guards against subscribing twice; without it, re-enabling would add the handlers again
		/// and each reply would be queued more than once.
		/// </summary>
		private bool bInitDelegate = false;
		private string strNickName; 
		private int nSex;
		/// <summary>
		/// strComment, strContact, strAddress, strBirth and nSex keep exactly what was sent,
		/// because the success reply only carries a code and an age, so UserInfo is updated from
		/// these fields once the server accepts.
		/// </summary>
		private string strComment;
		private string strContact;
		private string strAddress;
		private string strBirth;

		/// <summary>
		/// Replies are queued here and handled one at a time from Update.
		/// </summary>
		protected List<Message> messageList = new List<Message>();
		
		void addDelegate() {
			if(!bInitDelegate) {
				Constant.callBack_Connect += ConnectCallback;
				Constant.callBack_Disconnect += disconnectCallback;
				// initNetWork runs before sclient is subscribed to, and the unsubscribe below uses
				// the same sclient.
				initNetWork();
				sclient.CallBack_Login_Event += dataCallbackDispatch;
				bInitDelegate = true;
			}
		}

		void removeDelegate() {
			if(bInitDelegate) {
				Constant.callBack_Connect -= ConnectCallback;
				Constant.callBack_Disconnect -= disconnectCallback;
				sclient.CallBack_Login_Event -= dataCallbackDispatch;
				bInitDelegate = false;
			}
		}

		private void OnEnable() {
			addDelegate();
			initUIInfo();
		}

		private void OnDisable() {
			removeDelegate();
			if(loadingWidget != null) {
				loadingWidget.SetActive(false);
			}
		}

		private void Update() {
			// Takes the oldest message only, so a burst of replies is spread over several frames;
			// Remove drops the first matching entry, which is this one.
			if(messageList.Count > 0) {
				Message msg = messageList[0];
				handleUIMessage(msg);
				messageList.Remove(msg);
			}
		}

		private void handleUIMessage(Message msg) {
			switch(msg.cid) {
			// Each case hides the loading widget after its handler runs, even if the handler
			// returned early on a missing code, so the spinner shown on submit is always cleared
			// for these two commands.
			case 3101: YZDebug.Log("modify user info except name call back");
				this.modifyUserInfoExceptNameCallback(msg.getJData());
				if(loadingWidget != null) {
					loadingWidget.SetActive(false);
				}
				break;
			case 3102: YZDebug.Log("modify user name call back");
				this.modifyUserNameCallback(msg.getJData());
				if(loadingWidget != null) {
					loadingWidget.SetActive(false);
				}
				break;
			default:
				break;
			}
		}
		
		/// <summary>
		/// Only code 1 commits the stored values and closes the panel; age comes from the reply and
		/// stays 0 if absent. Codes -1005 and -1004 get specific tips, and any other code gets the
		/// generic tip 0.
		/// </summary>
		private void modifyUserInfoExceptNameCallback(JsonData data) {
			if(data == null || data["code"] == null) {
				return;
			}
			int code = ConvertUtil.ToInt32(data["code"]);
			if(code == 1) {
				int age = 0;
				if(data["age"] != null) {
					age = ConvertUtil.ToInt32(data["age"]);
				}
				UserInfo userInfo = UserInfo.getInstance();
				userInfo.modifyUserInfo(nSex,strComment,strContact,strAddress,strBirth,age);
				gameObject.SetActive(false);
				TipsWidget.showTip("修改成功");
			}
			else if(code == -1005) {
				TipsWidget.showTip("修改失败,不能包含敏感字符!");
			}
			else if(code == -1004) {
				TipsWidget.showTip("性别不能为空");
			}
			else {
				TipsWidget.showTip(0);
			}
		}

		private void modifyUserNameCallback(JsonData data) {
			if(data == null || data["code"] == null) {
				return;
			}
			int code = ConvertUtil.ToInt32(data["code"]);
			switch(code) {
			case 0: //未知错误
				TipsWidget.showTip(0);
				break;
			case 1://成功
				// The new name is read back from nameWidget when the reply arrives, not when the
				// request was sent.
				string modifyName = nameWidget.getUserName();
				UserInfo userInfo = UserInfo.getInstance();
				userInfo.modifyUserName(modifyName);
				if(data["user"] != null) {
					userInfo.updateUserInfoByJson(data["user"]);
				}
				if(nameWidget != null) {
					nameWidget.updateWidgetState(false);
				}
				TipsWidget.showTip("你的昵称己修改!");
				break;
			// Not enough balance: asks the user to confirm and opens the recharge panel only if
			// they accept.
			case -98: //黄钻不足
				ConfirmWidget.query("你的黄钻不足,修改用户名失败，是否立即充值？",delegate(bool bOK) {
					if(bOK) {
						ShowRechargeWidget.showWidgetST();
					}
				});
				break;
			case -1005://昵称里有敏感字符
				TipsWidget.showTip("修改失败,不能包含敏感字符!");
				break;
			case -1100: //不能为空
				TipsWidget.showTip("用户昵称不能为空!");
				break;
			case -1101: //己经存在
				TipsWidget.showTip("此昵称己经存在,请更换后再重试!");
				break;
			default:
				TipsWidget.showTip(0);
				break;
			}
		}

		private void initUIInfo() {
			UserInfo userInfo = UserInfo.getInstance();

			if(nameWidget != null) {
				nameWidget.updateWidgetState(false);
			}
			if(comboxSext != null)
			{
				// The sex combo is set to "1" when isBoy is true and to "0" otherwise.
				comboxSext.setValue(userInfo.isBoy()==true?"1":"0");
			}
			if(inputComment != null) {
				inputComment.value = userInfo.getComment();
			}
			if(inputContact != null) {
				inputContact.value = userInfo.getContact();
			}
			if(inputAddr != null) {
				inputAddr.value = userInfo.getAddress();
			}

			if(comboxYear!=null)
			{
				comboxYear.setValue(userInfo.getBirthYear());
			}
			if(comboxMonth!=null)
			{
				comboxMonth.setValue(userInfo.getBirthMonth());
			}
			if(comboxDays!=null)
			{
				comboxDays.setValue(userInfo.getBirthDay());
			}

		}

		/// <summary>
		/// Optional fields are added only when their control is wired, but the three birth combos
		/// are used unconditionally.
		/// </summary>
		public void submitUseInfo() {
			Hashtable data = new Hashtable();
			data.Add("uid",UserInfo.getInstance().getUserId());
			//性别
			if(comboxSext!=null)
			{
				// nSex is 1 only when the combo's value is exactly "男生"; any other value gives 0.
				nSex = comboxSext.getValue().CompareTo("男生")==0?1:0;
				data.Add("sex",nSex);
			}
			//签名
			if(inputComment!=null)
			{
				strComment = inputComment.value;
				data.Add("comment",strComment);
			}
			//联系方式
			if(inputContact!=null)
			{
				strContact = inputContact.value;
				data.Add("contact",strContact);
			}
			//地址
			if(inputAddr!=null)
			{
				strAddress = inputAddr.value;
				data.Add("addr",strAddress);
			}
			//生日
			string sYear=comboxYear.getValue();
			// Month and day are left-padded to two digits, so year "1990", month "3" and day "7"
			// give strBirth "1990-03-07".
			string sMonth=comboxMonth.getValue().PadLeft(2,'0');;
			string sDay=comboxDays.getValue().PadLeft(2,'0');
			strBirth=string.Format("{0:D4}-{1}-{2}",sYear,sMonth,sDay);

			data.Add("birth",strBirth);
			
			// The loading widget is shown after sending and hidden by handleUIMessage when the
			// 3101 reply is processed.
			sclient.send(3101,data);
			if(loadingWidget != null) {
				loadingWidget.SetActive(true);
			}
		}

		/// <summary>
		/// The caller builds the request data; the 3102 reply is handled by modifyUserNameCallback.
		/// </summary>
		private void excuteModifyName(Hashtable data) {
			sclient.send(3102,data);
			if(loadingWidget != null) {
				loadingWidget.SetActive(true);
			}
		}
		
		/**************** Override或实现YZSocket中的方法***************/
		public override void netError() {			
		}
		
		public void ConnectCallback(bool success ,Erro_Socket error,string exception) {
		}
		
		public void disconnectCallback(bool success,Erro_Socket error,string exception) {
		}
		
		public void dataCallbackDispatch(Message message) {
			// Every message from the login event is queued; handleUIMessage ignores any cid other
			// than 3101 and 3102.
			messageList.Add(message);
		}

		/************调整月天************/
		private void comboxValueChange()
		{
			// Rebuilds the day list to fit the chosen month: year 2024 and month 2 give
			// DaysInMonth 29, so the days combo becomes 1 to 29. A non-numeric value or a month
			// outside 1 to 12 throws; the exception is logged and the list is left unchanged.
			try{
				int nYear=Convert.ToInt32(comboxYear.getValue());
				int nMonth=Convert.ToInt32(comboxMonth.getValue());
				int nDays=DateTime.DaysInMonth(nYear,nMonth);
				if(comboxMonth!=null)
				{
					comboxDays.resetList(1,nDays);
				}
			}catch(Exception e)
			{
				YZDebug.Log(e.ToString());
                return;
			}
		}
	}
}
