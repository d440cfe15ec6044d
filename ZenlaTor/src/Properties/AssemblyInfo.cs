using System.Reflection;
using System.Runtime.InteropServices;

// The server refuses clients older than 2.10 (fmServer.minClientVersion); Application.ProductVersion
// is read from AssemblyInformationalVersion, and the first two parts of it are compared.
[assembly: AssemblyTitle("ZenlaTor")]
[assembly: AssemblyProduct("ZenlaTor")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("2.10.0.0")]
[assembly: AssemblyFileVersion("2.10.0.0")]
[assembly: AssemblyInformationalVersion("2.10.0.0")]
