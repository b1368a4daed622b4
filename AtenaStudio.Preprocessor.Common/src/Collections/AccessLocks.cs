using System;

namespace AtenaStudio.Preprocessor.Collections {
    /// <summary>
    /// The class implements predefined access locks with a fixed random value
    /// </summary>
    public static class AccessLocks {

        /// <summary>
        /// A token for a project entity ID 
        /// </summary>
        static int _entityIdLock;

        /// <summary>
        /// The constructor
        /// </summary>
        static AccessLocks( ) {
            // The seed is the current millisecond, 0 to 999. The token falls in [10000,
            // Int32.MaxValue) and stays fixed for the process lifetime.
            _entityIdLock = new Random( DateTime.Now.Millisecond ).Next( 10000, Int32.MaxValue );
        }

        /// <summary>
        /// Access lock token for the entity ID 
        /// </summary>
        public static int EntityIdLock {
            get {
                return _entityIdLock;
            }
        }

        /// <summary>
        /// No access token: an IdLock set to it lets no id change through. It never equals
        /// EntityIdLock, which is at least 10000.
        /// </summary>
        public static int None {
            get {
                return 0;
            }
        }
    }
}
