/*
 * Extension helpers shared by the UI: child lookup by Transform path, typed reads from LitJson
 * JsonData, gold formatting with 万/亿 or K units and digit grouping, NGUI color tags and hex
 * colors, input and server-time parsing, and button enabling. The lookups return null instead of
 * throwing when the parent or the child is missing. The unit formatters share toUnit, which
 * truncates to two decimals rather than rounding.
 */
using UnityEngine;
using System;
using System.Globalization;
using LitJson;

namespace SYNEVAN
{
    /// <summary>
    /// 常用扩展: 查找子节点/组件, JsonData 取值, 金币单位, 颜色, 时间
    /// </summary>
    public static partial class Extends
    {
        private const long UNIT_WAN = 10000L;          // 万
        private const long UNIT_YI = 100000000L;       // 亿

        #region 查找

        /// <summary>
        /// 按路径查找子节点上的组件
        /// </summary>
        public static T findComponent<T>(this Transform parent, string path) where T : Component
        {
            if (parent == null)
            {
                return null;
            }
            // Transform.Find takes a slash-separated path of child names relative to parent, for
            // example "panel/widget/quit".
            Transform child = parent.Find(path);
            return child != null ? child.GetComponent<T>() : null;
        }

        public static T findComponent<T>(this GameObject parent, string path) where T : Component
        {
            // Goes through the GameObject's transform, so both overloads share one lookup.
            return parent != null ? parent.transform.findComponent<T>(path) : null;
        }

        /// <summary>
        /// 按路径查找子节点
        /// </summary>
        public static GameObject findGameObject(this Transform parent, string path)
        {
            if (parent == null)
            {
                return null;
            }
            Transform child = parent.Find(path);
            return child != null ? child.gameObject : null;
        }

        /// <summary>
        /// 按路径查找子节点上的脚本
        /// </summary>
        public static T findScript<T>(this Transform parent, string path) where T : MonoBehaviour
        {
            // MonoBehaviour derives from Component, so the general component lookup applies
            // unchanged.
            return parent.findComponent<T>(path);
        }

        #endregion

        #region JsonData

