/*
 * A named group of ObjectProperty items, held in CollectionBase's untyped list, identified by an
 * id and carrying display text that ObjectClass builds into each property's category string.
 */
using System.Collections;

namespace DradaTia.PropertyGrid
{
    class ObjectCategory : CollectionBase
    {
        private string text;
        private string id;

        public ObjectCategory(string id, string text)
        {
            this.text = text;
            this.id = id;
        }

        public void Add(ObjectProperty Value)
        {
            List.Add(Value);
        }

        /// <summary>
        /// Removes only the first property whose Id matches name, ignoring case; a name that
        /// matches nothing leaves the list unchanged.
        /// </summary>
        public void Remove(string name)
        {
            foreach (var item in List)
            {
                if (item is ObjectProperty)
                {
                    var prop = item as ObjectProperty;
                    if (string.Compare(prop.Id, name, true) == 0)
                    {
                        List.Remove(prop);
                        // Returning at once avoids going on to enumerate a list that was just
                        // modified.
                        return;
                    }
                }
            }
        }

        public string Text
        {
            get { return text; }
        }
        public string Id
        {
            get { return id; }
        }

        public ObjectProperty this[int index]
        {
            // The as cast yields null for an item that is not an ObjectProperty.
            get { return (List[index] as ObjectProperty); }
            set { List[index] = value; }
        }

    }
}
