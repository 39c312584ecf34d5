/*
 * Lazily created singleton that holds the background-music and effect-sound switches, read once
 * from PlayerPrefs.
 */
using UnityEngine;

namespace SYNEVAN
{
    /// <summary>
    /// 设置管理器，管理音乐的开闭
    /// </summary>
    public class SettingsMgr
    {
        private static SettingsMgr _instance = null;

        private bool bBackgroundMusic = false;
        private bool bEffectMusic = false;

        public bool BackgroundMusic
        {
            get { return bBackgroundMusic; }
            set { bBackgroundMusic = value; }
        }
        public bool EffectMusic
        {
            get { return bEffectMusic; }
            set { bEffectMusic = value; }
        }
        public static SettingsMgr getInstance()
        {
            if (_instance == null)
            {
                _instance = new SettingsMgr();
                _instance.initSetting();
            }
            return _instance;
        }

        private void initSetting()
        {
            // A stored 0, or a missing key (GetInt then returns 0), means on, so both switches
            // start enabled on first run. The setters change only memory; nothing here writes
            // PlayerPrefs.
            BackgroundMusic = (PlayerPrefs.GetInt("bgSound") == 0);
            EffectMusic = (PlayerPrefs.GetInt("effSound") == 0);
        }
    }
}