        /// <summary>
        /// 取 key 的值, 没有该 key 时返回 defValue
        /// </summary>
        public static T getData<T>(this JsonData data, string key, T defValue = default(T))
        {
            // Null data and non-object nodes such as arrays, numbers or strings give defValue.
            if (data == null || !data.IsObject)
            {
                return defValue;
            }
            JsonData value = data[key];
            if (value == null)
            {
                return defValue;
            }
            // Matches when T is JsonData itself, and the raw node is returned.
            if (value is T)
            {
                return (T)(object)value;
            }
            // Strings come from the node's ToString rather than from a type conversion.
            if (typeof(T) == typeof(string))
            {
                return (T)(object)value.ToString();
            }
            // Other types go through Convert.ChangeType with the invariant culture, so parsing
            // does not depend on the device locale.
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public static int ToInt32(this JsonData data)
        {
            return ConvertUtil.ToInt32(data);
        }

        public static long ToInt64(this JsonData data)
        {
            return ConvertUtil.ToInt64(data);
        }

        public static bool ToBoolean(this JsonData data)
        {
            return ConvertUtil.ToBoolean(data);
        }

        #endregion

        #region 金币单位

        /// <summary>
        /// 带单位(万/亿), 最多两位小数(舍去): 12345 -> 1.23万, 100000000 -> 1亿
        /// </summary>
        public static string addUnit(this long num)
        {
            long abs = Math.Abs(num);
            // Example: 250000000 reaches this branch, toUnit gives 2.5, and the result is "2.5亿".
            if (abs >= UNIT_YI)
            {
                return toUnit(num, UNIT_YI) + "亿";
            }
            if (abs >= UNIT_WAN)
            {
                return toUnit(num, UNIT_WAN) + "万";
            }
            // Below 10000 the plain number is returned, so 9999 gives "9999".
            return num.ToString();
        }

        /// <summary>
        /// 数字字符串带单位, 不是数字时原样返回
        /// </summary>
        public static string addUnit(this string num)
        {
            long n;
            // Non-numeric, null or overflowing strings come back unchanged.
            if (long.TryParse(num, out n))
            {
                return n.addUnit();
            }
            return num;
        }

        /// <summary>
        /// 带单位的精确值: 123456789 -> 1亿2345万6789
        /// </summary>
        public static string addUnitEx(this long num)
        {
            if (num < 0)
            {
                // Negative values format their absolute value and add a leading minus, so -12345
                // gives "-1万2345".
                return "-" + (-num).addUnitEx();
            }
            long yi = num / UNIT_YI;
            // Trace for 123456789: yi = 1, wan = 23456789 / 10000 = 2345, rest = 6789.
            long wan = num % UNIT_YI / UNIT_WAN;
            long rest = num % UNIT_WAN;
            string str = string.Empty;
            if (yi > 0)
            {
                str += yi + "亿";
            }
            if (wan > 0)
            {
                str += wan + "万";
            }
            // Zero parts are skipped, so 100000000 gives "1亿" and 10005 gives "1万5"; for 0 nothing
            // was appended before, so the rest of 0 is written and the result is "0".
            if (rest > 0 || str.Length == 0)
            {
                str += rest;
            }
            return str;
        }

        /// <summary>
        /// 千为单位(K), 最多两位小数(舍去): 500000 -> 500K, 1500 -> 1.5K
        /// </summary>
        public static string addUnitK(this long num)
        {
            if (Math.Abs(num) >= 1000L)
            {
                // Example: 1999 gives 1.99K, because the value is truncated and not rounded.
                return toUnit(num, 1000L) + "K";
            }
            return num.ToString();
        }

        /// <summary>
        /// 金币数千分位显示: 1234567 -> 1,234,567
        /// </summary>
        public static string ToGold(this long gold)
        {
            // N0 with the invariant culture always groups digits with commas and prints no
            // decimals, so -1234 gives "-1,234".
            return gold.ToString("N0", CultureInfo.InvariantCulture);
        }

        public static string ToGold(this int gold)
        {
            // Widens to long so both overloads share the same formatting.
            return ((long)gold).ToGold();
        }

        private static string toUnit(long num, long unit)
        {
            // Scales by 100, truncates toward zero, then scales back to keep two decimals; decimal
            // avoids binary rounding. Example: 12345 with unit 10000 gives 123.45, then 123, then
            // 1.23, and -12345 gives -1.23.
            decimal value = Math.Truncate((decimal)num * 100 / unit) / 100;
            // The "0.##" format drops trailing zeros, so 1.50 prints as "1.5" and 1.00 prints as
            // "1".
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        #endregion

        #region 字符串

        /// <summary>
        /// NGUI 颜色标签: [rrggbb]text[-]
        /// </summary>
        public static string addColorTag(this string text, string color)
        {
            if (string.IsNullOrEmpty(color))
            {
                return text;
            }
            // Example: ("abc", "ff0000") gives "[ff0000]abc[-]", where [-] closes the NGUI color.
            return string.Format("[{0}]{1}[-]", color, text);
        }

        /// <summary>
        /// 非空时在末尾加换行
        /// </summary>
        public static string addNewLine(this string str)
        {
            // Null and empty strings pass through unchanged.
            return string.IsNullOrEmpty(str) ? str : str + "\n";
        }

        /// <summary>
        /// 输入框的数字, 空或不是数字时为 "0"
        /// </summary>
        public static string verifyNum(this string str)
        {
            long n;
            // Surrounding spaces are trimmed, and reformatting drops leading zeros and a plus
            // sign, so " 007 " gives "7"; values that overflow long give "0".
            if (str != null && long.TryParse(str.Trim(), out n))
            {
                return n.ToString();
            }
            return "0";
        }

        /// <summary>
        /// 服务器时间 "yyyy-MM-dd HH:mm:ss", 转换失败返回 new DateTime()
        /// </summary>
        public static DateTime toDateTime(this string str)
        {
            DateTime dt;
            if (!string.IsNullOrEmpty(str) && DateTime.TryParseExact(str.Trim(), "yyyy-MM-dd HH:mm:ss",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
            {
                return dt;
            }
            // A failed parse returns DateTime.MinValue, which callers can compare against.
            return new DateTime();
        }

        /// <summary>
        /// NGUI 颜色 "ffffff" / "[ffffff]" / "ffffffff" 转 Color, 无效时为白色
        /// </summary>
        public static Color hexToColor(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return Color.white;
            }
            // Strips spaces, NGUI brackets and a leading #, so "[ff8000]" and "#ff8000" are read
            // the same way.
            hex = hex.Trim().Trim('[', ']').TrimStart('#');
            uint val;
            // Only 6 or 8 hex digits are accepted; anything else, such as "fff", gives white.
            if ((hex.Length != 6 && hex.Length != 8) ||
                !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out val))
            {
                return Color.white;
            }
            if (hex.Length == 6)
            {
                // Six digits are taken as RGB and an opaque alpha is appended, so ff8000 becomes
                // ff8000ff.
                val = (val << 8) | 0xff;
            }
            // The bytes are read as RRGGBBAA; for example, ff8000ff gives (1, 128/255, 0, 1).
            return new Color(((val >> 24) & 0xff) / 255f, ((val >> 16) & 0xff) / 255f,
                ((val >> 8) & 0xff) / 255f, (val & 0xff) / 255f);
        }

        #endregion

        #region 控件

        /// <summary>
        /// 按钮可用/不可用
        /// </summary>
        public static void enableButton(GameObject btn, bool bEnable)
        {
            if (btn == null)
            {
                return;
            }
            UIButton button = btn.GetComponent<UIButton>();
            // Objects without a UIButton are left unchanged.
            if (button != null)
            {
                button.isEnabled = bEnable;
            }
        }

        #endregion
    }
}
