// Stands in for Xbim Essentials 6: the model, entity and header types of Xbim.Common and IfcStore of Xbim.Ifc.
using System;
using System.Collections.Generic;
using System.IO;
using Xbim.Common.Step21;

namespace Xbim.Common
{
    public interface IPersist
    {
    }

    public interface IPersistEntity : IPersist
    {
        int EntityLabel { get; }
        IModel Model { get; }
    }

    public interface IExpressValueType
    {
        Type UnderlyingSystemType { get; }
        object Value { get; }
    }

    public interface IItemSet<T> : IList<T>
    {
    }

    public interface IReadOnlyEntityCollection : IEnumerable<IPersistEntity>
    {
        IEnumerable<T> OfType<T>() where T : IPersist;
    }

    public interface IModelFactors
    {
        double AngleToRadiansConversionFactor { get; }
        double LengthToMetresConversionFactor { get; }
        double Precision { get; }
    }

    public interface IModel : IDisposable
    {
        IReadOnlyEntityCollection Instances { get; }
        IModelFactors ModelFactors { get; }
        XbimSchemaVersion SchemaVersion { get; }
        IStepFileHeader Header { get; }
    }
}

namespace Xbim.Common.Step21
{
    public enum XbimSchemaVersion
    {
        Ifc4,
        Ifc4x1,
        Ifc2X3,
        Ifc4x2,
        Ifc4x3,
        Ifc4Add2Tc1,
        Ifc4x3Add2,
        Unsupported
    }

    public interface IStepFileHeader
    {
        string ModelViewDefinition { get; }
    }
}

namespace Xbim.Ifc
{
    using Xbim.Common;

    /// <summary>
    /// An opened IFC model. Here no file is ever opened: Open refuses every file with a
    /// FileLoadException, which the importer reports through its own error path.
    /// </summary>
    public class IfcStore : IModel
    {
        private IfcStore()
        {
        }

        public static IfcStore Open(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("File not found.", path);
            }
            throw new FileLoadException("IFC files are not parsed in this build (the IFC library is not available).", path);
        }

        /// <summary>
        /// Instances, ModelFactors and Header give null and SchemaVersion gives Unsupported in this
        /// stub; the real IfcStore reports the opened model's entities, unit factors, header and
        /// schema.
        /// </summary>
        public IReadOnlyEntityCollection Instances => null;
        public IModelFactors ModelFactors => null;
        public XbimSchemaVersion SchemaVersion => XbimSchemaVersion.Unsupported;
        public IStepFileHeader Header => null;
        public IModel Model => this;

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}
