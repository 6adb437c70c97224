#region Using Directives

using System;
using System.Reflection;
using System.Runtime.InteropServices;

#endregion

[assembly: AssemblyTitle ("LessonScript")]
[assembly: AssemblyDescription ("Scripting capability for creating interactive, on-screen lessons.")]
[assembly: AssemblyConfiguration ("")]
[assembly: AssemblyCompany ("BelroLor")]
[assembly: AssemblyProduct ("LessonScript")]
[assembly: AssemblyCopyright ("Copyright © BrasaLix '09")]
[assembly: AssemblyTrademark ("")]
[assembly: AssemblyCulture ("")]
[assembly: AssemblyVersion ("0.8.8.0")]
[assembly: AssemblyFileVersion ("0.8.8.0")]
[assembly: CLSCompliant(true)]
[assembly: ComVisible(false)]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("WindowsTutorial.Tests")]
