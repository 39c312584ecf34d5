/*
 * Looks up driver attributes by id from the driver table: name, level, type, audio type and tax
 * values, one query per attribute. It then turns them into NGUI color-markup names and multi-line
 * descriptions. Each getter builds a select for one column and passes a reader callback to
 * YZAccessDB.QueryTask. It returns a local that the callback overwrites when a row is read, or the
 * preset default otherwise. The color, description and tax-text methods are built on these
 * getters, so one description call issues several queries. The one shared instance also holds the
 * list-item GameObjects of the current driver and the last operated driver.
 */
using System;
using UnityEngine;
using Mono.Data.Sqlite;

namespace SYNEVAN
{
    public class DriverInfo
    {
        /// <summary>
        /// Created lazily by getInstance and then shared by every caller, so currentDriver and
        /// operateDriver behave as global state across screens.
        /// </summary>
        static private DriverInfo _instance = null;
        static public DriverInfo getInstance()
        {
            if (_instance == null)
            {
                _instance = new DriverInfo();
            }

            return _instance;
        }

        /// <summary>
        /// Returns string.Empty when no row matches, when the reader is null or when GetString
        /// throws. The error is only logged, so callers test for an empty name instead of catching.
        /// </summary>
        public string getDriverName(int nDriverTypeID)
        {
            string strName = string.Empty;
            //read from db
            string strSQL = string.Format("select name from driver where id={0}", nDriverTypeID);
            YZAccessDB.QueryTask(strSQL, (sdr) =>
            {
                // Only the first row the query returns is used.
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        strName = sdr.GetString(0);
                    }
                    catch (Exception err)
                    {
                        YZDebug.Log("get driver name failed!\n" + err.ToString());
                    }
                }
            });

