/*
 * Calls a non-public instance method by name through reflection, passing the given arguments and
 * casting the returned object to TReturn.
 */
using System;
using System.Reflection;

namespace RalsaZo.Utils
{
    public class PrivateTestMethod
    {
        public TReturn CallPrivateMethod<TInstance, TReturn>(TInstance instance, string methodName, object[] parameters)
        {
            // Looks the method up on the instance's runtime type, not on TInstance, so non-public
            // methods declared on a derived class are found.
            Type type = instance.GetType();
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            MethodInfo mi = type.GetMethod(methodName, flags);
            return (TReturn)mi.Invoke(instance, parameters);
        }
    }
}
