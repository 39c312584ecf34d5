/*
 * At Awake, activates or hides its GameObject according to the user's points-lottery-open flag.
 */
using UnityEngine;

namespace SYNEVAN
{
	public class PointsLotteryState : MonoBehaviour {
	
		public PointsLotteryState()
		{
		}
		
		void Awake () {
			bool bShowPointsLottery = UserInfo.getInstance().m_bOpenPointsLottery;
			
			gameObject.SetActive(bShowPointsLottery);
		}
	}
}
