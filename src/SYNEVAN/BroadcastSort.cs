/*
 * Gives the UIGrid on the same object a custom sort that orders child rows by the ID held in each
 * row's BroadcastInfoMgr, smallest first.
 */
using SYNEVAN;
using UnityEngine;

namespace SYNEVAN
{	
	/// <summary>
	/// 广播排序类
	/// </summary>
	public class BroadcastSort : MonoBehaviour
	{
		// Use this for initialization
		void Start ()
	    {
		
		}
		void Awake ()
	    {
	        UIGrid grid = transform.GetComponent<UIGrid>();
			if (grid != null) {
				grid.onCustomSort = sortList;
			}
		}
		// Update is called once per frame
		void Update ()
	    {	
			
		}
		/// <summary>
		/// Returns -1, 0 or 1; for example, IDs 5 and 9 give -1, so the row with ID 5 comes first.
		/// </summary>
		private int sortList(Transform left, Transform right){
			long leftID = left.GetComponent<BroadcastInfoMgr> ().getBroadcastID ();
			long rightID = right.GetComponent<BroadcastInfoMgr> ().getBroadcastID ();
			if (leftID < rightID) return -1;
			else if (leftID == rightID)	return 0;
			else return 1;
		}
	}
}
