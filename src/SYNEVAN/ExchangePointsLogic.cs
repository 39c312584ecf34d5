/*
 * Shows a named points amount for a market entry and sends request 3009 for it.
 * setExchangePointInfo stores the market ID, name and points and redraws the two labels. OnEnable
 * also redraws them, so values set while the object was inactive still appear. ok sends the stored
 * market ID and shows the loading widget, which OnDisable hides again; cancle only deactivates the
 * object.
 */
using UnityEngine;
using System.Collections;
using YZSocket;

namespace SYNEVAN
{
    public class ExchangePoints : AbstractNetCallback
    {
        public GameObject labelName;
        public GameObject labelPoints;
        public GameObject loadingWidget;

        private string m_strPointsName;
        private long m_nPoints;
        private int m_nMarketID;
        /// <summary>
        /// Keeps addDelegate and removeDelegate from adding or removing the connect and disconnect
        /// handlers twice.
        /// </summary>
        private bool bInitDelegate = false;

        private void addDelegate()
        {
            if (!bInitDelegate)
            {
                Constant.callBack_Connect += connectCallback;
                Constant.callBack_Disconnect += disconnectCallback;
                initNetWork();
                bInitDelegate = true;
            }
        }

        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                Constant.callBack_Connect -= connectCallback;
                Constant.callBack_Disconnect -= disconnectCallback;
                bInitDelegate = false;
            }
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        private void handleUIMessage(Message msg)
        {

        }

        private void OnEnable()
        {
            addDelegate();
            updateUI();
        }

        private void OnDisable()
        {
            removeDelegate();

            // Hides the loading widget so it is not still showing when the dialog is opened again.
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }

        private void updateUI()
        {
            if (labelName != null)
            {
                labelName.GetComponent<UILabel>().text = m_strPointsName;
            }

            if (labelPoints != null)
            {
                // Formats the long with the default format, e.g. 1500 shows as "1500".
                labelPoints.GetComponent<UILabel>().text = string.Format("{0}", m_nPoints);
            }
        }

        public void setExchangePointInfo(int nMarketId, string strName, long nPoints)
        {
            m_nMarketID = nMarketId;
            m_strPointsName = strName;
            m_nPoints = nPoints;

            updateUI();
        }

        public void cancle()
        {
            this.gameObject.SetActive(false);
        }

        public void ok()
        {
            Hashtable data = new Hashtable();
            // m_nMarketID is 0 until setExchangePointInfo has run, so calling ok before that sends
            // market ID 0.
            data.Add("marketid", m_nMarketID);
            sclient.send(3009, data);

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        public override void netError()
        {

        }

        public void connectCallback(bool success, Erro_Socket error, string exception)
        {

        }

        public void disconnectCallback(bool success, Erro_Socket error, string exception)
        {

        }
    }
}
