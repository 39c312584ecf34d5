/*
 * Shows a downloaded image on this object's UITexture once a path for its key is registered.
 * addTexture fills one static key-to-path table shared by every instance. setWaitForUpdate arms an
 * instance with a key, and Update polls the table each frame until that key appears. A coroutine
 * then loads the file and, if strMessageName is set, broadcasts it with the path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

namespace SYNEVAN
{
	public class UserTexture : MonoBehaviour {

		private static Hashtable textureList=new Hashtable();
		private bool m_bWaitForUpdate = false;
		private string m_strKey = null;

		public string strMessageName;
		public static void addTexture(string strKey, string strPath){
			// Removing first lets a repeated key take the newest path instead of Hashtable.Add
			// throwing ArgumentException.
			if (textureList.ContainsKey (strKey)) {
				textureList.Remove (strKey);
			}
			textureList.Add (strKey, strPath);
		}

		public void setWaitForUpdate(bool bWaitForUpdate, string strKey){
			m_strKey = strKey;
			m_bWaitForUpdate = bWaitForUpdate;
		}

		void Start(){
		}
		IEnumerator WaitForRequest(string path)
		{
			UserInfo userInfo = UserInfo.getInstance();
			var res = new WWW ("file://" + path);
			yield return res;
			Texture userIcon = null;
			if(string.IsNullOrEmpty(res.error)){
				userIcon = res.texture;
			}
			if(userIcon != null)
			{
				transform.GetComponent<UITexture>().mainTexture = userIcon;
				if(!string.IsNullOrEmpty(strMessageName)){
					NGUITools.Broadcast(strMessageName, path);
				}
			}
			m_bWaitForUpdate = false;
			res.Dispose();
		}

		void Update () {
			if(m_bWaitForUpdate && !string.IsNullOrEmpty(m_strKey)){
				if(textureList.Contains (m_strKey)){
					string path=(string)textureList[m_strKey];
					// The flag is cleared on both branches, so one arming leads to at most one
					// load attempt; a missing file ends the wait without loading.
					if(!File.Exists(path) || UserInfo.getFileSize(path) < 0){
						m_bWaitForUpdate = false;
						try{
							File.Delete(path);
						}catch(Exception e){
							YZDebug.Log(e.ToString());
						}
						return;
					}
					m_bWaitForUpdate = false;
					StartCoroutine(WaitForRequest(path));
				}
			}
		}
	}
}
