/*
 * Installs a custom comparison on the UIGrid of the same object. It orders FamilyMemberItem rows
 * by status and then by level, both highest first.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class MemberListSort : MonoBehaviour
    {
        public MemberListSort()
        { }

        // Use this for initialization
        void Start()
        {
            // Needs a UIGrid on the same object; the comparison only affects layouts done after
            // Start.
            UIGrid g = gameObject.GetComponent<UIGrid>();
            g.onCustomSort = new BetterList<Transform>.CompareFunc(sortList);
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// E.g. statuses 2 and 1 return -1, so the left row comes first; with equal statuses,
        /// levels 5 and 3 also return -1. Every child must carry a FamilyMemberItem.
        /// </summary>
        int sortList(Transform tfLeft, Transform tfRight)
        {
            FamilyMemberItem scriptLeft = tfLeft.GetComponent<FamilyMemberItem>();
            FamilyMemberItem scriptRight = tfRight.GetComponent<FamilyMemberItem>();

            int nLeftStatus = scriptLeft.getItemStatus();
            int nRightStatus = scriptRight.getItemStatus();

            if (nLeftStatus > nRightStatus)
            {
                return -1;
            }
            else if (nLeftStatus < nRightStatus)
            {
                return 1;
            }
            else
            {
                int nLeftLevel = scriptLeft.getItemLevel();
                int nRightLevel = scriptRight.getItemLevel();

                if (nLeftLevel < nRightLevel)
                {
                    return 1;
                }
                else if (nLeftLevel == nRightLevel)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
        }
    }
}
