using System.Collections;
using System;
namespace SYNEVAN
{
    /// <summary>
    /// 需要与服务器交互的命令
    /// </summary>
    public class SynTask
    {
        /// <summary>
        /// 命令ID
        /// </summary>
        public int m_nCmdID;
        /// <summary>
        /// 构建命令参数
        /// </summary>
        public Func<Hashtable> m_funParam;

        public SynTask(int nCmdID, Func<Hashtable> funParam)
        {
            this.m_nCmdID = nCmdID;
            this.m_funParam = funParam;
        }
    } //end class SynTask
} //end namespace SYNEVAN
