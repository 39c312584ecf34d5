/*
 * Deactivates the assigned object when this object gets an NGUI click; does nothing if no object
 * is assigned.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class ClickHideObject : MonoBehaviour
    {
        public GameObject hideObject;

        void OnClick()
        {
            if (null != hideObject)
            {
                hideObject.SetActive(false);
            }
        }
    }
}
