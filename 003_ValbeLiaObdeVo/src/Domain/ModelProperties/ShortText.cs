using System;

namespace ValbeLia.ObdeVo.Domain.ModelProperties
{
    /// <summary>
    /// A short piece of text of the domain, such as a name or an identifier. A missing text reads
    /// as empty.
    /// </summary>
    public sealed class ShortText : IEquatable<ShortText>
    {
        private readonly string text;

        public ShortText(string text)
        {
            this.text = text ?? string.Empty;
        }

        public static ShortText CreateShortText(string text)
        {
            return new ShortText(text);
        }

        /// <summary>
        /// The text of <paramref name="value"/>, or null when there is no value.
        /// </summary>
        public static explicit operator string(ShortText value)
        {
            return value?.text;
        }

        public bool Equals(ShortText other)
        {
            return other != null && text == other.text;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ShortText);
        }

        public override int GetHashCode()
        {
            return text.GetHashCode();
        }

        public override string ToString()
        {
            return text;
        }
    }
}
