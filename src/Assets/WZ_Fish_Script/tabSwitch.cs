/*
 * Shows destTab and hides the previous tab; currentTab must be assigned beforehand.
 */
using UnityEngine;

public class tabSwitch : MonoBehaviour
{
	public GameObject currentTab;
	public void switchToTab(GameObject destTab)
	{
		if(currentTab != destTab)
		{
			currentTab.SetActive(false);
			destTab.SetActive(true);
			currentTab = destTab;
		}
	}
}
