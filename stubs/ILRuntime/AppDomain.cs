// Stand-in for ILRuntime (ILRuntime.Runtime.Enviorment): the script domain. The script assembly is
// loaded with System.Reflection and run directly instead of being interpreted. In ILRuntime a
// script object and the adaptor the game holds for it are one object; here they are two, so each
// call into the script copies the fields of the CLR classes both derive from (GameEntity's
// GameObject, UIComponent's Data, ...) from the adaptor to the script, and back when it returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.Runtime.Intepreter;

namespace ILRuntime.Runtime.Enviorment
{
    /// <summary>
    /// Loads a script assembly, creates its objects and calls their methods.
    /// </summary>
    public class AppDomain
    {
        const BindingFlags AnyInstance = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        Assembly _scripts;
        readonly Dictionary<Type, CrossBindingAdaptor> _adaptors = new Dictionary<Type, CrossBindingAdaptor>();

        /// <summary>The type handle for System.Object.</summary>
        public IType ObjectType => GetType(typeof(object));

        /// <summary>
        /// Loads the script assembly from the stream's bytes. The symbol arguments are ignored.
        /// </summary>
        public void LoadAssembly(Stream stream, Stream pdb, object symbolReaderProvider)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                _scripts = Assembly.Load(ms.ToArray());
            }
        }

        /// <summary>
        /// Creates an object of the named script type with the given constructor arguments; null
        /// when the type is unknown.
        /// </summary>
        public ILTypeInstance Instantiate(string typeName, object[] args = null)
        {
            Type type = _scripts?.GetType(typeName);
            if (type == null)
            {
                return null;
            }
            object obj = Activator.CreateInstance(type, AnyInstance | BindingFlags.DoNotWrapExceptions, null, args, null);
            return new ILTypeInstance(new ILType(type), obj);
        }

        /// <summary>
        /// Creates an object of the named script type as a T: through the adaptor registered for a
        /// CLR base type or interface of it, else the object itself when it is a T, else default.
        /// </summary>
        public T Instantiate<T>(string typeName, object[] args = null)
        {
            ILTypeInstance instance = Instantiate(typeName, args);
            if (instance == null)
            {
                return default(T);
            }
            CrossBindingAdaptor adaptor = FindAdaptor(instance.Type.ReflectionType);
            if (adaptor != null)
            {
                instance.CLRInstance = adaptor.CreateCLRInstance(this, instance);
                return (T)instance.CLRInstance;
            }
            return instance.Instance is T t ? t : default(T);
        }

        /// <summary>
        /// Calls the method on the script instance (or plain object; static when null) and returns
        /// its result. A null p means no arguments. For a script instance held through an adaptor,
        /// the outermost call takes the adaptor's shared fields in and hands them back.
        /// </summary>
        public object Invoke(IMethod method, object instance, params object[] p)
        {
            MethodInfo info = ((ReflectedMethod)method).Method;
            ILTypeInstance ilInstance = instance as ILTypeInstance;
            object target = ilInstance != null ? ilInstance.Instance : instance;
            object adaptor = ilInstance?.CLRInstance;
            if (adaptor != null && ilInstance.CallDepth++ == 0)
            {
                CopySharedFields(adaptor, target);
            }
            try
            {
                return info.Invoke(target, BindingFlags.DoNotWrapExceptions, null, p ?? Array.Empty<object>(), null);
            }
            finally
            {
                if (adaptor != null && --ilInstance.CallDepth == 0)
                {
                    CopySharedFields(target, adaptor);
                }
            }
        }

        /// <summary>
        /// Copies the instance fields declared by each class that both objects derive from.
        /// </summary>
        static void CopySharedFields(object from, object to)
        {
            for (Type t = from.GetType(); t != null; t = t.BaseType)
            {
                if (!t.IsInstanceOfType(to))
                {
                    continue;
                }
                foreach (FieldInfo field in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(to, field.GetValue(from));
                }
            }
        }

        /// <summary>
        /// Calls the method found by name and argument count on the named script type (or its script
        /// base types); null when the type or method is not found.
        /// </summary>
        public object Invoke(string typeName, string methodName, object instance, params object[] p)
        {
            Type type = _scripts?.GetType(typeName);
            IMethod method = type == null ? null : new ILType(type).GetMethod(methodName, p == null ? 0 : p.Length);
            return method == null ? null : Invoke(method, instance, p);
        }

        /// <summary>Gives the type handle for a script type (ILType) or a CLR type (CLRType).</summary>
        public IType GetType(Type type)
        {
            if (type.Assembly == _scripts)
            {
                return new ILType(type);
            }
            return new CLRType(type);
        }

        /// <summary>Registers the adaptor under its BaseCLRType and each of its BaseCLRTypes.</summary>
        public void RegisterCrossBindingAdaptor(CrossBindingAdaptor adaptor)
        {
            if (adaptor.BaseCLRType != null)
            {
                _adaptors[adaptor.BaseCLRType] = adaptor;
            }
            if (adaptor.BaseCLRTypes != null)
            {
                foreach (Type t in adaptor.BaseCLRTypes)
                {
                    _adaptors[t] = adaptor;
                }
            }
        }

        /// <summary>
        /// Finds the adaptor for the nearest CLR base type of the script type, else for a CLR
        /// interface it implements; null when none is registered.
        /// </summary>
        CrossBindingAdaptor FindAdaptor(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.Assembly != _scripts && _adaptors.TryGetValue(t, out CrossBindingAdaptor adaptor))
                {
                    return adaptor;
                }
            }
            foreach (Type i in type.GetInterfaces())
            {
                if (i.Assembly != _scripts && _adaptors.TryGetValue(i, out CrossBindingAdaptor adaptor))
                {
                    return adaptor;
                }
            }
            return null;
        }
    }
}
