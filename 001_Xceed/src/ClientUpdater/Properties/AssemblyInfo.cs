using System.Reflection;

// The version this updater brings the client to (Versions.NewClientVersion; offered updates are compared with it).
[assembly: AssemblyVersion("5.0.0.0")]
