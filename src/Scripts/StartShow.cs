/*
 * Runs when the main scene starts: logs an entry event with the user id, Imsi and Cid values to
 * TalkingData, then opens at most one startup panel per session. The static bShowToday flag links
 * it to SignInWidget and SwitchToLogin.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SYNEVAN
{
    public class StartShow : MonoBehaviour
    {
        public GameObject signInPrizeWidget;
        public GameObject noticeWidget;

        /// <summary>
        /// Set once a startup panel opens; SwitchToLogin clears it so the next login shows one
        /// again.
        /// </summary>
        public static bool bShowToday = false;

        void Awake()
        {
            if (signInPrizeWidget == null ||
                noticeWidget == null)
            {
                YZDebug.Log("there are some object not to set");
            }
        }

        void Start()
        {
            UserInfo info = UserInfo.getInstance();
            Dictionary<string, object> dictArgs = new Dictionary<string, object>();
            dictArgs.Add("uid", info.getUserId());
            dictArgs.Add("imsi", info.Imsi);
            dictArgs.Add("cid", info.Cid);
            TalkingDataGA.OnEvent("用户成功进入主场景", dictArgs);
            if (bShowToday)
            {
                return;
            }

            LoginPrizeInfo info1 = LoginPrizeInfo.getInstance();
            // An unclaimed sign-in takes priority; otherwise the notice opens and is marked as
            // shown.
            if (info1.m_nGetSignIn == 0 && signInPrizeWidget != null)
            {
                signInPrizeWidget.SetActive(true);
                StartShow.bShowToday = true;
            }
            else if (noticeWidget != null)
            {
                noticeWidget.SetActive(true);
                NoticeWidget.bHasShow = true;
                StartShow.bShowToday = true;
            }
        }

        private void OnApplicationQuit()
        {
            UserInfo.deleteAllUserIcon();
        }
    }
}
