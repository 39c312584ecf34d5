/*
 * Sends log messages unchanged to Unity's Debug.Log console output.
 */
using UnityEngine;

namespace YZDedug
{
    /// <summary>
    /// 调试日志
    /// </summary>
    public class YZDebug
    {
        public static void Log(object message)
        {
            Debug.Log(message);
        }
    }
}
