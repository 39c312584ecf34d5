/*
 * At Start, hooks a comparer into the UIGrid on the same object, if there is one, so its children
 * are ordered by the result ID on their PointLotteryItem.
 */
using UnityEngine;

namespace SYNEVAN
{
	public class PointsLotterySort : MonoBehaviour {
		
		public PointsLotterySort()
		{
		}

		// Use this for initialization
		void Start () {
			UIGrid grid = transform.GetComponent<UIGrid> ();
			
			if (grid != null) {
				grid.onCustomSort = this.sortList;
			}
		}
		
		int sortList(Transform left, Transform right) {
			PointLotteryItem itemA = left.GetComponent<PointLotteryItem> ();
			PointLotteryItem itemB = right.GetComponent<PointLotteryItem> ();
			
			if (itemA == null || itemB == null) {
				return 0;
			}
			
			// A child with a larger result ID sorts before one with a smaller ID, which gives a
			// descending order.
			if (itemA.m_nResultID >= itemB.m_nResultID) {
				return -1;
			}else if (itemA.m_nResultID == itemB.m_nResultID) {
				return 0;
			}
			
			return 1;
		}
	}
}
