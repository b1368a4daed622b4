/*
 * Extends a recent-file record with the project's analysis type and an Image built once in the
 * constructor from that type's icon; later changes to AnalysisType do not update AnalysisTypeIcon.
 */
using System.Windows.Controls;
using System.Windows.Media;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Base
{
    public sealed class RecentProjectFileRecord : RecentFileRecord
    {
        public RecentProjectFileRecord(string fullPath, AtenaStudio.Common.AnalysisType analysisType, bool verify, int shortLength = 80)
            : base(fullPath, verify, shortLength)
        {
            AnalysisType = analysisType;
            ImageSource icon = ConvertHelper.AnalysisTypeToBitmapImage(AnalysisType);
            AnalysisTypeIcon = new Image { Source = icon };
        }

        public AtenaStudio.Common.AnalysisType AnalysisType { get; set; }
        public Image AnalysisTypeIcon { get; private set; }
    }
}
