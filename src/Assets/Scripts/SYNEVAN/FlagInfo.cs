using System.Collections.Generic;

namespace SYNEVAN
{
    /// <summary>
    /// 新标记信息,随 updateNewFlag 广播
    /// </summary>
    public class FlagInfo
    {
        public string strKey;                                   // 标记名
        public int nValue;                                      // 标记值
        public List<string> childList = new List<string>();     // 子标记名
    }
}
