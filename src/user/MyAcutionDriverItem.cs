/*
 * Fills a clickable driver entry from a MyAcutionDriverInfo. When clicked, the entry sends that
 * info to a listener object through SendMessage("setCurrDriver"). setItemInfo must run before any
 * click, because selectDriver relies on the info and listener it stores.
 */
using UnityEngine;
using YZDedug;

namespace SYNEVAN
{
	public class MyAcutionDriverItem : MonoBehaviour
	{
		public UILabel labName;				//用于显示座驾名称
		public UISprite spriteDriverBg;		//用于显示座驾背景
		public UISprite spriteDriver;		//用于显示座驾

		private GameObject eventListener;
		private MyAcutionDriverInfo m_oItemInfo;

		//used in mono,inner. not interface!
		void Start() 
		{
			UIButton self = GetComponent<UIButton>();
			// Binds by method name, so renaming selectDriver would silently break the click.
			EventDelegate onSelectMethod = new EventDelegate(this, "selectDriver");
			self.onClick.Add(onSelectMethod);
		}

		public void setItemInfo(MyAcutionDriverInfo info, GameObject listener)
		{
			m_oItemInfo = info;
			eventListener = listener;

			DriverInfo driverInfo = DriverInfo.getInstance ();

			if(spriteDriverBg != null) {
				int nDriverLevel=driverInfo.GetDriverLevel(info.m_nDriverSortID);
                // The background follows the level from DriverInfo, so level 2 gives driver_bg2.
                spriteDriverBg.spriteName=string.Format("driver_bg{0}",nDriverLevel);
			}
			if(spriteDriver != null) {
				spriteDriver.spriteName = string.Format("driver{0}", info.m_nDriverSortID);
			}
			if(labName != null) {
				labName.text = driverInfo.getDriverNameWithColor (info.m_nDriverSortID);
			}
			gameObject.SetActive(true);
		}

		private void selectDriver()
		{
			if(eventListener != null)
			{
				eventListener.SendMessage("setCurrDriver", m_oItemInfo, SendMessageOptions.DontRequireReceiver);
			}
		}

	}
}
