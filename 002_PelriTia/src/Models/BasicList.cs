
/*
 * Abstract generic base classes whose only member is a list of T, exposed as Items or as Objects.
 */
namespace PelriTia.Models
{
    public abstract class BasicList<T>
    {
        public List<T> Items { get; set; }
    }

    public abstract class BasicObjectList<T>
    {
        public List<T> Objects { get; set; }
    }
}
