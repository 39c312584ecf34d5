/*
 * Stretches the attached object's local scale once, at start, so its proportions follow the
 * screen's aspect ratio relative to the standard_width by standard_height reference: wider screens
 * stretch X, all others stretch Y.
 */
using UnityEngine;

namespace YZLL
{
    public class WidgetAdjust : MonoBehaviour
    {
        public float standard_width = 1920f;
        public float standard_height = 1080f;
        void Start()
        {
            AdjustWidgetSize();
        }

        void Update()
        {
        }

        void AdjustWidgetSize()
        {
            float device_width = Screen.width; // 当前设备宽度
            float device_height = Screen.height; // 当前设备高度
            float standardRate = standard_width / standard_height;
            float deviceRate = device_width / device_height;
            float adaptiveRate = 0;
            // Against the 1920x1080 default (ratio 1.78), a 2400x1080 screen (2.22) scales X by
            // 1.25, while a 1440x1080 screen (1.33) takes the else branch and scales Y by 1.33.
            if (deviceRate > standardRate)
            {
                adaptiveRate = deviceRate / standardRate;
                transform.localScale = new Vector3(adaptiveRate, 1, 1);
            }
            else
            {
                adaptiveRate = standardRate / deviceRate;
                transform.localScale = new Vector3(1, adaptiveRate, 1);
            }
        }
    }
}
