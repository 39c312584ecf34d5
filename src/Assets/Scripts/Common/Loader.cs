using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// 资源与场景加载器
/// </summary>
public class Loader
{
    private static Loader instance;

    private string m_strPackPath = string.Empty;
    private string m_strResourcePath = string.Empty;
    private bool m_bGameLoading = false;

    public static Loader GetInstance()
    {
        if (instance == null)
        {
            instance = new Loader();
        }
        return instance;
    }

    /// <summary>
    /// 安装包内资源路径
    /// </summary>
    public string PackPath
    {
        get { return m_strPackPath; }
    }

    /// <summary>
    /// 可写资源路径
    /// </summary>
    public string ResourcePath
    {
        get { return m_strResourcePath; }
    }

    public void setPath(string dataPath, string persistentDataPath)
    {
        m_strPackPath = "file://" + dataPath;
        m_strResourcePath = persistentDataPath;
        Directory.CreateDirectory(m_strResourcePath);
    }

    /// <summary>
    /// 读取本地版本JSON
    /// </summary>
    public string readVersion()
    {
        string path = m_strResourcePath + "/version.txt";
        // A missing version file gives an empty string instead of an exception.
        return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
    }

    public void writeVersion(string json)
    {
        File.WriteAllText(m_strResourcePath + "/version.txt", json);
    }

    /// <summary>
    /// 文件MD5,文件不存在返回空
    /// </summary>
    public string getFileHash(string path)
    {
        if (!File.Exists(path))
        {
            return string.Empty;
        }
        return toHex(MD5.HashData(File.ReadAllBytes(path)));
    }

    /// <summary>
    /// 保存下载的资源,返回其MD5
    /// </summary>
    public string save(string name, byte[] data, int length)
    {
        string path = m_strResourcePath + "/" + name;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (FileStream fs = new FileStream(path, FileMode.Create))
        {
            fs.Write(data, 0, length);
        }
        // Only the first length bytes are written and hashed, so a larger reused buffer still
        // gives the same hash as getFileHash on the saved file.
        return toHex(MD5.HashData(new ReadOnlySpan<byte>(data, 0, length)));
    }

    private static string toHex(byte[] hash)
    {
        // Example: bytes AB 01 become "AB-01" and then "ab01"; an MD5 hash always gives 32
        // characters.
        return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
    }

    public void LoadLoginSence(MonoBehaviour caller)
    {
        loadScene(caller, "login");
    }

    public void LoadHallSence(MonoBehaviour caller)
    {
        loadScene(caller, "hall");
    }

    /// <summary>
    /// 进入游戏场景,bLoad为false时只开始准备,等服务器允许进入后再切换
    /// </summary>
    public void LoadGameSence(MonoBehaviour caller, bool bLoad = true)
    {
        m_bGameLoading = true;
        if (bLoad)
        {
            loadScene(caller, "game");
        }
    }

    /// <summary>
    /// 取消准备中的场景加载
    /// </summary>
    public void unLoading(MonoBehaviour caller)
    {
        m_bGameLoading = false;
    }

    public void unloadGameAssets()
    {
        // Unused assets are kept while a game scene load is pending.
        if (!m_bGameLoading)
        {
            Resources.UnloadUnusedAssets();
        }
    }

    public void senceLoaded(string strScene)
    {
        m_bGameLoading = false;
    }

    private void loadScene(MonoBehaviour caller, string strScene)
    {
        YZDebug.Log("load scene:" + strScene);
        Application.LoadLevelAsync(strScene);
    }
}
