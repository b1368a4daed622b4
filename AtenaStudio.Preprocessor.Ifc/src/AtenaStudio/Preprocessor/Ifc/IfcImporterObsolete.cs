/*
 * Opens an IFC file into a static store and imports it only when its schema is IFC2x3, which
 * returns Ok. Every other schema closes the store and returns Failed. Any exception while opening
 * returns InvalidDataFile. ImportFile, LoadFromFile and CloseStore all share the one store field,
 * so each import starts by resetting that field.
 */
using System;
using System.IO;

using Xbim.Common.Step21;
using Xbim.Ifc;
using Xbim.Ifc2x3.ActorResource;
using Xbim.Ifc2x3.Kernel;

using Xbim.Ifc4.Interfaces;
using Xbim.IO;

using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Ifc.Shared;
using AtenaStudio.Preprocessor.Ifc.Import;

namespace AtenaStudio.Preprocessor.Ifc
{
    public static class IfcImporterObsolete
    {
        private static IfcStore _ifcStore;


        public static ActionResult ImportFile(string fileName)
        {
            // Because a failed open never assigns the field, this reset leaves CloseStore in the
            // failure branch with nothing to close.
            _ifcStore = null;

            if (LoadFromFile(fileName))
            {
                switch (_ifcStore.SchemaVersion)
                {
                    case XbimSchemaVersion.Ifc2X3:
                        // The store stays open until the importer is disposed at the end of this
                        // block, and only then is it closed.
                        using (var cc = new Ifc2x3Importer(_ifcStore, null))
                        {
                            cc.Import();
                        }
                        _ifcStore.Close();
                        return ActionResult.Ok;

                    case XbimSchemaVersion.Ifc4:
                    case XbimSchemaVersion.Ifc4x1:
                    // Ifc4 and Ifc4x1 fall through to default, so they get Failed like unknown
                    // schemas.
                    default:
                        _ifcStore.Close();
                        return ActionResult.Failed;
                }
            }
            else
            {
                CloseStore();
                return ActionResult.InvalidDataFile;
            }
        }

        private static void CloseStore()
        {
            if (_ifcStore != null)
            {
                _ifcStore.Close();
            }
            _ifcStore = null;
        }

        private static bool LoadFromFile(string fileName)
        {
            try
            {
                _ifcStore = IfcStore.Open(fileName);
            }
            catch (DirectoryNotFoundException)
            {
                return false;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (FileLoadException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
