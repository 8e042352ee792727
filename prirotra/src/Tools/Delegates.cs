/*
 * Extension helpers for delegates: testing whether a type has a method with a delegate's
 * signature, converting a delegate to another delegate type over the same targets and methods, and
 * reading a delegate type's Invoke signature.
 */
using System;
using System.Linq;
using System.Reflection;

namespace prirotra.Tools
{
    public static class Delegates
    {
        public static bool Matches(this Delegate gs,object o)
        {
            return gs.Matches(o.GetType());
        }
        public static bool Matches(this Delegate gs,Type t)
        {
            // True when any public method of t, static or inherited included, has exactly the
            // delegate method's return type and the same parameter types in the same order.
            return t.GetMethods().Any((mi) =>
                mi.ReturnType == gs.Method.ReturnType &&
                mi.GetParameters().Select((pi)=>pi.ParameterType).SequenceEqual(
                        gs.Method.GetParameters().Select((pi) => pi.ParameterType)
               ));
        }


        public static T Cast<T>(this Delegate source) where T : class
        {
            return source.Cast(typeof(T)) as T;
        }
        public static Delegate Cast(this Delegate source, Type type)
        {
            if (source == null) return null;

            // Each entry of a multicast delegate is rebuilt on its own and recombined in order;
            // CreateDelegate throws if a method does not fit, so Func<int,bool> converts to
            // Predicate<int> but not to Action<int>.
            var delegates = source.GetInvocationList();
            if (delegates.Length == 1) 
                return Delegate.CreateDelegate(type,delegates[0].Target,delegates[0].Method);

            var delegatesDestination = new Delegate[delegates.Length];
            for (var nDelegate = 0; nDelegate < delegates.Length; nDelegate++)
                delegatesDestination[nDelegate] = Delegate.CreateDelegate(type,delegates[nDelegate].Target, delegates[nDelegate].Method);
            return Delegate.Combine(delegatesDestination);
        }

        public static ParameterInfo[] GetParameters(this Delegate del)
        {
            // Invoke gives the delegate type's signature, which differs from Method's when the
            // delegate is bound to a static method's first argument.
            return del
                .GetType()
                .GetMethod("Invoke")
                .GetParameters();
        }

        public static Type GetReturnType(this Delegate del)
        {
            return del
                    .GetType()
                    .GetMethod("Invoke")
                    .ReturnType;

        }


    }
}
