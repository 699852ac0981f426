// Stand-in for Catel's argument checks (Catel.Argument): only IsNotNull, as 030 calls it.
using System;
using System.Linq.Expressions;

namespace Catel
{
    public static class Argument
    {
        /// <summary>Throws ArgumentNullException, named after the expression's member, when its value is null.</summary>
        public static void IsNotNull<T>(Expression<Func<T>> expression)
        {
            if (expression.Compile()() == null)
            {
                MemberExpression member = expression.Body as MemberExpression;
                throw new ArgumentNullException(member != null ? member.Member.Name : expression.Body.ToString());
            }
        }
    }
}
