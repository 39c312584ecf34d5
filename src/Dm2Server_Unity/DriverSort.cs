/*
 * Orders the children of this object's UIGrid by driver type ID, then by driver ID, by installing
 * a comparison as the grid's custom sort when the component starts.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class DriverSort : MonoBehaviour
    {
        void Start()
        {
            UIGrid grid = gameObject.GetComponent<UIGrid>();
            grid.onCustomSort = sortList;
        }

        /// <summary>
        /// Returns -1 only when the left item has a lower type ID, or the same type ID and a lower
        /// driver ID; every other case returns 1.
        /// </summary>
        int sortList(Transform tfLeft, Transform tfRight)
        {
            DriverItem leftItem = tfLeft.GetComponent<DriverItem>();
            DriverItem rightItem = tfRight.GetComponent<DriverItem>();

            int nLT = leftItem.getDriverTypeID();
            int nRT = rightItem.getDriverTypeID();
            if (nLT < nRT)
            {
                return -1;
            }
            else if (nLT == nRT)
            {
                long nLID = leftItem.getDriverID();
                long nRID = rightItem.getDriverID();
                if (nLID < nRID)
                {
                    return -1;
                }
            }

            return 1;
        }
    }
}
