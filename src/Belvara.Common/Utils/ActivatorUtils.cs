/*
 * Wraps the dependency injection object factory in typed delegates that take two to four extra
 * arguments, so callers pass values by position instead of building an object array. Each
 * CreateFactory call builds the factory once, the result can be reused, and each invocation
 * creates a new T.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Belvara.Common.Utils;

public static class ActivatorUtils
{
    public delegate T ObjectFactory<out T, in T1, in T2>(IServiceProvider serviceProvider, T1 arg1, T2 arg2);

    public delegate T ObjectFactory<out T, in T1, in T2, in T3>(IServiceProvider serviceProvider, T1 arg1, T2 arg2, T3 arg3);

    public delegate T ObjectFactory<out T, in T1, in T2, in T3, in T4>(IServiceProvider serviceProvider, T1 arg1, T2 arg2, T3 arg3, T4 arg4);

    public static ObjectFactory<T, T1, T2> CreateFactory<T, T1, T2>()
    {
        // The listed types are matched to constructor parameters of T, and any other parameters
        // come from the service provider given at invocation.
        var factory = ActivatorUtilities.CreateFactory<T>([typeof(T1), typeof(T2)]);
        return (sp, arg1, arg2) => factory(sp, [arg1, arg2]);
    }

    public static ObjectFactory<T, T1, T2, T3> CreateFactory<T, T1, T2, T3>()
    {
        var factory = ActivatorUtilities.CreateFactory<T>([typeof(T1), typeof(T2), typeof(T3)]);
        return (sp, arg1, arg2, arg3) => factory(sp, [arg1, arg2, arg3]);
    }

    public static ObjectFactory<T, T1, T2, T3, T4> CreateFactory<T, T1, T2, T3, T4>()
    {
        var factory = ActivatorUtilities.CreateFactory<T>([typeof(T1), typeof(T2), typeof(T3), typeof(T4)]);
        return (sp, arg1, arg2, arg3, arg4) => factory(sp, [arg1, arg2, arg3, arg4]);
    }
}
