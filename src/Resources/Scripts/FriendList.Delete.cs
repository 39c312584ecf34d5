/*
 * Sends the delete-friend request 2003 with the user's own uid and the friend's uid, then shows
 * the loading widget. On reply, it hides the loading widget, shows a result tip, and broadcasts
 * deleteFriendFinished with the friend id to child components.
 */
using System.Collections;
using LitJson;

namespace SYNEVAN
{
    /// <summary>
    /// 好友列表: 删除好友确认框(DeleteFriendWidget)确定后的删除
    /// </summary>
    public partial class FriendList
    {
        /// <summary>
        /// 删除好友, 成功后从列表里删掉
        /// </summary>
        public void executeDeleteFriend(FriendItem item)
        {
            if (item == null)
            {
                return;
            }

            // Removing the handler before adding it keeps a single registration when delete is
            // called repeatedly.
            NetworkMgr.removeNetworkDelegate(2003, deleteFriendCallback);
            NetworkMgr.addNetworkDelegate(2003, deleteFriendCallback);

            Hashtable ht = new Hashtable();
            ht.Add("uid", UserInfo.getInstance().getUserId());
            ht.Add("fuid", item.m_nFriendID);
            sclient.send(2003, ht);

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        private void deleteFriendCallback(JsonData data)
        {
            // Unregistered on the first reply, so each request handles one response.
            NetworkMgr.removeNetworkDelegate(2003, deleteFriendCallback);
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
            if (data == null || data["code"] == null)
            {
                return;
            }

            int code = ConvertUtil.ToInt32(data["code"]);
            long nFriendID = ConvertUtil.ToInt64(data["fuid"]);
            // Success requires code 1 and a nonzero fuid in the reply.
            if (code == 1 && nFriendID != 0)
            {
                TipsWidget.showTip("删除好友成功");
                BroadcastMessage("deleteFriendFinished", nFriendID, UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                TipsWidget.showTip("删除好友失败");
            }
        }
    }
}
