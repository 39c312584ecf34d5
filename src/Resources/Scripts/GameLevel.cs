/*
 * Shows a level as a row of star objects, lighting one star per four levels, rounded up, each time
 * the component is enabled.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class GameLevel : MonoBehaviour
    {
        public GameObject[] arrLevel;
        public int gameLevel = 1;

        private void OnEnable()
        {
            setGameLevel(gameLevel);
        }

        /// <summary>
        /// 设置关卡
        /// </summary>
        /// <param name="nLevel"></param>
        public void setGameLevel(int nLevel)
        {
            // Rounds nLevel/4 up: level 5 gives 1 with remainder 1, so 2 stars; level 8 gives
            // exactly 2.
            int nStars = nLevel / 4;
            if ((nLevel % 4) > 0)
            {
                nStars++;
            }
            // Expects arrLevel to hold at least six entries; any level above 24 lights all six.
            for (int i = 0; i < 6; i++)
            {
                arrLevel[i].SetActive(i < nStars);
            }
        }

    }
}
