using System.Reflection;

[assembly: AssemblyTitle("ElvazoClient")]
[assembly: AssemblyProduct("ELVAZO Network Client")]
[assembly: AssemblyCompany("ELVAZO")]
[assembly: AssemblyVersion("1.0.0.0")]
