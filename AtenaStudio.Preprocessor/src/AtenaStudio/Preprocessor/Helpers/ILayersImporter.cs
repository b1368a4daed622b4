using AtenaStudio.Preprocessor.Data;
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Base
{
    /// <summary>
    /// An importer (the DXF plug-in) whose file's layers are chosen before the import: ImportCommand
    /// checks the version, offers the loaded layers in the import dialog, then sets Scale and the
    /// chosen Layers. The plug-in is loaded by file name, so the command knows it only through this.
    /// </summary>
    public interface ILayersImporter
    {
        double Scale { get; set; }

        List<Layer> Layers { get; set; }

        bool CheckVersion();

        List<Layer> LoadLayers();
    }
}
