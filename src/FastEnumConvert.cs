using System;
using System.Linq.Expressions;

/// <summary>
/// Enum to int conversion without boxing. The conversion for each enum type is compiled once and
/// cached in Converter&lt;T&gt;. ToInt32 is also an extension method, so kind.ToInt32() works.
/// </summary>
public static class FastEnumConvert
{
    public static int ToInt32<T>(this T value) where T : struct
    {
        return Converter<T>.toInt32(value);
    }

    private static class Converter<T> where T : struct
    {
        public static readonly Func<T, int> toInt32 = Build();

        private static Func<T, int> Build()
        {
            ParameterExpression value = Expression.Parameter(typeof(T), "value");
            return Expression.Lambda<Func<T, int>>(Expression.Convert(value, typeof(int)), value).Compile();
        }
    }
}
