using System;
using UnityEngine;

namespace Boomtown
{
    //this is an abstract class that can be used to make custom objectives
    //the functions in this class will be how other parts of the game can update and react to the objective
    public abstract class Objective : MonoBehaviour
    {
        [SerializeField]
        private string m_description;                       //description that appears in the objective list
        [SerializeField]
        private string m_completionText;                    //text that appears when the player completes the objective
        [SerializeField]
        private string m_failureText;                       //text that appears when the player fails the objective

        [SerializeField]
        private Objective[] m_dependents;                   //objectives that become unlocked after this objective is complete

        [SerializeField]
        protected Instruction[] m_completionInstructions;   //instructions to be executed when the objective is complete

        [SerializeField]
        private bool m_passive;                             //passive objectives do not play a complete banner (but appear in the objective list)

        private bool m_complete = false;        //indicates whether this objective is done or not
        private bool m_failed = false;          //indiciates whether this objective has registered the player as failing
        private bool m_locked = false;          //indicates whether this objective is locked or not
        private bool m_instructionExecuted;     //indicates whether this objective has executed its instructions or not

        //objective lock/unlock event
        public event Action<Objective, bool> OnObjectiveLockChanged;

        //objective complete/incomplete event
        public event Action<Objective> OnObjectiveComplete;   //calls complete
        public event Action<Objective> OnObjectiveIncomplete; //calls incomplete
        public event Action<Objective> OnObjectiveFailed;     //calls failed

        private bool m_initialized = false;

        //public property accesses for some private variables
        public string Description
        {
            get { return m_description; }
        }
        public string CompletionText
        {
            get { return m_completionText; }
        }
        public string FailureText
        {
            get { return m_failureText; }
        }
        /// <summary>
        /// Empty by default; inheriting classes can override this to supply changing text.
        /// </summary>
        public virtual string UpdatedText
        {
            get { return string.Empty; }
        }

        //these three functions should be overridden by an inheriting class to determine the state of the objective.
        public virtual bool UpdateComplete()
        {
            //indicates whether the objective is complete or not
            return false;
        }
        public virtual bool UpdateFailed()
        {
            //indicates whether the objective is failed or not
            return false;
        }
        /// <summary>
        /// Reversal is checked every frame, so UpdateComplete must return false to undo a
        /// completion.
        /// </summary>
        public virtual bool IsReversible()
        {
            //override with 'return true' to make this objective reversible (any time the completion condition is false, the objective goes back to incomplete with no banner)
            return false;
        }

        //or objective management
        public bool IsComplete()
        {
            return m_complete;
        }
        public bool IsFailed()
        {
            return m_failed;
        }
        public bool IsPassive()
        {
            return m_passive;
        }

        //initializes the state of the objective (should be called in Start function of inheriting classes)
        public virtual void Init()
        {
            //lock all dependents
            foreach (Objective child in m_dependents)
            {
                child.Lock();
            }
            // Update does nothing until this flag is set, so an inheriting class that never calls
            // Init never completes or fails.
            m_initialized = true;
        }

        //unity update
        protected virtual void Update()
        {
            if (!m_initialized || Game.IsGameEnded)
            {
                return;
            }

            //check for failure condition
            // A failed objective fails once, so the banner and event play once even if
            // UpdateFailed stays true.
            if (!m_failed && UpdateFailed())
            {
                Fail();
            }

            // Failure is checked before the lock test, so a locked objective can still fail; only
            // completion waits for an unlock.
            if (!m_locked)
            {
                //check for completion condition
                //this is the main functionality of the class
                if (!m_complete && UpdateComplete())
                {
                    //mark objective as complete
                    m_complete = true;
                    // m_complete is set before the banner and event, so handlers that call
                    // IsComplete already see true.
                    MarkComplete();

                    //execute completion instructions
                    ExecuteInstructions();

                    //unlock all dependents
                    UnlockDependents();
                }
                //if the objective is reversible, go the other way
                else if (m_complete && IsReversible() && !UpdateComplete())
                {
                    //mark objective as incomplete
                    m_complete = false;
                    MarkIncomplete();

                    //lock all dependents again
                    LockDependents();
                }
            }
        }

        //marks the objective as failed
        public void Fail()
        {
            m_failed = true;
            MarkFailed();
        }
        private void MarkComplete()
        {
            //play a banner
            if (!m_passive)
            {
                Game.UI.ObjectiveBanner.PlayCompletionBanner(this);
            }

            //invoke the event
            if (OnObjectiveComplete != null)
            {
                OnObjectiveComplete(this);
            }
        }
        private void MarkIncomplete()
        {
            //invoke the event
            if(OnObjectiveIncomplete != null)
            {
                OnObjectiveIncomplete(this);
            }
        }
        private void MarkFailed()
        {
            //play a failure banner
            Game.UI.ObjectiveBanner.PlayFailureBanner(this);

            //invoke the event
            if (OnObjectiveFailed != null)
            {
                OnObjectiveFailed(this);
            }
        }
        private void UnlockDependents()
        {
            //unlock all dependent objectives
            foreach (Objective child in m_dependents)
            {
                child.Unlock();
            }
        }
        private void LockDependents()
        {
            //lock all dependent objectives
            foreach (Objective child in m_dependents)
            {
                child.Lock();
            }
        }
        private void ExecuteInstructions()
        {
            //only execute instructions once
            if (m_instructionExecuted)
            {
                return;
            }

            //execute and and all instructions
            if (m_completionInstructions != null)
            {
                foreach (Instruction instr in m_completionInstructions)
                {
                    // Empty slots in the serialized array are skipped rather than failing partway
                    // through the list.
                    if (instr != null)
                    {
                        instr.Execute();
                    }
                }
            }
            m_instructionExecuted = true;
        }

        //lock management functions
        public void Lock()
        {
            // The lock event is raised even when the state does not change, so listeners may get
            // repeated notices.
            m_locked = true;

            if (OnObjectiveLockChanged != null)
            {
                OnObjectiveLockChanged(this, true);
            }
        }
        public void Unlock()
        {
            m_locked = false;

            if (OnObjectiveLockChanged != null)
            {
                OnObjectiveLockChanged(this, false);
            }
        }
        public bool IsLocked()
        {
            return m_locked;
        }
    }
}
