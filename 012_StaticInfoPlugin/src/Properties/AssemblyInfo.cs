using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("StaticInfoPlugin.Tests")]
