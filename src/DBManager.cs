// OrderController imports DBManager; no job here reads a database, so the namespace holds nothing.
namespace DBManager
{
}
