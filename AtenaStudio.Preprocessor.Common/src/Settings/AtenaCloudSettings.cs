/*
 * Holds an API key and four other text values, together with a rule that the key must not be
 * blank. The parameterless constructor applies AtenaCloudSettingsConstants.DefaultValues, which is
 * empty, and registers AtenaCloudSettingsConstants.Rules. The rule's check reads the object under
 * validation from ActiveState, not from its own parameters.
 */
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Extensions;
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Settings
{
    public class AtenaCloudSettings : ValidatedObject
    {
        #region Public Constructor
        public AtenaCloudSettings()
        {
            this.SetDefaultValues(AtenaCloudSettingsConstants.DefaultValues);
            SetRules();
        }

        /// <summary>
        /// Only copies the five strings; it calls neither SetDefaultValues nor SetRules.
        /// </summary>
        public AtenaCloudSettings(AtenaCloudSettings settings)
        {
            ApiKey = settings.ApiKey;
            ErrText = settings.ErrText;
            OutText = settings.OutText;
            MsgText = settings.MsgText;
            MonitorsText = settings.MonitorsText;
        }
        #endregion Public Constructor

        #region Public Properties
        public string ApiKey { get; set; }
        public string OutText { get; set; }
        public string MsgText { get; set; }
        public string ErrText { get; set; }
        public string MonitorsText { get; set; }
        #endregion Public Properties

        #region Protected Methods
        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(AtenaCloudSettingsConstants.Rules);
        }
        #endregion Protected Methods
    }

    public static class AtenaCloudSettingsConstants
    {
        public static readonly Dictionary<string, object> DefaultValues = new Dictionary<string, object>()
        {
        };

        /// <summary>
        /// Maps the ApiKey property name to one error-level rule that runs ValidateApiKey.
        /// </summary>
        public static RulesCollection Rules = new RulesCollection()
        {
            {
                nameof(AtenaCloudSettings.ApiKey),new HashSet<RuleRecord>()
                {
                    Rule.Record(ErrorType.Error,Rule.MethodCall(ValidateApiKey))
                }
            }
        };
        #region private Methods
        /// <summary>
        /// Clears earlier messages first, so a passing check leaves none. A null, empty or
        /// whitespace-only key such as three spaces records NotEmptyRequired at the given error
        /// type and returns false. ActiveState.ValidatedObject must hold the AtenaCloudSettings
        /// being checked.
        /// </summary>
        private static bool ValidateApiKey(ErrorType errorType, object param)
        {
            Validator.ClearMessages();

            if (string.IsNullOrWhiteSpace((ActiveState.ValidatedObject as AtenaCloudSettings).ApiKey))
            {
                Validator.BuildMessages(errorType, Validation.NotEmptyRequired);
                return false;
            }
            return true;
        }
        #endregion private Methods

    }
}
