using UnityEngine;

namespace Boomtown
{   
    /// <summary>
    /// Instructions vs objectives
    /// An objective is accomplished when it has entered the complete
    /// state. For instance, an airplane flies away.
    ///
    /// Instructions can instead be called when attached to an object
    /// and the object gets enabled.
    /// </summary>
    public abstract class Instruction : MonoBehaviour
    {
        [SerializeField] private bool m_executeOnSpawn;
        public bool ExecuteOnSpawn
        {
            get
            {
                return m_executeOnSpawn;
            }
        }

        private void Start()
        {
            // With a CharacterSpawn on the object, execution on spawn is left to that component
            // instead of Start.
            if(m_executeOnSpawn && GetComponent<CharacterSpawn>() == null)
            {
                Execute();
            }
        }

        public abstract void Execute();
    }
}
