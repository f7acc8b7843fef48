/*
 * Forces JIT compilation ahead of first use for every constructor and method declared in an
 * assembly's types, through RuntimeHelpers.PrepareMethod. ForceJit enumerates the types and their
 * members, and JitMethod filters out those that cannot be prepared.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

public static class JitPrecompiler
{
    public static void ForceJit(Assembly assembly)
    {
        // Includes non-public and nested types.
        Type[] types = assembly.GetTypes();

        foreach (Type type in types)
        {
            // Constructors.

            ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);

            foreach (ConstructorInfo ctorInfo in constructors)
            {
                JitMethod(assembly, ctorInfo);
            }

            // Methods.

            MethodInfo[] methods = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);

            // DeclaredOnly keeps inherited methods from being prepared again under each derived
            // type.
            foreach (MethodInfo methodInfo in methods)
            {
                JitMethod(assembly, methodInfo);
            }
        }
    }

    static void JitMethod(Assembly assembly, MethodBase method)
    {
        // Skip abstract, generic and runtime-implemented (delegate) methods (cannot force JIT them).
        if (method.IsAbstract || method.ContainsGenericParameters
            || (method.MethodImplementationFlags & MethodImplAttributes.Runtime) != 0)
        {
            return;
        }

        // Compiles the method body now, so its first real call does not pay the JIT cost.
        RuntimeHelpers.PrepareMethod(method.MethodHandle);
    }
}
