/*
 * Activates the passed GameObject, for example from a button's click event; a null argument does
 * nothing.
 */
using UnityEngine;

namespace SYNEVAN
{
public class buttonShowWidget : MonoBehaviour
{
    public void showWidgetWhenClick(GameObject widgetToShow)
    {
        if (widgetToShow != null)
        {
            widgetToShow.SetActive(true);
        }
    }
}
}
