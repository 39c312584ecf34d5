/*
 * Shows one driver slot, switching between an empty panel and a panel with the driver's name,
 * level background and icon. Both setDriverID and OnEnable redraw the slot from m_nDriverID.
 */
using UnityEngine;
using System;
using LitJson;

namespace SYNEVAN
{
	public class PlayerDriver : MonoBehaviour
	{
		public int m_nDriverID;

		public GameObject emptyState;
		public GameObject driverState;
		public UISprite driver_bg;
		public UISprite driverIcon;
		public UILabel driverName;

		public void setDriverID( int nDriverID )
		{
			m_nDriverID = nDriverID;

			updateDriver();
		}

		void OnEnable()
		{
			updateDriver();
		}

		private void updateDriver()
		{
			// An id of zero or below means no driver. In that case only the two panels are
			// toggled, and the name and sprites keep their previous values.
			bool bHasDriver = m_nDriverID > 0;

			emptyState.SetActive( !bHasDriver );
			driverState.SetActive( bHasDriver );

			if ( bHasDriver )
			{
				// The 『 and 』 brackets are stripped from the name. The sprite names add the level
				// or id to a prefix, so id 12 gives "driver12".
				driverName.text = DriverInfo.getInstance().getDriverColorName( m_nDriverID ).Replace("『",string.Empty).Replace("』",string.Empty);
				driver_bg.spriteName = "driver_bg" + DriverInfo.getInstance().GetDriverLevel(m_nDriverID);
				driverIcon.spriteName = "driver" + m_nDriverID;

			}
		}
	}
}
