// Stand-in for ILRuntime (ILRuntime.Runtime.Intepreter): an object of a script type, held as a
// real CLR object of the loaded script assembly.
using ILRuntime.CLR.TypeSystem;

namespace ILRuntime.Runtime.Intepreter
{
    /// <summary>
    /// An instance of a script type.
    /// </summary>
    public class ILTypeInstance
    {
        /// <summary>Wraps an object of the given script type.</summary>
        public ILTypeInstance(ILType type, object instance)
        {
            Type = type;
            Instance = instance;
        }

        /// <summary>The script type of the object.</summary>
        public ILType Type { get; }

        /// <summary>The wrapped script object.</summary>
        public object Instance { get; }

        /// <summary>The adaptor object the game holds for this instance, or null.</summary>
        internal object CLRInstance { get; set; }

        /// <summary>How many calls into the script object are running.</summary>
        internal int CallDepth { get; set; }

        /// <summary>Gives the wrapped object's ToString().</summary>
        public override string ToString()
        {
            return Instance.ToString();
        }
    }
}
