using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("MFC Studio")]
[assembly: AssemblyProduct("MFC Studio")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("PhotoAnalyzer.Tests")]
