/*
 * Shows a single shared family-medal tooltip panel driven by static calls. Awake records the
 * component as the static instance, and showWidget and hideWidget do nothing until that has
 * happened. showWidget finds the child controls on first use, stores the medal and level, pins the
 * widget beside the caller's anchor, fills the texts from the family_medal table and the icon from
 * FamilyWidget, then activates the panel. hideWidget only deactivates the panel.
 */
using UnityEngine;
using Mono.Data.Sqlite;
using System;

namespace SYNEVAN
{
    public class FamilyMedalTips : MonoBehaviour
    {
        private UISprite widget;

        private UISprite medal;

        private UILabel title;

        private UILabel subTitle;

        private UILabel desc;

        private GameObject panel;

        private bool bInitControl;

        private int m_nMedal;

        private int m_nLevel;

        /// <summary>
        /// Set in Awake; the static entry points check it, so calls made before any instance has
        /// woken are ignored.
        /// </summary>
        private static FamilyMedalTips _instance = null;

        /// <summary>
        /// 初始化界面
        /// </summary>
        private void initControl()
        {
            widget = transform.findComponent<UISprite>("panel/widget");
            panel = transform.findGameObject("panel");
            medal = transform.findComponent<UISprite>("panel/widget/medal");
            title = transform.findComponent<UILabel>("panel/widget/title");
            subTitle = transform.findComponent<UILabel>("panel/widget/sub_title");
            desc = transform.findComponent<UILabel>("panel/widget/desc");
        }

        private void Awake()
        {
            _instance = transform.GetComponent<FamilyMedalTips>();
        }

        public static void showWidget(int nMedal, int nLevel, GameObject anchor)
        {
            if (_instance != null)
            {
                _instance.showPanel(nMedal, nLevel, anchor);
            }
        }

        private void showPanel(int nMedal, int nLevel, GameObject anchor)
        {
            // Child lookups run only on the first show; later shows reuse the cached references.
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
            
            m_nMedal = nMedal;
            m_nLevel = nLevel;

            if (widget != null)
            {
                // In NGUI anchor terms, relative 0 is the anchor's left or bottom edge and 1 its
                // right or top edge. The widget spans from 660 to 5 units left of the anchor's
                // left edge, so it is 655 wide, and reaches 201 units down from the anchor's top.
                widget.SetAnchor(anchor);
                widget.leftAnchor.Set(0, -660);
                widget.rightAnchor.Set(0, -5);
                widget.topAnchor.Set(1f, 0);
                widget.bottomAnchor.Set(1, -201);
            }
            
            initUI();

            if (panel != null)
            {
                panel.SetActive(true);
            }
        }

        public static void hideWidget()
        {
            if (_instance != null)
            {
                _instance.hidePanel();                
            }
        }

        private void hidePanel()
        {
            if (panel != null)
            {
                panel.SetActive(false);
            }
        }
        

        /// <summary>
        /// 初始化UI信息
        /// </summary>
        private void initUI()
        {
            string strTitle = string.Empty;
            string strSubTitle = string.Empty;
            string strDesc = string.Empty;

            // Any positive level is looked up as level 1, and zero or below as level 0, so a medal
            // at level 3 reads the level-1 row. The real level is applied later through the
            // subtitle format.
            int nLevel = m_nLevel > 0 ? 1 : 0;

            string strQuery = string.Format("select title,sub_title,desc from family_medal where id={0} and level= {1}", m_nMedal, nLevel);

            YZAccessDB.QueryTask(strQuery, (SqliteDataReader sdr) =>
            {
                // Only the first matching row is read; with no row, all three texts stay empty. If
                // a column read throws, the error is logged and strings assigned before the
                // failure keep their values.
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        strTitle = sdr.GetString(0);
                        strSubTitle = sdr.GetString(1);
                        strDesc = sdr.GetString(2);
                    }
                    catch (Exception e)
                    {
                        YZDebug.Log("query medal info error!\n" + e.ToString());
                    }
                }
            });

            if (title != null)
            {
                title.text = strTitle;
            }

            if (subTitle != null)
            {
                // sub_title is used as a format string whose {0} receives the stored level, not
                // the collapsed 0 or 1.
                subTitle.text = string.Format(strSubTitle, m_nLevel);
            }

            if (desc != null)
            {
                desc.text = strDesc;
            }

            // The icon uses the full level, unlike the query.
            string strIcon = FamilyWidget.getMedalSpriteName(m_nMedal, m_nLevel);

            if (medal != null)
            {
                medal.spriteName = strIcon;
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
    }
}
