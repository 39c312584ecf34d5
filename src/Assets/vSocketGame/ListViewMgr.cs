/*
 * Shows one of two assigned objects at a time: the grid, or the other object in the opposite
 * state.
 */
using UnityEngine;

namespace SYNEVAN
{ 
    public class ListViewMgr : MonoBehaviour 
    {
        public GameObject grid;
        public GameObject other;

        // Use this for initialization
        void Awake()
        {
            if (grid == null || other == null)
            {
                Debug.LogError(" the scrollview didn't set the grid or other");
            }
        }

        /// <summary>
        /// Passing true activates grid and hides other, and false does the reverse; a missing
        /// reference is skipped.
        /// </summary>
        public void showListView(bool bShowGrid)
        {
            if (other != null)
            {
                other.SetActive(!bShowGrid);
            }

            if (grid != null)
            {
                grid.SetActive(bShowGrid);
            }
        }
    }
}
