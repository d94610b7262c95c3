// Stand-in for ILRuntime (ILRuntime.CLR.TypeSystem): type handles over System.Reflection for
// script types (ILType) and CLR types (CLRType).
using System;
using System.Reflection;
using ILRuntime.CLR.Method;

namespace ILRuntime.CLR.TypeSystem
{
    /// <summary>
    /// A type known to the script domain.
    /// </summary>
    public interface IType
    {
        /// <summary>The type's full name.</summary>
        string FullName { get; }

        /// <summary>
        /// Finds a method by name and parameter count, or null when there is none.
        /// </summary>
        IMethod GetMethod(string name, int paramCount, bool declaredOnly = false);

        /// <summary>
        /// Gives the most derived override of the method for this type, or null when there is none.
        /// </summary>
        IMethod GetVirtualMethod(IMethod method);
    }

    /// <summary>
    /// A type handle over a reflected type.
    /// </summary>
    public abstract class ReflectedType : IType
    {
        readonly Assembly _scripts;

        /// <summary>
        /// Wraps a type; scripts is the script assembly whose types are searched for methods, or
        /// null to search every base type.
        /// </summary>
        protected ReflectedType(Type type, Assembly scripts)
        {
            ReflectionType = type;
            _scripts = scripts;
        }

        /// <summary>The reflected type.</summary>
        public Type ReflectionType { get; }

        /// <summary>The type's full name.</summary>
        public string FullName => ReflectionType.FullName;

        /// <summary>
        /// Finds a method that the type or a searched base type declares (only the type itself
        /// when declaredOnly), any access: an ILMethod when a script type declares it, else a
        /// CLRMethod.
        /// </summary>
        public IMethod GetMethod(string name, int paramCount, bool declaredOnly = false)
        {
            for (Type t = ReflectionType; t != null && (_scripts == null || t.Assembly == _scripts); t = t.BaseType)
            {
                MethodInfo m = MethodLookup.FindDeclared(t, name, paramCount, false);
                if (m != null)
                {
                    return t.Assembly == _scripts ? new ILMethod(m) : new CLRMethod(m);
                }
                if (declaredOnly)
                {
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the nearest override: an ILMethod when a script type declares it, else a CLRMethod.
        /// </summary>
        public IMethod GetVirtualMethod(IMethod method)
        {
            return MethodLookup.FindOverride(ReflectionType, method, _scripts);
        }

        /// <summary>Gives the full name.</summary>
        public override string ToString()
        {
            return FullName;
        }
    }

    /// <summary>
    /// A type of the loaded script assembly; methods of CLR base types are not found by GetMethod.
    /// </summary>
    public class ILType : ReflectedType
    {
        /// <summary>Wraps a type of the script assembly.</summary>
        public ILType(Type type) : base(type, type.Assembly)
        {
        }
    }

    /// <summary>
    /// A CLR type outside the script assembly.
    /// </summary>
    public class CLRType : ReflectedType
    {
        /// <summary>Wraps a CLR type.</summary>
        public CLRType(Type type) : base(type, null)
        {
        }
    }

    /// <summary>
    /// Reflection lookups shared by the type handles.
    /// </summary>
    internal static class MethodLookup
    {
        const BindingFlags Declared = BindingFlags.Public | BindingFlags.NonPublic
            | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Finds a method that the type itself declares by name and parameter count.
        /// </summary>
        internal static MethodInfo FindDeclared(Type type, string name, int paramCount, bool instanceOnly)
        {
            foreach (MethodInfo m in type.GetMethods(Declared))
            {
                if (m.Name == name && m.GetParameters().Length == paramCount && !(instanceOnly && m.IsStatic))
                {
                    return m;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks from the type to its bases and wraps the first declaration of the method's name and
        /// parameter count: an ILMethod when the declaring type is in the script assembly.
        /// </summary>
        internal static IMethod FindOverride(Type type, IMethod method, Assembly scripts)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo m = FindDeclared(t, method.Name, method.ParameterCount, true);
                if (m != null)
                {
                    return t.Assembly == scripts ? new ILMethod(m) : new CLRMethod(m);
                }
            }
            return null;
        }
    }
}
