/*
 * Turns JSON notice records into NoticeItem entries and keeps only those whose time window
 * contains the current local time. addNoticeInfo reads title, content, start and end times and id,
 * cuts each time string to the 19 characters of the "yyyy-MM-dd HH:mm:ss" format, then calls
 * parserNoticeTime, which fills the DateTime fields and decides whether the item is stored.
 * getInstance lazily creates one static NoticeInfo. Callers read the stored list through
 * getNoticeCount and getNoticeItem and empty it with clear.
 */
using System;
using System.Collections;
using System.Globalization;

namespace SYNEVAN
{
    public class NoticeItem
    {
        public string   m_strTitle;         // 公告标题
        public string   m_strContent;       // 公告内容
        public string   m_strStartTime;     // 公告开始时间
        public string   m_strEndTime;       // 公告结束时间
        public int      m_nID;              // 公告ID

        public DateTime m_dtStart;         // 公告开始时间
        public DateTime m_dtEnd;           // 公告结束时间

        public NoticeItem()
        {
            
        }
        // 检测公告的时间范围
        public bool parserNoticeTime()
        {
            // A fixed en-US culture makes parsing independent of the device's regional settings.
            System.IFormatProvider formatCulture = new CultureInfo("en-US", true);

            String strFormat = "yyyy-MM-dd HH:mm:ss";
            try
            {
                m_dtStart = DateTime.ParseExact(m_strStartTime,strFormat,formatCulture,DateTimeStyles.AllowWhiteSpaces);
                m_dtEnd = DateTime.ParseExact(m_strEndTime,strFormat,formatCulture,DateTimeStyles.AllowInnerWhite);
                DateTime timeNow = System.DateTime.Now;
                // Both ends are inclusive: with start 10:00:00 and end 12:00:00, a current time of
                // exactly 12:00:00 still counts as active.
                if( timeNow.CompareTo(m_dtStart) >= 0 && timeNow.CompareTo(m_dtEnd) <= 0)
                {
                    return true;
                }
            }
            catch(Exception e)
            {
                // A null time string or one that does not match the format lands here and the
                // method returns false, so the item is not kept.
                UnityEngine.Debug.Log(e.ToString());
            }
            return false;
        }
 
    };
    // 公告信息
    public class NoticeInfo
    {
        protected static NoticeInfo _instance = null;
        public static NoticeInfo getInstance()
        {
            if (_instance == null)
            {
                _instance = new NoticeInfo();
            }
            return _instance;
        }

        /// <summary>
        /// Separate from the notice list; clear does not reset it.
        /// </summary>
        private bool m_bMatch = false;
        private  ArrayList m_arrayNoticeItem = new ArrayList();

        public NoticeInfo()
        {
            
        }
        // 解析公告
        public void addNoticeInfo(Newtonsoft.Json.Linq.JObject dataItem)
        {
            NoticeItem item = new NoticeItem();
            Newtonsoft.Json.Linq.JToken outValue;
            if(dataItem.TryGetValue("title",out outValue))
            {
                item.m_strTitle = outValue.ToString();
            }
            if(dataItem.TryGetValue("content",out outValue))
            {
                item.m_strContent = outValue.ToString();
            }
            if(dataItem.TryGetValue("starttime",out outValue))
            {
                item.m_strStartTime = outValue.ToString();
                // Remove(19) drops everything after the seconds field so the string fits the exact
                // parse format; a value shorter than 19 characters throws out of addNoticeInfo.
                item.m_strStartTime = item.m_strStartTime.Remove(19);
            }
            if(dataItem.TryGetValue("endtime",out outValue))
            {
                item.m_strEndTime = outValue.ToString();
                item.m_strEndTime = item.m_strEndTime.Remove(19);
            }
            if(dataItem.TryGetValue("id",out outValue))
            {
                // A missing id leaves 0; a non-numeric id throws here and the item is not added.
                item.m_nID = int.Parse(outValue.ToString());
            }
            // Items whose window has not started, has ended, or failed to parse are dropped
            // silently.
            if(item.parserNoticeTime())
            {
                m_arrayNoticeItem.Add(item);
            }
        }
        // 获取公告数量
        public int getNoticeCount()
        {
            if(m_arrayNoticeItem != null)
                return m_arrayNoticeItem.Count;
            return 0;
        }
        // 获取公告信息
        public NoticeItem getNoticeItem(int nIndex)
        {
            // Out-of-range indexes return null instead of throwing.
            if(m_arrayNoticeItem == null || nIndex < 0 || nIndex >= m_arrayNoticeItem.Count)
            {
                return null;
            }
            return (NoticeItem)m_arrayNoticeItem[nIndex];
        }

        // 设置是否显示比赛
        public void setMatchState(bool bMatch)
        {
            m_bMatch = bMatch;
        }
        public bool getMatchState()
        {
            return m_bMatch;
        }

        public void clear()
        {
            m_arrayNoticeItem.Clear();
        }
    }
}
