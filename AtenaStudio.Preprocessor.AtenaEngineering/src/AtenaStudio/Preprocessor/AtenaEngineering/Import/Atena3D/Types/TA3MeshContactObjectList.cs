/*
 * Reads a contact mesh list. Read(ar) sets the item kind to dk_MeshBase and the mesh sub-kind to
 * dk_Contact, so the shared reader creates TA3MeshBase items and passes dk_Contact to each.
 * ToString adds nothing to the base text, and Read reports true after the inherited read.
 */
using AtenaStudio.Preprocessor.Commands;

using AtenaStudio.Preprocessor.Data.GeometricModel;

using AtenaStudio.Preprocessor.AtenaEngineering.Import;

using AtenaStudio.Preprocessor.Data.Storage;

using AtenaStudio.Preprocessor.Data.AnalyticModel;



using AtenaStudio.Preprocessor.Settings;




using AtenaStudio.Preprocessor.Collections;

using CALMENO.GeometryLibrary;



using System;





using System.Linq.Expressions;

using System.Windows;


namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TA3MeshContactObjectList : TA3MeshBaseObjectList
    {
        public bool Read(FineBinaryReader ar)
        {
            Read(ar, TBsObject.TATDataKind.dk_MeshBase, TBsObject.TATDataKind.dk_Contact);
            return true;
        }
        public override string ToString()
        {
            String result = base.ToString();

            return result;
        }
    }
}
