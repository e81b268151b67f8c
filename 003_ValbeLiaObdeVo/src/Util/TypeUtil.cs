using System;
using System.Linq.Expressions;

namespace ValbeLia.ObdeVo.Util
{
    public static class TypeUtil
    {
        /// <summary>
        /// The name of the property that <paramref name="propertyExpression"/> reads, such as
        /// "Value" for <c>x => x.Value</c>.
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T, object>> propertyExpression)
        {
            var body = propertyExpression.Body;
            var conversion = body as UnaryExpression;
            if (conversion != null && conversion.NodeType == ExpressionType.Convert)
            {
                // A value type property is boxed to object.
                body = conversion.Operand;
            }

            return ((MemberExpression)body).Member.Name;
        }
    }
}
