/*
 * Draws a level on five slots, two levels per full slot, odd levels adding one half slot: 7 gives
 * three full and a half at index 3.
 */
using UnityEngine;
using System;

namespace SYNEVAN
{
    public class SkillLevel : MonoBehaviour
    {
        public GameObject[] all = new GameObject[5];
        public GameObject[] half = new GameObject[5];

        public void setSkillLevel(int nLevel)
        {
            int nIndex = nLevel / 2;
            bool bHalf = Convert.ToBoolean(nLevel % 2);

            for (int i = 0; i < 5; ++i)
            {
                all[i].SetActive(i < nIndex);

                half[i].SetActive(i == nIndex && bHalf);
            }
        }
    }
}
