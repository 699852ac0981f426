using System.Runtime.CompilerServices;

// The tests reach the project's own classes (all internal) as the program joins them.
[assembly: InternalsVisibleTo("LordeVan.Tests")]
