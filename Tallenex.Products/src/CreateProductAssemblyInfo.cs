using System.Reflection;
[assembly: AssemblyCompany("Zenlenex.RE")]
[assembly: AssemblyCopyright("Copyright © 2022 Zenlenex.RE")]

[assembly: AssemblyTitle("Ac.Products")]
[assembly: AssemblyDescription("Zenlenex componentide ja paketite mooduli raamistik.")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyFileVersion("2022.08.16.1")]

[assembly: AssemblyVersion("22.8.16.1")]
[assembly: AssemblyConfiguration("Release")]
