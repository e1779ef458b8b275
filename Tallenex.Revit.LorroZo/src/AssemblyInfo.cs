using System.Reflection;

[assembly: AssemblyTitle("Tallenex.Revit.LorroZo")]
[assembly: AssemblyDescription("Tallenex.Revit.LorroZo")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Brarotix")]
[assembly: AssemblyProduct("Tallenex.Revit.LorroZo")]
[assembly: AssemblyCopyright("Copyright © Brarotix )")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

//This sets the default COM visibility of types in the assembly to invisible.
//If you need to expose a type to COM, use [ComVisible(true)] on that type.

[assembly: System.Runtime.InteropServices.ComVisible(false)]
[assembly: System.CLSCompliant(false)]

//The assembly version has following format :
//Major.Minor.Build.Revision
[assembly: AssemblyVersion("1.0.0.0")]
