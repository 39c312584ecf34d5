/*
 * Lets the player type feedback and an optional contact, sends both to the server under ACMD1004,
 * and shows the reply as a tip. While the widget is enabled it subscribes to the connect,
 * disconnect and feedback-reply events, and it unsubscribes when disabled. Replies are queued by
 * dataCallback and handled in Update, which also hides the loading indicator that submit shows.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using LitJson;
using YZSocket;

namespace SYNEVAN
{
	public class FeedbackWidget : AbstractNetCallback
	{
		#region member
		public GameObject loadingWidget;
		public UIInput inputSuggest;
		public UIInput inputContact;

		/// <summary>
		/// Stops a second OnEnable from subscribing the same handlers twice, which would queue each
		/// reply twice.
		/// </summary>
		private bool bInitDelegate = false;										// 是否初始化回调

		private List<Message> messageList = new List<Message>();				// 回调数据
		#endregion
		
		#region delegate
		private void addDelegate(){
			
			if (!bInitDelegate) {
				Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate (connectCallback);
				Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate (disconnectCallback);
				
				initNetWork ();
				
				sclient.CallBack_Submit_Feedback_Event += new Constant.CallBack_Submit_Feedback_Delegate (dataCallback);
				
				bInitDelegate = true;
			}
		}
		
		private void removeDelegate(){
			
			if (bInitDelegate) {
				// A new delegate built from the same method compares equal in C#, so this removes
				// the handler that addDelegate added.
				Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate (connectCallback);
				Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate (disconnectCallback);

				sclient.CallBack_Submit_Feedback_Event -= new Constant.CallBack_Submit_Feedback_Delegate (dataCallback);
				
				bInitDelegate = false;
			}
		}
		#endregion
		
		#region private member function
		void OnEnable(){
			addDelegate ();

            // Clears both fields each time the widget opens.
            resetUI();
		}
		
		void OnDisable(){			
			removeDelegate ();
		}
		
		// Use this for initialization
		void Start ()
		{

		}

		void Update(){
			// At most one queued reply is handled per frame, so two replies arriving together take
			// two frames.
			if(messageList.Count > 0){
				Message msg = messageList[0];
				handleUIMessage(msg);
				// Remove drops the first matching entry, which is the one just handled at index 0.
				messageList.Remove(msg);
			}
		}
		
		// 处理UI界面上的消息
		void handleUIMessage(Message msg){
			
			if (msg.cid == ACMD.ACMD1004) {
				submitFeedbackCallback(msg.getJData());
				
				if(loadingWidget != null){
					loadingWidget.SetActive(false);
				}
			}
		}
		
		// 反馈信息回调
		private void submitFeedbackCallback(JsonData data){
			
			// With no reply or no code, no tip is shown, but the caller still hides the loading
			// widget.
			if (data == null || data["code"] == null)
			{
				return;
			}
			
			int code = ConvertUtil.ToInt32(data["code"]);
			
			// Only code 1 counts as success and clears the inputs. Any other code keeps the text
			// so the player can send it again.
			if (code == 1) {
				TipsWidget.showTip("反馈成功，谢谢您的参与，我们将更努力做得更好！");
				resetUI();
			}else{
				TipsWidget.showTip("网络异常，请稍候再试！");
			}
		}

        // 重置UI
        private void resetUI()
        {
            if (inputSuggest != null)
            {
                inputSuggest.value = string.Empty;
            }

            if (inputContact != null)
            {
                inputContact.value = string.Empty;
            }
        }
		#endregion
		
		#region public member function
        // 提交反馈信息
		public void submit(){
			
			// 正文
			string content = null;
			if (inputSuggest != null) {
                content = inputSuggest.value;
			}
			
			// 联系方式
			string contact = null;
			if (inputContact != null) {
				contact = inputContact.value;
			}
			
			// Only the content is required. The contact may be null or empty and is sent as it is.
			if (string.IsNullOrEmpty (content)) {
				TipsWidget.showTip("请输入要反馈的的内容");
				return;
			}
			
			Hashtable ht = new Hashtable();
			ht.Add("contact", contact);
			ht.Add("content", content);
			
			sclient.send (ACMD.ACMD1004, ht);
			
			// Shown only after sending; handleUIMessage hides it when the reply is handled.
			if(loadingWidget != null){			
				loadingWidget.SetActive(true);
			}
		}
		#endregion
		
		#region overload
		public override void netError ()
		{
			
		}
		#endregion
		
		#region call back
		public void connectCallback (bool success, Erro_Socket error, string exception)
		{
			
		}
		
		public void disconnectCallback (bool success, Erro_Socket error, string exception)
		{
			
		}

		public void dataCallback (Message msg)
		{
			// Replies with any other command id are dropped.
			if (msg.cid == ACMD.ACMD1004) {
				messageList.Add(msg);
			}
		}
		#endregion
	}
}
