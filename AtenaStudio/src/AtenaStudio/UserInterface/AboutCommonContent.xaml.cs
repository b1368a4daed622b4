using AtenaStudio;
using RennoVex;
using AtenaStudio.Utils;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Xml;

namespace AtenaStudio.UserInterface
{
    public partial class AboutCommonContent : Grid
    {
        /// <summary>
        /// Reads the licence data once, in this order: licenceString, then the maintenance end
        /// date, then the feature flags. The getters below only read the fields filled here, so
        /// their values reflect the state at construction.
        /// </summary>
        public AboutCommonContent()
        {
            this.warningDaysBeforeEndOfMaintenace = 30;
            this.InitializeComponent();

            // Must be assigned before the feature checks below, because LicenceImageVisibility
            // reads IsDemoMode, which reads this string.
            licenceString = PostProcess.GetLicenceString();

            availableAnalysisTypes = 0;
            availableSpaceTypes = 0;
            int day = default(int);
            int month = default(int);
            int year = default(int);
            bool isMaintenanceSet = PostProcess.GetEndOfMaintenance(out day, out month, out year, out isTrialVersion);
            this.isValidEndOfMaintenance = isMaintenanceSet;
            if (this.isValidEndOfMaintenance)
            {
                endOfMaintenance = new DateTime(year, month, day);
                // TimeSpan.Days truncates toward zero, so partial days are dropped. An end date at
                // midnight ten days ahead, read at noon, gives 9.5 days and so 9. An end date of
                // today gives 0 during that day and only becomes -1 from the next day.
                remainingDaysOfMaintenance = (endOfMaintenance - DateTime.Now).Days;
            }
            else
            {
                // Placeholder values used when PostProcess reports no end date;
                // MaintenanceVisibility hides the maintenance row in this case.
                endOfMaintenance = DateTime.Now;
                remainingDaysOfMaintenance = 0;
            }

            bool pythonPreprocessor = default(bool), pythonPostprocessor = default(bool);
            // On failure EnabledPreprocessor becomes "Unknown", and the early return leaves
            // Enabled3DPrinting unset (null).
            if (!PostProcess.GetLicenceFeatures(out pythonPreprocessor, out pythonPostprocessor, out availableAnalysisTypes, out availableSpaceTypes))
            {
                EnabledPreprocessor = "Unknown";
                return;
            }

            if (pythonPreprocessor)
            {
                EnabledPreprocessor = "Enabled";
            }
            else if (LicenceImageVisibility == System.Windows.Visibility.Visible)
            {
                EnabledPreprocessor = "Enabled";
            }
            else
            {    
                EnabledPreprocessor = "Disabled";
            }

            if(pythonPostprocessor)
            {
                Enabled3DPrinting = "Enabled";
            }
            else if (LicenceImageVisibility == System.Windows.Visibility.Visible)
            {
                Enabled3DPrinting = "Enabled";
            }
            else
            {
                Enabled3DPrinting = "Disabled";
            }
            
        }

        /// <summary>
        /// Threshold in days, set to 30 in the constructor, below which MaintenanceColor and
        /// MaintenanceImage switch from the OK state to the warning state.
        /// </summary>
        private readonly int warningDaysBeforeEndOfMaintenace;

        private string licenceString;
        private DateTime endOfMaintenance;
        private bool isValidEndOfMaintenance;
        private bool isTrialVersion;
        /// <summary>
        /// Whole days until endOfMaintenance, negative once it has passed. It is computed once, so
        /// it does not change while the control stays open.
        /// </summary>
        private int remainingDaysOfMaintenance;
        /// <summary>
        /// Licence bit masks, tested against AnalysisType and AboutSpaceType values in
        /// AnalysisTypesText and SpaceTypesText.
        /// </summary>
        private int availableAnalysisTypes;
        private int availableSpaceTypes;
        #region Handling UI events and command bindings

