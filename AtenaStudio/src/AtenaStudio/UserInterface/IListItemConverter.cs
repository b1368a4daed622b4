/*
 * Converts list items between a master list and a target list.
 */
namespace AtenaStudio.UserInterface
{
    public interface IListItemConverter
    {
        object Convert(object masterListItem);
        object ConvertBack(object targetListItem);
    }
}
