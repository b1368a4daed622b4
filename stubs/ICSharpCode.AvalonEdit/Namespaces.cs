// Stand-in for AvalonEdit namespaces the code imports without using a type from them.
namespace ICSharpCode.AvalonEdit.Utils { internal static class NamespacePlaceholder { } }
namespace ICSharpCode.AvalonEdit.Editing { internal static class NamespacePlaceholder { } }
namespace ICSharpCode.AvalonEdit.Folding { internal static class NamespacePlaceholder { } }