        private void hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            if (e.Uri != null && !string.IsNullOrEmpty(e.Uri.OriginalString))
            {
                // With UseShellExecute the URI opens in the default handler.
                // The event is marked handled only when a launch was attempted.
                ProcessStartInfo psi = new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true };
                Process.Start(psi);
                e.Handled = true;
            }
        }

        #endregion

        #region ApplicationInfo members

        public string ProductTitle
        {
            get
            {
                // Uses the entry assembly's AssemblyTitle first, then the XML resource, then this
                // assembly's file name without extension taken from CodeBase. The readme suffix
                // from getVersionLetter is appended in every case.
                string title = this.CalculatePropertyValue<AssemblyTitleAttribute>(propertyNameTitle, xPathTitle);
                if (string.IsNullOrEmpty(title))
                {
                    title = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
                }
                return title + getVersionLetter();
            }
        }

        #region Checking for licenced features

        public bool IsDemoMode
        {
            // A substring test after lowercasing, so a licence string containing "demo", "Demo" or
            // "DEMO" anywhere counts as demo mode.
            get { return licenceString.ToLower().Contains("demo"); }
        }

        public string EnabledPreprocessor { get; private set; }
        public string Enabled3DPrinting { get; private set; }

        #endregion

        public string Version
        {
            get
            {
                // Reports the bitness of the running process, not of the operating system.
                string windowsPlatform = HelperFunctions.Is64BitProcess ? "64bit" : "32bit";
                return windowsPlatform + ", Version " + AssemblyInfo.GitVersionName.Trim();
            }
        }


        public string CoreVersion
        {
            get
            {
                string version = PostProcess.GetProductVersionString();
                if (string.IsNullOrEmpty(version))
                    version = "<unknown version>";
                return version;
            }
        }


        public string Licence
        {
            get { return this.licenceString; }
        }

        public string MaintenanceLicenseLabel
        {
            get
            {
                // Queried from PostProcess on each read rather than cached in the constructor.
                return PostProcess.IsLicenseExpired() ? "Time license till:" : "Maintenance till:";
            }
        }

        public string MaintenanceLicenseDate
        {
            get
            {
                // Singular only for exactly one day in either direction: -1 gives "1 day expired",
                // 0 gives "0 days remaining" and 5 gives "5 days remaining".
                string days = Math.Abs(remainingDaysOfMaintenance) == 1 ? "day" : "days";

                // The yyy specifier prints at least three year digits, so a four-digit year
                // appears in full.
                string info = string.Format(" {0:dd.MM.yyy} ", endOfMaintenance);

                if (remainingDaysOfMaintenance < 0)
                    info += string.Format("({0} {1} expired)", Math.Abs(remainingDaysOfMaintenance), days);
                else
                    info += string.Format("({0} {1} remaining)", remainingDaysOfMaintenance, days);

                return info;
            }
        }

        public Brush MaintenanceColor
        {
            get
            {
                Color color;
                // Bands using the 30-day threshold: below 0 is red, 0 to 29 is yellow, and 30 or
                // more is green. MaintenanceImage uses the same bands.
                if (remainingDaysOfMaintenance < 0) // no maintenance
                {
                    color = Colors.Red;
                }
                else if (remainingDaysOfMaintenance < this.warningDaysBeforeEndOfMaintenace) // < 30 dnu do konce maintenance aktivace
                {
                    color = Colors.Yellow;
                }
                else
                {
                    color = Colors.Green;
                }
                return new SolidColorBrush(color);
            }
        }

        public System.Windows.Visibility MaintenanceVisibility
        {
            get
            {
                // Hidden when PostProcess gave no end date, because endOfMaintenance and the
                // remaining days then hold placeholder values.
                if (!this.isValidEndOfMaintenance)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                return System.Windows.Visibility.Visible;
            }
        }

        public System.Windows.Media.Imaging.BitmapImage MaintenanceImage
        {
            get
            {
                BitmapImage image;
                if (remainingDaysOfMaintenance < 0)
                {
                    // no maintenance
                    image = new BitmapImage(new Uri("/AtenaStudio;component/Resources/errorIconCross.png", UriKind.Relative));
                }
                else if (remainingDaysOfMaintenance < this.warningDaysBeforeEndOfMaintenace)
                {
                    // < 30 dnu do konce maintenance aktivace
                    image = new BitmapImage(new Uri("/AtenaStudio;component/Resources/warningIcon.png", UriKind.Relative));
                }
                else
                {
                    image = new BitmapImage(new Uri("/AtenaStudio;component/Resources/okIconCircle.png", UriKind.Relative));
                }
                return image;
            }
        }

        public System.Windows.Visibility LicenceImageVisibility
        {
            get
            {
                // Visible only in demo mode. LicenceColor, LicenceFontWeight and the constructor's
                // feature fallbacks all depend on this value.
                if (IsDemoMode)
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Collapsed;
                }

            }
        }

        public System.Windows.Media.Imaging.BitmapImage LicenceImage
        {
            get
            {
                // Builds a new image on each read; whether it shows is governed by
                // LicenceImageVisibility.
                return new BitmapImage(new Uri("/AtenaStudio;component/Resources/errorIconCross.png", UriKind.Relative));
            }
        }

        public Brush LicenceColor
        {
            get
            {
                if (this.LicenceImageVisibility != System.Windows.Visibility.Visible)
                {
                    return new SolidColorBrush(Colors.Black);
                }
                else
                {
                    return new SolidColorBrush(Colors.Red);
                }
            }
        }

        public FontWeight LicenceFontWeight
        {
            get
            {
                if (this.LicenceImageVisibility != System.Windows.Visibility.Visible)
                {
                    return FontWeights.SemiBold;
                }
                else
                {
                    return FontWeights.Bold;
                }
            }
        }

        public string Description
        {
            get 
            {
                return this.CalculatePropertyValue<AssemblyDescriptionAttribute>(propertyNameDescription, xPathDescription); 
            }
        }

        public string Product
        {
            get 
            { 
                return this.CalculatePropertyValue<AssemblyProductAttribute>(propertyNameProduct, xPathProduct) + getVersionLetter();
            }
        }

        public string Copyright
        {
            get 
            {
                // The prefix is added even when both the attribute and the resource give empty
                // text.
                return "Copyright © " + this.CalculatePropertyValue<AssemblyCopyrightAttribute>(propertyNameCopyright, xPathCopyright);
            }
        }

        public string Company
        {
            get 
            {
                return this.CalculatePropertyValue<AssemblyCompanyAttribute>(propertyNameCompany, xPathCompany); 
            }
        }

        public string LinkText
        {
            // Returns the element text of ApplicationInfo/Link, while LinkUri returns that
            // element's Uri attribute. Both are empty when the resource is absent.
            get { return GetLogicalResourceString(xPathLink); }
        }


        public string LinkUri
        {
            get { return GetLogicalResourceString(xPathLinkUri); }
        }


        public string AnalysisTypesText
        {
            get
            {
                StringBuilder textItems = new StringBuilder();

                // False when the control is not hosted in an AboutBox, including when no parent
                // window is found yet.
                bool isWindow = this.findParentWindow() is AboutBox;

                int availableAnalysisTypes = this.availableAnalysisTypes;

                // Demo mode replaces the licence mask with 15 inside the AboutBox and 7 elsewhere.
                // Outside the AboutBox, a licensed mask loses bit 8; for example, a mask of 13
                // shows as 5.
                if (this.IsDemoMode)
                {
                    if (isWindow)
                    {
                        availableAnalysisTypes = 15;
                    }
                    else
                    {
                        availableAnalysisTypes = 7;
                    }
                }
                else
                {
                    if (!isWindow)
                    {
                        availableAnalysisTypes = availableAnalysisTypes & ~8;
                    }
                }

                foreach (AtenaStudio.Common.AnalysisType typeItem in HelperFunctions.GetValuesOfEnum<AtenaStudio.Common.AnalysisType>())
                {                    
                    // A member is listed only when all of its bits are in the mask, so a combined
                    // member needs every component bit, and a member with value 0 would always
                    // pass. Names are joined with ", " in the order GetValuesOfEnum returns them.
                    if ((availableAnalysisTypes & (int)typeItem) == (int) typeItem)
                    {
                        if (textItems.Length > 0)
                        {
                            textItems.Append(", ");
                        }
                        textItems.Append(typeItem.ToString());
                    }
                }

                return textItems.ToString();
            }
        }


        public string SpaceTypesText
        {
            get
            {
                StringBuilder textItems = new StringBuilder();

                foreach (AboutSpaceType typeItem in HelperFunctions.GetValuesOfEnum<AboutSpaceType>())
                {
                    // Demo mode lists every space type, regardless of the licence mask.
                    if (this.IsDemoMode || (availableSpaceTypes & (int)typeItem) == (int)typeItem)
                    {

                        if (textItems.Length > 0)
                        {
                            textItems.Append(", ");
                        }

                        // The displayed text comes from the DisplayStringAttribute on the enum
                        // field whose name matches the value.
                        DisplayStringAttribute attribute = typeItem.GetType().GetField(typeItem.ToString()).GetCustomAttributes(
                        typeof(DisplayStringAttribute), false).FirstOrDefault() as DisplayStringAttribute;
                        if (attribute != null)
                        {
                            textItems.Append(attribute.Value);
                        }
                        else
                        {
                            Debugger.Break();
                        }
                        
                    }
                }

                return textItems.ToString();
            }
        }

        public System.Windows.Visibility LogoBackgroundVisibility
        {
            get
            {
                // The logo background shows only in the AboutBox window, using the same test as
                // AnalysisTypesText.
                if (this.findParentWindow() is AboutBox)
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Uses reflection to read the first T attribute on the entry assembly, then the named
        /// public instance property on it. Only an empty string falls back to the XML resource, so
        /// a null property value is returned as null.
        /// </summary>
        private string CalculatePropertyValue<T>(string propertyName, string xpathQuery)
        {
            string propertyValue = string.Empty;

            object[] attributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(T), false);
            if (attributes.Length > 0)
            {
                T t = (T)attributes[0];
                PropertyInfo propertyInfo = t.GetType().GetProperty(
                                propertyName,
                                BindingFlags.Instance | BindingFlags.Public);
                if (propertyInfo != null)
                {
                    propertyValue = propertyInfo.GetValue(attributes[0], null) as string;
                }
            }

            // Fallback to logical resource (xml string resources)
            if (propertyValue == string.Empty)
            {
                propertyValue = this.GetLogicalResourceString(xpathQuery);
            }

            return propertyValue;
        }

        protected virtual XmlDocument ResourceXmlDocument
        {
            get
            {
                // The document is cached after the first successful lookup. While the
                // aboutProvider resource cannot be found, each read searches again and returns
                // null.
                if (this.xmlDoc == null)
                {
                    XmlDataProvider resource = this.TryFindResource("aboutProvider") as XmlDataProvider;
                    if (resource != null)
                        this.xmlDoc = resource.Document;
                }

                return this.xmlDoc;
            }
        }

        protected virtual string GetLogicalResourceString(string xpathQuery)
        {
            string returnValue = string.Empty;
            XmlDocument xmlDoc = this.ResourceXmlDocument;
            if (xmlDoc != null)
            {
                XmlNode node = xmlDoc.SelectSingleNode(xpathQuery);
                if (node != null)
                {
                    // Attribute nodes, such as the result of the Link/@Uri query, yield their
                    // value; other nodes yield their concatenated inner text. A missing document
                    // or node gives an empty string.
                    if (node is System.Xml.XmlAttribute)
                    {
                        returnValue = node.Value;
                    }
                    else
                    {
                        returnValue = node.InnerText;
                    }
                }
            }
            return returnValue;
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Finds the first readme line containing the marker and takes its last space-separated
        /// token, or the token before it when the last is "release". It then collects the trailing
        /// non-digit characters: "x9ab" gives "ab", "x9" gives "", and a token with no digit is
        /// returned whole. The file is read on every call, and any exception is swallowed so that
        /// building the title never fails.
        /// </summary>
        private string getVersionLetter()
        {
            string path = AppContext.BaseDirectory + readmeFileName;

            string version = string.Empty;

            try
            {
                if (File.Exists(path))
                {
                    using (StreamReader reader = File.OpenText(path))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (line.Contains("RELEASE NOTES FOR ATENA"))
                            {
                                string[] split = line.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                                string lastSplit = split.Last() == "release" ? split[split.Length - 2] : split.Last();
                                for (int i = lastSplit.Length - 1; i >= 0; i--)
                                {
                                    if (char.IsNumber(lastSplit[i]))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        // Inserting at the front while scanning backwards keeps
                                        // the characters in their original order.
                                        version = version.Insert(0, lastSplit[i].ToString());
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            return version;
        }

        private Window findParentWindow()
        {
            DependencyObject p = this;
            Window parentWindow = null;
            while (p != null)
            {
                if (p is Window)
                {
                    parentWindow = p as Window;
                    break;
                }
                // Walks logical parents, so a control not yet attached to a window gets null.
                p = LogicalTreeHelper.GetParent(p);
            }
            return parentWindow;
        }

        #endregion

        /// <summary>
        /// Closes whichever window hosts the control, and does nothing when there is no parent
        /// window.
        /// </summary>
        private void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Window window = this.findParentWindow();
            if (window != null)
            {
                window.Close();
            }
        }

        private XmlDocument xmlDoc;

        #region Constant strings

        private const string propertyNameTitle = "Title";
        private const string propertyNameDescription = "Description";
        private const string propertyNameProduct = "Product";
        private const string propertyNameCopyright = "Copyright";
        private const string propertyNameCompany = "Company";

        private const string xPathRoot = "ApplicationInfo/";
        private const string xPathTitle = "ApplicationInfo/Title";
        private const string xPathVersion = "ApplicationInfo/Version";
        private const string xPathDescription = "ApplicationInfo/Description";
        private const string xPathProduct = "ApplicationInfo/Product";
        private const string xPathCopyright = "ApplicationInfo/Copyright";
        private const string xPathCompany = "ApplicationInfo/Company";
        private const string xPathLink = "ApplicationInfo/Link";
        private const string xPathLinkUri = "ApplicationInfo/Link/@Uri";
        /// <summary>
        /// Looked up in AppContext.BaseDirectory by getVersionLetter.
        /// </summary>
        private const string readmeFileName = "Readme_EN.txt";

        #endregion


    }
}
