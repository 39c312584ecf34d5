/*
 * Flips a flag on each click, shows the on or off object to match, and sends 1 or 0 to the
 * target's named method. setStartState sets the flag without sending anything.
 */
using UnityEngine;

namespace SYNEVAN
{
    /// <summary>
    /// 开关按钮:点击在开和关之间切换,显示对应的状态,并把新值(开1关0)发给target的functionName
    /// </summary>
    public class OnOffButton : MonoBehaviour
    {
        public GameObject on;               // 开的显示
        public GameObject off;              // 关的显示
        public GameObject target;           // 接收切换的对象
        public string functionName;         // 接收切换的方法

        /// <summary>
        /// The button starts on, so if setStartState was never called, the first click turns it off
        /// and sends 0.
        /// </summary>
        private bool m_bOn = true;

        /// <summary>
        /// 设置开始的状态,不通知target
        /// </summary>
        public void setStartState(bool bOn)
        {
            m_bOn = bOn;
            updateState();
        }

        void OnClick()
        {
            m_bOn = !m_bOn;
            updateState();
            if (target != null && !string.IsNullOrEmpty(functionName))
            {
                // With DontRequireReceiver, a target that lacks the method is silently ignored.
                target.SendMessage(functionName, m_bOn ? 1 : 0, SendMessageOptions.DontRequireReceiver);
            }
        }

        private void updateState()
        {
            if (on != null)
            {
                on.SetActive(m_bOn);
            }
            if (off != null)
            {
                off.SetActive(!m_bOn);
            }
        }
    }
}
