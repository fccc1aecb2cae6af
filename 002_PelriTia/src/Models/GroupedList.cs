/*
 * Observable collections that carry a Heading string, one over object and one generic. The items
 * passed in are copied into the collection when it is built, so later changes to the source
 * sequence do not appear in it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace PelriTia.Models
{
    public abstract class GroupedList<T>: ObservableCollection<T>, IGrouped
    {
        protected GroupedList(IEnumerable<T> items) : base(items) { Heading = string.Empty; }

        /// <summary>
        /// Heading is a plain auto-property, so changing it after construction raises no
        /// PropertyChanged notification.
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Need to change this eventually")]
        public string Heading { get; set; }
    }

    public class GroupedItemsList : GroupedList<object>
    {
        public GroupedItemsList(string heading, IEnumerable<object> collection): base(collection)
        {
            this.Heading = heading;
        }
    }

    public class GroupedItemsList<T> : GroupedList<T>
    {
        public GroupedItemsList(string heading, IEnumerable<T> collection) : base(collection)
        {
            this.Heading = heading;
        }
    }
}
