using UnityEngine;

namespace SYNEVAN
{
    /// <summary>
    /// 版本号显示,将应用版本写到标签上
    /// </summary>
    public class UserVersionMgr : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
        }

        #region GUI View
        void OnEnable()
        {
            string strVersion = UserInfo.getInstance().getApplicationVersion();
            if (!string.IsNullOrEmpty(strVersion))
            {
                transform.GetComponent<UILabel>().text = strVersion;
            }
        }
        #endregion

        // Update is called once per frame
        void Update()
        { 
                        
        }
    }
}
