/*
 * Keeps a player-info panel's name, gold, crystal and avatar widgets in step with the UserInfo
 * singleton. OnEnable subscribes handlers to UserInfo change events and fills every widget once;
 * OnDisable removes the same five handlers, so updates arrive only while the panel is active. The
 * avatar is read from a local file by a coroutine. On the first load, a missing or unreadable file
 * falls back to a bundled texture and queues a download, and the icon's UserTexture component is
 * armed to pick up the result.
 */
using UnityEngine;
using System.Collections;
using System.Resources;
using System.IO;
using YZSocket;

namespace SYNEVAN
{
	public class UserInfoMgr : MonoBehaviour {

		public GameObject labUserName;		// 用户昵称
		public GameObject labGoldCoins;		// 携带金币
		public GameObject labCrystal;		// 携带的水晶
		public GameObject texUserIcon;		// 头像

		// Use this for initialization
		void Start () {

		}

		void OnEnable(){
			UserInfo.addEventListener (UserInfoEvent.kGoldChange, setUserGold);
			UserInfo.addEventListener (UserInfoEvent.kSexChange, setUserIcon);
			UserInfo.addEventListener (UserInfoEvent.kIconChange, setUserIcon);
			UserInfo.addEventListener (UserInfoEvent.kNameChange, setUserName);
			UserInfo.addEventListener (UserInfoEvent.kVipLevelChange, setUserName);
			initUserInfo ();
		}

		void OnDisable(){
			UserInfo.removeEventListener (UserInfoEvent.kGoldChange, setUserGold);
			UserInfo.removeEventListener (UserInfoEvent.kSexChange, setUserIcon);
			UserInfo.removeEventListener (UserInfoEvent.kIconChange, setUserIcon);
			UserInfo.removeEventListener (UserInfoEvent.kNameChange, setUserName);
			UserInfo.removeEventListener (UserInfoEvent.kVipLevelChange, setUserName);
		}

		private void initUserInfo(){
			setUserName ();
			setUserGold ();

			if(texUserIcon != null){
				UserInfo userInfo = UserInfo.getInstance();
				string strTexture = userInfo.getUserTexture();
				string defTxt = userInfo.getDefTexture();
				StartCoroutine(WaitForRequest(strTexture, defTxt));
			}
		}

		/// <summary>
		/// Uses WaitForRequest2, which only falls back to the default texture, so an icon or sex
		/// change event never queues another download.
		/// </summary>
		private void setUserIcon(){
			if(texUserIcon != null){
				UserInfo userInfo = UserInfo.getInstance();
				string strTexture = userInfo.getUserTexture();
				string defTxt = userInfo.getDefTexture();
				StartCoroutine(WaitForRequest2(strTexture, defTxt));
			}
		}

		private void setUserName(){
			UserInfo userInfo = UserInfo.getInstance();

			if( labUserName != null ){
				labUserName.GetComponent<UILabel>().text = userInfo.getNickNameWithColor();
			}
		}

		private void setUserGold(){
			UserInfo userInfo = UserInfo.getInstance();
			if(labGoldCoins != null){
				labGoldCoins.GetComponent<UILabel>().text = userInfo.getGoldCoinsCarry().ToGold();
			}

			if(labCrystal != null){
				labCrystal.GetComponent<UILabel>().text = userInfo.getCrystals().ToString();
			}
		}

		IEnumerator WaitForRequest(string strTexture, string defTxt)
		{
			Texture tex = null;
			// A path is read only if it is non-empty, exists and getFileSize reports more than
			// zero bytes; otherwise the default texture is used without any request.
			if(!string.IsNullOrEmpty(strTexture) && File.Exists(strTexture) && UserInfo.getFileSize(strTexture) > 0){
				var res = new WWW ("file://" + strTexture);
				yield return res;
				if(string.IsNullOrEmpty(res.error)){
					tex = res.texture;
				}else{
					// Deleting the unreadable file makes the File.Exists check fail next time, so
					// the same file is not read again.
					File.Delete(strTexture);
				}
				res.Dispose();
			}

			// Resources.Load returns null when nothing exists at defTxt, and then the icon keeps
			// its current texture; the download is queued either way.
			if(tex == null){
				tex = Resources.Load<Texture>(defTxt);
				downloadUserTexture();
			}

			if(tex != null){
				texUserIcon.GetComponent<UITexture>().mainTexture = tex;
			}
		}

		private void downloadUserTexture(){
			string strDir = Constant.getFaceDir();
			UserInfo user = UserInfo.getInstance();
			string userIconUrl = user.getUserIconUrl();
			if(string.IsNullOrEmpty(userIconUrl)){
				return;
			}

			string fName = UserInfo.getUrlFileName(userIconUrl);
			if(string.IsNullOrEmpty(fName)){
				return;
			}

			// strDir is joined without a separator, so it must end with one; with a directory
			// "faces/" and file name "abc", the path is "faces/user_abc.png", the resource name
			// "common/user_abc" and the key "abc".
			string strResPath = string.Format("{0}user_{1}.png", strDir, fName);
			UserTexture ut = texUserIcon.GetComponent<UserTexture>();
			// Arms the icon's UserTexture to poll for key fName; the icon object must carry that
			// component or this call throws NullReferenceException.
			ut.setWaitForUpdate(true, fName);

			DownloadTask task = new DownloadTask();
			task.m_strUrl = userIconUrl;
			task.m_strResPath = strResPath;
			task.m_strResName = string.Format("common/user_{0}", fName);
			task.m_strResKey = fName;
			DownloadMgr.getInstance().addTask(task);
		}

		/// <summary>
		/// Raising kIconChange reaches setUserIcon through the OnEnable subscription, which reloads
		/// the icon from the stored path.
		/// </summary>
		private void downloadUserTextureFinished(string strTexture){
			UserInfo info = UserInfo.getInstance();
			info.setUserTexture(strTexture);
			UserInfo.notifyUserInfoChange(UserInfoEvent.kIconChange);
		}

		IEnumerator WaitForRequest2(string strTexture, string defTxt)
		{
			Texture tex = null;
			if(!string.IsNullOrEmpty(strTexture) && File.Exists(strTexture) && UserInfo.getFileSize(strTexture) > 0){
				var res = new WWW ("file://" + strTexture);
				yield return res;
				if(string.IsNullOrEmpty(res.error)){
					tex = res.texture;
				}
				res.Dispose();
			}

			if(tex == null){
				tex = Resources.Load<Texture>(defTxt);
			}

			texUserIcon.GetComponent<UITexture>().mainTexture = tex;
		}
	}
}
