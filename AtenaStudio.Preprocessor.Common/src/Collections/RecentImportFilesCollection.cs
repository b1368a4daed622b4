using System.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;

namespace AtenaStudio.Preprocessor.Collections {
    /// <summary>
    /// The class implements a collection of recently imported file paths
    /// </summary>
    [ClassVersion( 0.1 )]
    public sealed class RecentImportFilesCollection : RecentFilesCollection {
        /// <summary>
        /// The constructor
        /// </summary>
        public RecentImportFilesCollection( ) : base( ) {
        }

        /// <summary>
        /// The constructor
        /// </summary>
        public RecentImportFilesCollection( int maxFiles, int shortLength, bool allowNotExisting ) {
            // These are the same fields the base constructor with parameters would set. They must
            // be set before Add, which reads them.
            _maxFiles = maxFiles;
            _shortLength = shortLength;
            _allowNotExisting = allowNotExisting;
        }

        /// <summary>
        /// Adds a new record
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <param name="importType">Import type</param>
        public bool Add( string filePath, string importType ) {
            // An exact string match on FullPath finds a record that is already in the list.
            var rec = this.Where( r => r.FullPath == filePath ).FirstOrDefault( );
            if( rec != null ) {
                Remove( rec );
                // Re-adding an existing path only moves it to the front. Its import type stays as
                // first recorded.
                Insert( 0, rec );
                return true;
            } else {
                var newRecord = new RecentImportFileRecord( filePath, importType, true, _shortLength );
                if( !_allowNotExisting && !newRecord.Exists ) {
                    return false;
                }
                // At capacity, the oldest record at the end is removed to make room at index 0.
                if( this.Count == _maxFiles ) {
                    RemoveItem( this.Count - 1 );
                }
                Insert( 0, newRecord );
                return true;
            }
        }
    }
}
