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
			PointLotteryItem posA = left.GetComponent<PointLotteryItem> ();
			PointLotteryItem posB = right.GetComponent<PointLotteryItem> ();
			
			if (posA == null || posB == null) {
				return 0;
			}
			
			if (posA.m_nResultID >= posB.m_nResultID) {
				return -1;
			}else if (posA.m_nResultID == posB.m_nResultID) {
				return 0;
			}
			
			return 1;
		}
	}
}
