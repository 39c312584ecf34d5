/*
 * Returns to the login scene, clearing StartShow.bShowToday so the next entry shows a startup
 * panel again.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class SwitchToLogin : MonoBehaviour
    {
        // Use this for initialization
        public SwitchToLogin()
            : base()
        {

        }

        public void switchToLogin()
        {
            StartShow.bShowToday = false;
            Loader.GetInstance().LoadLoginSence(this);
        }
    };
}
