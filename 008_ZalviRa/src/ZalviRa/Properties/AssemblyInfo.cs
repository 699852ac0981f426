using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ZalviRa.Tests")]
