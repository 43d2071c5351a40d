using System;
using System.Collections.Generic;

namespace Miroza.Tutorial
{
    /// <summary>
    /// Base of the plain-class managers; GetManager keeps one instance of each.
    /// </summary>
    public abstract class Manager
    {
        private static Dictionary<Type, Manager> _managers = new Dictionary<Type, Manager>();

        protected static T GetManager<T>() where T : Manager, new()
        {
            if (!_managers.ContainsKey(typeof(T)))
            {
                _managers.Add(typeof(T), new T());
            }
            return (T)_managers[typeof(T)];
        }
    }
}
