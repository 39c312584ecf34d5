/*
 * Binds one message item to a list entry by storing its ID, writing its text to the child label
 * named info, and re-anchoring the entry's sprite. Deleting passes the entry up the hierarchy.
 */
using UnityEngine;

namespace SYNEVAN
{ 
    public class MessageInfoMgr : MonoBehaviour 
    {

        private long m_nMsgID;

        private Transform labInfo;

        // Use this for initialization
        void Awake()
        {
            if (labInfo == null)
            {
                // If no child is named info, labInfo stays null and setMessageInfo skips writing
                // the text.
                labInfo = transform.FindChild("info");
            }
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void setMessageInfo(MyMessageItem item)
        {
            m_nMsgID = item.m_nMessageID;
            if (labInfo != null)
            {
                labInfo.GetComponent<UILabel>().text = item.m_strMessage;
            }

            UISprite spt = gameObject.GetComponent<UISprite>();
            spt.SetAnchor(gameObject.transform.parent.parent);
            // Clearing the top and bottom targets keeps only the left and right anchors on the
            // grandparent, so the vertical position stays free.
            spt.bottomAnchor.target = null;
            spt.topAnchor.target = null;
            
        }

        public long getMessageID()
        {
            return m_nMsgID;
        }

        public void deleteMessage()
        {
            transform.SendMessageUpwards("deleteMessageItem", gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
