/*
 * Every frame, writes the resource name for m_type, a colon and its current count into the Text on
 * this object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown
{
    public class PipeResourceToText : MonoBehaviour
    {
        public Item.Type m_type;

        private void Update()
        {
            var text = GetComponent<Text>();

            text.text =
                ResourceManager.GetResourceName(m_type) + ": " +
                Game.ResourceManager.GetResourceCount(m_type);
        }
    }
}
