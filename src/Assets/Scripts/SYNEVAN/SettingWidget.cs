/*
 * Settings panel. On Start it sets the music and effect toggles from settingScript. When a toggle
 * changes, it writes the inverted value to PlayerPrefs under "bgSound" or "effSound" and
 * broadcasts "settingChange". exitGame only shows the exit confirmation widget.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class SettingWidget :MonoBehaviour
    {
        private Transform tfMusic;
        private Transform tfEffect;
        private Transform tfLight;

        public GameObject query_exit_widget; 

        void Awake()
        {
            if(tfMusic == null)
            {
                tfMusic = transform.FindChild("game_musicV");
            }

            if(tfEffect == null)
            {
                tfEffect = transform.FindChild("game_effectV");
            }

            if(query_exit_widget == null)
            {
                Debug.LogError("the exit widget is not set");
            }
        }

        void Start()
        {
            bool bgOpened = settingScript.isOpenBgSound();
            bool effOpened = settingScript.isOpenEffectSound();

            if(tfMusic != null)
            {
                tfMusic.GetComponent<OnOffButton>().setStartState(bgOpened);
            }

            if(tfEffect !=null)
            {
                tfEffect.GetComponent<OnOffButton>().setStartState(effOpened);
            }
        }

        void Update()
        {
        }

        public void musicSettingChange(int nValue)
        {
            string strKey = "bgSound";
            int resValue = 0;
            // The stored value is the inverse of the toggle value: 0 is saved as 1, and any other
            // value, such as 1, is saved as 0.
            if(nValue == 0)
            {
                resValue = 1;
            }else
            {
                resValue = 0;
            }
            // The preference is written before the broadcast, so any receiver that reads
            // PlayerPrefs during it sees the new value.
            PlayerPrefs.SetInt(strKey,resValue);

            NGUITools.Broadcast("settingChange");
        }

        public void effectMusicChange(int nValue)
        {
            string strKey = "effSound";
            int resValue = 0;
            // Same inversion as musicSettingChange: 0 is stored as 1, and any non-zero value is
            // stored as 0.
            if(nValue == 0)
            {
                resValue = 1;
            }else
            {
                resValue = 0;
            }
            PlayerPrefs.SetInt(strKey,resValue);
            NGUITools.Broadcast("settingChange");
        }

		public void exitGame()
        {
            if(query_exit_widget != null)
            {
                query_exit_widget.SetActive(true);
            }
        }
		
		public void close()
		{
            this.gameObject.SetActive(false);
		}
    }
}
