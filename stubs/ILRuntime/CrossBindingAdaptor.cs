// Stand-in for ILRuntime (ILRuntime.Runtime.Enviorment): the adaptor contract that lets script
// types derived from CLR types be handed to CLR code.
using System;
using ILRuntime.Runtime.Intepreter;

namespace ILRuntime.Runtime.Enviorment
{
    /// <summary>
    /// Makes objects of script types that derive from or implement CLR types usable as those types.
    /// </summary>
    public abstract class CrossBindingAdaptor
    {
        /// <summary>The CLR base type this adaptor covers, or null.</summary>
        public virtual Type BaseCLRType => null;

        /// <summary>Further CLR base types or interfaces this adaptor covers, or null.</summary>
        public virtual Type[] BaseCLRTypes => null;

        /// <summary>The CLR type of the objects CreateCLRInstance returns.</summary>
        public abstract Type AdaptorType { get; }

        /// <summary>Creates the CLR-side object that forwards to the script instance.</summary>
        public abstract object CreateCLRInstance(AppDomain appdomain, ILTypeInstance instance);
    }

    /// <summary>
    /// Implemented by adaptor objects to expose the script instance they forward to.
    /// </summary>
    public interface CrossBindingAdaptorType
    {
        /// <summary>The script instance behind the adaptor.</summary>
        ILTypeInstance ILInstance { get; }
    }
}
