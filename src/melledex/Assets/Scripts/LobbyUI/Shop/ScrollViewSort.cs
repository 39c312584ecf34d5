/*
 * Gives the UIGrid on this object a custom order for its children, based on their
 * GoldTradeInfoMgr. Entries where isUserSellOff is false come first, and ties are ordered by
 * ascending trade ID.
 */
using UnityEngine;

namespace SYNEVAN
{
	public class ScrollViewSort
		:MonoBehaviour
	{
		// Use this for initialization
		void Start ()
		{
			UIGrid grid = transform.GetComponent<UIGrid>();
			
			if (grid != null)
			{
				grid.onCustomSort = sortList;
			}
		}
		
		// Update is called once per frame
		void Update ()
		{
		
		}
		
		int sortList (Transform left, Transform right)
		{
			GoldTradeInfoMgr l_GoldTradeInfo = left.GetComponent<GoldTradeInfoMgr> ();
			GoldTradeInfoMgr r_GoldTradeInfo = right.GetComponent<GoldTradeInfoMgr> ();
			
			// A child without the component compares equal to everything.
			if (l_GoldTradeInfo == null || r_GoldTradeInfo == null) 
			{
				return 0;
			}
			
			bool	isLeft = l_GoldTradeInfo.isUserSellOff ();
			bool	isRight = r_GoldTradeInfo.isUserSellOff ();
			
			if (isLeft == true && isRight == false) {
				return 1;
			} else if (isLeft == false && isRight == true) {
				return -1;
			}
			
			long	tradeIdLeft = l_GoldTradeInfo.getTradeID ();
			long	tradeIdRight = r_GoldTradeInfo.getTradeID ();
			
			// For example, trade IDs 7 and 3 with equal sell-off flags return 1, so 3 is placed
			// before 7.
			if (tradeIdLeft > tradeIdRight) {
				return 1;
			} else if (tradeIdLeft < tradeIdRight) {
				return -1;
			} else {
				return 0;
			}
		}
	}
}
