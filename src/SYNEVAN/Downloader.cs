/*
 * Runs file downloads in the background. DownloadMgr is a singleton holding a locked
 * first-in-first-out queue of DownloadTask and starts three worker threads on the first
 * getInstance call. Each worker runs Downloader.executeDownload, polling the queue, fetching to
 * m_strResPath with WebClientEx, and registering the file with UserTexture under m_strResKey.
 * stopDownload sets a flag that ends every worker loop once its current task is done.
 */
using System;
using System.IO;
using SYNEVAN;
using UnityEngine;
using System.Threading;
using System.Collections.Generic;

namespace SYNEVAN
{	
	public class DownloadTask
	{
		public string m_strUrl;  //下载路径
		public string m_strResPath;  //文件存放路径
        public string m_strResName;  //下载资源名
		public string m_strResKey;  //文件存放Key值，当存放在UserTexture时使用
	}
	/// <summary>
	/// 下载管理
	/// </summary>
	public class DownloadMgr
	{
	    /// <summary>
	    /// Marked volatile so worker threads see the change made by stopDownload without taking a
	    /// lock.
	    /// </summary>
	    private volatile bool m_bStopDownload = false; //是否结束下载
		private Downloader downloader;

		private List<DownloadTask> taskList = new List<DownloadTask>();
		private Thread[] downloadThread = new Thread[3];

		public DownloadMgr()
		{
		}

		private static DownloadMgr _instance = null;
		private static System.Object locker = new System.Object();
		public static DownloadMgr getInstance()
		{
			if (_instance == null) {
                _instance = new DownloadMgr();
                // _instance is assigned before the threads start, so workers calling getInstance
                // get this same manager.
                _instance.initDownloader();
			}
			return _instance;
		}

		private void initDownloader()
		{
			if (downloader == null) {
                downloader = new Downloader();
            }
            //初始化最大下载线程
			for(int i=0; i<3; i++)
			{
				if (downloadThread[i]==null)
				{
				   // All three threads share one Downloader, which holds no fields.
				   downloadThread[i] = new Thread(downloader.executeDownload);	
				   downloadThread[i].Start();
				}
			}
		}
		/// <summary>
		/// 添加下载任务
		/// </summary>
		public void addTask(DownloadTask task)
		{
			// The static locker guards taskList for both callers adding tasks and workers taking
			// them.
			lock (locker) {
			   taskList.Add(task);
			}
		}
        /// <summary>
        /// 取得下载任务
        /// </summary>
        /// <returns></returns>
		public DownloadTask getTask()
		{
			DownloadTask task = null;
			lock(locker) {
				if (taskList.Count > 0) {
					// Oldest task first; returns null when the queue is empty.
					task = taskList[0];
					taskList.RemoveAt(0);
				}
			}
			return task;
		}

        /// <summary>
        /// 是否停止下载
        /// </summary>
        /// <returns></returns>
        public bool isStopDownload()
        {
            return m_bStopDownload;
        }
		/// <summary>
		/// 停止所有下载任务
		/// </summary> 
		public void stopDownload()
        {
            m_bStopDownload = true;
        }
        /// <summary>
        /// Resets the download flag.
        /// </summary>
        private void resetDownloadFlag()
        {
            m_bStopDownload = false;
		}
	}

	/// <summary>
	/// 文件下载器
	/// </summary>
	public class Downloader
	{
		public Downloader()
		{
		}

		/// <summary>
		/// 执行线程下载
		/// </summary>
		public void executeDownload()
		{
			DownloadMgr downloadMgr = DownloadMgr.getInstance();
			while(!downloadMgr.isStopDownload())
			{
				DownloadTask task = downloadMgr.getTask();
				if (task == null) { //队列没有任务
					// Waits 400 ms between polls when the queue is empty, and 50 ms after each
					// finished task.
					Thread.Sleep(400);
				}
				else {
                    this.downloadFile(task);
					Thread.Sleep(50);
				}
			}
		}

		/// <summary>
		/// 下载文件
		/// </summary>
		public void downloadFile(DownloadTask task)
		{
			// An existing file counts as already downloaded and is registered without fetching.
			if (File.Exists(task.m_strResPath)) 
			{				
				UserTexture.addTexture (task.m_strResKey, task.m_strResPath);
				return;
			}
			WebClientEx client = new WebClientEx ();
			try {
				client.DownloadFile(task.m_strUrl, task.m_strResPath);
				UserTexture.addTexture (task.m_strResKey, task.m_strResPath);
			} catch (Exception e) {
				Debug.Log(e.Message);
			}
			client.Dispose();
		}
	}
}
