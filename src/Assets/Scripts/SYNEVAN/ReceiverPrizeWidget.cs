/*
 * Prize prompt that either opens the matching task tab now or marks the prize as pending through
 * the "updateNewFlag" broadcast. setPrizeInfo picks the prize type (default 1) that both buttons
 * act on.
 */
using UnityEngine;
namespace SYNEVAN
{
    public class ReceiverPrizeWidget : MonoBehaviour
    {
        public GameObject taskWidget;
        private int m_nType = 1;

        void Awake()
        {
            if (taskWidget == null)
            {
                Debug.LogError("there are some object not to set");
            }
        }
      
        void Start()
        {
        }

        void Update()
        {
        }

        public void getNow()
        {
            if (taskWidget != null)
            {
               // The prize type counts from 1 and tabs count from 0, so type 2 opens tab 1.
               taskWidget.GetComponent<changeTabState>().changeToTab(m_nType-1);
            }
            this.gameObject.SetActive(false);
        }

        public void getLater()
        {
            FlagInfo flag = new FlagInfo();
            flag.strKey = "userPrize";
            flag.nValue = 1;
            // A type other than 1, 2 or 3 still broadcasts the flag, but with an empty child list.
            if (m_nType == 1)
            {
                flag.childList.Add("dailyPrize");
            }else if(m_nType == 2)
            {
                flag.childList.Add("systemPrize");
            }else if(m_nType == 3)
            {
                flag.childList.Add("achievePrize");
            }
            NGUITools.Broadcast("updateNewFlag", flag);
            this.gameObject.SetActive(false);
        }

        public void setPrizeInfo(int nType)
        {
            m_nType = nType;
        }
    }
}