            return strName;
        }

        /// <summary>
        /// Unlike getDriverNameWithColor, this always formats. An unknown id gets the missing-row
        /// level 1 and so yields [008000]『』[-], with an empty name inside the brackets.
        /// </summary>
        public string getDriverColorName(int nDriverTypeID)
        {
            string strDriver = getDriverName(nDriverTypeID);
            string strColor = getDriverNameColor(nDriverTypeID);

            return string.Format("[{0}]『{1}』[-]", strColor, strDriver);
        }

        /// <summary>
        /// Returns null instead of markup when the name lookup is empty, so callers never get bare
        /// color tags around nothing.
        /// </summary>
        public string getDriverNameWithColor(int nDriverTypeID)
        {
            string strName = getDriverName(nDriverTypeID);
            if (string.IsNullOrEmpty(strName))
            {
                return null;
            }

            string color = getDriverNameColor(nDriverTypeID);
            return string.Format("[{0}]{1}[-]", color, strName);
        }

        /// <summary>
        /// Maps the level to a hex code for NGUI [rrggbb]text[-] markup. Levels 0 to 6 each have an
        /// entry, and any other value keeps the ffffff default. Because GetDriverLevel falls back
        /// to 1 when no row is found, an unknown id gets 008000, not ffffff.
        /// </summary>
        public string getDriverNameColor(int nDriverID)
        {
            int nLevel = GetDriverLevel(nDriverID);
            string color = "ffffff";
            switch (nLevel)
            {
                case (0): color = "ffffff"; break;
                case (1): color = "008000"; break;
                case (2): color = "2b2bff"; break;
                case (3): color = "ff0000"; break;
                case (4): color = "ffa500"; break;
                case (5): color = "800080"; break;
                case (6): color = "e86e05"; break;
            }

            return color;
        }

        public int GetDriverType(int nDriverTypeID)
        {
            // Returns 1 when the row is missing or the read fails.
            int nType = 1;
            //read from db
            string strSQL = string.Format("select [type] from driver where id={0}", nDriverTypeID);
            YZAccessDB.QueryTask(strSQL, (sdr) =>
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        nType = sdr.GetInt32(0);
                    }
                    catch (Exception err)
                    {
                        YZDebug.Log("get driver type failed!\n" + err.ToString());
                    }
                }

            });

            return nType;
        }

        public int GetDriverLevel(long nDriverTypeID)
        {
            // Defaults to 1, not 0, so a missing driver looks like a level-1 driver to the color,
            // sprite and broadcast logic.
            int nLevel = 1;
            //read from db
            string strSQL = string.Format("select [level] from driver where id={0}", nDriverTypeID);
            YZAccessDB.QueryTask(strSQL, (sdr) =>
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        nLevel = sdr.GetInt32(0);
                    }
                    catch (Exception err)
                    {
                        YZDebug.Log("get driver level failed!\n" + err.ToString());
                    }
                }
            });

            return nLevel;
        }

        public int getDriverAudioType(int nDriverTypeID)
        {
            // Same default-1 pattern as GetDriverType, reading the audiotype column.
            int nType = 1;
            //read from db
            string strSQL = string.Format("select [audiotype] from driver where id={0}", nDriverTypeID);
            YZAccessDB.QueryTask(strSQL, (sdr) =>
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        nType = sdr.GetInt32(0);
                    }
                    catch (Exception err)
                    {
                        YZDebug.Log("get driver type failed!\n" + err.ToString());
                    }
                }
            });

            return nType;
        }

        /// <summary>
        /// Adds the broadcast line only above level 3. Levels 4 to 6 get it, and the missing-row
        /// default of 1 never does.
        /// </summary>
        string getBroadcastDesc(int nDriverTypeID)
        {
            string desc = string.Empty;

            int nLevel = GetDriverLevel(nDriverTypeID);
            if (nLevel > 3)
            {
                desc = "上线广播";
            }

            return desc;
        }

        /// <summary>
        /// Tax values are stored in tenths of a percent: 25 becomes +2.5% and -15 becomes -1.5%.
        /// Zero, or a failed read, leaves the text empty.
        /// </summary>
        string getGameTaxDesc(int nDriverTypeID)
        {
            //从DB读取
            string strDesc = string.Empty;
            int nGameTax = 0;

            string strSQL = string.Format("select [gametax] from driver where id={0}", nDriverTypeID);
            YZAccessDB.QueryTask(strSQL, (sdr) =>
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        nGameTax = sdr.GetInt32(0);
                    }
                    catch (Exception err)
                    {
                        YZDebug.Log("get driver game tax failed!\n" + err.ToString());
                    }
                }
            });

            // The negative branch needs no explicit sign because {0:F1} already prints the minus;
            // only the positive branch adds +.
            if (nGameTax < 0)
            {
                strDesc = string.Format("玩牌税率{0:F1}%", nGameTax / 10.0f);
            }
            else if (nGameTax > 0)
            {
                strDesc = string.Format("玩牌税率+{0:F1}%", nGameTax / 10.0f);
            }

            return strDesc;
        }

        string getTradeTaxDesc(int nDriverTypeID)
        {
            string strDesc = string.Empty;

            // Reads through getDriverTradeTax instead of querying here, on the same
            // tenths-of-a-percent scale, so 50 gives +5.0%.
            int nTradeTax = getDriverTradeTax(nDriverTypeID);
            if (nTradeTax > 0)
            {
                strDesc = string.Format("出售金币税率+{0:F1}%", nTradeTax / 10.0f);
            }
            else if (nTradeTax < 0)
            {
                strDesc = string.Format("出售金币税率{0:F1}%", nTradeTax / 10.0f);
            }

            return strDesc;
        }

        string getGiftTaxDesc(int nDriverTypeID)
        {
            string strDesc = string.Empty;

            // Same sign handling and scale for the gift price adjustment, read through
            // getDriverGiftTax.
            int nGiftTax = getDriverGiftTax(nDriverTypeID);
            if (nGiftTax > 0)
            {
                strDesc = string.Format("出售礼物价格+{0:F1}%", nGiftTax / 10.0f);
            }
            else if (nGiftTax < 0)
            {
                strDesc = string.Format("出售礼物价格{0:F1}%", nGiftTax / 10.0f);
            }

            return strDesc;
        }

        /// <summary>
        /// Joins the broadcast, game tax, trade tax and gift tax parts in that fixed order, each
        /// passed through addNewLine. DriverIntroductionWidget shows this text under its level
        /// line.
        /// </summary>
        public string getDriverDesc(int nDriverTypeID)
        {
            string strBoardDesc = getBroadcastDesc(nDriverTypeID).addNewLine();
            string strGameTaxDesc = getGameTaxDesc(nDriverTypeID).addNewLine();
            string strTradeTaxDesc = getTradeTaxDesc(nDriverTypeID).addNewLine();
            string strGiftTaxDesc = getGiftTaxDesc(nDriverTypeID).addNewLine();
            string strDesc = string.Format("{0}{1}{2}{3}", strBoardDesc, strGameTaxDesc,
                strTradeTaxDesc, strGiftTaxDesc);
            // Trailing CR and LF characters are stripped so the final line does not end with a
            // line break.
            char[] trimSet = new char[] { '\r', '\n' };
            strDesc = strDesc.TrimEnd(trimSet);
            return strDesc;
        }

        /// <summary>
        /// GameObject of the list item for the driver the user has in use. DriverItem.updateUI sets
        /// it when an item's instance id equals the user's current driver.
        /// </summary>
        GameObject currentDriver;

        public GameObject getCurrentDriver()
        {
            return currentDriver;
        }

        public void setCurrentDriver(GameObject oDriver)
        {
            currentDriver = oDriver;
        }

        /// <summary>
        /// GameObject of the item whose pickup, put-off or delete button was pressed last.
        /// DriverItem sets it only when that item has a listener to send to.
        /// </summary>
        GameObject operateDriver;

        public void setOperateDriver(GameObject oDriver)
        {
            operateDriver = oDriver;
        }

        public GameObject getOperateDriver()
        {
            return operateDriver;
        }

        /// <summary>
        /// Defaults to 0, which getGiftTaxDesc turns into no text.
        /// </summary>
        public int getDriverGiftTax(int nDriverTypeID)
        {
            int nGiftTax = 0;
            //read from db
            string strSQL = string.Format("select [gifttax] from driver where id={0}", nDriverTypeID);
            YZAccessDB.QueryTask(strSQL, (sdr) =>
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        nGiftTax = sdr.GetInt32(0);
                    }
                    catch (Exception err)
                    {
                        YZDebug.Log("get driver gift tax failed!\n" + err.ToString());
                    }
                }
            });

            return nGiftTax;
        }

        public int getDriverTradeTax(int nDriverTypeID)
        {
            // Defaults to 0, which getTradeTaxDesc turns into no text.
            int nTradeTax = 0;
            //read from db
            string strSQL = string.Format("select [tradetax] from driver where id={0}", nDriverTypeID);
            YZAccessDB.QueryTask(strSQL, (sdr) =>
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        nTradeTax = sdr.GetInt32(0);
                    }
                    catch (Exception err)
                    {
                        YZDebug.Log("get driver trade tax failed!\n" + err.ToString());
                    }
                }
            });

            return nTradeTax;
        }
    }
}
