/*
 * Controls a target widget that starts hidden, can be shown or hidden on demand, and optionally
 * hides when clicked.
 */
using UnityEngine;

namespace SYNEVAN
{
	public class visableWidget : MonoBehaviour
	{
		public GameObject oWidget;

		public bool bHideByClick;

		// Use this for initialization

		void Start ()
		{
			oWidget.SetActive (false);
		}
		
		void OnClick()
		{
			if(bHideByClick)
				oWidget.SetActive (false);

		}

		public void show()
		{
			oWidget.SetActive (true);
		}

		public void hide()
		{
			oWidget.SetActive (false);
		}
	}
}
