/*
 * Draws one cell of the sign-in calendar, either a daily item in a seven-day cycle or a specific
 * reward for a run of consecutive days. Each setter finds its child widgets on first use, stores
 * the reward and total sign-in count, and asks getItemState for a state. The state is 1 (signed),
 * 2 (next and still available today) or 3 (not yet reachable, or next but today's sign-in is
 * done). State 1 shows the flag, and for daily items state 3 uses the second background sprite.
 * Only the cell whose day equals nEnable gets a click handler that runs the callback.
 */
using UnityEngine;
using System.Collections;
using System;

namespace SYNEVAN
{
    public class SignInItem : MonoBehaviour
    {
        #region FIELD
        private UISprite imgFlag;
        private UISprite imgGold;
        private UISprite imgBg;

        private UILabel labDay;
        private UILabel labGold;
        private UISprite imgDriver;
        private UILabel labCondition;

        private SignInInfo m_oItemInfo;
        private bool m_bSpecify;    // 是否为特定的类型
        private int m_nSignInTimes;


        private bool m_bInitControl = false;
        #endregion

        void initControl()
        {
            // Guarded so that both setters can call it while the lookups run only once.
            if (m_bInitControl)
            {
                return;
            }

            m_bInitControl = true;
            imgFlag = transform.findComponent<UISprite>("imgFlag");
            imgGold = transform.findComponent<UISprite>("imgGold");
            imgBg  = transform.findComponent<UISprite>("imgBg");
            imgDriver = transform.findComponent<UISprite>("imgDriver");

            labDay = transform.findComponent<UILabel>("labDay");
            labGold = transform.findComponent<UILabel>("labGold");
            labCondition = transform.findComponent<UILabel>("labCondition");
        }


        void Start()
        {

        }

        public void setNormalItemInfo(SignInInfo info, int nSignInTimes, int nEnable, Action callback)
        {
            initControl();
            
            m_oItemInfo = info;
            m_nSignInTimes = nSignInTimes;
            m_bSpecify = false;

            int nState = getItemState();

            if (imgBg != null)
            {
                // Only state 3 uses the second background; states 1 and 2 share the first.
                imgBg.spriteName = nState == 3 ? "sign_in_state2" : "sign_in_state1";
            }

            if (imgGold != null)
            {
                // Type 1 shows the gold sprite; every other type shows crystal.
                imgGold.spriteName = m_oItemInfo.m_nType == 1 ? "gold_store" : "crystal";
            }

            if (imgFlag != null)
            {
                imgFlag.gameObject.SetActive(nState == 1);
            }

            if (labDay != null)
            {
                labDay.text = string.Format("第{0}天", info.m_nDayIndex);
            }
          
            if (labGold != null)
            {
                labGold.text = info.m_nPrize.ToString();
            }


            if (nEnable == info.m_nDayIndex)
            {
                // Assignment replaces any handler set earlier on this object.
                UIEventListener.Get(gameObject).onClick = (GameObject go) =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                };
            }
        }




        // 设置特定的 签到大礼
        public void setSpecifyItemInfo(SignInInfo info, int nSignInTimes, bool bAllGold, int nEnable, Action callback)
        {
            initControl();

            m_oItemInfo = info;
            m_nSignInTimes = nSignInTimes;
            m_bSpecify = true;

            int nState = getItemState();

            if (bAllGold)
            {
                // 都是金币
                if (imgGold != null)
                {
                    imgGold.gameObject.SetActive(true);
                }

                if (imgDriver != null)
                {
                    imgDriver.gameObject.SetActive(false);
                }

                if (labGold != null)
                {
                    labGold.text = info.m_nPrize.ToString().addUnit();
                }
            }
            else
            {
                // Types 1 and 2 are shown as currency with the plain prize value, and type 3 as a
                // driver whose id is the prize (prize 4 gives sprite "driver4"). Other types leave
                // the prize widgets as they were.
                if (info.m_nType == 1 || info.m_nType == 2)
                {
                    // 显示金币
                    if (imgGold != null)
                    {
                        imgGold.gameObject.SetActive(true);
                        imgGold.spriteName = m_oItemInfo.m_nType == 1 ? "gold_store" : "crystal";
                    }

                    if (imgDriver != null)
                    {
                        imgDriver.gameObject.SetActive(false);
                    }

                    if (labGold != null)
                    {
                        labGold.text = info.m_nPrize.ToString();
                    }
                }
                else if (info.m_nType == 3)
                {
                    // 显示英雄
                    if (imgGold != null)
                    {
                        imgGold.gameObject.SetActive(false);
                    }

                    if (labGold != null)
                    {
                        DriverInfo driverinfo = DriverInfo.getInstance();
                        labGold.text = driverinfo.getDriverNameWithColor(info.m_nPrize);
                    }
                    if (imgDriver != null)
                    {
                        imgDriver.spriteName = string.Format("driver{0}", info.m_nPrize);
                    }
                }
            }
            
            if (imgFlag != null)
            {
                imgFlag.gameObject.SetActive(nState == 1);
            }

            if (labCondition != null)
            {
                // Specific items label their day index as the number of consecutive days needed,
                // e.g. 7 gives "连续7天".
                labCondition.text = string.Format("连续{0}天", info.m_nDayIndex);
            }
       
            if (nEnable == info.m_nDayIndex)
            {
                UIEventListener.Get(gameObject).onClick = (GameObject go) =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                };
            }
        }

      

        // 获取当前的状态
        private int getItemState()
        {
            // 根据当前状态来处理
            LoginPrizeInfo info = LoginPrizeInfo.getInstance();

            int times = m_nSignInTimes;
            // Daily items work on the count within the current seven-day cycle, specific items on
            // the full count.
            if (!m_bSpecify)
            {
                times = times % 7;
            }

            // Example: a daily item with 9 sign-ins gives times 2, so days 1 and 2 return 1, day 3
            // returns 2 or 3 depending on m_nGetSignIn, and days 4 to 7 return 3. A specific item
            // for day 7 with 9 sign-ins returns 1.
            if (m_oItemInfo.m_nDayIndex <= times)
            {
                return 1;// 已经签到
            }
            else if (m_oItemInfo.m_nDayIndex == times + 1)
            {
                return info.m_nGetSignIn == 1 ? 3 : 2;
            }
            else
            {
                return 3;
            }
        }


        // 签到成功, 刷新UI
        private void getPrizeFinished(System.Collections.Hashtable data)
        {
            // Only refreshes the item whose day matches the new count, using the count mod 7 for
            // daily items; with currTimes 10, only the daily day-3 item and a specific item for
            // day 10 update.
            int nSignInTimes = Convert.ToInt32(data["currTimes"]);
            if ((m_bSpecify && m_oItemInfo.m_nDayIndex != nSignInTimes) ||
                (!m_bSpecify && m_oItemInfo.m_nDayIndex != nSignInTimes % 7))
            {
                return;

            }

            m_nSignInTimes = nSignInTimes;
            int nState = getItemState();

            if (imgFlag != null)
            {
                imgFlag.gameObject.SetActive(nState == 1);
            }

        }

    }
}
