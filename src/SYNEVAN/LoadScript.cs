/*
 * Startup update screen. On a first install it copies six bundled asset packs from the loader's
 * pack path into its resource path. It then reads the stored version JSON and asks the remote
 * resource URL for the current list. Resources whose md5 differs from the local file's hash are
 * downloaded one at a time, checked against their md5 and recorded in the version JSON. When
 * nothing is left to fetch, the login scene is loaded. Update reads the shared www field to drive
 * the progress bar, and count tracks how many pack copies are still pending.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadScript : MonoBehaviour
{
    public GameObject loadView;

    /// <summary>
    /// Its width is pro_width scaled by download progress, for example 0.5 gives 920 * 0.5 = 460
    /// pixels and the tips label shows "50%".
    /// </summary>
    public UIWidget progress;

	/// <summary>
	/// Only the per-file download coroutine sets this; it is set back to null after each file, so
	/// the bar stops moving between files.
	/// </summary>
	private WWW www;

    private int totalFile;

    private int pro_width = 920;

	private Loader loader;
/**
 * 资源版本
 */
	private Hashtable verMap = new Hashtable();
    /**
     * 资源变化率
     */
    private string resrate;

    public GameObject loadTxt;

    public GameObject checkTxt;

	public UILabel tips;

	private LitJson.JsonData oldVersion;
	// Use this for initialization
	private void Start()
	{
		loader = Loader.GetInstance();
		// Paths must be set before check, because CopyDirectory reads PackPath and ResourcePath
		// straight away.
		loader.setPath(Application.dataPath,Application.persistentDataPath);
		check ();
	}

	// Update is called once per frame
	void Update ()
	{
		if(www!=null&&!www.isDone)
		{
			progress.width = (int)(pro_width*www.progress);
            tips.text = string.Format("{0}%", (int)(www.progress * 100));
        }
	}
	/**
	 * 拷贝资源文件
	 */
	private void CopyDirectory()
	{
		string path = loader.PackPath;
		string tPath = loader.ResourcePath;

		//如果目标文件夹有资源说明已经安装，那么直接跳过版本验证
		if (File.Exists(tPath + "/version.txt"))
		{
			YZDebug.Log("skip copy assets");
			//继续check更新
			checkDownload();
			return;
		}

		WWW w = new WWW(path + "/version.txt");
		

        // Spins on the main thread until the bundled version.txt has been read.
        while (!w.isDone) { }

		if (string.IsNullOrEmpty(w.error))
		{
			// version.txt is written before the packs are copied, which marks the install for any
			// later start.
			File.WriteAllBytes(tPath + "/version.txt", w.bytes);
			string version = w.text;
			w.Dispose();
			if (!string.IsNullOrEmpty(version))
			{
                string[] resPack = {"hallres.unity3d", "gameres.unity3d", "commonres.unity3d", "1sence.unity3d", "loginsence.unity3d", "gamesence.unity3d" };
                // Set to six before any coroutine starts; each copy decrements it, and only the
                // one that brings it to zero calls checkDownload.
                count = resPack.Length;
				foreach (string res in resPack)
				{
					string _path = path + "/" + res;
					string _tPath = tPath + "/" + res;
					StartCoroutine (copyResource (_path, _tPath));
				}
			}
			else
			{
				checkDownload ();
			}
		}
		else
		{
			w.Dispose();
			checkDownload ();
		}
		
	}

	int count;

    /// <summary>
    /// 通过协程的方式拷贝资源
    /// </summary>
    /// <param name="path"></param>
    /// <param name="tPath"></param>
    /// <returns></returns>
    private IEnumerator copyResource(string path, string tPath)
    {

        FileInfo info = new FileInfo(tPath);

		// A target file that already exists is kept as it is but still counts down.
		if(!info.Exists)
		{
			YZDebug.Log("do copy:"+path+"---->"+tPath);
			WWW load = new WWW(path);
	        yield return load;
	        File.WriteAllBytes(tPath, load.bytes);
            load.Dispose();
		}
        YZDebug.Log ("copyResource:"+path+"---->"+tPath);
        count--;
        if (count == 0)
        {
            checkDownload();
        }
    }

	private void check()
	{
		CopyDirectory();
	}
	
	/**
	 * 检查开始下载资源
	 */
	private void checkDownload()
	{
	    YZDebug.Log("checkDownload:!");
		string str = loader.readVersion();
		try{

		if(!string.IsNullOrEmpty(str))//如果存储的有版本JSON
		{

			oldVersion = LitJson.JsonMapper.ToObject(str);
			if(oldVersion!=null&&oldVersion.Count>0)//如果版本JSON有数据
			{
				//遍历版本数据
				for(int i = 0 , count = oldVersion.Count;i<count;i++)
				{
					// Each stored entry feeds verMap (resname to md5); resrate ends up holding the
					// last entry's value.
					LitJson.JsonData data = oldVersion[i];
					 resrate = ConvertUtil.ToString(data["resrate"]); 
					
	          		// Hashtable.Add throws on a duplicate resname; the empty catch then stops the
	          		// loop, and loadRemoteResource still runs.
	          		verMap.Add(ConvertUtil.ToString(data["resname"]),ConvertUtil.ToString(data["md5"]));
				}
			}

		}
		}catch(Exception){}

		loadRemoteResource ();


	}

    /// <summary>
    /// 开始下载服务器资源
    /// </summary>
    private void loadRemoteResource()
	{
		 
		 StartCoroutine(loadVersionJson());
		
	}
	private void  showTips(string str){

    }
    /// <summary>
    /// 加载服务器版本文件
    /// </summary>
    /// <returns></returns>
	IEnumerator loadVersionJson()
	{

        int w = Screen.width;
        int h = Screen.height;
        // Screen size goes into the query, for example a 1920x1080 screen adds
        // "&w=1920&h=1080&v=2".
        string url = YZSocket.Constant.REMOTE_RESOURCE_URL + "&w=" + w + "&h=" + h + "&v=2";
		if(!string.IsNullOrEmpty(resrate)){
           url+="&resrate=" + resrate;
		}
        
        YZDebug.Log(" load server version url:" + url);

		WWW www = new WWW(url);

		yield return www;
        string error = www.error;
        if (string.IsNullOrEmpty(error)&&!string.IsNullOrEmpty(www.text))
        {
            LitJson.JsonData resList = LitJson.JsonMapper.ToObject(www.text);
            www.Dispose();

            // A reply that is not an array, or is empty, skips updating and goes to the login
            // scene.
            if (!resList.IsArray||resList.Count==0)
            {
                loader.LoadLoginSence(this);
                yield break;
            }
            if (resList.IsArray&&resList.Count>0)
            {
                LitJson.JsonData changeResList = new LitJson.JsonData();
                for (int i = 0; i < resList.Count; i++)
                {
                    LitJson.JsonData newRes = resList[i];

					string name =ConvertUtil.ToString(newRes["resname"]);
					string md5 =  ConvertUtil.ToString(newRes["md5"]);

                    // Names that would resolve outside the resource directory are skipped and not
                    // downloaded.
                    if (!isInResourcePath(name))
                    {
                        YZDebug.Log("skip resource with invalid name:" + name);
                        continue;
                    }

                    // Only entries whose server md5 differs from the hash of the local file are
                    // queued.
                    if (!md5.Equals(loader.getFileHash(loader.ResourcePath + "/" + name)))
                    {
                        changeResList.Add(newRes);
                    }
                }
                totalFile = changeResList.IsArray ? changeResList.Count : 0;

                YZDebug.Log("will down files:" + totalFile);
                
                if (totalFile>0)
                {
                    checkTxt.SetActive(false);
                    loadTxt.SetActive(true);
                    loadView.SetActive(true);
                    StartCoroutine(loadRemoteResource(changeResList, 0));
                }
                else
                {
                                      
                    // Waits half a second before moving on to the login scene when nothing
                    // changed.
                    yield return new WaitForSeconds(0.5f);

                        //无需更新，直接回调
                        loader.LoadLoginSence(this);
						yield break;
                }
                
            }
        }
        else
        {
            www.Dispose();
            YZDebug.Log("load version from server failed");
            // A failed request or an empty body starts the whole version request again straight
            // away.
            loadRemoteResource();
        }
    }
    /// <summary>
    /// 资源名是否位于资源目录之内
    /// </summary>
    private bool isInResourcePath(string name)
    {
        if (string.IsNullOrEmpty(name)) return false;
        try
        {
            // The base is made absolute with one trailing separator, so a sibling such as "res2"
            // can't pass as a prefix of "res".
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(loader.ResourcePath) ? "." : loader.ResourcePath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(Path.Combine(basePath, name));
            // With base "/d/res/", "a.unity3d" passes, "../x" resolves to "/d/x" and fails, and
            // "." resolves to the base itself, so its length check fails.
            return target.StartsWith(basePath, StringComparison.Ordinal) && target.Length > basePath.Length;
        }
        catch (Exception)
        {
            return false;
        }
    }
    /// <summary>
    /// 加载新增的模块
    /// </summary>
    /// <returns></returns>
    IEnumerator loadRemoteResource(LitJson.JsonData resList ,int idx)
    {
        // Files are fetched in sequence: each finished entry starts a new coroutine for idx + 1.
        LitJson.JsonData data = resList[idx];
        string url = ConvertUtil.ToString(data["downurl"]);
        YZDebug.Log ("down "+idx+" files, path" + url);

        www = new WWW(url);

        yield return www;
		
		bool downSucc = false;
        string name = ConvertUtil.ToString(data["resname"]);

		string resMD5 = ConvertUtil.ToString(data["md5"]).ToLower();
		if (www.isDone&&string.IsNullOrEmpty(www.error)) {

			byte[] bytes = www.bytes;
			// loader.save writes the bytes and returns an md5 that must equal the listed one for
			// the file to count as downloaded.
			string md5 = loader.save(name, bytes,bytes.Length);

			downSucc = md5.Equals(resMD5);
		}

        www.Dispose();
		www = null;
		tips.text = "100%"; 

        if (downSucc)
        {
			// The version JSON is rewritten after every successful file, so finished downloads are
			// kept even if a later one stops.
			updateVersionData(data);
                    YZDebug.Log("write version:"+LitJson.JsonMapper.ToJson(oldVersion));
            loader.writeVersion(LitJson.JsonMapper.ToJson(oldVersion));
            //完成了
            if (resList.Count > idx + 1)
            {
				StartCoroutine(loadRemoteResource(resList, idx + 1));
            }
            else
            {
                loader.LoadLoginSence(this);
            }
        }
        else
        {
            // On an error or an md5 mismatch, the same entry is requested again.
            StartCoroutine(loadRemoteResource(resList, idx));
        }
        
    }
    /// <summary>
    /// 更新版本json
    /// </summary>
    /// <param name="data"></param>
    void updateVersionData(LitJson.JsonData data)
    {
        if (oldVersion==null){
            oldVersion = new LitJson.JsonData();
        }

        // A freshly created JsonData is not yet an array, so count stays 0 and the entry is
        // appended.
        int count = oldVersion.IsArray ? oldVersion.Count : 0;

		string name = ConvertUtil.ToString(data["resname"]);
		string md5 = ConvertUtil.ToString(data["md5"]);
		string resrate = ConvertUtil.ToString(data["resrate"]);

        for (int i = 0; i < count; i++)
        {
			string old_name = ConvertUtil.ToString(oldVersion[i]["resname"]);
			// A matching resname has its md5 and resrate updated in place; otherwise the whole
			// server entry, downurl included, is appended.
			if (name.Equals(old_name))
            {
                oldVersion[i]["md5"] = md5;
                oldVersion[i]["resrate"] = resrate;
                return;
            }
        }
        oldVersion.Add(data);
    }
}
