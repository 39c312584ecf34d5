/*
 * Confirmation dialog for removing a friend. setFriendInfo stores the friend item, OnEnable writes
 * a prompt naming that friend into the "content" label, and ok passes the stored item to
 * FriendList.executeDeleteFriend, then hides this dialog and the friend info widget. setFriendInfo
 * has to run before the dialog is activated, because OnEnable reads the stored name.
 */
using System;
using UnityEngine;

namespace SYNEVAN
{
    public class DeleteFriendWidget : MonoBehaviour
    {
        public GameObject friendList;
        public GameObject friendInfoWidget;

        private FriendItem m_oItemInfo;

        private Transform labContent;

        void Awake()
        {
            if(friendList == null || friendInfoWidget == null)
            {
                Debug.LogError("the are some object  not tos set ");
            }

            if(labContent == null)
            {
                labContent = transform.FindChild("content");
            }
        }

        void Start()
        {
        }

        void OnEnable()
        {
            string strAlert = String.Format("您确定要删除好友\"{0}\"吗？", m_oItemInfo.m_strName);
            if(labContent != null)
            {
                labContent.GetComponent<UILabel>().text = strAlert;
            }
        }

        void Update()
        {
        }

        /// <summary>
        /// A null item is ignored, so the friend stored by an earlier call stays in place.
        /// </summary>
        public void setFriendInfo(FriendItem item)
        {
            if(item == null)
            {
                return;
            }
            m_oItemInfo = item;
        }

        public void cancle()
        {
            this.gameObject.SetActive(false);
        }

        public void ok()
        {
            if(friendList != null)
            {
                friendList.GetComponent<FriendList>().executeDeleteFriend(m_oItemInfo); 
            }
            this.gameObject.SetActive(false);
            friendInfoWidget.SetActive(false);
        }
    }
}
