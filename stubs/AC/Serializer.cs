// Stand-in for Adventure Creator's Serializer (namespace AC): only the lookup src uses,
// returnComponent<T>(id), which finds the active ConstantID with that number and returns the
// component T on its GameObject.
using UnityEngine;

namespace AC
{
    public class Serializer : MonoBehaviour
    {
        /// <summary>The component T on the GameObject whose ConstantID has this number, or null
        /// (also for id 0, the unset number).</summary>
        public static T returnComponent<T>(int constantID) where T : Component
        {
            if (constantID == 0)
            {
                return null;
            }
            ConstantID[] ids = Object.FindObjectsOfType<ConstantID>();
            if (ids == null)
            {
                return null;
            }
            foreach (ConstantID id in ids)
            {
                if (id != null && id.constantID == constantID)
                {
                    T component = id.GetComponent<T>();
                    if (component != null)
                    {
                        return component;
                    }
                }
            }
            return null;
        }
    }
}
