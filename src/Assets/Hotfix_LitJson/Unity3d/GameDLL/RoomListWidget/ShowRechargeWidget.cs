/*
 * Exposes the scene's instance through static calls that open a recharge panel. The instance is
 * set in Awake, the child panels are found on its first OnEnable, and the static calls do nothing
 * while no instance exists.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class ShowRechargeWidget : MonoBehaviour
    {
        private GameObject rechargeWidget;
        private GameObject rechargeWidgetEx;
        private bool bInitControl = false;

        public static ShowRechargeWidget _instance = null;
        void Awake()
        {
            // Refers to this component on the same object; a later Awake of another instance
            // replaces it.
            _instance = this.transform.GetComponent<ShowRechargeWidget>();
        }

        void OnEnable()
        {
            if (!bInitControl)
            {
                InitControl();
                bInitControl = true;
            }
        }

        public static ShowRechargeWidget getInstance()
        {
            return _instance;
        }

        void InitControl()
        {
            rechargeWidget = transform.findGameObject("recharge_widget");
            rechargeWidgetEx = transform.findGameObject("recharge_ex_widget");
        }

        public static void showWidgetST()
        {
            if (_instance != null)
            {
                _instance.showWidget();
            }
        }

        /// <summary>
        /// 显示特定的充值页面
        /// </summary>
        public static void showRechargeWidgetST(int nType)
        {
            if (_instance != null)
            {
                _instance.showRechargeWidget(nType);
            }
        }

        /// <summary>
        /// Relies on OnEnable having found the panels. UserInfo.useRechargeEx picks the extended
        /// panel over the standard one.
        /// </summary>
        public void showWidget()
        {
            if (UserInfo.getInstance().useRechargeEx)
            {
                rechargeWidgetEx.SetActive(true);
            }
            else
            {
                rechargeWidget.SetActive(true);
            }
        }

        public void showRechargeWidget(int nType)
        {
            rechargeWidget.SetActive(true);

        }

    }
}
