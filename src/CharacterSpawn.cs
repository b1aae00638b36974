using System;
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// A character placed in the town: spawns its profile's character once the game is ready, or
    /// from the train when it is a passenger, and hands the new character its AI setup.
    /// </summary>
    public class CharacterSpawn : MonoBehaviour
    {
        [SerializeField] private string m_profile;
        [SerializeField] private bool m_trainPassenger;
        // The weapon the character is handed, by name; none when empty.
        [SerializeField] private string m_weapon;

        // AI setup
        [SerializeField] private Transform[] m_patrolStops;
        [SerializeField] private bool m_linearPatrol;
        [SerializeField] private bool m_investigates;
        [SerializeField] private bool m_aggressive;
        [SerializeField] private bool m_doesntSit;
        [SerializeField] private Transform m_escapePoint;

        public event Action<Character> OnSpawn;

        public bool SpawnsOnGameStart { get { return !m_trainPassenger; } }

        private void Start()
        {
            // Passengers wait for the train, which spawns them at its passenger slots.
            if (m_trainPassenger)
            {
                Game.TrainManager.AddPassenger(this);
            }
        }

        /// <summary>
        /// Objectives subscribe to OnSpawn on this same broadcast, so the spawn waits for a
        /// zero-second timer: it runs in the game's next time update, after every OnGameReady
        /// handler and before the objectives are first updated.
        /// </summary>
        private void OnGameReady()
        {
            if (SpawnsOnGameStart)
            {
                Game.Time.SetTimer(0f, () => { Spawn(transform); });
            }
        }

        /// <summary>
        /// Spawns the character at the seat (position on the ground and rotation), arms it, sets up
        /// its AI, raises OnSpawn, then runs this object's ExecuteOnSpawn instructions.
        /// </summary>
        public void Spawn(Transform seat)
        {
            Character character = Game.Spawn.Character(m_profile, seat);
            if (!string.IsNullOrEmpty(m_weapon))
            {
                character.GiveWeapon(Game.Spawn.Weapon(m_weapon, character.GetPosition()));
            }
            Setup(character.AIController);

            if (OnSpawn != null)
            {
                OnSpawn(character);
            }

            foreach (Instruction instruction in GetComponents<Instruction>())
            {
                if (instruction.ExecuteOnSpawn)
                {
                    instruction.Execute();
                }
            }
        }

        private void Setup(AIController controller)
        {
            // Occupations without a controller get no AI setup.
            if (controller == null)
            {
                return;
            }

            foreach (Transform stop in m_patrolStops)
            {
                controller.AddPatrolStop(Ground(stop.position));
            }
            controller.SetLinearPatrol(m_linearPatrol);
            controller.SetInvestigates(m_investigates);
            controller.SetAggressive(m_aggressive);
            controller.SetDoesntSit(m_doesntSit);
            if (m_escapePoint != null)
            {
                controller.SetEscapePoint(Ground(m_escapePoint.position));
            }
        }

        /// <summary>
        /// Characters walk at ground level, so points are dropped to y = 0 as spawns are.
        /// </summary>
        private static Vector3 Ground(Vector3 position)
        {
            position.y = 0f;
            return position;
        }
    }
}
