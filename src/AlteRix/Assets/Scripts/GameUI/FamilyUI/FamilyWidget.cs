/*
 * Hosts the family screen, which switches between an arena section and a my-family section under a
 * shared title bar. The showing methods activate the object, tell the title manager which tab is
 * current, show the chosen section at a sub-page and deactivate the other. The title manager
 * reports later tab changes back through stateChange. The static helpers query the family and
 * family_about_level tables through YZAccessDB.QueryTask and keep a fixed default when no row is
 * read. Further static helpers supply colours and sprite names for display.
 */
using UnityEngine;
using Mono.Data.Sqlite;

namespace SYNEVAN
{
    public class FamilyWidget : MonoBehaviour
    {
        FamilyMineWidget familyMineWidget;
        SwitchWidget familyArenaWidget;
        FamilyTitleMgr familyTitleMgr;

        bool bInitControl = false;

        /// <summary>
        /// Returns a hex colour by level band: above 9 gives 2b2bff, 9 gives e86e05, 7–8 give
        /// 800080, 5–6 give ffa500, 4 gives ff0000, 1–3 give 008000, and 0 or less gives ffffff.
        /// </summary>
        public static string getNameColor(int nLevel)
        {
            if (nLevel > 9)
                return "2b2bff";
            else if (nLevel > 8)
                return "e86e05";
            else if (nLevel > 6)
                return "800080";
            else if (nLevel > 4)
                return "ffa500";
            else if (nLevel > 3)
                return "ff0000";
            else if (nLevel > 0)
                return "008000";

            return "ffffff";
        }

        public static string getColorName(string strFamilyName, int nLevel)
        {
            // Wraps the name in NGUI colour markup, e.g. ("Foo", 7) gives "[800080]Foo[-]".
            return string.Format("[{0}]{1}[-]", getNameColor(nLevel), strFamilyName);
        }

        public static string getMedalSpriteName(int nID, int nState)
        {
            string strSpriteName = string.Format("medal_{0}", nID);
            // State 0 picks the disabled sprite, e.g. (3, 0) gives "medal_3_disable", while any
            // other state gives "medal_3".
            if (nState == 0)
                strSpriteName += "_disable";

            return strSpriteName;
        }


