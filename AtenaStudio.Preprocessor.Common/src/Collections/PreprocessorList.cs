using System.Collections.Generic;
using AtenaStudio.Preprocessor.Interfaces;

namespace AtenaStudio.Preprocessor.Collections {
    /// <summary>
    /// A list of project entities used globally in Atena Studio Preprocessor
    /// </summary>
    /// <typeparam name="T">Entity type</typeparam>
    public class PreprocessorList<T> : List<T>, IPreprocessorList
            where T : IProjectEntity, ISerializableObject {

        /// <summary>
        /// The constructor
        /// </summary>
        public PreprocessorList( ) {
        }

        /// <summary>
        /// The constructor
        /// </summary>
        public PreprocessorList( List<T> list ) : base( list ) {
        }
    }

}
