/*
 * Exposes a read-write selection entity type on geometry selection commands.
 */
using AtenaStudio.Preprocessor.Graphics;

namespace AtenaStudio.Preprocessor.Commands
{
    public interface ISelectGeometryCommand
    {
        SelectionEntityType SavedSelectionType { get; set; }
    }
}
