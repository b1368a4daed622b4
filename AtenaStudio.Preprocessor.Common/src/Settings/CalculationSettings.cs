/*
 * Holds the options for running a calculation and moves them to and from XML. The default
 * constructor sets fixed starting values, and the copy constructor clones another instance.
 * Serialize writes one element whose name comes from the class's SerializeName attribute.
 * DeserializeFrom finds that element under a parent and overwrites only the properties whose
 * attributes are present and parse. Serialize writes the two paths only while their Use flags are
 * set, and of the cloud settings it writes and reads only ApiKey.
 */
using System;
using System.Xml;
using System.Xml.Linq;

using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Settings
{
	/// <summary>
	/// Serialize and DeserializeFrom both look up this name through GetAttribute. If it changes,
	/// DeserializeFrom no longer finds elements written under the old name and returns with nothing
	/// changed.
	/// </summary>
	[SerializeName("CalculationSettings")]
	public sealed class CalculationSettings
	{
		/// <summary>
		/// ExistingCcsFilePath and ManualCalculateInPath are left null here. Serialize skips them
		/// while their Use flags stay false, as they are set below. CloudSettings gets its own
		/// instance, so Serialize and DeserializeFrom can reach its ApiKey.
		/// </summary>
		public CalculationSettings()
		{
			this.NumberOfThreads = NumberOfThreadsEnum.Minus2;
			this.Calculator = CalculatorEnum.AtenaStudio;
			this.RunInSilentMode = false;
			this.RunInTurboMode = false;
			this.OverwriteProtocolFiles = true;
			this.CatchFPInstructs = true;
			this.Execute = true;
			this.CloseAfterExecutionFinished = false;
			this.UseExistingCcsFile = false;
			this.UseManualCalculateInPath = false;
			this.CloudSettings = new AtenaCloudSettings();
		}

		/// <summary>
		/// Copies every property from settings, which must not be null. CloudSettings is built anew
		/// through AtenaCloudSettings's copy constructor, so the copy and the source hold different
		/// cloud settings objects.
		/// </summary>
		public CalculationSettings(CalculationSettings settings)
		{
			this.NumberOfThreads = settings.NumberOfThreads;
			this.Calculator = settings.Calculator;
			this.RunInSilentMode = settings.RunInSilentMode;
			this.RunInTurboMode = settings.RunInTurboMode;
			this.OverwriteProtocolFiles = settings.OverwriteProtocolFiles;
			this.CatchFPInstructs = settings.CatchFPInstructs;
			this.Execute = settings.Execute;
			this.CloseAfterExecutionFinished = settings.CloseAfterExecutionFinished;
			this.UseExistingCcsFile = settings.UseExistingCcsFile;
			this.ExistingCcsFilePath = settings.ExistingCcsFilePath;
			this.ManualCalculateInPath = settings.ManualCalculateInPath;
			this.UseManualCalculateInPath = settings.UseManualCalculateInPath;
			this.CloudSettings = new AtenaCloudSettings(settings.CloudSettings);                        
		}

		public NumberOfThreadsEnum NumberOfThreads { get; set; }

		public CalculatorEnum Calculator { get; set; }

		public bool RunInSilentMode { get; set; }

		public bool RunInTurboMode { get; set; }

		public bool OverwriteProtocolFiles { get; set; }

		public bool CatchFPInstructs { get; set; }

		public bool CloseAfterExecutionFinished { get; set; }

		public bool Execute { get; set; }

		// Cloud

		public AtenaCloudSettings CloudSettings { get; set; }

		public bool UseExistingCcsFile { get; set; }

		public string ExistingCcsFilePath { get; set; }

		public string ManualCalculateInPath { get; set; }

		public bool UseManualCalculateInPath { get; set; }

        #region public methods

        public void Serialize(XmlWriter writer)
        {
            // All values become attributes of one element. Enums are written as their member names
            // and booleans as bool.ToString gives them, True or False.
            var serializeName = GetType().GetAttribute<SerializeNameAttribute>(true);

            writer.WriteStartElement(serializeName.Name);

            writer.WriteAttributeString("NumberOfThreads", this.NumberOfThreads.ToString());
            writer.WriteAttributeString("Calculator", this.Calculator.ToString());
            writer.WriteAttributeString("RunInSilentMode", this.RunInSilentMode.ToString());
            writer.WriteAttributeString("RunInTurboMode", this.RunInTurboMode.ToString());
            writer.WriteAttributeString("OverwriteProtocolFiles", this.OverwriteProtocolFiles.ToString());
            writer.WriteAttributeString("CatchFPInstructs", this.CatchFPInstructs.ToString());
            writer.WriteAttributeString("Execute", this.Execute.ToString());
            writer.WriteAttributeString("CloseAfterExecutionFinished", this.CloseAfterExecutionFinished.ToString());
            writer.WriteAttributeString("UseExistingCcsFile", this.UseExistingCcsFile.ToString());

            // The path attribute appears only while UseExistingCcsFile is true. A file saved with
            // the flag false has no ExistingCcsFilePath, and loading it leaves the current path
            // untouched.
            if (this.UseExistingCcsFile)
            {
                writer.WriteAttributeString("ExistingCcsFilePath", this.ExistingCcsFilePath);
            }

            writer.WriteAttributeString("UseManualCalculateInPath", this.UseManualCalculateInPath.ToString());

            if (this.UseManualCalculateInPath)
            {
                writer.WriteAttributeString("ManualCalculateInPath", this.ManualCalculateInPath);
            }

            // Only a null key is skipped, so an empty key still produces an empty CloudApiKey
            // attribute. No other member of CloudSettings is written.
            if (this.CloudSettings.ApiKey != null)
            {
                writer.WriteAttributeString("CloudApiKey", this.CloudSettings.ApiKey);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Expects the parent of the element that Serialize writes. It looks up the child named by
        /// SerializeName and returns unchanged when that child is missing. Each attribute then
        /// follows one pattern: the property is overwritten only when the attribute exists and
        /// ParserHelper.TryParse succeeds. Otherwise the value from the constructor or an earlier
        /// load stays.
        /// </summary>
        public void DeserializeFrom(XElement element)
		{
            var serializeName = GetType().GetAttribute<SerializeNameAttribute>(true);
            var calculationSettings = element.Element(serializeName.Name);
			if (calculationSettings == null)
			{
				return;
			}

			XAttribute attribute = calculationSettings.Attribute("NumberOfThreads");
			NumberOfThreadsEnum numberOfThreads;
			if (attribute != null && ParserHelper.TryParse<NumberOfThreadsEnum>(attribute.Value, out numberOfThreads, MessageDisplayType.MLCenter, true))
			{
				this.NumberOfThreads = numberOfThreads;
			}

			attribute = calculationSettings.Attribute("Calculator");
			CalculatorEnum calculator;
			if (attribute != null && ParserHelper.TryParse<CalculatorEnum>(attribute.Value, out calculator, MessageDisplayType.MLCenter, true))
			{
				this.Calculator = calculator;
			}

			attribute = calculationSettings.Attribute("RunInSilentMode");
			bool runInSilentMode;
			if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out runInSilentMode, MessageDisplayType.MLCenter, true))
			{
				this.RunInSilentMode = runInSilentMode;
			}

			attribute = calculationSettings.Attribute("RunInTurboMode");
			bool runInTurboMode;
			if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out runInTurboMode, MessageDisplayType.MLCenter, true))
			{
				this.RunInTurboMode = runInTurboMode;
			}

			attribute = calculationSettings.Attribute("OverwriteProtocolFiles");
			bool overwriteProtocolFiles;
			if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out overwriteProtocolFiles, MessageDisplayType.MLCenter, true))
			{
				this.OverwriteProtocolFiles = overwriteProtocolFiles;
			}

			attribute = calculationSettings.Attribute("CatchFPInstructs");
			bool catchFPInstructs;
			if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out catchFPInstructs, MessageDisplayType.MLCenter, true))
			{
				this.CatchFPInstructs = catchFPInstructs;
			}

			attribute = calculationSettings.Attribute("Execute");
			bool execute;
			if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out execute, MessageDisplayType.MLCenter, true))
			{
				this.Execute = execute;
			}

			attribute = calculationSettings.Attribute("CloseAfterExecutionFinished");
			bool closeAfterExecutionFinsihed;
			if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out closeAfterExecutionFinsihed, MessageDisplayType.MLCenter, true))
			{
				this.CloseAfterExecutionFinished = closeAfterExecutionFinsihed;
			}

			attribute = calculationSettings.Attribute("UseExistingCcsFile");
			bool useExistingCcsFile;
			if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out useExistingCcsFile, MessageDisplayType.MLCenter, true))
			{
				this.UseExistingCcsFile = useExistingCcsFile;
			}

			// The path is read whether or not UseExistingCcsFile is set, so an attribute present
			// beside a False flag still replaces the stored path.
			attribute = calculationSettings.Attribute("ExistingCcsFilePath");
			string existingCcsFilePath;
			if (attribute != null && ParserHelper.TryParse<string>(attribute.Value, out existingCcsFilePath, MessageDisplayType.MLCenter, true))
			{
				this.ExistingCcsFilePath = existingCcsFilePath;
			}

			attribute = calculationSettings.Attribute("UseManualCalculateInPath");
			bool useManualCalculateInPath;
			if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out useManualCalculateInPath, MessageDisplayType.MLCenter, true))
			{
				this.UseManualCalculateInPath = useManualCalculateInPath;
			}

			// As with the existing CCS path, this is read independently of its flag, which is
			// loaded just above.
			attribute = calculationSettings.Attribute("ManualCalculateInPath");
			string manualCalculateInPath;
			if (attribute != null && ParserHelper.TryParse<string>(attribute.Value, out manualCalculateInPath, MessageDisplayType.MLCenter, true))
			{
				this.ManualCalculateInPath = manualCalculateInPath;
			}

			// The key is taken verbatim without TryParse. CloudSettings must be non-null here,
			// which both constructors ensure by creating one.
			attribute = calculationSettings.Attribute("CloudApiKey");
			if (attribute != null)
			{
				CloudSettings.ApiKey = attribute.Value;
			}
		}
        #endregion public methods
    }
}
