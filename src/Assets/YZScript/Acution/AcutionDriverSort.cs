/*
 * Gives the UIGrid on the same object a custom order that puts items sold by the user ahead of the
 * rest.
 */
using UnityEngine;

namespace SYNEVAN{
	public class AcutionDriverSort : MonoBehaviour {

		void Start(){
			UIGrid grid = transform.GetComponent<UIGrid>();
			if(grid != null){
				grid.onCustomSort = sortList;
			}
		}
		
		private int sortList(Transform left, Transform right){
			AcutionItem itemLeft = left.GetComponent<AcutionItem>();
			AcutionItem itemRight = right.GetComponent<AcutionItem>();
			if(itemLeft == null || itemRight == null)
				return 0;
			bool isLeftUser = itemLeft.isUserSell();
			bool isRightUser = itemRight.isUserSell();
			// Returns -1 when only left is a user item and 1 when only right is; all other pairs,
			// including rows without an AcutionItem, compare equal.
			if(isLeftUser && ! isRightUser)
				return -1;
			else if(!isLeftUser && isRightUser)
				return 1;
			return 0;
		}
	}
}
