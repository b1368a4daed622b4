using System.Collections.Generic;
using AtenaStudio.Preprocessor.Helpers;
using CALMENO.GeometryLibrary;
using System.Reflection;
using AtenaStudio.Preprocessor.Base;
using System;
using AtenaStudio.Common;
using System.Runtime.CompilerServices;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Represents a static class containing read-only settings of the application.
    /// </summary>
    public static class ApplicationSettings
    {
        /// <summary>
        /// Gets the application version.
        /// </summary>
        public static string ApplicationVersion
        {
            get
            {
                // This is the version of the assembly that contains this class, read at run time,
                // not the version of the process entry assembly.
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }



        /// <summary>
        /// Minimum atenaD version - rev.15.8.2012
        /// </summary>
        public const double MinimumVersionNumber = 0.1;

        /// <summary>
        /// Represents the full name of the application.
        /// This property value never changes.
        /// </summary>
        public static readonly string ApplicationFullName = "ATENA Studio Preprocessor";

        /// <summary>
        /// Represens short identification of the software (used in program title bar and in "From" column in dataCenter).
        /// </summary>
        public static readonly string ApplicationIdentifier = "ATENA Studio";


        /// <summary>
        /// Represents identification of the organisation this software has been developed in.
        /// This property value never changes.
        /// </summary>
        public static readonly string OrganizationIdentification = null;

               
        /// <summary>
        /// Represents the official name of the organization this software has been developed in.
        /// This property value never changes.
        /// </summary>
        public static readonly string OrganizationName = "Sample Engineering Ltd.";

        /// <summary>
        /// Represents the description of the organization this software has been developed in.
        /// This property value never changes.
        /// </summary>
        public static readonly string OrganizationDescription = null;

        /// <summary>
        /// Represents the role of the organization this software has been developed in.
        /// This property value never changes.
        /// </summary>
        public static readonly Object OrganizationRoles = null;

               
        /// <summary>
        /// Represents the purpose of the postal address.
        /// This property value never changes.
        /// </summary>
        public static readonly Object AddressPurpose = null;

        /// <summary>
        /// Represents the description of the postal address.
        /// This property value never changes.
        /// </summary>
        public static readonly string AddressDescription = null;

        /// <summary>
        /// Represents user defined purpose of the postal address.
        /// This property value never changes.
        /// </summary>
        public static readonly string AddressUserDefinedPurpose = null;

        /// <summary>
        /// Represents additional information to locate organization at the street address.
        /// This property value never changes.
        /// </summary>
        public static readonly string PostalAddressInternalLocation = null;

        /// <summary>
        /// Represents the street address lines (tipically couple of lines).
        /// This property value never changes.
        /// </summary>
        public static readonly List<string> PostalAddressAddressLines = new List<string>( new string[] { "Example Street 1" } );

        /// <summary>
        /// Represents the postal box of the organization address.
        /// This property value never changes.
        /// </summary>
        public static readonly string PostalAddressPostalBox = null;

        /// <summary>
        /// Represents the town name.
        /// This property value never changes.
        /// </summary>
        public static readonly string PostalAddressTown = "Praha 5";

        /// <summary>
        /// Represents the region (typically city included) name.
        /// This property value never changes.
        /// </summary>
        public static readonly string PostalAddressRegion = null;

        /// <summary>
        /// Represents the postal code of the organization address.
        /// This property value never changes.
        /// </summary>
        public static readonly string PostalAddressPostalCode = "000 00";

        /// <summary>
        /// Represents the country name of the organization address.
        /// This property value never changes.
        /// </summary>
        public static readonly string PostalAddressCountry = "Czech Republic";

        /// <summary>
        /// Represents the telephone numbers of the organization.
        /// This property value never changes.
        /// </summary>
        public static readonly List<string> TelecomAddressTelephoneNumbers = new List<string>( new string[] { "+420 000 000 001", "+420 000 000 002" } );

        /// <summary>
        /// Represents the fax numbers of the organization.
        /// This property value never changes.
        /// </summary>
        public static readonly List<string> TelecomAddressFacsimileNumbers = new List<string>( new string[] { "+420 000 000 003" } );

        /// <summary>
        /// Represents the pager number of the organization.
        /// This property value never changes.
        /// </summary>
        public static readonly string TelecomAddressPagerNumber = null;

        /// <summary>
        /// Represents the e-mail addresses of the organization.
        /// This property value never changes.
        /// </summary>
        public static readonly List<string> TelecomAddressElectronicMailAdresses = new List<string>( new string[] { "info@sample-engineering.example" } );

        /// <summary>
        /// Represents the home page URL of the organization.
        /// This property value never changes.
        /// </summary>
        public static readonly string TelecomAddressWWWHomePageURL = "www.sample-engineering.example";

        /// <summary>
        /// Represents the messaging IDs of the organization.
        /// This property value never changes.
        /// </summary>
        public static readonly List<string> TelecomAddressMessagingIDs = null;



        /// <summary>
        /// Represents the name of the header which is displayed in title bar at the startup screen.
        /// This property value never changes.
        /// </summary>
        public static readonly string HeaderName = "ATENA Studio Preprocessor";

        /// <summary>
        /// Represents the name of the company root folder.
        /// This property value never changes.
        /// </summary>
        public static readonly string CompanyRootFolderName = "Sample_Engineering";

        /// <summary>
        /// Represents the name of the folder containing the whole application.
        /// This property value never changes.
        /// </summary>
        public static readonly string AtenaStudioFolderName = "AtenaStudio";

        /// <summary>
        /// Represents the name of the preprocessor folder.
        /// This property value never changes.
        /// </summary>
        public static readonly string PreprocessorFolderName = "Preprocessor";

        /// <summary>
        /// Represents the name of the auto save snapshot file.
        /// This property value never changes.
        /// </summary>
        public static readonly string AutoSaveSnapshotFileName = "$Project.snapshot";

        /// <summary>
        /// Represents the name of the user preferences file.
        /// This property value never changes.
        /// </summary>
        public static readonly string UserPreferencesFileName = "UserPrefs.stgs";

        /// <summary>
        /// Represents the name of the file with recent project files.
        /// This property value never changes.
        /// </summary>
        public static readonly string RecentProjectFilesFileName = "RecentFiles.stgs";

        /// <summary>
        /// Represents the name of the file with recent imported files.
        /// This property value never changes.
        /// </summary>
        public static readonly string RecentImportFilesFileName = "RecentImports.stgs";

        /// <summary>
        /// Represents the file with default layout settings.
        /// This property value never changes.
        /// </summary>
        public static readonly string DefaultLayoutFileName = "DefaultLayout.xml";


        /// <summary>
        /// Built once, when this class is first initialised, from the roaming data folder of
        /// AppFoldersHelper. Later changes to that folder do not reach this path. It is declared
        /// after AutoSaveSnapshotFileName, and static fields are initialised in order of
        /// declaration, so that name is already set when this line runs.
        /// </summary>
        public static readonly string AutoSaveSnapshotFullFileName = AppFoldersHelper.PreprocessorRoamingDataFolder + "\\" +  AutoSaveSnapshotFileName;


    }
}
