namespace Boomtown {
    public struct ID<T> where T : IDatabaseObject {
        int m_id;

        public ID(int id) {
            this.m_id = id;
        }

        public static bool operator ==(ID<T> a, ID<T> b) {
            if (ReferenceEquals(a, b)) {
                return true;
            }

            // IDs are equal exactly when their integer ids match. The type parameter keeps ids of
            // different object types from being compared.
            return a.m_id == b.m_id;
        }

        public static bool operator !=(ID<T> a, ID<T> b) {
            return !(a == b);
        }

        public bool Equals(ID<T> p) {
            if ((object)p == null) {
                return false;
            }

            return this.m_id == p.m_id;
        }

        public override bool Equals(object obj) {
            if (!(obj is ID<T>)) {
                return false;
            }

            ID<T> p = (ID<T>)obj;

            if ((object)p == null) {
                return false;
            }
            return this.m_id == p.m_id;
        }

        /// <summary>
        /// Returning the raw id keeps hashing consistent with equality, which compares nothing
        /// else.
        /// </summary>
        public override int GetHashCode() {
            return m_id;
        }

        /// <summary>
        /// Looks the id up in this type's Database&lt;T&gt; and passes its result and out value
        /// straight through.
        /// </summary>
        public bool Get(out T value) {
            return Database<T>.Get(m_id, out value);
        }

        /// <summary>
        /// This ID and its copies keep the same id after the entry is destroyed.
        /// </summary>
        public void Destroy() {
            Database<T>.Destroy(m_id);
        }

        /// <summary>
        /// A default ID also holds 0, so it equals Invalid.
        /// </summary>
        public static ID<T> Invalid = new ID<T>(0);
    }
}
