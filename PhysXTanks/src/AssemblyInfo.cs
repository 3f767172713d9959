using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("PhysXTanks")]
[assembly: AssemblyDescription("Game prototype made with XNA and NVIDIA PhysX.NET wrapper")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Example Studio")]
[assembly: AssemblyProduct("PhysXTanks")]
[assembly: AssemblyCopyright("Copyright © 2011")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]
[assembly: InternalsVisibleTo("Tests")]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("50b3775b-4c6b-43bd-8539-18dc39b4c7cf")]
