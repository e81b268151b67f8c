using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ValbeLia.ObdeVo.Framework
{
    /// <summary>
    /// A closed set of values of <typeparamref name="T"/>, each known by a moniker that is stored
    /// and by a localized text that is shown.
    /// </summary>
    public abstract class Enumeration<T> where T : Enumeration<T>
    {
        private static readonly List<T> values = new List<T>();

        private static T defaultValue;

        protected Enumeration(string moniker, string linguaFranca)
        {
            Moniker = moniker;
            LinguaFranca = linguaFranca;
            values.Add((T)this);
        }

        /// <summary>
        /// The value taken where none is given.
        /// </summary>
        public static T DefaultValue
        {
            get
            {
                RunDerivedStaticConstructor();
                return defaultValue;
            }
            protected set
            {
                defaultValue = value;
            }
        }

        /// <summary>
        /// Every value of <typeparamref name="T"/>, in the order they were declared.
        /// </summary>
        public static IEnumerable<T> Values
        {
            get
            {
                RunDerivedStaticConstructor();
                return values.ToList();
            }
        }

        public string Moniker { get; }

        public string LinguaFranca { get; }

        /// <summary>
        /// The value whose moniker is <paramref name="moniker"/>, or null when there is none.
        /// </summary>
        public static T FromMoniker(string moniker)
        {
            return Values.FirstOrDefault(value => value.Moniker == moniker);
        }

        public override string ToString()
        {
            return LinguaFranca;
        }

        // The values are created by the derived class's static constructor, which a static member
        // of this base class does not run by itself.
        private static void RunDerivedStaticConstructor()
        {
            RuntimeHelpers.RunClassConstructor(typeof(T).TypeHandle);
        }
    }
}
