// The test project reaches the map's internal classes.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
