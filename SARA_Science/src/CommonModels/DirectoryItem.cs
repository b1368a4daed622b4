/*
 * Tree node used for both folders and data entries. Each node keeps child folders and data items
 * in separate lists and derives each child's Id from its own Id and the child's position. Parent
 * is a plain property that the add methods do not set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SARA_Science.Enums;

namespace SARA_Science.CommonModels
{
    [Serializable]
    public class DirectoryItem : IEquatable<DirectoryItem>

    {
        public DirectoryItem()
        {
            DirectoryItems = new List<DirectoryItem>();
            DataItems = new List<DirectoryItem>();
        }
        public String Id { get; set; }
        public String Name { get; set; }
        public List<DirectoryItem> DirectoryItems { get; set; }
        public List<DirectoryItem> DataItems { get; set; }
        /// <summary>
        /// Root have no parent
        /// </summary>
        public DirectoryItem Parent { get; set; }
        public RandomizationTypeEnum RandomizationType { get; set; }
        public double? Value { get; set; }
        /// <summary>
        /// Line number within source code
        /// </summary>
        public int SrcLineNo { get; set; }
        public string StringValue { get
            {
                // Throws when Value is null; 1234.5 formats as "1.234500e+003".
                return Value.Value.ToString("e");
            } }
        public bool HasDirectoryItems
        {
            get
            {
                return 0 < DirectoryItems.Count;
            }
            // Assignments are ignored; the result always comes from the list count.
            set
            {
            }
        }
        public bool HasDataItems
        {
            get
            {
                return 0 < DataItems.Count;
            }
            set
            {
            }
        }
        public bool IsSelected { get; set; } = true;
        public void AddDirItem(DirectoryItem directoryItem)
        {
            // The parent's Id must be set first: a parent "1" that already has two folders gives
            // the new one "1.2". The two lists number independently, so a folder and a data item
            // can both get "1.0".
            directoryItem.GenerateItemId(Id, DirectoryItems.Count);
            DirectoryItems.Add(directoryItem);
        }
        public void AddDataItem(DirectoryItem item)
        {
            item.GenerateItemId(Id, DataItems.Count);
            DataItems.Add(item);
        }
        public void GenerateItemId(string parentId, int itemIndex)
        {
            this.Id = parentId + "." + itemIndex;
        }
        public bool Equals(DirectoryItem other)
        {
            // Needs other and both Id and Name to be non-null; the hash below sums the same two
            // hashes.
            return Id.Equals(other.Id) && Name.Equals(other.Name);
        }
        public override int GetHashCode()
        {
            return Id.GetHashCode() + Name.GetHashCode();

        }
    }
}
