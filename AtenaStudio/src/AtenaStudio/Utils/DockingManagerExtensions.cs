/*
 * Extension methods that enumerate and search the documents and dockable contents of an AvalonDock
 * DockingManager. GetAllContent copies both collections into a new list, documents first, and the
 * close and contains helpers build on that copy. The name lookups walk the collections directly or
 * through GetAllDocuments.
 */
using AvalonDock;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
namespace AtenaStudio.Utils
{
    public static class DockingManagerExtensions
    {
        public static void CloseAll(this DockingManager dockingManager)
        {
            // Loops over the list returned by GetAllContent rather than the manager's live
            // collections, so changes to those collections while items close do not alter which
            // items are visited.
            foreach (ManagedContent content in dockingManager.GetAllContent())
            {
                content.Close();
            }
        }
        public static IEnumerable<ManagedContent> GetAllContent(this DockingManager dockingManager)
        {
            // Capacity is sized to the combined count, so the list is filled without growing.
            List<ManagedContent> contents = new List<ManagedContent>(dockingManager.Documents.Count + dockingManager.DockableContents.Count);
            foreach (DocumentContent documentContent in dockingManager.Documents)
            {
                contents.Add(documentContent);
            }
            foreach (DockableContent dockableContent in dockingManager.DockableContents)
            {
                contents.Add(dockableContent);
            }
            return contents;
        }
        public static IEnumerable<DocumentContent> GetAllDocuments(this DockingManager dockingManager)
        {
            List<DocumentContent> contents = new List<DocumentContent>(dockingManager.Documents.Count);
            foreach (DocumentContent documentContent in dockingManager.Documents)
            {
                contents.Add(documentContent);
            }
            return contents;
        }
        /// <summary>
        /// Matches by reference; a null content is never found.
        /// </summary>
        public static bool ContainsManagedContent(this DockingManager dockingManager, AvalonDock.ManagedContent content)
        {
            if (content == null)
            {
                return false;
            }
            foreach (AvalonDock.ManagedContent child in dockingManager.GetAllContent())
            {
                if (child == content)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Requires an exact name match, unlike the substring match GetManagedContent and
        /// GetDocumentContent use for documents.
        /// </summary>
        public static bool ContainsManagedContent(this DockingManager dockingManager, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            foreach (AvalonDock.ManagedContent child in dockingManager.GetAllContent())
            {
                if (child.Name == name)
                {
                    return true;
                }
            }
            return false;
        }
        public static ManagedContent GetManagedContent(this DockingManager dockingManager, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            // Documents are searched first and match when their name contains the given text,
            // while dockable contents need an exact name. For example, "Diagram" finds a document
            // named "Diagram2" before a dockable content named "Diagram".
            foreach (DocumentContent child in dockingManager.Documents)
            {
                if (child.Name != null && child.Name.Contains(name))
                {
                    return child;
                }
            }
            foreach (DockableContent child in dockingManager.DockableContents)
            {
                if (child.Name!=null && child.Name == name)
                {
                    return child;
                }
            }
            return null;
        }
        public static DocumentContent GetDocumentContent(this DockingManager dockingManager, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            else
            {
                // Returns the first document in Documents order whose name contains the text, or
                // null when none does.
                var foundContent = from y in dockingManager.GetAllDocuments()
                                   where y.Name != null && y.Name.Contains(name)
                                   select y;

                return foundContent.FirstOrDefault();
            }
        }
    }
}
