/*
 * Declares an interface for objects that add themselves to a load case by id and read from a
 * binary stream, plus coordinate system kinds.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types {
    public interface IBsFastObject {
        bool Add(int LoadCaseId);
        bool Read(FineBinaryReader ar, TBsObject.TATDataKind _DataKind = TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode FCode = TATLoadCase.TATLoadCaseCode.lcc_None);
    }

    public enum TA3CoordinateSystemType {
        cst_Global = 0,
        cst_Local = 1,
        cst_User = 2,
    }
}
