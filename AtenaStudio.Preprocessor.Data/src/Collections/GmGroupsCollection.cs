using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Collections;

namespace AtenaStudio.Preprocessor.Data.Collections {
    /// <summary>
    /// Třída zajišťuji ukládání všech údajů pro kolekci Skupin.
    /// </summary>
    [SerializeName("Groups")]
    [ClassDisplayString(nameof(Localization.Collections.GmGroups), ResourceType = typeof(Localization.Collections))]
    public sealed class GmGroupsCollection : PreprocessorCollection<GmGroup> {
        /// <summary>
        /// Konstruktor
        /// </summary>
		public GmGroupsCollection() : base(CollectionDataTypes.GmGroup) {
		}

        /// <summary>
        /// Cleared first so repeated calls leave GmGroup as the only saved item type.
        /// </summary>
        protected override void AddAllSerializableItemTypes() {
            //uklada se pouze sam, uklada se hleboka vrstva
            //--uklada se kvuli referenci na zavisle bodu, koleciuje pri nich
            this.SerializableItemTypes.Clear();
            // GmGroup is listed directly by type instead of going through the entity type map.
            this.AddSerializableItemTypes(new System.Type[]{
            typeof(GmGroup),
            });
        }
    }
}
