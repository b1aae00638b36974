/*
 * Loads character, weapon, object and profile assets from Resources and instantiates them by asset
 * name. LoadAssets must run before any spawn method, because each spawn method clones the prefab
 * or dictionary entries it fills. Ground spawns from x and z set y to 0. Player spawn points are
 * collected in any order, then sorted into a queue, and Player takes one entry per call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Boomtown
{
    public class Spawn
    {
        private Dictionary<string, Weapon> m_weapons = new Dictionary<string, Weapon>();
        private Dictionary<string, GameObject> m_objects = new Dictionary<string, GameObject>();
        private Dictionary<string, Profile> m_profiles = new Dictionary<string, Profile>();

        /// <summary>
        /// Filled only by SortQueuePlayerSpawns from the unordered list, and drained by Player.
        /// </summary>
        private Queue<PlayerSpawn> m_playerSpawns = new Queue<PlayerSpawn>();
        private List<PlayerSpawn> m_unorderedPlayerSpawns = new List<PlayerSpawn>();

        private Character m_characterPrefab;

        public Spawn()
        {
        }

        public void LoadAssets()
        {
            LoadCharacters();
            LoadWeapons();
            LoadObjects();
            LoadProfiles();
        }

        private void LoadCharacters()
        {
            m_characterPrefab = Resources.Load<Character>(ResourcePath.CHARACTERS);
        }

        private void LoadWeapons()
        {
            var weapons = Resources.LoadAll<Weapon>(ResourcePath.WEAPONS);
            Debug.Log($"Loading {weapons.Length} weapons...");
            // ToDictionary throws if two loaded weapons share a name, so asset names in each
            // folder must be unique.
            m_weapons = weapons.ToDictionary(weapon => weapon.name);
            foreach(var weapon in m_weapons)
            {
                Debug.Log($"Loaded weapon: {weapon.Key}");
            }
        }

        private void LoadObjects()
        {
            var objects = Resources.LoadAll<GameObject>(ResourcePath.OBJECTS);
            Debug.Log($"Loading {objects.Length} objects...");
            m_objects = objects.ToDictionary(_object => _object.name);
            foreach (var _object in m_objects)
            {
                Debug.Log($"Loaded object: {_object.Key}");
            }
        }

        private void LoadProfiles()
        {
            var profiles = Resources.LoadAll<Profile>(ResourcePath.PROFILES);
            Debug.Log($"Loading {profiles.Length} profiles...");
            m_profiles = profiles.ToDictionary(profile => profile.name);
            foreach (var profile in m_profiles)
            {
                Debug.Log($"Loaded profile: {profile.Key}");
            }
        }

        public Character Character(string profile, Transform t)
        {
            // Keeps the transform's x, z and rotation but forces y to 0.
            Vector3 position = new Vector3(t.position.x, 0, t.position.z);
            return Character(profile, position, t.rotation);
        }

        public Character Character(string profile, float x, float z)
        {
            Vector3 position = new Vector3(x, 0, z);
            return Character(profile, position, Quaternion.identity);
        }

        public Character Character(string profile, Vector3 position, Quaternion rotation)
        {
            // The position is set before Init and the rotation is forced after it. The GameObject
            // name is the profile key followed by the character's m_name.First.
            Character character = UnityEngine.Object.Instantiate(m_characterPrefab);
            character.transform.position = position;
            // An unloaded profile name makes the indexer throw KeyNotFoundException. No
            // CharacterSave is passed for non-player characters.
            character.Init(m_profiles[profile], null);
            character.ForceRotation(rotation);
            character.gameObject.name = profile + " " + character.m_name.First;
            return character;
        }

        public Weapon Weapon(string name, float x, float z)
        {
            Vector3 position = new Vector3(x, 0, z);
            return Weapon(name, position);
        }

        public Weapon Weapon(string name, Vector3 position)
        {
            // The clone is renamed to the lookup key, so spawned objects carry the asset name.
            Weapon weapon = UnityEngine.Object.Instantiate(m_weapons[name]);
            weapon.gameObject.name = name;
            weapon.transform.position = position;
            return weapon;
        }

        public T Object<T>(string name, float x, float z) where T : Component
        {
            Vector3 position = new Vector3(x, 0, z);
            return Object<T>(name, position);
        }

        public T Object<T>(string name, Vector3 position) where T : Component
        {
            GameObject _object = UnityEngine.Object.Instantiate(m_objects[name]);
            _object.gameObject.name = name;
            _object.transform.position = position;
            // Returns null when the clone's root has no T component, but the clone still stays in
            // the scene.
            return _object.GetComponent<T>();
        }

        public void AddPlayerSpawn(PlayerSpawn playerSpawn)
        {
            m_unorderedPlayerSpawns.Add(playerSpawn);
            Debug.Log("Player spawn added");
        }

        public void RemovePlayerSpawn(PlayerSpawn playerSpawn)
        {
            m_unorderedPlayerSpawns.Remove(playerSpawn);
            Debug.Log("Player spawn removed");
        }

        public void SortQueuePlayerSpawns()
        {
            // OrderBy is stable, so spawns with equal m_number keep the order they were added in.
            // Each call enqueues every registered spawn without clearing the queue, so run it once
            // after all spawns are added. Spawns added afterwards are not queued until it runs
            // again.
            var ordered = m_unorderedPlayerSpawns.OrderBy(spawn => spawn.m_number);
            foreach(var spawn in ordered)
            {
                m_playerSpawns.Enqueue(spawn);
            }
        }

        public Character Player(CharacterSave player)
        {
            // When the queue is empty, this logs an error and returns Character.Invalid instead of
            // reusing a spawn point.
            if(m_playerSpawns.Count <= 0)
            {
                Debug.LogError("No player spawns remaining");
                return Boomtown.Character.Invalid;
            }
            var spawn = m_playerSpawns.Dequeue();
            Character character = UnityEngine.Object.Instantiate(m_characterPrefab);
            character.gameObject.name = "Player " + player.m_name.First;
            character.transform.position = spawn.transform.position;
            // Every player uses the "Outlaw" profile, which must be among the loaded profiles. The
            // save data is passed to Init.
            character.Init(m_profiles["Outlaw"], player);
            character.ForceRotation(spawn.transform.rotation);
            if(player.m_perks != null && player.m_perks.Length > 0)
            {
                // Grants the first UnlockedPerks entries of m_perks, so that count must not exceed
                // the array length. For example, 2 unlocked out of 4 gives perks 0 and 1.
                for(int perkindex = 0; perkindex < player.Assess.UnlockedPerks; ++perkindex)
                {
                    character.GivePerk(player.m_perks[perkindex]);
                }
            }
            // A spawn point flagged m_noSpawnWeapon leaves the player without the default weapon.
            if (!spawn.m_noSpawnWeapon)
            {
                character.GiveSpawnWeapon();
            }
            // Stats registration and the OnPlayerSpawned broadcast come after perks and weapon are
            // given, so listeners receive an equipped character.
            Game.Stats.AddPlayer(character);
            Game.Broadcast("OnPlayerSpawned", character);
            return character;
        }
    }
}
