using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("ELVAZO Network Client Debugger")]
[assembly: AssemblyProduct("ELVAZO Network Client Debugger")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("ELVAZO.Tests")]
