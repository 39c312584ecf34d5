/*
 * At start, clears the top anchor target of this object's UIWidget, if one is present.
 */
using UnityEngine;

namespace SYNEVAN
{
	public class DragWidgetAid :MonoBehaviour
	{
		void Start ()
		{
			UIWidget widget = GetComponent<UIWidget>();

			if (widget != null)
			{
				widget.topAnchor.target = null;
			}
		}

		void Update ()
		{
		
		}

	}
}
