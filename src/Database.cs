using System.Collections.Generic;
using System.Linq;

namespace Boomtown
{
    /// <summary>
    /// Ids and entries are static, so every Database of the same T shares one registry and one id
    /// counter.
    /// </summary>
    public class Database<T> where T : IDatabaseObject
    {
        #region PROPERTIES

        /// <summary>
        ///     Master dictionary of elements in database
        /// </summary>
        protected static Dictionary<int, T> m_database = new Dictionary<int, T>();

        /// <summary>
        ///     The seed used to generate new ids
        /// </summary>
        static int m_seedID = 1;

        #endregion

        #region METHODS

        /// <summary>
        ///     Places a new object within the master list to be tracked
        /// </summary>
        /// <param name="newObj">Object to register.</param>
        /// <returns></returns>
        public static ID<T> Register(T newObj)
        {
            // Ids start at 1 and only increase until Reset, so an id is never reused between
            // resets.
            int id = GenerateID();
            m_database.Add(id, newObj);
            return new ID<T>(id);
        }

        /// <summary>
        ///     Removes a value from the database and calls its destroy method
        /// </summary>
        /// <param name="id">Identifier.</param>
        public static void Destroy(int id)
        {
            T old;
            if (m_database.TryGetValue(id, out old))
            {
                // Destroy runs before removal, so the object is still registered while its own
                // Destroy executes.
                old.Destroy();
                m_database.Remove(id);
            }
        }

        //! Generate a new ID for a blank value
        public static int GenerateID()
        {
            return m_seedID++;
        }

        /// <summary>
        ///     Retrieve an object from the database if it exists
        /// </summary>
        /// <param name="id">Identifier.</param>
        /// <param name="value">Value.</param>
        public static bool Get(int id, out T value)
        {
            return m_database.TryGetValue(id, out value);
        }

        //! Retrieve the ID for a search key
        public static ID<T> GetID(T obj)
        {
            // Matches by reference, not equality. First throws if the object was never registered.
            return new ID<T>(m_database.First(kvp => ReferenceEquals(kvp.Value, obj)).Key);
        }

        /// <summary>
        ///     Searches the database for items that pass the specified
        ///     predicate
        /// </summary>
        /// <param name="predicate">Predicate.</param>
        public static IEnumerable<ID<T>> Find(System.Func<T, bool> predicate)
        {
            // Lazily evaluated: the predicate runs when the result is enumerated, and changing the
            // database during enumeration throws.
            var results = m_database.Where(kvp => predicate(kvp.Value));
            return results.Select(kvp => new ID<T>(kvp.Key));
        }

        //! Retrieve the entire database. This is expensive
        public static List<T> Dump()
        {
            return m_database.Values.ToList();
        }

        //! Reset the database. This also resets the IDs
        public static void Reset()
        {
            m_database.Clear();
            // Ids issued before the reset may refer to new objects afterwards.
            m_seedID = 1;
        }

        #endregion
    }
}