        //获取家族人数
        public static int getMemberNum(int nLevel)
        {
            int nNum = 5;
            string strSql = string.Format("select num from family where level={0}", nLevel);
            // The delegate writes into nNum. The default 5 is returned unless the delegate has set
            // nNum before QueryTask returns. The default also stays when the reader is null, has
            // no row, or the read throws.
            YZAccessDB.QueryTask(strSql, delegate(SqliteDataReader sdr)
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        nNum = sdr.GetInt32(0);
                    }
                    catch (System.Exception ex)
                    {
                        YZDebug.Log("query family member num failed!\n" + ex.ToString());
                    }
                }
            });

            return nNum;
        }


        //获取家族贡献值
        public static int getDonateLimit(int nLevel)
        {
            // Same lookup pattern as getMemberNum, with 2 as the fallback donate limit.
            int nNum = 2;
            string strSql = string.Format("select donate from family where level={0}", nLevel);
            YZAccessDB.QueryTask(strSql, delegate(SqliteDataReader sdr)
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        nNum = sdr.GetInt32(0);
                    }
                    catch (System.Exception ex)
                    {
                        YZDebug.Log("query family donate num failed!\n" + ex.ToString());
                    }
                }
            });

            return nNum;
        }


        public static int getNextDonateLimitLevel(int nLevel)
        {
            int nNext = 10;
            // Finds the lowest level whose donate value is one more than the given level's. For
            // example, if levels 1–3 have donate 2 and level 4 has donate 3, level 2 yields 4.
            // With no such row the default 10 is kept.
            string strSql = string.Format("select level from family where donate=(select donate from family where level={0})+1 order by level limit 1",nLevel);
            YZAccessDB.QueryTask(strSql, delegate(SqliteDataReader sdr)
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        nNext = sdr.GetInt32(0);
                    }
                    catch (System.Exception ex)
                    {
                        YZDebug.Log("query family's next donate limit level failed!\n" + ex.ToString());
                    }
                }
            });
            return nNext;
        }

        public static long getUpgradeNeedHonour(int nLevel)
        {
            // The fallbacks here and in the crystal and plane lookups are 15000, 5000 and 6, used
            // when no row is read.
            long nHonour = 15000;

            string strSql = string.Format("select honour from family where level={0}",nLevel);

            YZAccessDB.QueryTask(strSql, delegate(SqliteDataReader sdr)
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        nHonour = sdr.GetInt64(0);
                    }
                    catch (System.Exception ex)
                    {
                        YZDebug.Log("query family's upgrade honour failed!\n" + ex.ToString());
                    }
                }
            });

            return nHonour;
        }

        public static long getUpgradeNeedCrystal(int nLevel)
        {
            long nCrystal = 5000;

            string strSql = string.Format("select crystal from family where level={0}", nLevel);

            YZAccessDB.QueryTask(strSql, delegate(SqliteDataReader sdr)
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        nCrystal = sdr.GetInt64(0);
                    }
                    catch (System.Exception ex)
                    {
                        YZDebug.Log("query family's upgrade crystal failed!\n" + ex.ToString());
                    }
                }
            });

            return nCrystal;
        }

        public static long getUpgradeNeedPlane(int nLevel)
        {
            long nPlane = 6;

            string strSql = string.Format("select plane from family where level={0}", nLevel);

            YZAccessDB.QueryTask(strSql, delegate(SqliteDataReader sdr)
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        nPlane = sdr.GetInt64(0);
                    }
                    catch (System.Exception ex)
                    {
                        YZDebug.Log("query family's upgrade plane failed!\n" + ex.ToString());
                    }
                }
            });

            return nPlane;
        }

        public static string getUpgradeDesc(int nLevel)
        {
            int nID = 1;
            // Maps level to a description row: 8 and above give 5, 6–7 give 4, 3–5 give 3, 1–2
            // give 2, and 0 or less gives 1; e.g. level 7 reads row 4.
            if(nLevel >= 8)
                nID = 5;
            else if (nLevel >= 6)
                nID = 4;
            else if (nLevel >= 3)
                nID = 3;
            else if (nLevel >= 1)
                nID = 2;

            // Stays empty when no row is read.
            string strDesc = string.Empty;

            string strSql = string.Format("select content from family_about_level where id={0}", nID);

            YZAccessDB.QueryTask(strSql, delegate(SqliteDataReader sdr)
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        strDesc = sdr.GetString(0);
                    }
                    catch (System.Exception ex)
                    {
                        YZDebug.Log("query family upgrade desc error!\n" + ex.ToString());
                    }
                }
            });

            return strDesc;
        }


        //提供外部调用接口
        public void showWidget()
        {
            // Opens on the my-family tab (state 1) at sub-page 0, while switchToFamilyArea opens
            // the arena tab at sub-page 2.
            showAndSwitchTo(1);
        }

        public void showAndSwitchTo(int nState)
        {
            showAndSwitchTo(nState,0);
        }

        public void switchToFamilyArea()
        {
            showAndSwitchTo(0, 2);
        }

        public void showAndSwitchTo(int nState, int nSubState)
        {
            // Activating first lets OnEnable run initControl before the section widgets are used,
            // as long as the parent objects are active.
            gameObject.SetActive(true);

            if (familyTitleMgr != null)
                familyTitleMgr.setTitleState(nState, stateChange);
            // State 0 is the arena; any other value is treated as my family.
            if (nState == 0)
            {
                //竞技场
                familyArenaWidget.showAndSwitchTo(nSubState);
                familyMineWidget.gameObject.SetActive(false);
            }
            else
            {
                //我的家族
                familyMineWidget.showAndSwitchTo(nSubState);
                familyArenaWidget.gameObject.SetActive(false);
            }
        }

        public void showFamilyApply()
        {
            gameObject.SetActive(true);

            // Selects the my-family tab before opening its apply view.
            if (familyTitleMgr != null)
                familyTitleMgr.setTitleState(1, stateChange);

            if (familyMineWidget != null)
                familyMineWidget.showFamilyApply();
            if (familyArenaWidget != null)
                familyArenaWidget.gameObject.SetActive(false);
        }

        void initControl()
        {
            familyMineWidget = Extends.findScript<FamilyMineWidget>(transform, "family_mine_widget");
            familyArenaWidget = Extends.findScript<SwitchWidget>(transform, "family_arena_widget");

            familyTitleMgr = Extends.findScript<FamilyTitleMgr>(transform, "widget/title");
        }

        void OnEnable()
        {
            if(!bInitControl)
            {
                initControl();
                bInitControl = true;
            }

        }

        void stateChange(int nState)
        {
            // Called by the title manager when the tab changes; shows exactly one of the two
            // sections.
            bool bArea = nState == 0;
            if (familyArenaWidget != null)
                familyArenaWidget.gameObject.SetActive(bArea);
            if (familyMineWidget != null)
                familyMineWidget.gameObject.SetActive(!bArea);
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
