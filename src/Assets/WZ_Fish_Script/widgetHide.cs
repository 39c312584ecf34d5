/*
 * Hides its own game object whenever it receives a click.
 */
using UnityEngine;

namespace SYNEVAN
{
	public class widgetHide : MonoBehaviour
	{
	
		void OnClick()
		{
			
			gameObject.SetActive(false);
		}
	}
}
