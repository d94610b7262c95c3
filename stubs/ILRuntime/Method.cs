// Stand-in for ILRuntime (ILRuntime.CLR.Method): method handles over System.Reflection, one for
// methods that the loaded script assembly declares and one for plain CLR methods.
using System.Reflection;

namespace ILRuntime.CLR.Method
{
    /// <summary>
    /// A method that the script domain can call.
    /// </summary>
    public interface IMethod
    {
        /// <summary>The method's name as compiled, e.g. "get_Type".</summary>
        string Name { get; }

        /// <summary>The number of parameters the method takes.</summary>
        int ParameterCount { get; }
    }

    /// <summary>
    /// A method handle over a reflected method.
    /// </summary>
    public abstract class ReflectedMethod : IMethod
    {
        /// <summary>Wraps a reflected method.</summary>
        protected ReflectedMethod(MethodInfo method)
        {
            Method = method;
        }

        /// <summary>The reflected method.</summary>
        public MethodInfo Method { get; }

        /// <summary>The method's name as compiled.</summary>
        public string Name => Method.Name;

        /// <summary>The number of parameters the method takes.</summary>
        public int ParameterCount => Method.GetParameters().Length;

        /// <summary>Gives the method's signature.</summary>
        public override string ToString()
        {
            return Method.ToString();
        }
    }

    /// <summary>
    /// A method declared by a type of the loaded script assembly.
    /// </summary>
    public class ILMethod : ReflectedMethod
    {
        /// <summary>Wraps a method declared in the script assembly.</summary>
        public ILMethod(MethodInfo method) : base(method)
        {
        }
    }

    /// <summary>
    /// A method declared by a CLR type outside the script assembly.
    /// </summary>
    public class CLRMethod : ReflectedMethod
    {
        /// <summary>Wraps a CLR method.</summary>
        public CLRMethod(MethodInfo method) : base(method)
        {
        }
    }
}
