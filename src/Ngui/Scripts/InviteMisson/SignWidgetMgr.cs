/*
 * Holds one shared monthly sign-in record (year, month, current day, day count, sign-in count and
 * claim flags) through a lazily created singleton. Callers set the fields, then derive the
 * remaining sign-in count, the current date string, the next day, and whether the stored date has
 * fallen behind the system clock.
 */
using UnityEngine;

namespace SYNEVAN {
    public class LoginPrizeInfo {
        /// <summary>
        ///Gets the instance.  
        /// </summary>
        /// <returns>The instance.</returns>
        private static LoginPrizeInfo _instance = null;
        /// <summary>
        /// Creates the object on the first call and returns that same object afterwards, so every
        /// caller reads and writes one shared state.
        /// </summary>
        public static LoginPrizeInfo getInstance() {
            if (_instance == null) {
                _instance = new LoginPrizeInfo();
            }
            return _instance;
        }

        private int __month = 3;
        private int __days = 11;
        private int __times = 0;
        private int __today = 1;
        private int __hasGetSignIn = 0;
        private int __hasGetVip = 0;
        private string _strVipDesc;
        private int __year = 2014;
        public string m_strVipDesc = string.Empty;
        private bool __bAllGold = false;

        public int m_nMonth {
            set {
                __month = value;
            }
            get {
                return __month;
            }
        }

        public int m_nDays {
            set {
                __days = value;
            }
            get {
                return __days;
            }
        }


        public int m_nTimes {
            set {
                __times = value;
            }
            get {
                return __times;
            }
        }

        public int m_nToday {
            set {
                __today = value;
            }
            get {
                return __today;
            }
        }
        public int m_nGetSignIn {
            set {
                __hasGetSignIn = value;
            }
            get {
                return __hasGetSignIn;
            }
        }
        public int m_nGetVip {
            set {
                __hasGetVip = value;
            }
            get {
                return __hasGetVip;
            }
        }

        public int m_nYear {
            set {
                __year = value;
            }
            get {
                return __year;
            }
        }

        public int getMaxTimes() {
            // Adds the days left after today to the count so far, plus one for today unless
            // today's sign-in is already taken. With the defaults: 0 + (11 - 1) - 0 + 1 = 11.
            return m_nTimes + (m_nDays - m_nToday) - m_nGetSignIn + 1;
        }

        public string getToday() {
            // Zero-pads the year to four digits and the month and day to two, so the defaults give
            // 2014-03-01.
            return string.Format("{0:0000}-{1:00}-{2:00}", m_nYear, m_nMonth, m_nToday);
        }

        public System.DateTime getTomorrow() {
            return new System.DateTime(m_nYear, m_nMonth, m_nToday).AddDays(1.0f);
        }

        public bool needUpdate() {
            // The result is true once the stored day plus one is on or before the local system
            // date, meaning the stored day is in the past. The DateTime constructor throws
            // ArgumentOutOfRangeException if the month or day is invalid.
            System.DateTime tomorrow = new System.DateTime(m_nYear, m_nMonth, m_nToday).AddDays(1.0f);
            System.DateTime today = System.DateTime.Today;
            if (tomorrow.CompareTo(today) <= 0) {
                return true;
            }
            return false;
        }

        public bool m_bAllGold {
            get {
                return __bAllGold;
            }
            set {
                __bAllGold = value;
            }
        }
    }
}
