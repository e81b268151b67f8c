using System.Collections.Generic;
using System.Linq;

namespace ValbeLia.ObdeVo.Util
{
    /// <summary>
    /// A list that equals any sequence holding equal elements in the same order.
    /// </summary>
    public class SequenceList<T> : List<T>
    {
        public SequenceList(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public override bool Equals(object obj)
        {
            var other = obj as IEnumerable<T>;
            return other != null && this.SequenceEqual(other);
        }

        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(this.Select(x => x == null ? 0 : x.GetHashCode()).ToArray());
        }
    }
}
