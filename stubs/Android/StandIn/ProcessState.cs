// Part of the Android stand-in: the app's process. On a phone an app that is started again after it
// ended runs in a new process, with its static state as first initialised.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace Android.StandIn
{
    static class ProcessState
    {
        /// <summary>
        /// Puts the static fields of the app's own assemblies back as a new process has them: each
        /// type whose static fields are all writable gets them cleared and its static initialiser
        /// run again. Types with read-only statics (BindableProperty definitions, compiler caches)
        /// hold no state of a run and are left as they are.
        /// </summary>
        public static void Reset(IEnumerable<Assembly> assemblies)
        {
            foreach (var type in assemblies.Distinct().SelectMany(a => a.GetTypes()))
            {
                if (type.ContainsGenericParameters)
                    continue;
                var fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsLiteral)
                    .ToList();
                if (fields.Count == 0 || fields.Any(f => f.IsInitOnly))
                    continue;
                foreach (var field in fields)
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                if (type.TypeInitializer != null)
                    RunAgain(type.TypeInitializer);
            }
        }

        /// <summary>Runs a static initialiser once more (reflection runs it only the first time).</summary>
        static void RunAgain(ConstructorInfo initializer)
        {
            var method = new DynamicMethod("RunAgain", null, Type.EmptyTypes, initializer.Module, true);
            var il = method.GetILGenerator();
            il.Emit(OpCodes.Call, initializer);
            il.Emit(OpCodes.Ret);
            ((Action)method.CreateDelegate(typeof(Action)))();
        }
    }
}
