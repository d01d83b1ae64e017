/*
 * Process-wide registry that holds one instance per type key. Registering the same type again
 * replaces the instance, and Resolve of a type that was never registered throws
 * KeyNotFoundException.
 */
using System;
using System.Collections.Generic;

namespace Briretro.BLL.IoC
{
    public static class Ioc
    {
        private static readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public static void Register<T>(T instance)
        {
            _instances[typeof(T)] = instance;
        }

        public static T Resolve<T>()
        {
            return (T)_instances[typeof(T)];
        }
    }
}
