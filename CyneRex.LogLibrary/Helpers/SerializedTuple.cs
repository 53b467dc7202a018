/*
 * A three-item tuple with settable items, so it can be serialized, including by XmlSerializer,
 * which needs the public parameterless constructor and public setters. Equality is by value:
 * Equals, ==, != and GetHashCode all use the default equality comparer of each item type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace CyneRex.LogLibrary.Helpers
{
    /// <summary>
    /// Serializable generic Tuple.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{ToString()}")]
    public class SerializedTuple<TItem1, TItem2, TItem3> : IEquatable<SerializedTuple<TItem1, TItem2, TItem3>>
    {
        private TItem1 _item1;
        private TItem2 _item2;
        private TItem3 _item3;

        /// <summary>
        /// Deserializers that create the object first and set properties afterwards use this; the
        /// items start at their type defaults.
        /// </summary>
        public SerializedTuple() { }

        public SerializedTuple(TItem1 item1, TItem2 item2, TItem3 item3)
        {
            _item1 = item1;
            _item2 = item2;
            _item3 = item3;
        }

        /// <summary>
        /// Gets or sets Item1.
        /// </summary>
        [XmlAttribute]
        public TItem1 Item1
        {
            get { return _item1; }
            set { _item1 = value; }
        }

        /// <summary>
        /// Gets or sets Item2.
        /// </summary>
        [XmlAttribute]
        public TItem2 Item2
        {
            get { return _item2; }
            set { _item2 = value; }
        }

        /// <summary>
        /// Gets or sets Item3.
        /// </summary>
        [XmlAttribute]
        public TItem3 Item3
        {
            get { return _item3; }
            set { _item3 = value; }
        }

        public override bool Equals(object obj)
        {
            // Anything that is not this tuple type, including null, becomes null through the cast
            // and so compares unequal.
            return Equals(obj as SerializedTuple<TItem1, TItem2, TItem3>);
        }

        public override int GetHashCode()
        {
            // The three item hashes are combined with XOR. The default comparers give 0 for null
            // items, so a tuple of three nulls hashes to 0, and equal tuples hash alike.
            return EqualityComparer<TItem1>.Default.GetHashCode(Item1) ^ EqualityComparer<TItem2>.Default.GetHashCode(Item2) ^ EqualityComparer<TItem3>.Default.GetHashCode(Item3);
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Item1: {0}; Item2: {1}; Item3: {2}", Item1, Item2, Item3);
        }

        public static bool operator ==(SerializedTuple<TItem1, TItem2, TItem3> left, SerializedTuple<TItem1, TItem2, TItem3> right)
        {
            // Static object.Equals returns true for two nulls or the same reference and false when
            // only one side is null. Otherwise it calls the Equals override, so a null operand is
            // never dereferenced.
            return Equals(left, right);
        }

        public static bool operator !=(SerializedTuple<TItem1, TItem2, TItem3> left, SerializedTuple<TItem1, TItem2, TItem3> right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        public bool Equals(SerializedTuple<TItem1, TItem2, TItem3> other)
        {
            if (ReferenceEquals(other, null))
                return false;

            // Items are compared in order, and the check stops at the first mismatch; null items
            // equal each other under the default comparers.
            return EqualityComparer<TItem1>.Default.Equals(Item1, other.Item1)
                && EqualityComparer<TItem2>.Default.Equals(Item2, other.Item2)
                && EqualityComparer<TItem3>.Default.Equals(Item3, other.Item3);
        }
    }
}
