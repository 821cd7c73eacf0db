/*
 * Holds two values in a small struct whose items are set only by the constructor, as the label and
 * title pairs that KodiLabelStack pushes. Equality compares both items with object.Equals, and the
 * hash XORs the two item hashes, counting a null item as 0.
 */
namespace KodiMediaPlayerNS.Menus.Data
{
    /// <summary>
    /// A Tuple Item
    /// </summary>
    public struct Tuple<TItem1, TItem2>
    {
        // Instance Variables
        private TItem1 titem1;
        private TItem2 titem2;
                
        /// <summary>
        /// Constructor for the Tuple
        /// </summary>
        public Tuple(TItem1 item1, TItem2 item2)
            : this()
        {
            // Chaining to this() zero-fills the backing fields, which a struct constructor needs
            // before it may call the property setters.
            this.Item1 = item1;
            this.Item2 = item2;
        }
        
        /// <summary>
        /// Gets the Item1 Value
        /// </summary>
        public TItem1 Item1 { get {
                { return this.titem1; }
            }

            private set
            {
                titem1 = value;
            }
        }

        /// <summary>
        /// Gets the Item2 Value
        /// </summary>
        public TItem2 Item2
        {
            get { return this.titem2; }
            private set
            {
                titem2 = value;
            }
        }

        public override bool Equals(object obj)
        {
            // Null, or a boxed value of any other type (even a Tuple with other type arguments),
            // gives false.
            if (!(obj is Tuple<TItem1,TItem2>))
            {
                return false;
            }

            Tuple<TItem1, TItem2> objectDetails = (Tuple<TItem1, TItem2>)obj;
            return object.Equals(Item1, objectDetails.Item1) && object.Equals(Item2, objectDetails.Item2);
        }

        public override int GetHashCode()
        {
            int leftHashCode = Item1 == null ? 0 : Item1.GetHashCode();
            int rightHashCode = Item2 == null ? 0 : Item2.GetHashCode();

            // Swapped pairs hash alike, for example hashes 5 and 3 give 6 either way, and two
            // equal items give 0.
            return leftHashCode ^ rightHashCode;
        }

        // Comparison Operators
        public static bool operator ==(Tuple<TItem1, TItem2> left, Tuple<TItem1, TItem2> right)
        {
            // Boxes right and compares it item by item, so two default structs are equal.
            return left.Equals(right);
        }

        public static bool operator !=(Tuple<TItem1, TItem2> left, Tuple<TItem1, TItem2> right)
        {
            return !left.Equals(right);
        }
    }
}
