/*
 * Binds a template parameter to a file path, stored relative to the project directory when
 * possible, and gives the UI two commands: one browses for a file and one writes built-in default
 * content to the chosen path. The Value setter converts paths, fires change handlers except while
 * deserializing, and raises property notifications. AbsoluteFilePath turns the stored value back
 * into a full path for reading, writing and validation. Serialization writes the element named by
 * SerializeName, and both deserialization entry points run the base reader before applying the
 * Value and DefaultType attributes.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Scripting;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Common.Validation;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Win32;

namespace AtenaStudio.Preprocessor.Data.Templating
{
    /// <summary>
    /// Serialize takes the element name from this attribute through AttributeHelper, so changing it
    /// changes the XML element written.
    /// </summary>
    [SerializeName("FileParameter")]
    public sealed class FileTemplateParameter<T> : TemplateParameter<T>
        where T : IProjectEntity, ITemplated<T>
    {
        #region Fields

        /// <summary>
        /// Holds the path as stored: relative to InitialDirectory when the file could be resolved,
        /// otherwise as given.
        /// </summary>
        private string value;
        /// <summary>
        /// Selects which built-in content CreateDefaultFileCommand writes; stays null until it is
        /// set to an accepted type.
        /// </summary>
        private string defaultType;
        /// <summary>
        /// The only values the DefaultType setter accepts.
        /// </summary>
        public readonly string[] AvailableDefaultTypes = new string[] { "Material", "Acseletator" };

        #endregion

        #region Constructors

        public FileTemplateParameter(string name, string key, T parentObject,
                                     TemplateGenerator<T> parentGenOrSubGen)
            : base(name, key, parentObject, parentGenOrSubGen)
        {
            this.value = string.Empty;
            // The create command is enabled only while createDefaultFileCanExecute returns true.
            this.BrowseFileCommand = new RelayCommand(this.browseFileExecute);
            this.CreateDefaultFileCommand = new RelayCommand(this.createDefaultFileExecute, this.createDefaultFileCanExecute);
        }

        public FileTemplateParameter(FileTemplateParameter<T> parameter, string newName, T newParentObject,
                                     TemplateGenerator<T> newParentGenOrSubGen)
            : base(parameter, newName, newParentObject, newParentGenOrSubGen)
        {
            // The copy takes the stored, possibly relative, path and the default type straight
            // into the fields, bypassing the setters, so no change handlers or notifications fire.
            this.value = parameter.Value;
            this.defaultType = parameter.DefaultType;
            this.BrowseFileCommand = new RelayCommand(this.browseFileExecute);
            this.CreateDefaultFileCommand = new RelayCommand(this.createDefaultFileExecute, this.createDefaultFileCanExecute);
        }

        #endregion

        #region Properties

        public string Value
        {
            get { return this.value; }
            set
            {
                // Compares against the raw incoming string, so assigning an absolute path that
                // maps to the current relative value still counts as a change.
                if (this.value != value)
                {
                    this.value = value;

                    // An existing file is rewritten relative to the project directory through
                    // AppFoldersHelper.GetRelativePath, for example a file chosen under C:\Proj
                    // while the project is in C:\Proj; paths that don't exist are kept as typed.
                    if (File.Exists(this.value) && Directory.Exists(this.InitialDirectory))
                        this.value = AppFoldersHelper.GetRelativePath(this.InitialDirectory, this.value);

                    // While deserializing, the parameter-changed notification and the on-change
                    // script are skipped, but bindings still get the property notification below.
                    if (!this.Deserializing)
                    {
                        this.OnParameterChanged(this.value, null);
                        this.ExecuteOnChangeFunction();
                    }
                    this.RaisePropertyChanged("Value");
                }
            }
        }

        public string AbsoluteFilePath
        {
            get 
            {
                // A value that exists as given (relative to the working directory) or is rooted is
                // used unchanged; anything else is joined to the project directory, e.g.
                // "data\m.txt" with C:\Proj becomes C:\Proj\data\m.txt.
                if (File.Exists(this.value) || Path.IsPathRooted(this.value))
                    return this.value;

                return this.InitialDirectory + "\\" + this.Value;
            }
        }

        public string AbsoluteDirectoryPath
        {
            get { return Path.GetDirectoryName(this.AbsoluteFilePath); }
        }

        public string DefaultType
        {
            get { return this.defaultType; }
            set
            {
                if (this.defaultType != value && value != null && this.AvailableDefaultTypes.Contains(value))
                {
                    this.defaultType = value;
                    this.RaisePropertyChanged(() => this.DefaultType);
                }
            }
        }

        /// <summary>
        /// Read from the PreProject singleton on each access, so the relative and absolute
        /// conversions follow the currently open project.
        /// </summary>
        public string InitialDirectory
        {
            get { return PreProject.Instance.ProjectDirectoryPath; }
        }

        #endregion

        public RelayCommand BrowseFileCommand { get; private set; }

        public RelayCommand CreateDefaultFileCommand { get; private set; }

        /// <summary>
        /// Error text for each bound column: only "Value" is checked, and a collapsed parameter
        /// reports no error, so hidden parameters don't block input.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string errorMessage = null;

                // If parameter isn't visible, don't check for its value
                if (this.Visibility == Visibility.Collapsed)
                    return errorMessage;

                if (columnName == "Value" && !this.IsStandardValid)
                    errorMessage = Validator.ErrorMessageExt;

                return errorMessage;
            }
        }

        public override bool IsStandardValid
        {
            // Passes both the value and the project directory so the rule can resolve a relative
            // path.
            get { return Validator.IsValid<string>(Rule.ExistsFile(this.Value, this.InitialDirectory), this.Value); }
        }

        public override bool IsValid
        {
            // Always true; file existence is reported only through IsStandardValid and the
            // indexer.
            get
            {
                return true;
            }
        }

        #region Methods

        private void browseFileExecute(object param)
        {
            OpenFileDialog ofd = new OpenFileDialog();

            if (File.Exists(this.AbsoluteFilePath))
                ofd.InitialDirectory = Path.GetDirectoryName(this.AbsoluteFilePath);
            else if (Directory.Exists(this.InitialDirectory))
                ofd.InitialDirectory = this.InitialDirectory;

            if (Directory.Exists(this.InitialDirectory))
                ofd.InitialDirectory = this.InitialDirectory;

            // ShowDialog returns a nullable bool; only an explicit true assigns the file, which
            // then goes through the Value setter's relative-path conversion.
            if (ofd.ShowDialog() == true)
                this.Value = ofd.FileName;
        }

        private void createDefaultFileExecute(object param)
        {
            // The builder stays empty for any type without content, and the empty check below then
            // leaves the file untouched.
            StringBuilder sb = new StringBuilder();

            switch (this.DefaultType)
            {
                case "Material":
                    sb.AppendLine("   TYPE \"CC3DElastIsotropic\"");
                    sb.AppendLine("   E   2.000000e+05");
                    sb.AppendLine("   MU   3.000000e-01");
                    sb.AppendLine("   RHO   2.500000e-03");
                    sb.AppendLine("   ALPHA   1.200000e-05");
                    sb.AppendLine("   IDEALISATION   3D");
                    break;

                case "Acceleration": break;
            }
            

            if (sb.Length == 0)
                return;

            try
            {
                // Writes to the absolute path, so a relative Value lands under the project
                // directory.
                string path = this.AbsoluteFilePath; 

                if (File.Exists(path))
                {
                    // Cancelling the overwrite prompt returns before the property notification at
                    // the end.
                    if (MessageBoxStd.Show(MessageType.Question, "Overwrite existing file",
                                           "Do you want to overwrite an existing file by a default content?",
                                           MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                    return;
                }

                File.WriteAllText(path, sb.ToString());
            }
            catch (Exception ex)
            {
                // I/O errors are shown to the user instead of propagating out of the command.
                MessageBoxStd.Error(string.Format("Cannot open or write the file \"{0}\"." +
                                                  "\n\nException message: {1}", this.AbsoluteFilePath, ex.Message), MessageBoxButton.OK);
            }


            // Re-raises Value so bindings and validation re-evaluate file existence after the
            // write.
            this.RaisePropertyChanged(() => this.Value);
        }

        private bool createDefaultFileCanExecute(object param)
        {
            // Enabled only when the target folder exists and a default type has been chosen.
            return Directory.Exists(this.AbsoluteDirectoryPath) && this.DefaultType != null;
        }

        /// <summary>
        /// Returns the whole file content, or null when the file doesn't exist or reading fails; a
        /// failure is shown in a message box and the reader is closed in the finally block.
        /// </summary>
        public string ReadFile()
        {
            string path = this.AbsoluteFilePath;
            if (path == null || !File.Exists(this.AbsoluteFilePath))
                return null;

            StreamReader sr = null;
            string fileContent = null;

            try
            {
                sr = File.OpenText(path);
                fileContent = sr.ReadToEnd();
            }
            catch (Exception ex)
            {
                MessageBoxStd.Error(string.Format("Error while reading file \"{0}\"." +
                                                  "\n\nException message: {1}", this.AbsoluteFilePath, ex.Message));
            }
            finally
            {
                if (sr != null)
                    sr.Close();
            }

            return fileContent;
        }

        public override TemplateParameter<T> Clone(string newName, T newParentObject,
                                                          TemplateGenerator<T> newParentGenOrSubGen)
        {
            return new FileTemplateParameter<T>(this, newName, newParentObject, newParentGenOrSubGen);
        }

        public override object GetValue()
        {
            return this.Value;
        }

        public override void SetValue(object value)
        {
            // Any object is stored through its string form, so the Value setter's path handling
            // and change handlers apply.
            this.Value = value.ToString();
        }

        public override string GetValueToInp()
        {
            return this.Value;
        }

        /// <summary>
        /// Sets the cell of one grid row; a missing list or an index outside GridValues is ignored
        /// without error.
        /// </summary>
        public override void SetValue(object value, int index, bool isBaseValue = true)
        {
            if (this.GridValues == null || index < 0 || index >= this.GridValues.Count)
                return;

            this.GridValues[index].SetValue(value.ToString());
            this.ExecuteOnChangeFunction();

            this.RaisePropertyChanged(() => this.GridValues);
        }

        #region Serialization

        /// <summary>
        /// Value is written as stored, so a relative path stays relative in the XML.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            SerializeNameAttribute sna = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);

            writer.WriteStartElement(sna.Name);
            base.Serialize(writer);
            writer.WriteAttributeString("Value", this.Value);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Assigns through the setters, so Value gets path conversion and DefaultType is filtered
        /// against AvailableDefaultTypes; a missing attribute leaves the current value.
        /// </summary>
        private static void deserializeCommon(XElement element, FileTemplateParameter<T> parameter)
        {
            XAttribute attr = element.Attribute("Value");
            if (attr != null)
            {
                parameter.Value = attr.Value;
            }

            attr = element.Attribute("DefaultType");
            if (attr != null)
            {
                parameter.DefaultType = attr.Value;
            }
        }

        public static FileTemplateParameter<T> DeserializeFromTemplate(XElement element, T parentObject,
                                                                       TemplateGenerator<T> parentGenOrSubGen)
        {
            string name, key;
            FileTemplateParameter<T> param;

            // The base overload may hand back an existing parameter through param; false means the
            // element can't produce one.
            if (!DeserializeFromTemplate(element, parentObject, parentGenOrSubGen, out name, out key, out param))
                return null;

            FileTemplateParameter<T> returnParam = null;
            if (param != null)
                returnParam = param;
            else
                returnParam = new FileTemplateParameter<T>(name, key, parentObject, parentGenOrSubGen);

            // Bracketing both readers suppresses the Value setter's change handlers while the
            // attributes are applied.
            returnParam.StartDeserializing();

            // Base attributes are read first, then the file-specific ones.
            DeserializeCommon(element, returnParam);
            deserializeCommon(element, returnParam);

            returnParam.EndDeserializing();

            return returnParam;
        }

        /// <summary>
        /// Applies saved project values onto an existing parameter without calling
        /// StartDeserializing, so a changed Value runs its change handlers.
        /// </summary>
        public static void DeserializeFromProject(XElement element, FileTemplateParameter<T> parameter)
        {
            DeserializeCommon(element, parameter);
            deserializeCommon(element, parameter);
        }

        #endregion // Serialization

        #endregion // Methods
    }
}
