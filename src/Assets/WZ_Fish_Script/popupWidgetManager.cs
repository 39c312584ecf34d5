/*
 * Shows one popup widget at a time and switches the returnHall and fastBegin buttons to match.
 * Passing returnHall closes the open popup, and passing any other widget opens it. After each
 * change, callback learns whether a popup is now shown.
 */
using UnityEngine;

namespace SYNEVAN
{
	public class popupWidgetManager : MonoBehaviour
	{
		public delegate void CallBack_change_Delegate(bool show);

		
		public CallBack_change_Delegate callback; 
		
		private GameObject currentPopupWidget;
		public GameObject returnHall;
		public GameObject fastBegin;

		public TweenRotation[] rotationBtn;


		public void setCurrentPopupWidget(GameObject oPopupWidget)
		{
			if (currentPopupWidget == oPopupWidget)
				return;

			if (null == returnHall || null == fastBegin) {
				Debug.LogError("returnHall or fastBegin button is null");
				return ;
			}

			GameObject old = currentPopupWidget;
			bool show = false;
			// Passing returnHall means close, so nothing new is shown and show stays false.
			if (returnHall == oPopupWidget) {
				currentPopupWidget = null;
			} else {
				currentPopupWidget = oPopupWidget;
				show = true;

			}
			
			if(currentPopupWidget != null)
				currentPopupWidget.SetActive(true);


			if (!show) {
				foreach (TweenRotation t in rotationBtn) {
					t.gameObject.SetActive(false);
				}
			}
			if (null != old) {
				old.SetActive(false);
			}
			returnHall.SetActive(show);
			fastBegin.SetActive(!show);

			if (null != callback) {
				callback(show);
			}
		}

		/// <summary>
		/// Leaves only the rotation button on o active; if o has no TweenRotation, all are hidden.
		/// </summary>
		public void onChoose(GameObject o)
		{
			TweenRotation t = o.GetComponent<TweenRotation>();
			foreach (TweenRotation rot in rotationBtn) {
				rot.gameObject.SetActive(t == rot);
			}

		}




		public void closeWidget(GameObject o)
		{
			o.SetActive(false);
		}
	}
}
