using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General information about the Talon assembly.
[assembly: AssemblyTitle("Talon")]
[assembly: AssemblyDescription("Ground-penetrating radar acquisition")]
[assembly: AssemblyProduct("Talon")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]

// The tests reach the internal Settings and Resources classes.
[assembly: InternalsVisibleTo("Talon.Tests")]
