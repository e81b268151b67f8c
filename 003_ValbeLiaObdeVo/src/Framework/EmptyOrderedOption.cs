/*
 * Declares an OrderedOption subclass that adds no members of its own and only forwards each of its
 * five constructors to the matching base constructor.
 */
namespace ValbeLia.ObdeVo.Framework
{
    public class EmptyOrderedOption : OrderedOption
    {
        public EmptyOrderedOption() { }

        public EmptyOrderedOption(IOrderedOption other) : base(other) { }

        /// <summary>
        /// The name-only form creates an option that is selected and placed at position 0.
        /// </summary>
        public EmptyOrderedOption(string name) : base(true, name, 0) { }

        public EmptyOrderedOption(bool isSelected, string name, int position)
            : base(isSelected, name, position)
        { }
                
        public EmptyOrderedOption(IObjectSource objectSource) : base(objectSource) { }
    }
}
