// Stand-in for the namespaces of the PerpetuumSoft reporting library that the project's files only
// import (`using`) and take no type from. A namespace exists in an assembly only through a type,
// so each holds one internal marker class.

namespace PerpetuumSoft.Reporting { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Data { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Document { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Dom { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Services { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Chart { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Chart.Geometry { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Chart.DataPreparation { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.SampleData { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.RichText { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Resources { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Parsing { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.OutputFormat { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Mailer { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Export.Xml { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Export.Service { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Export.DOM { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Export.Htx { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Export.Htx.Service { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Export.Htx.Adapters { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Export.Htx.Adapters.Interfaces { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Design { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Design.Parameters { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Design.Data { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Components.PivotTable { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Components.Geometry { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Components.Designers { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Reporting.Compatibility.System.Drawing { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Framework { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Framework.Scripting { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Framework.ODF { internal static class NamespaceMarker { } }

namespace PerpetuumSoft.Framework.Licensing { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Writers.Rtf { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Writers.Core { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Graphics { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Drawing { internal static class NamespaceMarker { } }
namespace PerpetuumSoft.Cassini { internal static class NamespaceMarker { } }
