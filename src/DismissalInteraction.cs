/*
 * Runs a refusal: the client says a dismissive line shown for two seconds, and the script then
 * ends.
 */
using UnityEngine;
using System.Collections;

namespace Boomtown
{
    public class DismissalInteraction : Interaction
    {
        public DismissalInteraction(CharacterController agent, CharacterController client)
            : base(agent, client)
        {
        }

        public override IEnumerator Script()
        {
            yield return m_client.Say("Piss off", 2.0f);
        }
    }
}
