/*
 * Exposes an entity's display name as a read-only Name.
 */
namespace GameCore.Data
{
    public interface INamedEntity
    {
        string Name { get; }
    }
}
