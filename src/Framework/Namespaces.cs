// Namespaces some files import that hold nothing the game uses.
namespace DALTETEC.Game.Management { }
