/*
 * Displays the stored messages as rows in an NGUI grid. Each time the object is enabled, the grid
 * is emptied and refilled from a copy of MessageInfo's list. Deleting or receiving a message
 * switches the object off and on again, which runs that rebuild once more.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SYNEVAN 
{
    public class MessageList : MonoBehaviour 
    {
        public GameObject grid;
        public GameObject messagePrefabs;

        private UIGrid uiGrid;

        MessageInfo msgInfo;
        private bool bInitFinished;

        void Awake()
        {
            if (grid == null || messagePrefabs == null)
            {
                Debug.LogError("the message list's grid or prefabs didn't set yet");
            }

            if (uiGrid == null)
            {
                uiGrid = grid.GetComponent<UIGrid>();
            }

            if (msgInfo == null)
            {
                msgInfo = MessageInfo.getInstance();
            }
        }

        // Use this for initialization
        void Start()
        {

        }

        void OnEnable()
        {
            bInitFinished = false;
            clearList();
            initList();
            bInitFinished = true;
        }

        // Update is called once per frame
        void Update()
        {

        }

        void clearList()
        {
            // Destroy takes effect only at the end of the frame, so DetachChildren removes the
            // rows from the grid at once, before initList adds new ones.
            if (uiGrid != null && grid != null)
            {
                BetterList<Transform> childList = uiGrid.GetChildList();
                for (int i = 0; i < childList.size; ++i)
                {
                    DestroyObject(childList[i].gameObject);
                }

                if (childList.size > 0)
                {
                    grid.gameObject.transform.DetachChildren();
                }

            }

            // Resets the grid's parent to its local origin so the rebuilt list starts from its
            // initial offset.
            Transform gridParent = grid.transform.parent;
            if (gridParent != null)
            {
                gridParent.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            }
        }

        void initList()
        {
            if (msgInfo == null)
            {
                msgInfo = MessageInfo.getInstance();
            }

            List<MyMessageItem> messageList = msgInfo.getMessageList();
            for (int i = 0; i < messageList.Count; i++)
            {
                MyMessageItem item = messageList[i];
                GameObject child = NGUITools.AddChild(grid, messagePrefabs);
                child.GetComponent<MessageInfoMgr>().setMessageInfo(item);
            }

            uiGrid.Reposition();
        }

        /// <summary>
        /// Deletes the message by the id its row holds, in MessageInfo and the database, then
        /// destroys the row. Switching the object off and on re-runs OnEnable, which rebuilds the
        /// grid from the store.
        /// </summary>
        void deleteMessageItem(GameObject item)
        {
            long nMsgId = item.GetComponent<MessageInfoMgr>().getMessageID();
            if (msgInfo != null)
            {
                msgInfo.deleteMessage(nMsgId);
            }

            if (uiGrid != null)
            {
                Object.Destroy(item);
                uiGrid.repositionNow = true;
                uiGrid.Reposition();
                gameObject.SetActive(false);
                gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Adds a row for the given item; the off-and-on switch then rebuilds the whole grid from
        /// MessageInfo's list.
        /// </summary>
        void ReceivUserMessage(MyMessageItem item)
        {
            GameObject messageObj = NGUITools.AddChild(grid, messagePrefabs);
            messageObj.GetComponent<MessageInfoMgr>().setMessageInfo(item);
            uiGrid.Reposition();
            gameObject.SetActive(false);
            gameObject.SetActive(true);
        }
    }
}
