/*
 * Keeps one static ILRuntime AppDomain for the process and wraps access to it. Init loads the
 * assembly bytes from an asset bundle and passes the domain to a caller-supplied setup action.
 * Afterwards the other static helpers create script objects by type name and invoke their methods
 * by name. Until Init has run, the helpers return null or a default value without touching any
 * domain.
 */
using UnityEngine;
using FennoDor.Core.Common;
using FennoDor.Core.AssetManagement;
using ILRuntime.Runtime.Enviorment;
using System.IO;
using Utils;
using System;
using ILRuntime.Runtime.Intepreter;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace FennoDor.ILScript
{
    public class ScriptManager:MonoBehaviour
    {
        static AppDomain _appDomain;

        public static bool Init(Action<AppDomain> initAction)
        {
            // The domain is assigned before the asset check, so even when loading fails a new,
            // empty domain stays in place for the helpers.
            _appDomain = new AppDomain();

            Debug.Log("[ScriptManager]Load ILScript DLL!");
            var dllAsset = Singleton<AssetBundleManager>.GetInstance().LoadAssetSync<TextAsset>("ilscripts", "hotfixProject.dll");
            if(dllAsset==null)
            {
                Debug.LogError("script not loaded");
                return false;
            }
            using (MemoryStream ms = new MemoryStream(dllAsset.bytes))
            {
                // The assembly is read from memory with no debug symbol stream and no symbol
                // reader.
                _appDomain.LoadAssembly(ms, null, null);
            }
            Debug.Log("[ScriptManager]Init Release Version!");
            // The setup action runs only after the assembly is loaded, so it can register adaptors
            // and bindings that refer to script types.
            initAction.SafeInvoke(_appDomain);
            Debug.Log("[ScriptManager]Init success!");
            return true;
        }

        public static AppDomain ILAppDomain()
        {
            return _appDomain;
        }

        public static ILTypeInstance LoadScript(string scriptName, object[] args = null)
        {
            if (_appDomain != null)
            {
                return _appDomain.Instantiate(scriptName, args);
            }
            else
            {
                return null;
            }
        }

        public static object Run(ILTypeInstance script, string method)
        {
            if (_appDomain != null)
            {
                // Calls the named method on the script's own type by its full name, with an empty
                // argument list, and returns the method's result.
                return _appDomain.Invoke(script.Type.FullName, method, script, new object[0]);
            }
            else
            {
                return null;
            }
        }

        public static T GetInstance<T>(string className)
        {
            if (_appDomain != null)
            {
                return _appDomain.Instantiate<T>(className);
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// Only logs what the domain resolves for the given CLR type; nothing is returned.
        /// </summary>
        public static void GetType(Type t)
        {
            if(_appDomain==null)
            {
                return;
            }
            Debug.Log(_appDomain.GetType(t));
        }
    }
}
