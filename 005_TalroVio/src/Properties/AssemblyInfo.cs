using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("TalroVioPlayerShots.Tests")]
