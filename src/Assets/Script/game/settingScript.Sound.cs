/*
 * A missing key reads as 0, so both sounds count as on until a non-zero value is saved.
 */
using UnityEngine;

/// <summary>
/// 设置:背景音乐和音效的开关(PlayerPrefs的bgSound/effSound,0为开)
/// </summary>
public partial class settingScript : MonoBehaviour
{
    public static bool isOpenBgSound()
    {
        return PlayerPrefs.GetInt("bgSound", 0) == 0;
    }

    public static bool isOpenEffectSound()
    {
        return PlayerPrefs.GetInt("effSound", 0) == 0;
    }
}
