/*
 * Turns a lambda over a chain of properties into its dotted path.
 */
using System;
using System.Linq.Expressions;

namespace FBReader.Util
{
    public static class Reflection
    {
        /// <summary>
        /// The member path after the parameter: itm => itm.FromStakeHolder.Name gives
        /// "FromStakeHolder.Name".
        /// </summary>
        public static string GetPropertyName<T, TProperty>(Expression<Func<T, TProperty>> expression)
        {
            string path = string.Empty;
            var member = expression.Body as MemberExpression;
            while (member != null)
            {
                path = path.Length == 0 ? member.Member.Name : member.Member.Name + "." + path;
                // Walks from the last member back toward the parameter and puts each name in
                // front. A body that is not a member access, such as itm => (object)itm.Count with
                // its conversion, gives an empty string.
                member = member.Expression as MemberExpression;
            }
            return path;
        }
    }
}
