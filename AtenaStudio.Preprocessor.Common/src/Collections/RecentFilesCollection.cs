using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;

namespace AtenaStudio.Preprocessor.Collections {
    /// <summary>
    /// The class implements a collection of projects file path
    /// </summary>
    [ClassVersion( 0.1 )]
    public abstract class RecentFilesCollection : System.Collections.ObjectModel.ObservableCollection<RecentFileRecord> {

        /// <summary>
        /// To allow not existing files
        /// </summary>
        protected bool _allowNotExisting = false;

        /// <summary>
        /// Maximum number of records
        /// </summary>
        protected int _maxFiles = 10;

        /// <summary>
        /// Maximum shortened path length
        /// </summary>
        protected int _shortLength = 80;

        /// <summary>
        /// The constructor
        /// </summary>
        public RecentFilesCollection( ) : base( ) {
        }

        /// <summary>
        /// The constructor
        /// </summary>
        public RecentFilesCollection( int maxFiles, int shortLength, bool allowNotExisting ) {
            // These values override the field defaults of 10 records, 80 characters and
            // disallowing missing files.
            _maxFiles = maxFiles;
            _shortLength = shortLength;
            _allowNotExisting = allowNotExisting;
        }

        /// <summary>
        /// Gets the reversed collection
        /// </summary>
        public IEnumerable<RecentFileRecord> Reverse {
            get {
                // The result lists the oldest record first, because Add methods insert newest at
                // index 0.
                return Enumerable.Reverse( this );
            }
        }

        /// <summary>
        /// Removes record
        /// </summary>
        /// <param name="filePath">Path to the file</param>
        /// <returns>True on remove success</returns>
        public bool Remove( string filePath ) {
            // The first record with an exactly equal path is removed. It returns false when no
            // record matches.
            var rec = this.Where( r => r.FullPath == filePath ).FirstOrDefault( );
            return base.Remove( rec );
        }
    }
}
