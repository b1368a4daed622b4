using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Data.Storage;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Common.Validation;

namespace AtenaStudio.Preprocessor.Data.Common {
    /// <summary>
    /// Konstantní hodnoty. Obsahuje například mez pro délku jména nebo jeho povinnost.
    /// </summary>
    public static class IProjectEntityConstants {
        /// <summary>
        /// Hard upper bound on name length; exceeding it is a blocking error in Rules below.
        /// </summary>
        public static readonly int NameLengthMax = 1000;
        /// <summary>
        /// Suggested range 1 to 130 characters; names outside it only raise a non-blocking warning.
        /// </summary>
        public static readonly int NameLengthMinSuggested = 1;
        public static readonly int NameLengthMaxSuggested = 130;

        /// <summary>
        /// Omezení pro jednotlivé entity. Využívá se od vrtsvy model.
        /// </summary>
        public static readonly RulesCollection Rules = new RulesCollection
        { //--mezi slozenymi zavorkami je to same co Rules["Name"].Add uzivajici RuleRecord
            {nameof(IProjectEntity.Name),
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule.Required()),
                    Rule.Record(ErrorType.Error, Rule.MethodCall(UniqueName)),
                    Rule.Record(ErrorType.Error, Rule.LengthMax(NameLengthMax)),
                    Rule.Record(ErrorType.Warning, Rule.LengthRange(NameLengthMinSuggested, NameLengthMaxSuggested))
                }
            }
        };

        /// <summary>
        /// Metoda, která kotroluje unikátnost jména.
        /// </summary>        
        public static bool UniqueName(ErrorType errorType, object param) {
            // Messages are cleared first so a pass reports no stale collision text from an earlier
            // call.
            Validator.ClearMessages();
            // With unique-name checking switched off every name passes and no message is built.
            if(!ActiveState.ValidateUniqueNames) {
                return true;
            }
            //neresi kontrolu vsech podentit - dal uz by k tomu nemelo dojit, protoze se spadne v koncove validaci modelu
            IProjectEntity entity = ActiveState.ValidatedObject as IProjectEntity;
            // Only the first collection mapped for the entity's type is searched, so a name may
            // repeat across other collections.
            var collection = DataCenter.Instance.FindCollectionAccordingToType(CollectionDataTypesMap.Convert(entity).First());
            IProjectEntity foundedEntity = null;
            // A stored entity (Id above zero) is excluded from the search by its own Id so keeping
            // its current name is not a collision.
            if(entity.Id > 0) {
                foundedEntity = collection.FirstOrDefault(c => c.Name == (string)param && c.Id != entity.Id);
            }
            else if(entity.Id == 0 && ActiveState.EditedEntity != null) {
                IProjectEntity editedEntity = (ActiveState.EditedEntity as IProjectEntity);
                foundedEntity = collection.FirstOrDefault(c => c.Name == (string)param && c.Id != editedEntity.Id);
            }
            else {
                // With no Id and nothing edited, any item with the same name counts as a
                // collision.
                foundedEntity = collection.FirstOrDefault(c => c.Name == (string)param);
            }
            bool doesntNameCollide = foundedEntity == null;
            if(!doesntNameCollide) {
                // When logging, a collision is reported only by the entity with the higher Id; the
                // entity with the lower Id passes, so one pair is not flagged twice.
                if(ActiveState.Logging && entity.Id > 0 && entity.Id < foundedEntity.Id) {
                    /*--kontroluje se jen v jednom smeru, tj vznikla-li kolize s jiz vytvorenou (ID nizsim nez moje)
                     * --a vznikla kolize diky zmene jmena me (ma vyssi Id) rules se nevyhodnoti a data se vylogguji
                     * --shledam-li kolizi, pokud iteruje nad vsemi (tedy kontroluji se i modely ktere existovaly i pred zmenou)
                     * --do logu se nedostane nasledujici log, lze to jen pokud uzivatel ulozi projekt a otevre model jeste jednou
                     * --nebo bude-li naropovat opetovnou validaci projektu - vyhodnocuje se i realizace
                     */
                    return true;
                }

                Validator.BuildMessages(errorType, Validation.AlreadyUsed);
            }
            // True means the name is free or the collision was left to the other entity.
            return doesntNameCollide;
        }
    }
}
