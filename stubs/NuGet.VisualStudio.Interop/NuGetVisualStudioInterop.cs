// Plain stand-in for NuGet.VisualStudio.Interop.dll (NuGet inside Visual Studio): the extensions only load it by its full name.
