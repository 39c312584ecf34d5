/*
 * Shows the family notice in a panel that slides 100 units up or down when its toggle is clicked,
 * and lets members whose status is not kFamilyStatusNormal edit it. Child controls are looked up
 * once. Each enable registers the 8021 reply handler with FamilyMineWidget and a notice-change
 * listener on UserInfo, then fills the label; disable undoes both. Clicking the content opens
 * FamilyModifyNoticeWidget, whose callback sends the new text as command 8021 and parks it in
 * m_strTmp. Only a success reply copies that text into UserInfo and the label.
 */
using UnityEngine;
using LitJson;
using System.Collections;
using SYNEVAN;

namespace SYNEVAN
{
	public class FamilyNoticeWidget : MonoBehaviour 
	{
		private GameObject
			btnExpand = null,
			bg = null,
			arrow = null,
			btnContent = null;

		private UILabel
			labNotice = null;

		public GameObject loadingWidget = null;

		private bool bInitControl = false;
		/// <summary>
		/// Starts true, so the first toggle click folds the panel.
		/// </summary>
		private bool bExpand = true;
		
		private string m_strNotice = string.Empty;

		/// <summary>
		/// Text sent with command 8021 but not yet confirmed; it is committed only when the success
		/// code comes back.
		/// </summary>
		private string m_strTmp = string.Empty;

		private void initControl () 
		{
			btnExpand = Extends.findGameObject (this.transform, "bg/btnExpand");
			bg = Extends.findGameObject (this.transform, "bg");
			arrow = Extends.findGameObject (this.transform, "bg/btnExpand/Sprite");
			btnContent = Extends.findGameObject (this.transform, "bg/content");
			labNotice = Extends.findComponent<UILabel> (this.transform, "bg/content/Label");

			if (btnExpand != null) {
				UIEventListener.Get(btnExpand).onClick = delegate(GameObject go) {
					if (bExpand) {
						fold();
					}
					else {
						expand();
					}

					// Flipped after the tween starts, so the next click runs the opposite move.
					bExpand = !bExpand;
				};
			}

			if (btnContent != null) {
				UIEventListener.Get(btnContent).onClick = modifyNotice;
			}
		}

		void OnEnable () 
		{
			// Child lookups and click bindings survive disable, so they are done only on the first
			// enable.
			if (!bInitControl) {
				initControl();
				bInitControl = true;
			}

			addNetworkDelegate ();
			
			// Keeps the label current when the notice is changed elsewhere and UserInfo raises
			// kFamilyNoticeChange.
			UserInfo.addEventListener (UserInfoEvent.kFamilyNoticeChange, initUI);

			initUI ();
		}
		
		void OnDisable () 
		{
			removeNetworkDelegate ();

			UserInfo.removeEventListener (UserInfoEvent.kFamilyNoticeChange, initUI);

			// The reply handler is gone after disable, so unconfirmed text is dropped.
			m_strTmp = string.Empty;
		}
		
		private void addNetworkDelegate () {
			FamilyMineWidget.addNetworkDelegate (8021, modifyFamilyNoticeCallback);
		}
		
		private void removeNetworkDelegate () {
			FamilyMineWidget.removeNetworkDelegate (8021, modifyFamilyNoticeCallback);
		}
		
		//弹出家族公告
		private void expand () 
		{
			// The offset is relative to the current position, so expand and fold cancel out only
			// when each starts where the other ended.
			TweenPosition.Begin (bg, 0.2f, bg.transform.localPosition - new Vector3 (0, 100, 0));
			arrow.transform.localEulerAngles = new Vector3 (0, 0, -180);
		}
		
		//收起家族公告
		private void fold () 
		{
			TweenPosition.Begin (bg, 0.2f, bg.transform.localPosition + new Vector3 (0, 100, 0));
			arrow.transform.localEulerAngles = Vector3.zero;
		}
		
		private void initUI () {
			UserInfo ui = UserInfo.getInstance ();
			
			m_strNotice = ui.getFamilyNotice ();
			
			// With no notice, the tip depends on status: kFamilyStatusNormal members get the
			// second text, and any other status gets the invitation to set one.
			if (string.IsNullOrEmpty (m_strNotice)) {
				int f_status = ui.getFamilyStatus ();
				string strTips = string.Format ("您还未设置家族公告哦,点击此处可进行设置!");
				
				if (f_status == (int)af_consts.kFamilyStatusNormal) {
					strTips = string.Format ("族长这家伙很懒,还没有设置家族公告哟!");
				}
				
				labNotice.text = strTips;
			}
			else {
				labNotice.text = m_strNotice;
			}
			
			
		}
		
		private void modifyNotice (GameObject go) {
			UserInfo ui = UserInfo.getInstance ();
			int iStatus = ui.getFamilyStatus ();
			
			// Members with kFamilyStatusNormal cannot edit, so their click does nothing.
			if (iStatus == (int)af_consts.kFamilyStatusNormal) {
				return;
			}
			
			FamilyModifyNoticeWidget.showWidget (m_strNotice, delegate (bool bOK, string strNotice) {
				Hashtable reqData = new Hashtable ();
				reqData.Add ("uid", ui.getUserId ());
				reqData.Add ("fid", ui.getFamilyID ());
				reqData.Add ("notice", strNotice);
				
				// Kept until the reply, because the callback has no other way to learn what was
				// sent.
				m_strTmp = strNotice;
				
				FamilyMineWidget.sendNetworkCmd (8021, reqData);
				
				if (loadingWidget != null) {
					loadingWidget.SetActive (true);
				}
			});
		}
		
		/**
     * 修改家族公告回调
     */
		private void modifyFamilyNoticeCallback (JsonData data) {
			if (loadingWidget != null) {
				loadingWidget.SetActive (false);
			}
			
			// On a missing reply or code, the edit dialog stays open.
			if (null == data || null == data ["code"]) {
				YZDebug.Log ("modify family notice error!");
				return;
			}
			
			int code = ConvertUtil.ToInt32 (data ["code"]);
			
			// Each known failure code puts its own tip in the edit dialog, which stays open. Codes
			// not listed here change nothing.
			switch (code) {
			case -605:
				FamilyModifyNoticeWidget.setErrorTips ("公告中含有非法字符,设置失败!");
				break;
			case (int)FamilyError.kNoPermission:
				FamilyModifyNoticeWidget.setErrorTips ("您没有此操作的权限!");
				break;
			case (int)FamilyError.kNoBelong:
				FamilyModifyNoticeWidget.setErrorTips ("您还没有家族,设置失败!");
				break;
			case -627:
				FamilyModifyNoticeWidget.setErrorTips ("公告过长,设置失败!");
				break;
			case (int)FamilyError.kSuccess:
				UserInfo ui = UserInfo.getInstance ();
				ui.setFamilyNotice (m_strTmp);
				m_strNotice = m_strTmp;
			
				initUI ();
				FamilyModifyNoticeWidget.hideWidget ();
			
				break;
			}
		}

		void Start () {
			
		}
		
		void Update () {
			
		}

	}
}
