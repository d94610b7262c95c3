/*
 * Attaches a class from the interpreted assembly to a GameObject. Awake instantiates the class
 * named by ScriptName, passing the GameObject as its one constructor argument. Start, OnEnable,
 * OnDisable and OnDestroy then call the script's methods of the same names through ScriptManager.
 */
using UnityEngine;
using FennoDor.Core.Common;
using FennoDor.Core.AssetManagement;
using ILRuntime.Runtime.Enviorment;
using Utils;
using ILRuntime.Runtime.Intepreter;

namespace FennoDor.ILScript
{
    public class ScriptAdaptor : MonoBehaviour
    {
        public string ScriptName;
        /// <summary>
        /// Stays null when ScriptName is empty or instantiation fails, which makes every later
        /// callback a no-op.
        /// </summary>
        ILTypeInstance _script = null;

        /// <summary>
        /// Repeats the Awake steps and replaces any earlier instance. The replaced instance
        /// receives no OnDisable or OnDestroy call from here.
        /// </summary>
        public void Reload()
        {
            if (string.IsNullOrEmpty(ScriptName))
            {
                return;
            }
            _script = ScriptManager.LoadScript(ScriptName, new object[] { gameObject });
            if (_script == null)
            {
                Debug.Log("cant instance the script");
                return;
            }
            ScriptManager.Run(_script, "Awake");
        }

        // Use this for initialization
        void Awake()
        {
            if (string.IsNullOrEmpty(ScriptName))
            {
                return;
            }
            _script = ScriptManager.LoadScript(ScriptName, new object[] { gameObject });
            if(_script==null)
            {
                Debug.Log("cant instance the script");
                return;
            }
            ScriptManager.Run(_script, "Awake");
        }

        void Start()
        {
            if (_script != null)
            {
                ScriptManager.Run(_script, "Start");
            }
        }

        void OnEnable()
        {
            if (_script != null)
            {
                ScriptManager.Run(_script, "OnEnable");
            }
        }

        void OnDisable()
        {
            if (_script != null)
            {
                ScriptManager.Run(_script, "OnDisable");
            }
        }

        void OnDestroy()
        {
            if (_script != null)
            {
                ScriptManager.Run(_script, "OnDestroy");
            }
        }
    }
}
