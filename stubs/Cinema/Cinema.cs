// Stand-in for the Cinema namespace (a cutscene plug-in): the game's files only say `using Cinema;` and
// use none of its types, so the namespace is declared empty.
namespace Cinema
{
}
