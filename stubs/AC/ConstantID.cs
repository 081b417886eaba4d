// Stand-in for Adventure Creator's ConstantID (namespace AC): a component giving its GameObject a
// fixed number, so actions can find the object by that number (see Serializer.returnComponent).
using UnityEngine;

namespace AC
{
    public class ConstantID : MonoBehaviour
    {
        /// <summary>The object's number; 0 means unset.</summary>
        public int constantID;
    }
}
