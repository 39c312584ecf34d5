/*
 * Gives UI events four helpers that show or hide the GameObjects passed in. Each change is skipped
 * for a null object or for one already in the target state, as NGUITools.GetActive reports it.
 * hideAndShow and showAndHide differ only in order, which decides whether the hidden object's
 * OnDisable or the shown object's OnEnable runs first.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class ButtonClicked : MonoBehaviour 
    {
        public void show(GameObject showWidget)
        {
            if (showWidget != null && !NGUITools.GetActive(showWidget))
            {
                showWidget.SetActive(true);
            }
        }

        public void hide(GameObject hideWidget)
        {
            if (hideWidget != null && NGUITools.GetActive(hideWidget))
            {
                hideWidget.SetActive(false);
            }
        }

        public void hideAndShow(GameObject hideWidget, GameObject showWidget)
        {
            if (hideWidget != null && NGUITools.GetActive(hideWidget))
            {
                hideWidget.SetActive(false);
            }

            if (showWidget != null && !NGUITools.GetActive(showWidget))
            {
                showWidget.SetActive(true);
            }
        }

        public void showAndHide(GameObject showWidget, GameObject hideWidget)
        {
            if (showWidget != null && !NGUITools.GetActive(showWidget))
            {
                showWidget.SetActive(true);
            }

            if (hideWidget != null && NGUITools.GetActive(hideWidget))
            {
                hideWidget.SetActive(false);
            }
        }
    };
}
