/*
 * Lets an item report its own key, of generic type T.
 */
namespace Valvador
{
    public interface IKeyedItem<T>
    {
        T ItemKey { get; }
    }
}
