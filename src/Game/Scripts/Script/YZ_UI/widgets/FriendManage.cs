/*
 * Shows or hides the assigned widget on request, and hides it on OnClick if bHideByClick is set.
 */
using UnityEngine;
using YZSocket;
using Newtonsoft.Json.Linq;

namespace SYNEVAN
{
public class friendMgr : MonoBehaviour
{
    public GameObject           oWidget;
    public bool                 bHideByClick;

    void OnClick()
    {
        if (bHideByClick)
        {
            oWidget.SetActive(false);
        }
    }

    public void show()
    {
        oWidget.SetActive(true);
    }

    public void hide()
    {
        oWidget.SetActive(false);
    }

}
}
