namespace AtenaStudio.Preprocessor.Ifc.Import {
	public sealed partial class IfcSharedImporter : IfcMainImporter {
	}
}
