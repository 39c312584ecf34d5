/*
 * Shows the default avatar for the given sex at once, then downloads the image at the URL with WWW
 * into the UITexture. When the object is inactive, the download waits for OnEnable, because Unity
 * cannot start a coroutine on an inactive object.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 头像加载:把url的图片加载到本物体的UITexture,
/// url为空或加载失败时显示按性别的默认头像
/// </summary>
public class imageLoader : MonoBehaviour
{
    private UITexture m_oTexture = null;
    private string m_strUrl = null;         // 当前要显示的图片
    private bool m_bWaitForLoad = false;    // 物体未激活时,等激活后再加载

    public void load(string strUrl, int nSex)
    {
        if (m_oTexture == null)
        {
            m_oTexture = GetComponent<UITexture>();
        }

        // Recorded before any download starts, so loadTexture can ignore a late result for an
        // earlier URL.
        m_strUrl = strUrl;
        m_bWaitForLoad = false;

        // The default avatar is loaded from Resources by sex number, for example common/user_1.
        Texture defTexture = Resources.Load<Texture>(string.Format("common/user_{0}", nSex));
        if (m_oTexture != null && defTexture != null)
        {
            m_oTexture.mainTexture = defTexture;
        }

        if (string.IsNullOrEmpty(strUrl))
        {
            return;
        }

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(loadTexture(strUrl));
        }
        else
        {
            m_bWaitForLoad = true;
        }
    }

    void OnEnable()
    {
        if (m_bWaitForLoad && !string.IsNullOrEmpty(m_strUrl))
        {
            m_bWaitForLoad = false;
            StartCoroutine(loadTexture(m_strUrl));
        }
    }

    IEnumerator loadTexture(string strUrl)
    {
        WWW www = new WWW(strUrl);
        yield return www;

        // 只显示最后一次要求的图片
        if (strUrl == m_strUrl && string.IsNullOrEmpty(www.error)
            && www.texture != null && m_oTexture != null)
        {
            m_oTexture.mainTexture = www.texture;
        }
        else if (!string.IsNullOrEmpty(www.error))
        {
            YZDebug.Log("load image failed: " + strUrl + " " + www.error);
        }
        www.Dispose();
    }
}
