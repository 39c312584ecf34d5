/*
 * Wraps one decoded server message: the command id, a code and the LitJson data. MessageData gives
 * access to the data by key or converts it to a Newtonsoft JObject.
 */
using LitJson;
using Newtonsoft.Json.Linq;

namespace YZSocket
{
    /// <summary>
    /// 服务器消息
    /// </summary>
    public class Message
    {
        public int cid;

        /// <summary>
        /// SocketClient fills this with the code field of the data object, or 0 when data is null
        /// or not an object.
        /// </summary>
        public int sid;

        /// <summary>
        /// 收到时程序是否在后台
        /// </summary>
        public bool isPause = false;

        private JsonData m_oData;

        public Message(int cid, int sid, JsonData data)
        {
            this.cid = cid;
            this.sid = sid;
            this.m_oData = data;
        }

        public MessageData getJData()
        {
            return new MessageData(m_oData);
        }
    }

    /// <summary>
    /// 消息数据,可作LitJson或Newtonsoft的JSON使用
    /// </summary>
    public class MessageData
    {
        private JsonData m_oData;

        public MessageData(JsonData data)
        {
            m_oData = data;
        }

        public JsonData this[string key]
        {
            get { return m_oData == null ? null : m_oData[key]; }
        }

        public static implicit operator JsonData(MessageData data)
        {
            return data.m_oData;
        }

        public static implicit operator JObject(MessageData data)
        {
            // Serializes and re-parses the data, so the JObject is a separate copy and edits to it
            // do not reach the JsonData. Data that is not an object gives null.
            return data.m_oData == null || !data.m_oData.IsObject ? null : JObject.Parse(data.m_oData.ToJson());
        }

        public override string ToString()
        {
            return m_oData == null ? string.Empty : m_oData.ToJson();
        }
    }
}
