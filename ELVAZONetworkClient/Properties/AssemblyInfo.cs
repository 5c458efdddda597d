using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("ELVAZO Network Client")]
[assembly: AssemblyProduct("ELVAZO Network Client")]
[assembly: AssemblyCompany("ELVAZO")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
