/*
 * Lazily created singleton that holds the public and the world broadcast lists. The getters return
 * the live lists, so callers add and remove items directly and share them.
 */
using System.Collections.Generic;

namespace SYNEVAN
{
    /// <summary>
    /// 一条广播
    /// </summary>
    public class BroadcastItem
    {
        public string m_strContent;         // 广播内容
    }

    /// <summary>
    /// 广播数据:公共广播和世界广播两个列表
    /// </summary>
    public class BroadcastInfo
    {
        private static BroadcastInfo _instance = null;

        private List<BroadcastItem> m_listTotal = new List<BroadcastItem>();     // 公共广播
        private List<BroadcastItem> m_listWorld = new List<BroadcastItem>();     // 世界广播

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static BroadcastInfo getInstance()
        {
            if (_instance == null)
            {
                _instance = new BroadcastInfo();
            }
            return _instance;
        }

        public List<BroadcastItem> getTotalBroadcastItemList()
        {
            return m_listTotal;
        }

        public List<BroadcastItem> getWorldBroadcastItemList()
        {
            return m_listWorld;
        }
    }
}
