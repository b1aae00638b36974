using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Inheriting classes decide when to call Trigger; this base class never calls it itself.
    /// </summary>
    public class Sensor : MonoBehaviour
    {
        //this base class for a sensor is designed to perform actions when certain conditions are met
        //sensors will generally activate when some property is true (generally handled in the update function of inheriting classes)
        //set trigger once to true if the sensor is only read once (kind of a trigger for one-directional storylines)

        [SerializeField]
        private bool m_triggerOnce = false;         //sensor is triggered once and then disabled
        [SerializeField]
        protected Instruction[] m_instructions;     //instructions that will be executed when this sensor triggers

        /// <summary>
        /// Once set, Trigger returns at once on every later call; nothing in this class clears it.
        /// </summary>
        protected bool m_disabled = false;          //disable a sensor in Update of inheriting classes to prevent it from going off in the future

        //executes all instructions unless the sensor is disabled
        protected void Trigger()
        {
            //don't trigger disabled sensors
            if (m_disabled)
            {
                return;
            }

            //perform all the instructions
            foreach (Instruction instr in m_instructions)
            {
                instr.Execute();
            }

            //check for triggerOnce
            if (m_triggerOnce)
            {
                m_disabled = true;
            }
        }
    }
}
