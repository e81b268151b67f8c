/*
 * Holds a free-text comment for a session, writes it under its Moniker as one named value and
 * reads it back through the constructor taking an object source; its kind is decided by type
 * alone, while equality compares the comment.
 */
using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Util;

namespace ValbeLia.ObdeVo.Domain.ModelEntities
{
    /// <summary>
    /// Clinical information about a session, such as comments.
    /// </summary>
    public class ClinicalSessionInfo : ISessionInfo, ICustomSerializable, ISerializable
    {
        /// <summary>
        /// The id of this type.
        /// </summary>
        public const string Moniker = "ClinicalSessionInfo";

        private const string CommentsPropertyName = "Comments";

        public ClinicalSessionInfo()
        {
        }

        public ClinicalSessionInfo(IObjectSource objectSource)
        {
            // When the source holds no Comments value, Choose leaves the default, so Comments
            // reads null.
            string comments;
            ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource)).Choose(CommentsPropertyName, out comments);
            Comments = comments;
        }

        public string Comments { get; set; }

        public bool IsSameKind(ISessionInfo other)
        {
            // Comments are ignored here, so two infos with different comments are still the same
            // kind, though Equals calls them different.
            return other is ClinicalSessionInfo;
        }

        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            serializer.Write(CommentsPropertyName, Comments);
        }

        public override bool Equals(object obj)
        {
            var other = obj as ClinicalSessionInfo;
            return other != null && other.Comments == Comments;
        }

        public override int GetHashCode()
        {
            // Null comments hash to 0, which agrees with Equals, where two null comments are
            // equal.
            return Comments == null ? 0 : Comments.GetHashCode();
        }

        public void Dispose()
        {
        }
    }
}
