using UnityEngine;
using YZSocket;
using SYNEVAN;

namespace SYNEVAN
{
    public partial class TipsWidget : MonoBehaviour
    {
        public const int TIPS_OPERATERFAILED = 0;       //   操作失败,请重试!

        private bool bInitControl = false;
        private bool bEnable = false;
        private UILabel tips;
        private static TipsWidget _instance = null;

        void OnEnable()
        {
            if (!bInitControl)
            {
                InitControl();
                bInitControl = true;
            }
            if (_instance == null)
            {
                _instance = transform.GetComponent<TipsWidget>();
            }
        }

        void OnDisable()
        {
        }

        void InitControl()
        {
            tips = SYNEVAN.Extends.findComponent<UILabel>(transform, "Panel/widget/text");
        }

        public static void showTip(string strTips)
        {
            if (_instance != null)
            {
                _instance.showTips(strTips);
            }
        }

        public static void showTip(int iConstValue)
        {
            if (_instance != null)
            {
                _instance.showTips(iConstValue);
            }
        }

        public static void resetTip()
        {
            if (_instance != null)
            {
                _instance.reset();
            }
        }

        private void showTips(string strTips)
        {
            if (!bEnable)
            {
                bEnable = true;
                tips.text = strTips;
                tips.MakePixelPerfect();
                SYNEVAN.Extends.findGameObject(transform, "Panel").SetActive(true);
                Invoke("closeMessage", 2f);
            }
        }

        private void showTips(int iConstValue)
        {
            string strTips = string.Empty;
            switch (iConstValue)
            {
                case (TIPS_OPERATERFAILED):
                    strTips = "操作失败,请重试!";
                    break;
                default:
                    strTips = "tips error";
                    break;
            }
            _instance.showTips(strTips);
        }

        void closeMessage()
        {
            SYNEVAN.Extends.findGameObject(transform, "Panel").SetActive(false);
            bEnable = false;
        }

        void reset()
        {
            SYNEVAN.Extends.findGameObject(transform, "Panel").SetActive(false);
            bEnable = false;
        }
    }
}
