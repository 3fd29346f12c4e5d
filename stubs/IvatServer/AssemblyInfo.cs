// File version of the IvatServer stand-in: the engine file whose version
// UpdateEngineServiceVersionTask (004 Build) copies into the engine service's AssemblyInfo.cs.
using System.Reflection;

[assembly: AssemblyFileVersion("1.0.0.0")]
