/*
 * Holds the application's version and build identifiers as string constants; all four values
 * contain the same numeric identifier.
 */
using System;

namespace SystemIdentifier.FE {
    class VersionInfo {
        public const String APIS_SVN_REVISION_RANGE = "25752";
        public const String APIS_SVN_LAST_COMMITED_REVISION_NUMBER = "25752";
        public const String APIS_VERSION_STRING = "8.0.0.25752";
        public const String APIS_VERSION_WITH_REVISION_RANGE_STRING = "8.0.0 Build 25752  ";
    };
}
