/*
 * Swaps the visible widget by hiding the current one, showing the requested one and remembering
 * it.
 */
using UnityEngine;

namespace SYNEVAN
{
	public class tabWidget : MonoBehaviour
	{
		public GameObject currentWidget;
		public void switchToWidget(GameObject oWidget)
		{
			if(oWidget != currentWidget)
			{
				currentWidget.SetActive(false);
				oWidget.SetActive(true);
				currentWidget = oWidget;
			}
		}
	}
}
