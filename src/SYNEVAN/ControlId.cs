/*
 * Holds an integer ID on a game object, read and written through getControlID and setControlID.
 */
using UnityEngine;

/// <summary>
/// 精灵物体的ID
/// </summary>
namespace SYNEVAN
{
    public class ControlId : MonoBehaviour
    {

        public int m_nContorlID;

        public int getControlID()
        {
            return m_nContorlID;
        }

        public void setControlID(int nControlID)
        {
            m_nContorlID = nControlID;
        }
    }
}
