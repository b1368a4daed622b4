/*
 * Builds the preprocessor's user-facing prompts and its error, warning, info and success texts,
 * then hands them to the message centers. Most error helpers build a caption and an optional
 * detail text and pass both to MessageToMLCenterOrShowBox. That method prefixes the caption with
 * the running script method or the XML line being read, then routes the message to the logging
 * center or a message box according to the display-type flags. The success and info helpers,
 * WarnHiddenActiveLayer, ErrorEntityWasNotPlaced and ErrorNotAssignedEntity call MessageCenter
 * directly, so they get no prefix and no display choice. The prefixes come from shared ActiveState
 * values, so a message reflects whichever script command or XML element is active when it is
 * raised.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MessageLoggingCenter = AtenaStudio.Preprocessor.Messaging.MessageLoggingCenter;
using MessageCenter = AtenaStudio.Preprocessor.Messaging.MessageCenter;
using MessageBoxExt = AtenaStudio.Preprocessor.Messaging.MessageBoxExt;

namespace AtenaStudio.Preprocessor.Messaging
{
    /// <summary>
    /// Various message tools.
    /// </summary>
    public static class RegularMessages
    {
        #region offering for selected

        /// <summary>
        /// Returns "(Enter coords according to system, separated by [,], relative by [@], or ID to leave:)".
        /// </summary>
        public static string PointCoordsOrRelativeOrId
        {
            get
            {
                // Every space type other than Atena3D gets the 2D prompt, not only an explicit 2D
                // type. The setting is read on each access, so the text follows a later change of
                // space type.
                if (ProjectSettings.Instance.SpaceType != SpaceType.Atena3D)
                    return Localization.Commands.WriteCoordinatesOrRelativeOrId_2d;
                else
                    return Localization.Commands.WriteCoordinatesOrRelativeOrId_3d;
            }
        }

        /// <summary>
        /// Returns "(Enter vector coords according to system, separated by [,], or ID to leave:)".
        /// </summary>
        public static string VectorCoordsOrId
        {
            get
            {
                // Same two-way choice as PointCoordsOrRelativeOrId: anything but Atena3D yields
                // the 2D vector prompt, read again on every access.
                if (ProjectSettings.Instance.SpaceType != SpaceType.Atena3D)
                    return Localization.Commands.WriteVectorCoordinates_2d;
                else
                    return Localization.Commands.WriteVectorCoordinates_3d;
            }
        }

        /// <summary>
        /// Returns the prompt for entering distance and direction according to the space type.
        /// </summary>
        public static string DistanceAndDirectionCoords
        {
            get
            {
                // Same split on ProjectSettings.Instance.SpaceType: only Atena3D selects the 3D
                // distance-and-direction wording.
                if (ProjectSettings.Instance.SpaceType != SpaceType.Atena3D)
                    return Localization.Commands.WriteDistanceAndDirection_2d;
                else
                    return Localization.Commands.WriteDistanceAndDirection_3d;
            }
        }


        /// <summary>
        /// As a static readonly field, this value is read from Localization.Commands once, when the
        /// class is first initialized, and kept from then on. The properties above instead read
        /// their resource text on every access.
        /// </summary>
        public static readonly string EscapeToLeave = Localization.Commands.EscapeToLeave;
        /// <summary>
        /// These prompt suffixes are fixed English literals rather than resources, so they read the
        /// same whatever localization is active.
        /// </summary>
        public static readonly string EscapeToCancel = "([ESC] to cancel)";
        public static readonly string EnterToConfirmEscapeToCancel = "([ENTER] or [CTRL+A] to confirm, [ESC] to cancel)";
        public static readonly string EnterToConfirmSelectionEscapeToCancel = "([ENTER] or [CTRL+A] to confirm selection, [ESC] to cancel)";
        public static readonly string CtrlToSelectMultipleTimes = "(hold [CTRL] to select entities multiple times)";
        public static readonly string CtrlToSelectMore = "(hold [CTRL] to select more entities)";

        /// <summary>
        /// This hint covers absolute coordinate entry only. Unlike PointCoordsOrRelativeOrId, it
        /// mentions neither the relative "@" form nor leaving by ID.
        /// </summary>
        public static readonly string PointCoords = "(write coordinates separated by \",\")";

        #endregion

        #region success messages
        /// <summary>
        /// Success helpers go straight to MessageCenter, so they carry no script-method or XML-line
        /// prefix and take no display-type argument. For entity "Beam" the text is "Beam was
        /// deleted.".
        /// </summary>
        public static void SuccEntityWasDeleted(string entity)
        {
            MessageCenter.Instance.SuccessMessage(($"{entity} was deleted."));
        }
        public static void SuccEntityWasAdded(string entity)
        {
            MessageCenter.Instance.SuccessMessage(($"{entity} was added."));
        }
        /// <summary>
        /// The count comes before the type name: 3 and "beams" give "3 beams were added.". The verb
        /// is always plural, even when the count is 1.
        /// </summary>
        public static void SuccEntitiesWereAdded(string entitiesType, int numberOfEntities)
        {
            MessageCenter.Instance.SuccessMessage(string.Format("{0} {1} were added.", numberOfEntities, entitiesType));
        }

        #endregion

        #region info messages
        /// <summary>
        /// Same direct MessageCenter route as the success helpers, but at info level; the entity
        /// text is inserted as given.
        /// </summary>
        public static void InfoEntityWasSelected(string entity)
        {
            MessageCenter.Instance.InfoMessage(($"{entity} was selected."));
        }
        public static void InfoEntityWasPlaced(string entity)
        {
            MessageCenter.Instance.InfoMessage(($"{entity} was placed."));
        }
        public static void InfoEntityWasUnselected(string entity)
        {
            MessageCenter.Instance.InfoMessage(($"{entity} was unselected."));
        }
        /// <summary>
        /// Although it sits in the info region, this reports at warning level. The layer name is
        /// wrapped in quotes inside the message.
        /// </summary>
        public static void WarnHiddenActiveLayer(string name)
        {
            MessageCenter.Instance.WarningMessage(string.Format("Active layer \"{0}\" is invisible.", name), null, true);
        }

        #endregion

        #region error messages
        /// <summary>
        /// The class text comes from AttributeHelper for the entity's runtime type. The target type
        /// is lower-cased with invariant culture, so "Material" becomes "material" on any locale.
        /// Despite the Warn prefix, it is sent at Error level, the default type of
        /// MessageToMLCenterOrShowBox.
        /// </summary>
        public static void WarnNotAssignedEntity(IProjectEntity entity, string entityTypeToAssign, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            string classDisplayString = AttributeHelper.GetClassDisplayString(entity.GetType(), true);
            MessageToMLCenterOrShowBox($"{classDisplayString} id= {entity.Id} is not assigned to {entityTypeToAssign.ToLowerInvariant()}.", null, displayType);
        }
        

        public static void WarnEmptySelectionFixed(string text, MessageDisplayType displayType)
        {
            // The string held in longMessage is passed as the caption and shortMessage as the
            // detail text. Across the three empty-selection helpers, only the condition name
            // inside shortMessage differs.
            string longMessage = $"Input warning: Zero selection {text}";
            string shortMessage = $"Selection {text} of condition Fixed_Contact_for_  has zero size.";
            MessageToMLCenterOrShowBox(longMessage, shortMessage, displayType, MessageType.Error);
        }
        public static void WarnEmptySelection1D(string text, MessageDisplayType displayType)
        {
            string longMessage = $"Input warning: Zero selection {text}";
            string shortMessage = $"Selection {text} of condition Fixed_1D_Beam_to_Solid_for_  has zero size.";
            MessageToMLCenterOrShowBox(longMessage, shortMessage, displayType, MessageType.Error);
        }
        public static void WarnEmptySelection2D(string text, MessageDisplayType displayType)
        {
            string longMessage = $"Input warning: Zero selection {text}";
            string shortMessage = $"Selection {text} of condition Fixed_2D_Shell_to_Solid_for_  has zero size.";
            MessageToMLCenterOrShowBox(longMessage, shortMessage, displayType, MessageType.Error);
        }
        public static void WarnInputWrite(string text, MessageDisplayType displayType)
        {
            // Caption and detail carry identical text, so a box-only display shows the same
            // sentence as both title and body.
            string longMessage = $"Input warning: {text}";
            string shortMessage = $"Input warning: {text}";
            MessageToMLCenterOrShowBox(longMessage, shortMessage, displayType, MessageType.Error);
        }


        public static void ErrorEntityWasNotPlaced(string entity)
        {
            // The text comes from a localized format string filled through the F extension. It
            // goes directly to MessageCenter.ErrorMessage, bypassing the prefix and the
            // display-type choice.
            MessageCenter.Instance.ErrorMessage(($"{Localization.Commands.EntityWasNotPlacedFmt.F(entity)}"));
        }





        /// <summary>
        /// Error message of invalid coordinates.
        /// </summary>
        public static void ErrorInvalidCoordinate(string xyz, string text, MessageDisplayType displayType)
        {
            // xyz names the axis being parsed and text is the token that failed. With no detail
            // text, a box-only display shows this under the title "Error".
            MessageToMLCenterOrShowBox($"Invalid \"{xyz}\" coordinate. Unxpected parameter \"{text}\"", null, displayType);
        }

        /// <summary>
        /// Error message of invalid creating of a new instance.
        /// </summary>
        public static void ErrorInvalidObject(string objectType, string objectText, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // objectType and objectText are both quoted as given; the default display is the
            // logging center.
            MessageToMLCenterOrShowBox($"\"{objectType}\" is invalid because: \"{objectText}\"", null, displayType);
        }

        #region errors connected with state

        /// <summary>
        /// Error message of miss of active viewport.
        /// </summary>
        public static void ErrorNoActiveViewport(MessageDisplayType displayType)
        {
            // Fixed text with no arguments; the caller picks whether it is logged, boxed or both.
            MessageToMLCenterOrShowBox("No active viewport. There must be opened at least one active viewport.", null, displayType);
        }

        #endregion

        #region errors connected with interval/script commands

        #region unexpected parameters

        /// <summary>
        /// Error message of the unexpected parameter. It says which parameters are expected in that section.
        /// </summary>
        public static void ErrorUnexpectedParameter(string entityName, string parameterName,
            string[] expectedNames, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // The expected names are joined by ConvertHelper.ToStringSeparatedByComma and follow
            // the offending parameter and entity names.
            MessageToMLCenterOrShowBox($"Unexpected parameter \"{parameterName}\" in \"{entityName}\"" +
               $" (expected parameters are: {ConvertHelper.ToStringSeparatedByComma(expectedNames)}", null, displayType);
        }

        public static void ErrorNameCannotBeEmpty(string entityName, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // entityName identifies where the empty name was found, not the name itself.
            MessageToMLCenterOrShowBox($"Name cannot be empty in \"{entityName}\"", null, displayType);
        }

        public static void ErrorIndexIsOutOfRange(string entityName, int index, int min, int max, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // This only formats the report and never compares index with the bounds. Entity
            // "Layer", index 7 and range 0 to 5 give: Layer: "7" is out of range (valid range: 0
            // to 5).
            MessageToMLCenterOrShowBox($"{entityName}: \"{index}\" is out of range (valid range: {min} to {max})", null, displayType);
        }

        public static void ErrorNotFoundUnitInQuantity(string unit, string quantity, MessageDisplayType displayType)
        {
            // Both unit and quantity are quoted as given; nothing here checks which units a
            // quantity holds.
            MessageToMLCenterOrShowBox($"Given unit \"{unit}\" is not included in quantity \"{quantity}\"", null, displayType);
        }

        public static void ErrorCannotMoveIntervalDownUp(string taskName, string intervalName, bool up, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            var shortText = "Cannot move interval";
            // One flag decides both words. up=true gives "Cannot move up interval ... because it
            // is first.", and up=false gives "down" and "last".
            string upDown = up ? "up" : "down";
            string firstLast = up ? "first" : "last";
            string longText = $"Cannot move {upDown} interval \"{intervalName}\" in task \"{taskName}\"" +
                $", because it is {firstLast}.";

            // The generic short text is the caption and the specific long text is the detail, so
            // the logging center receives both.
            MessageToMLCenterOrShowBox(shortText, longText, displayType);
        }
        #endregion

        #region assign messages

        /// <summary>
        /// Error message of the wrong class type of the parameter.
        /// </summary>
        public static void ErrorCannotAssign(string entityName, string targetType, MessageDisplayType displayType, int? id = null)
        {
            string shortCaption = $"Cannot assign \"{entityName}\" to {targetType}";
            // When given, the id is appended before the final period. "Steel", "beam" and id 4
            // give: Cannot assign "Steel" to beam id=4. Without an id the text ends right after
            // the target type.
            if (id.HasValue)
                shortCaption += $" id={id.Value}";
            shortCaption += '.';
            MessageToMLCenterOrShowBox(shortCaption, null, displayType);
        }

        /// <summary>
        /// Error message of wrong class types of the parameter.
        /// </summary>
        public static void ErrorCannotAssign(string entityName, string[] targetTypes, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // Overload for several possible targets, joined by ConvertHelper; unlike the
            // single-target overload, it ends without a period.
            MessageToMLCenterOrShowBox($"Cannot assign \"{entityName}\" to {ConvertHelper.ToStringSeparatedByComma(targetTypes)}",
                null, displayType);
        }

        /// <summary>
        /// Error message of wrong type of the entity parameter.
        /// </summary>
        public static void ErrorNotTypesOf(string entityName, string[] targetTypes, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // The available types are listed in parentheses after the quoted entity name.
            MessageToMLCenterOrShowBox($"Wrong type of object \"{entityName}\"" +
                $" (available: {ConvertHelper.ToStringSeparatedByComma(targetTypes)}).", null, displayType);
        }

        /// <summary>
        /// Error message of not available textual parameter.
        /// </summary>
        public static void ErrorNotValues(string entityName, string parameterName, string[] targetValues, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // targetValues lists the accepted choices, joined by ConvertHelper after the offending
            // parameter and entity.
            MessageToMLCenterOrShowBox($"Parameter \"{parameterName}\" of \"{entityName}\" is not available" +
            $" (available parameters are: {ConvertHelper.ToStringSeparatedByComma(targetValues)})", null, displayType);
        }

            /// <summary>
            /// Error message of the wrong entity parameter.
            /// </summary>
        public static void ErrorNotTypeOf(string entityName, string targetType, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            MessageToMLCenterOrShowBox($"\"{entityName}\" is not type type of {targetType}.", null, displayType);
        }

        public static void ErrorNoSeparatorForRelativeCoordinatesEntering(string text, MessageDisplayType displayType)
        {
            // The separator shown is read from ParserHelper when the message is built, so the text
            // names whatever separator the parser currently uses for relative entry.
            MessageToMLCenterOrShowBox($"Not found separator \"{ParserHelper.SeparatorForRelativeCoordinatesEntering}\" in \"{text}\" for relative entering of coordinates.", null, displayType);
        }

        /// <summary>
        /// Error message of the wrong number of the parameters: it says the given and the expected number of properties.
        /// </summary>
        public static void ErrorWrongNumberOfParameters(string parameterName, int givenCount, int[] expectedCounts, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // Three overloads share this name. This one lists several accepted counts and sends no
            // detail, the single-count one splits caption and detail, and the min/max one states a
            // range.
            MessageToMLCenterOrShowBox($"Wrong number parameters of {parameterName}. Given: {givenCount}, expected: {ConvertHelper.ToStringSeparatedByComma(expectedCounts)}", null, displayType);
        }

        /// <summary>
        /// Error message of the wrong number of parameters: it says the given and the expected number of parameters.
        /// </summary>
        public static void ErrorWrongNumberOfParameters(string parameterName, int givenCount, int expectedCount, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            string shortMessage = $"Wrong number of {parameterName}";
            // The detail starts with the caption text. For example, "coordinates", 2 and 3 give
            // the caption "Wrong number of coordinates" and the detail "Wrong number of
            // coordinates. Given: 2, expected: 3".
            string longMessage = $"{shortMessage}. Given: {givenCount}, expected: {expectedCount}";
            MessageToMLCenterOrShowBox(shortMessage, longMessage, displayType, MessageType.Error);
        }

        public static void ErrorWrongNumberOfParametersInScript(string scriptName, int givenCount, int[] expectedCounts, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // Script variant: it names the script method and lists every accepted count through
            // ConvertHelper.
            MessageToMLCenterOrShowBox($"Wrong number of parameters in script method {scriptName}." +
                $" Given: {givenCount}, expected: {ConvertHelper.ToStringSeparatedByComma(expectedCounts)}", null, displayType);
        }

        /// <summary>
        /// Error message of the undefined script parameters.
        /// </summary>
        public static void ErrorUndefinedParametersInScript(string scriptName, string parameterSets, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // parameterSets is inserted exactly as the caller formatted it.
            MessageToMLCenterOrShowBox($"Any of these parameter sets: {parameterSets} are not completelly defined in script method {scriptName}.",
                null, displayType);
        }

        /// <summary>
        /// Error message of the required parameter of a script.
        /// </summary>
        public static void ErrorRequiredParameterNotFound(string scriptName, string parameterName, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // Both the parameter and the script method are quoted in the text.
            MessageToMLCenterOrShowBox($"Parameter \"{parameterName}\" is required in script method \"{scriptName}\", but it was not found.",
                null, displayType);
        }

        /// <summary>
        /// Error message of the wrong number of parameters: it says the given number of parameters as well as the minimum and maximum number
        /// of expected parameters.
        /// </summary>
        public static void ErrorWrongNumberOfParameters(string parameterName, int givenCount, int expectedMinCount, int expectedMaxCount, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // Range variant: "nodes", 1, 2 and 4 give "Wrong number of nodes. Given: 1, expected:
            // from 2 to 4"; the bounds are shown as passed, without being checked.
            MessageToMLCenterOrShowBox($"Wrong number of {parameterName}. Given: {givenCount}, expected: from {expectedMinCount} to {expectedMaxCount}", null, displayType);
        }

        /// <summary>
        /// Error message of the wrong number of values.
        /// </summary>
        public static void ErrorWrongNumberOfValues(int givenCount, int expectedCount, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // Carries no name, so the caller's context, or the script or line prefix, is what
            // locates the problem.
            MessageToMLCenterOrShowBox($"Wrong number of values. Given: {givenCount}, expected: {expectedCount}", null, displayType);
        }

        #endregion

        #region parameters

        /// <summary>
        /// Error message of the wrong textual parameter.
        /// </summary>
        public static void ErrorIsNotNumber(string text, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // The rejected text is quoted so that leading or trailing spaces stay visible.
            MessageToMLCenterOrShowBox($"\"{text}\" is not a number", null, displayType);
        }

        public static void ErrorCannotParseEmptyArray(MessageDisplayType displayType)
        {
            MessageToMLCenterOrShowBox("Array cannot be empty", null, displayType);
        }

        public static void ErrorCannotParseVisibility(string text, MessageDisplayType displayType)
        {
            // The message lists the three accepted words; the parsing itself happens elsewhere.
            MessageToMLCenterOrShowBox($"Cannot convert \"{text}\" to visibility. There are three options: normal, read and hide.",
                null, displayType);
        }

        public static void ErrorFileNotFound(List<string> fileNames, MessageDisplayType displayType)
        {
            // Expects at least one name: fileNames[0] is read unconditionally, so an empty list
            // throws ArgumentOutOfRangeException and a null list throws NullReferenceException.
            // Each further name adds its own line to the detail, so two files give two "File ...
            // was not found." lines.
            string shortMessage = $"The file(s) were not found:";
            string longMessage = $"File \"{fileNames[0]}\" was not found.";
            for (int i = 1; i < fileNames.Count(); i++)
                longMessage += $"\nFile \"{fileNames[i]}\" was not found.";
            MessageToMLCenterOrShowBox(shortMessage, longMessage, displayType, MessageType.Error);
        }

        /// <summary>
        /// Error message of the not found variable or property of an entity.
        /// </summary>
        public static void ErrorNotFoundProperty(string entityName, string propertyName, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // The three ErrorNotFoundProperty overloads differ only in how many owner names are
            // chained with "of", innermost first.
            MessageToMLCenterOrShowBox($"\"{propertyName}\" was not found in object \"{entityName}\"",
                null, displayType);
        }

        /// <summary>
        /// Error message of the not found variable or property in the entity's entity.
        /// </summary>
        public static void ErrorNotFoundProperty(string parentEntityName, string entityName, string propertyName, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // Example: parent "Task1", entity "Interval2" and property "time" give: Variable
            // "time" was not found in "Interval2" of "Task1".
            MessageToMLCenterOrShowBox($"Variable \"{propertyName}\" was not found" +
                $" in \"{entityName}\" of \"{parentEntityName}\".",
                null, displayType);
        }

        /// <summary>
        /// Error message of the not found variable or property in the entity's entity.
        /// </summary>
        public static void ErrorNotFoundProperty(string parentParentEntityName, string parentEntityName, string entityName, string propertyName, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // Same chain with one more owner appended at the end, outermost last.
            MessageToMLCenterOrShowBox($"Variable \"{propertyName}\" was not found" +
                $" in \"{entityName}\" of \"{parentEntityName}\" of \"{parentParentEntityName}\".",
                null, displayType);
        }

        /// <summary>
        /// Error message of the not found IDs of the entities.
        /// </summary>
        public static void ErrorNotFoundEntities(string entityType, int[] ids, MessageDisplayType displayType)
        {
            // Wording is plural only for more than one ID. An array holding 5 gives "ID=5 was not
            // found", two IDs give "IDs=... were not found", an empty array keeps the singular
            // wording, and a null array throws on Length.
            var idsPlural = ids.Length > 1;
            string wasOrWere = idsPlural ? "were" : "was";
            string s = idsPlural ? "s" : string.Empty;
            MessageToMLCenterOrShowBox($"{entityType} ID{s}={ConvertHelper.ToStringSeparatedByComma(ids)} {wasOrWere} not found.", null, displayType);
        }

        /// <summary>
        /// Error message of the not found names of the entities.
        /// </summary>
        public static void ErrorNotFoundEntities(string entityType, string[] names, MessageDisplayType displayType)
        {
            // Same plural rule as the ID overload, but this text puts spaces around "=".
            var namesPlural = names.Length > 1;
            string wasOrWere = namesPlural ? "were" : "was";
            string s = namesPlural ? "s" : string.Empty;

            MessageToMLCenterOrShowBox($"{entityType} name{s} = {ConvertHelper.ToStringSeparatedByComma(names)} {wasOrWere} not found.", null, displayType);
        }

        /// <summary>
        /// Error message of the not found name of the entiy.
        /// </summary>
        public static void ErrorNotFoundEntity(string entityType, string name, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // The name is quoted; the ID overload below leaves the value unquoted.
            MessageToMLCenterOrShowBox($"{entityType} \"{name}\" was not found.", null, displayType);
        }

        /// <summary>
        /// Error message of the not found ID of the entiy.
        /// </summary>
        public static void ErrorNotFoundEntity(string entityType, int id, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // Single-ID form with spaces around "="; it never uses plural wording.
            MessageToMLCenterOrShowBox($"{entityType} ID = {id} was not found.", null, displayType);
        }

        /// <summary>
        /// Error message of the not found template prorotype.
        /// </summary>
        public static void ErrorNotFoundTemplatePrototype(string prototype, string entityName, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // Prototype and entity names are quoted as given.
            MessageToMLCenterOrShowBox($"Unknown template prototype \"{prototype}\" in entity \"{entityName}\".", null, displayType);
        }

        public static void UnsupportedMaterialInformation(string prototype, string material, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // Sent at Information level, not Error, and the detail adds that the material was not
            // imported.
            var shortMessage = $"Unsupported material prototype \"{prototype}\"";
            var longMessage = $"Material prototype \"{prototype}\" in material \"{material}\" is not supported. Material was not imported.".F();
            MessageToMLCenterOrShowBox(shortMessage, longMessage, displayType, MessageType.Information);
        }
        public static void UnsupportedVersionToImport(string importfile, string version, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // Also sent at Information level, even though the caption speaks of an error loading
            // the file.
            var shortMessage = $"Error loading \"{importfile}\"";
            var longMessage = $"Version \"{version}\" is not supported. {importfile} was not imported.".F();
            MessageToMLCenterOrShowBox(shortMessage, longMessage, displayType, MessageType.Information);
        }
        public static void ChangedFETypeInformation(string oldFEType, string newFEType, MessageDisplayType displayType)
        {
            // Information level: this reports a change of FE type the caller has already made,
            // naming both the old and the new type.
            var shortMessage = $"Unsupported FE type \"{oldFEType}\"";
            var longMessage = $"{oldFEType} is not supported, preferred FE type changed to \"{newFEType}\".".F();
            MessageToMLCenterOrShowBox(shortMessage, longMessage, displayType, MessageType.Information);
        }

        /// <summary>
        /// Error message of the not found template generator.
        /// </summary>
        public static void ErrorNotFoundTemplateGenerator(string generator, string entityName, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // Same shape as ErrorNotFoundTemplatePrototype, but for the generator name.
            MessageToMLCenterOrShowBox($"Unknown template generator \"{generator}\" in entity \"{entityName}\".", null, displayType);
        }

        #endregion

        /// <summary>
        /// Error message of identical entity name for the entity with id entityIdWithSameName.
        /// </summary>
        public static void ErrorNameAlreadyExists(string name, int entityIdWithSameName, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // The caption stays generic, while the detail names the clashing name and the ID of
            // the entity that already holds it.
            var shortCaption = $"Name is already used";
            var longCaption = $"Name \"{name}\" is already used by the entity ID = {entityIdWithSameName}.";
            MessageToMLCenterOrShowBox(shortCaption, longCaption, displayType, MessageType.Error);
        }

        /// <summary>
        /// Error message of negative value.
        /// </summary>
        public static void ErrorCannotBeNegativeValue(double value, MessageDisplayType displayType)
        {
            // The value is written through ToInvariantString and quoted in the detail text only.
            var shortCaption = $"Value cannot be negative";
            var longCaption = $"Value \"{value.ToInvariantString()}\" cannot be negative.";
            MessageToMLCenterOrShowBox(shortCaption, longCaption, displayType, MessageType.Error);
        }

        /// <summary>
        /// Error message of parsing text to a type.
        /// </summary>
        public static void ErrorCannotParseAs(string text, string type, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // type is the target type name as the caller wants it shown.
            MessageToMLCenterOrShowBox($"Cannot convert \"{text}\" to {type}.", null, displayType);
        }

        /// <summary>
        /// Error message of parsing text to a python array.
        /// </summary>
        public static void ErrorCannotConvertToPythonArray(string text, MessageDisplayType displayType)
        {
            // The text of this message includes an example of the expected bracketed array format.
            MessageToMLCenterOrShowBox($"\"{text}\" cannot be converted to array because it has probably wrong format (e.g. [value1, value2,...])", null, displayType);
        }

        /// <summary>
        /// Error message of parsing empty text to expression.
        /// </summary>
        public static void ErrorCannotParseEmptyExpression(MessageDisplayType displayType)
        {
            // Fixed text with no arguments; the equation variant below works the same way.
            MessageToMLCenterOrShowBox("Cannot get expression from empty text", null, displayType);
        }

        /// <summary>
        /// Error message of parsing empty text to equation.
        /// </summary>
        public static void ErrorCannotParseEmptyEquation(MessageDisplayType displayType)
        {
            MessageToMLCenterOrShowBox($"Cannot get equation from empty text", null, displayType);
        }

        /// <summary>
        /// Error message of parsing expression from text which has "=" sign.
        /// </summary>
        public static void ErrorCannotParseExpressionWithEqualSign(string text, MessageDisplayType displayType)
        {
            // Expressions must not contain "=". The equation helpers below report the opposite
            // rule.
            MessageToMLCenterOrShowBox($"\"{text}\" cannot be converted to expression because it contains \"=\"", null, displayType);
        }

        /// <summary>
        /// Error message of parsing equation from text which doesn't have "=" sign.
        /// </summary>
        public static void ErrorCannotParseEquationWithoutEqualSign(string text, MessageDisplayType displayType)
        {
            // Counterpart of the expression check: an equation must contain "=".
            MessageToMLCenterOrShowBox($"\"{text}\" cannot be converted to equation because it doesn't contain \"=\"", null, displayType);
        }

        /// <summary>
        /// Error message of parsing equation from text in invalid format.
        /// </summary>
        public static void ErrorInvalidFormatOfEquation(string text, MessageDisplayType displayType)
        {
            // Used when "=" is present but the text is not in the form parameterName = expression.
            MessageToMLCenterOrShowBox($"\"{text}\" cannot be converted to equation because it is not in format \"parameterName = expression\"", null, displayType);
        }

        /// <summary>
        /// Error message of missing geometry to an entity.
        /// </summary>
        public static void ErrorNotFoundGeometryToAssign(string entityName, MessageDisplayType displayType)
        {
            // Only the entity name is reported; no geometry type is included.
            MessageToMLCenterOrShowBox($"Not found geometry to assign to \"{entityName}\".", null, displayType);
        }

        /// <summary>
        /// Error message of missing geometry to an entity with specified element type.
        /// </summary>
        public static void ErrorNotFoundGeometryToElType(string entityName, string elementType, MessageDisplayType displayType)
        {
            // The caption quotes only the entity name, and the element type appears only in the
            // detail.
            string shortMessage = $"Not found geometry to element type \"{entityName}\".";
            string longMessage = $"No available geometry found for \"{entityName}\" of type {elementType}.";
            MessageToMLCenterOrShowBox(shortMessage, longMessage, displayType, MessageType.Error);
        }

        /// <summary>
        /// Error message of wrong expression in function.
        /// </summary>
        public static void ErrorCannotEvaluateExpressionOfFunction(string functionName, string expression,
            string errorFromPostProcess, MessageDisplayType displayType)
        {
            string shortMessage = $"Cannot evaluate expression \"{expression}\" of function \"{functionName}\".";
            // The detail quotes the evaluator's error and adds a fixed hint about the variable
            // name x and the constant pi.
            string longMessage = $"Error: \"{errorFromPostProcess}\".\nNOTE: Use only variable named as \"x\" and for math pi use name \"pi\".";
            MessageToMLCenterOrShowBox(shortMessage, longMessage, displayType, MessageType.Error);
        }

        /// <summary>
        /// Error message of invalid expression of interval.
        /// </summary>
        public static void ErrorExceptionWasThrownWhileParsingInterval(string entityName, string exceptionMessage, MessageDisplayType displayType)
        {
            string longMessage = $"Cannot parse interval of \"{entityName}\"";
            // As in the empty-selection helpers, the variable named longMessage becomes the
            // caption, and shortMessage becomes the detail, which carries the exception text after
            // a blank line.
            string shortMessage = $"Cannot parse interval of \"{entityName}\" because:\n\n {exceptionMessage}";
            MessageToMLCenterOrShowBox(longMessage, shortMessage, displayType, MessageType.Error);
        }

        #endregion

        #region errors connected with serializing

        #region suported serializing
        public static void ErrorNotSupportedSerializeElementName(string elementName, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // Space and analysis types are read from PreProject.Instance when the message is
            // built, whereas the prompts above read ProjectSettings.Instance.
            MessageToMLCenterOrShowBox($"Unsupported element name \"{elementName}\" in \"{PreProject.Instance.SpaceType}\" space and \"{PreProject.Instance.AnalysisType}\" analysis", null, displayType);
        }
        public static void ErrorNotSupportedSerializeShortName(string shortName, string attributeName, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // Names the short name and the attribute it belonged to.
            MessageToMLCenterOrShowBox($"Unsupported short name \"{shortName}\" in \"{attributeName}\"", null, displayType);
        }

        #endregion

        #region not found serializing
        public static void ErrorAnotherTypeOfImportedProject(AnalysisType analysisType, MessageDisplayType displayType)
        {
            var shortMessage = $"The imported project is of a different type than the current project";
            // The imported type comes from the caller and the current type from
            // PreProject.Instance. The detail tells the user which type to switch to before
            // retrying.
            var longMessage = $"The analysis type of the imported project is {analysisType}, but the current project is set to {PreProject.Instance.AnalysisType}." +
                $" Change the project type to {analysisType} and retry.";
            MessageToMLCenterOrShowBox(shortMessage, longMessage, displayType, MessageType.Error);
        }

        public static void ErrorNotFoundMaterialOrElementType(bool elementType, MessageDisplayType displayType)
        {
            string shortMessage = "There is no material or element type in the project.";
            string longMessage = "There is no element type in the project (Building element type, Reinforcing type, Spring or Interface)." +
               $" Create at least one element type and retry.";
            MessageToMLCenterOrShowBox(shortMessage, longMessage, displayType, MessageType.Error);
        }
        public static void ErrorNotFoundSerializeAttribName(string attribName, string elementName, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // Default display is the logging center, so a missing required attribute is logged
            // with the XML line prefix when one is available.
            MessageToMLCenterOrShowBox($"Required attribute \"{attribName}\" in element \"{elementName}\" was not found.", null, displayType);
        }

        public static void ErrorNotFoundSerializeElementName(string parentElementName, string elementName, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            // Names both the missing child element and its parent.
            MessageToMLCenterOrShowBox($"Required element \"{elementName}\" of element \"{parentElementName}\" was not found.", null, displayType);
        }

        #endregion

        #endregion

        #region expression error

        /// <summary>
        /// Error message of an error while parsing parameters in an expression.
        /// </summary>
        public static void ErrorWhileParsingParametersInExpression(string expression, string exceptionMessage,
            string innerMessage, MessageDisplayType displayType)
        {
            string shortMessage = $"Error while parsing expression \"{expression}\"";
            // The detail stacks the expression, the exception message and the inner message with
            // blank lines between them. An empty message still leaves its blank-line gap.
            string longMessage = $"Error occured while parsing parameters in an expression {expression}.\n\n{exceptionMessage}\n\n{innerMessage}";
            MessageToMLCenterOrShowBox(shortMessage, longMessage, displayType, MessageType.Error);
        }

        /// <summary>
        /// Error message of invalid characters in an expression.
        /// </summary>
        public static void ErrorInvalidCharsInExpression(string expression, string invalidChars, MessageDisplayType displayType)
        {
            // invalidChars is inserted as the caller formatted it.
            MessageToMLCenterOrShowBox($"Expression \"{expression}\" contains invalid character(s) {invalidChars}.", null, displayType);
        }


        #endregion


        #region geometry

        /// <summary>
        /// Error message of unassigned entity.
        /// </summary>
        public static void ErrorNotAssignedEntity(IProjectEntity entity, string entityTypeToAssign)
        {
            string classDisplayString = AttributeHelper.GetClassDisplayString(entity.GetType(), true);
            // Unlike WarnNotAssignedEntity, this goes straight to MessageCenter.ErrorMessage, with
            // no display-type choice and no script or line prefix.
            MessageCenter.Instance.ErrorMessage(($"{classDisplayString} id= {entity.Id} isn't assigned to {entityTypeToAssign.ToLowerInvariant()}."));
        }

        #endregion geometry

        /// <summary>
        /// Error message for unsupported type in space
        /// </summary>
        public static void ErrorNotSupportedTypeInSpace(System.Enum enumItem, MessageDisplayType displayType = MessageDisplayType.MLCenter)
        {
            string shortMessage = $"Not supported item type in space";
            // enumItem.ToString() yields the enum member name, or its number if the value is not a
            // defined member. The space type is read from PreProject.Instance.
            string longMessage = $"Item type \"{enumItem.ToString()}\" is unsupported in space {PreProject.Instance.SpaceType.ToString()}";
            MessageToMLCenterOrShowBox(shortMessage, longMessage, displayType, MessageType.Error);

        }

        /// <summary>
        /// Error message for unsupported attribute in space
        /// </summary>
        public static void ErrorNotSupportedAttribInSpace(string notSupportedAttrib, string expectedAttrib, MessageDisplayType displayType)
        {
            string shortMessage = $"Not supported attribute name in space";
            // The detail names both the rejected attribute and the one to use instead in the
            // current space.
            string longMessage = $"Attribute \"{notSupportedAttrib}\" is unsupported" +
                $" in space {PreProject.Instance.SpaceType.ToString()} . Use \"{expectedAttrib}\" instead.";
            MessageToMLCenterOrShowBox(shortMessage, longMessage, displayType, MessageType.Error);
        }

        #endregion errors

        #region closing

        /// <summary>
        /// Returns result of the message asking to save a project.
        /// </summary>
        public static MessageBoxResult AskToSaveProject()
        {
            // Shows a three-choice warning box with Yes preselected; the string array supplies
            // button labels from Messages. The result is returned as is, so the caller handles
            // Yes, No and Cancel.
            MessageBoxResult result = MessageBoxStd.Show(MessageType.Warning,
                Messages.ProjectNotSavedTitle,
                Messages.SaveChangesQ, MessageBoxButton.YesNoCancel, MessageBoxDefaultButton.Yes,
                new string[] { "", Messages.SaveU, Messages.DontSaveU });
            return result;
        }
        #endregion closing

        #region MessageTools

        /// <summary>
        /// Returns name of a python script method with "()".
        /// </summary>
        private static string getPythonMethodName()
        {
            // A prefix appears only while a script command is executing. A null or whitespace
            // method name gives none, and a name "Foo" gives "Foo(): ".
            if (ActiveState.ScriptLineExecutingCommand != null)
            {
                string methodName = ActiveState.ScriptLineExecutingCommand.GetPythonMethodName();
                if (!string.IsNullOrWhiteSpace(methodName))
                    return methodName + "(): ";
            }
            return string.Empty;
        }
        private static string getLineNumberOfXElement()
        {
            if (ActiveState.ActiveXElement != null)
            {
                var xElement = (System.Xml.IXmlLineInfo)ActiveState.ActiveXElement;
                if (xElement.HasLineInfo())
                    return "line " + xElement.LineNumber.ToString() + ": ";
            }
            return string.Empty;
        }

        private static string getShortMessage(string prefix, string caption)
        {
            // Plain concatenation, so an empty prefix leaves the caption unchanged.
            return string.Format("{0}{1}", prefix, caption);
        }

        /// <summary>
        /// Sends a message to the ML Center or shows a message box, including script informations.
        /// </summary>
        public static void MessageToMLCenterOrShowBox(string caption, string detailedMessage,
            MessageDisplayType displayType, MessageType type = MessageType.Error)
        {
            // Both prefixes are computed on every call, but only one is used. The script method
            // name wins, and the XML line number applies only when no script method name is
            // available.
            string pythonMethodName = getPythonMethodName();
            string lineNumber = getLineNumberOfXElement();
            string shortMessage = getShortMessage(pythonMethodName != string.Empty ? pythonMethodName : lineNumber, caption);
            // displayType is a flags value. With MLCenter set, the logging center handles the
            // message and receives showBox as an extra argument. With Box alone, a box is shown
            // here directly. With neither flag set, nothing is reported.
            bool showBox = displayType.HasFlag(MessageDisplayType.Box);
            if (displayType.HasFlag(MessageDisplayType.MLCenter))
            {
                // Any type other than Error or Information, including Warning, is logged through
                // WarningMessage.
                if (type == MessageType.Error)
                    MessageLoggingCenter.Instance.ErrorMessage(shortMessage, detailedMessage, showBox);
                else if (type == MessageType.Information)
                    MessageLoggingCenter.Instance.InfoMessage(shortMessage, detailedMessage, showBox);
                else
                    MessageLoggingCenter.Instance.WarningMessage(shortMessage, detailedMessage, showBox);
            }
            else if (showBox)
            {
                // The box path uses the caption without its prefix. With no detail, the caption
                // becomes the body and "Error" the title, even for warning or information types;
                // with a detail, the caption becomes the title.
                if (detailedMessage == null)
                    MessageBoxExt.Show(type, "Error", caption);
                else
                    MessageBoxExt.Show(type, caption, detailedMessage);
            }
        }
        #endregion MessageTools

        #region geometry

        /// <summary>
        /// Shows geometry selection missing element type message
        /// </summary>
        public static void MissingElementTypeInCondition(string conditionName, int conditionId, string geomType, int geomId, bool elTypeOnEntityStrictly)
        {
            // elTypeOnEntityStrictly picks between two Messages templates that receive the same
            // four arguments: condition name, condition id, geometry type and geometry id.
            string shortMessage = string.Format(Messages.MissingElTypeCaption, conditionName);
            string longMessage;
            if (elTypeOnEntityStrictly)
                longMessage = string.Format(Messages.MissingElTypeMessage1, conditionName, conditionId, geomType, geomId);
            else
                longMessage = string.Format(Messages.MissingElTypeMessage2, conditionName, conditionId, geomType, geomId);
            // The geometry helpers always pass MLCenter without Box and Error type, so they are
            // logged as errors and the caller cannot choose a display.
            MessageToMLCenterOrShowBox(shortMessage, longMessage, MessageDisplayType.MLCenter, MessageType.Error);
        }

        /// <summary>
        /// Shows geometry selection missing element type message
        /// </summary>
        public static void MissingElementTypeInCondition(string conditionName, int conditionId, string conditionType)
        {
            string shortMessage = string.Format(Messages.MissingElTypeCaption, conditionName);
            // This overload reports the condition type instead of a geometry, using a third
            // template with three arguments.
            string longMessage = string.Format(Messages.MissingElTypeMessage3, conditionName, conditionId, conditionType);
            MessageToMLCenterOrShowBox(shortMessage, longMessage, MessageDisplayType.MLCenter, MessageType.Error);
        }

        /// <summary>
        /// Shows geometry selection missing group id message
        /// </summary>
        public static void MissingGroupId(string selectionName, string geomType, int geomId)
        {
            string shortMessage = string.Format(Messages.MissingGroupIdCaption, selectionName);
            // Both templates take the selection name; the detail adds the geometry type and id.
            string longMessage = string.Format(Messages.MissingGroupIdMessage, selectionName, geomType, geomId);
            MessageToMLCenterOrShowBox(shortMessage, longMessage, MessageDisplayType.MLCenter, MessageType.Error);
        }

        #endregion
    }
}
