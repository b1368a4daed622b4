using System.Linq;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;

namespace AtenaStudio.Preprocessor.Collections {
    /// <summary>
    /// The class implements a collection of projects file path
    /// </summary>
    [ClassVersion( 0.1 )]
    public sealed class RecentProjectFilesCollection : RecentFilesCollection {

        /// <summary>
        /// The constructor
        /// </summary>
        public RecentProjectFilesCollection( ) : base( ) {
        }

        /// <summary>
        /// The constructor
        /// </summary>
        public RecentProjectFilesCollection( int maxFiles, int shortLength, bool allowNotExisting ) : base( maxFiles, shortLength, allowNotExisting ) {
        }

        /// <summary>
        /// Adds a new project record
        /// </summary>
        /// <param name="filePath">Path to the project file</param>
        /// <param name="analysisType">Type of the analysis loaded</param>
        /// <returns></returns>
        public bool Add( string filePath, AnalysisType analysisType ) {
            // The path match is an exact, case-sensitive string comparison, so the same file
            // written differently makes a second record.
            var rec = this.Where( r => r.FullPath == filePath ).FirstOrDefault( );
            if( rec != null ) {
                Remove( rec );
                // An existing record is moved to the front without checking that the file exists
                // and without updating its analysis type.
                Insert( 0, rec );
                return true;
            } else {
                var newRecord = new RecentProjectFileRecord( filePath, analysisType, true, _shortLength );
                // A missing file is rejected only when not-existing files are disallowed. The list
                // is then left unchanged and false is returned.
                if( !_allowNotExisting && !newRecord.Exists ) {
                    return false;
                }
                // When the list is full, the last (oldest) record is dropped before the new one is
                // inserted at the front.
                if( this.Count == _maxFiles ) {
                    RemoveItem( this.Count - 1 );
                }
                Insert( 0, newRecord );
                return true;
            }
        }
    }
}
