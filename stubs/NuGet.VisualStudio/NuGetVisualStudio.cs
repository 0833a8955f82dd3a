// Plain stand-in for NuGet.VisualStudio.dll (NuGet inside Visual Studio): the extensions read only its name and version.
