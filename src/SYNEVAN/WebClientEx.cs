/*
 * WebClient in which each request gets Timeout milliseconds (10000 by default, that is 10 s)
 * before it is sent.
 */
using System;
using System.Net;

namespace SYNEVAN
{
    /// <summary>
    /// 带超时的WebClient,用于下载线程
    /// </summary>
    public class WebClientEx : WebClient
    {
        public int Timeout = 10000;

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            request.Timeout = Timeout;
            return request;
        }
    }
}
