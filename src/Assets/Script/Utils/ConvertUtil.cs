/*
 * Converts LitJson values to primitive types by turning each into text and parsing it with
 * System.Convert, returning zero, an empty string or false when the input is null.
 */
using LitJson;

/// <summary>
/// 类型转换类
/// </summary>
public class ConvertUtil {
	public ConvertUtil () {
	}

	/// <summary>
	/// 转字符串
	/// </summary>
	public static string ToString(JsonData data) {
		if (data == null) {
			return string.Empty;
		}
		return data.ToString ();
	}

	/// <summary>
	/// 转整型16
	/// </summary>
	public static int ToInt16(JsonData data) {
		if (data == null) {
			return 0;
		}
		// Convert.ToInt16 limits values to -32768..32767 before widening to int, so larger numbers
		// throw OverflowException.
		return System.Convert.ToInt16 (data.ToString ());
	}

	/// <summary>
	/// 转整型32
	/// </summary>
	public static int ToInt32(JsonData data) {
		if (data == null) {
			return 0;
		}
		return System.Convert.ToInt32 (data.ToString ());
	}

	/// <summary>
	/// 转长整型
	/// </summary>
	public static long ToInt64(JsonData data) {
		if (data == null) {
			return 0;
		}
		return System.Convert.ToInt64 (data.ToString ());
	}

	/// <summary>
	/// 转布尔型
	/// </summary>
	public static bool ToBoolean(JsonData data) {
		if (data == null) {
			return false;
		}
		if (data.GetJsonType () == JsonType.Int) {
			// JSON integers count as true only when exactly 1, so 2 gives false.
			return ToInt32 (data) == 1;
		}
		return System.Convert.ToBoolean (data.ToJson());
	}

	/// <summary>
	/// 转double
	/// </summary>
	public static double ToDouble(JsonData data) {
		if (data == null) {
			return 0d;
		}
		return System.Convert.ToDouble (data.ToString ());
	}

	/// <summary>
	/// 转单精度
	/// </summary>
	public static float ToSingle(JsonData data) {
		if (data == null) {
			return 0.0f;
		}
		return System.Convert.ToSingle (data.ToString ());
	}
}
