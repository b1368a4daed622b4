using System.Windows;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.AnalyticModel.AmTypes;
using AtenaStudio.Common.Utilities.Math;
using AtenaStudio.Preprocessor.Data.Mesh;
using AtenaStudio.Preprocessor.Collections.AnalyticModel;
using AtenaStudio.Preprocessor.Collections.GeometricModel;
using AtenaStudio.Preprocessor.Data.Definitions;
using AtenaStudio.Common.Geometry;
using AtenaStudio.Common.Analytics;
using zlib;
using AtenaStudio.Common.Geometry.MathNet.Numerics;
using AtenaStudio.Common.Units;

namespace WelmeTec
{
    partial class Program
    {
    }
}
