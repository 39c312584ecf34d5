/*
 * Its reset only hides the settings panel object.
 */
using UnityEngine;

/// <summary>
/// 牌局中的设置界面
/// </summary>
public partial class settingScript : MonoBehaviour
{
    public void reset()
    {
        gameObject.SetActive(false);
    }
}
