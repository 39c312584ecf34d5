/*
 * Keeps the last twenty chat lines and rewrites the whole label each time a line is added.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 牌局聊天: 房间里的聊天记录
/// </summary>
public class ChatWidgetScript : MonoBehaviour
{
    public UILabel lbl_history;

    private List<string> m_listHistory = new List<string>();
    private const int MAX_HISTORY = 20;

    /// <summary>
    /// 记下一条聊天, 表情记为[表情]
    /// </summary>
    public void addHistory(string strName, string strMsg, bool boy)
    {
        // Messages starting with ::face:: are replaced by a placeholder. Names use NGUI colour
        // tags, blue for boy and pink otherwise, closed by [-].
        string strContent = strMsg.StartsWith("::face::") ? "[表情]" : strMsg;
        m_listHistory.Add(string.Format("{0}{1}[-]: {2}", boy ? "[3a9dff]" : "[ff6ca8]", strName, strContent));
        // When the 21st line is added, the oldest line is dropped.
        if (m_listHistory.Count > MAX_HISTORY)
        {
            m_listHistory.RemoveAt(0);
        }
        lbl_history.text = string.Join("\n", m_listHistory.ToArray());
    }

    public void reset()
    {
        m_listHistory.Clear();
        lbl_history.text = string.Empty;
        gameObject.SetActive(false);
    }
}
