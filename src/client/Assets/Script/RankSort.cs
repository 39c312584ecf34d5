/*
 * Makes the UIGrid on the same object order its rows by ascending rank ID through a custom
 * comparison set in Start.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class RankSort : MonoBehaviour
    {

        public RankSort()
        {
        }

        // Use this for initialization
        void Start()
        {
            UIGrid grid = gameObject.GetComponent<UIGrid>();
            grid.onCustomSort = sortList;
        }

        // Update is called once per frame
        void Update()
        {

        }


        /// <summary>
        /// Compares the rows' RankItemInfoMgr rank IDs: left 1 and right 3 give -1, so rank 1 comes
        /// first; equal IDs give 1.
        /// </summary>
        int sortList(Transform tfLeft, Transform tfRight)
        {
            int nRankIDLeft = tfLeft.GetComponent<RankItemInfoMgr>().getRankID();
            int nRankIDRight = tfRight.GetComponent<RankItemInfoMgr>().getRankID();
            if( nRankIDLeft < nRankIDRight )
            {
                return -1;
            }
            return 1;
        }
    }
}
