// Stand-in for namespaces of the Extended WPF Toolkit that the code imports without using a type from them.
namespace Xceed.Wpf.Toolkit.Zoombox { internal static class NamespacePlaceholder { } }
namespace Xceed.Wpf.Toolkit.Panels { internal static class NamespacePlaceholder { } }
namespace Xceed.Wpf.Toolkit.PropertyGrid.Editors { internal static class NamespacePlaceholder { } }
namespace Xceed.Wpf.Toolkit.Core.Converters { internal static class NamespacePlaceholder { } }
namespace Xceed.Wpf.AvalonDock.Controls { internal static class NamespacePlaceholder { } }
