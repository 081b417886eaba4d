// Stand-in for 2D Toolkit's tk2dRuntime.TileMap namespace: src names it in a using directive and uses
// nothing from it, so the namespace is declared empty.
namespace tk2dRuntime.TileMap
{
}
