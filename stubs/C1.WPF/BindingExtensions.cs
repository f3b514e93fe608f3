/*
 * Stand-in for C1.Silverlight's binding helper: binds to a source through the property path of a
 * lambda such as x => x.Viewer.PageNumber.
 */
using System;
using System.Linq.Expressions;
using PropertyPath = System.Windows.PropertyPath;
using System.Windows.Data;

namespace C1.Silverlight
{
    public static class BindingExtensions
    {
        public static Binding From<T>(this Binding binding, T source, Expression<Func<T, object>> path)
        {
            Expression body = path.Body is UnaryExpression ? ((UnaryExpression)path.Body).Operand : path.Body;
            string propertyPath = "";
            for (MemberExpression member = body as MemberExpression; member != null; member = member.Expression as MemberExpression)
            {
                propertyPath = member.Member.Name + (propertyPath == "" ? "" : "." + propertyPath);
            }
            binding.Source = source;
            binding.Path = new PropertyPath(propertyPath);
            return binding;
        }
    }
}
