/*
 * Gives an entity a Guid identity through a read-only ID.
 */
namespace GameCore.Data
{
    public interface IEntityID
    {
        System.Guid ID { get; }
    }
}
