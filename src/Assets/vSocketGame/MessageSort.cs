/*
 * Makes the UIGrid on this object order its children by message ID, highest first. Awake installs
 * the comparer, so a UIGrid must already be present.
 */
using UnityEngine;

namespace SYNEVAN
{ 
    public class MessageSort : MonoBehaviour 
    {
        // Use this for initialization
        void Awake()
        { 
            UIGrid uiGrid = gameObject.GetComponent<UIGrid>();
            uiGrid.onCustomSort = sortList;
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Each child needs a MessageInfoMgr. For IDs 3 and 7, left 3 is smaller and the method
        /// returns 1, so 7 is placed before 3; equal IDs return -1.
        /// </summary>
        int sortList(Transform tfLeft, Transform tfRight)
        {
            long leftMsgID = tfLeft.GetComponent<MessageInfoMgr>().getMessageID();
            long rightMsgID = tfRight.GetComponent<MessageInfoMgr>().getMessageID();
            if (leftMsgID < rightMsgID)
            {
                return 1;
            }
            return -1;
        }
    }
}
