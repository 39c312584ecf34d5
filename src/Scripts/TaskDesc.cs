/*
 * Holds four text fields describing a task; it has no behaviour of its own.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class TaskDesc
    {
        public string strName;
        public string strDetail;
        public string strPrize;
        public string strDriver;
    }
}
