/*
 * Quit-confirmation dialog reached through a static instance set in OnEnable; showWidget returns
 * false when no instance has been enabled yet. The controls are found and wired only once, on the
 * first show. Each button hides the panel and passes its result code to the callback given to
 * show.
 */
using UnityEngine;

namespace SYNEVAN
{
    /// <summary>
    /// 退出牌局的确认框: 0 取消, 1 回大厅, 2 回大厅并打开家族, 3 回大厅并打开金矿
    /// </summary>
    public class ConfirmQuitWidget : MonoBehaviour
    {
        public delegate void QuitDelegate(int nResult);

        private GameObject panel;
        private GameObject btnQuit;
        private GameObject btnFamily;
        private GameObject btnGoldmine;
        private GameObject btnCancel;
        private QuitDelegate m_callback;
        private bool bInitControl = false;

        static ConfirmQuitWidget _instance = null;

        void OnEnable()
        {
            _instance = this;
        }

        public static bool showWidget(QuitDelegate callback)
        {
            if (_instance != null)
            {
                _instance.show(callback);
                return true;
            }
            return false;
        }

        private void initControl()
        {
            if (bInitControl)
            {
                return;
            }
            bInitControl = true;
            panel = transform.findGameObject("panel");
            btnQuit = transform.findGameObject("panel/widget/quit");
            btnFamily = transform.findGameObject("panel/widget/family");
            btnGoldmine = transform.findGameObject("panel/widget/goldmine");
            btnCancel = transform.findGameObject("panel/widget/cancel");
            UIEventListener.Get(btnQuit).onClick = (GameObject go) => close(1);
            UIEventListener.Get(btnFamily).onClick = (GameObject go) => close(2);
            UIEventListener.Get(btnGoldmine).onClick = (GameObject go) => close(3);
            UIEventListener.Get(btnCancel).onClick = (GameObject go) => close(0);
        }

        private void show(QuitDelegate callback)
        {
            initControl();
            m_callback = callback;
            panel.SetActive(true);
        }

        private void close(int nResult)
        {
            panel.SetActive(false);
            // The callback is cleared before it is invoked, so a callback that reopens the dialog
            // with a new callback keeps that new callback, and a second click does not fire the
            // old one again.
            QuitDelegate callback = m_callback;
            m_callback = null;
            if (callback != null)
            {
                callback(nResult);
            }
        }
    }
}
