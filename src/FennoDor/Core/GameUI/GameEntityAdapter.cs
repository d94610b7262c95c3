/*
 * Lets ILRuntime script classes derive from GameEntity. CreateCLRInstance wraps each interpreted
 * instance in an Adaptor, a real GameEntity subclass, whose Init and Dispose overrides call the
 * script's one-parameter method of the same name when it has one and otherwise run GameEntity's
 * own version. A per-method flag set during the script call sends any re-entrant call on the same
 * adaptor, such as a base call made from inside the script's override, to GameEntity's
 * implementation instead of back into the script.
 */
using System;
using System.Reflection;
using UnityEngine;
using ILRuntime;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using FennoDor.Core.Base;

namespace FennoDor.Core.GameUI
{
    public class GameEntityAdapter : CrossBindingAdaptor
    {
        public override System.Type BaseCLRType => typeof(GameEntity);

        public override Type AdaptorType => typeof(Adaptor);

        public override object CreateCLRInstance(ILRuntime.Runtime.Enviorment.AppDomain appdomain, ILRuntime.Runtime.Intepreter.ILTypeInstance instance)
        {
            return new Adaptor(appdomain, instance);
        }

        /// <summary>
        /// 热更适配器
        /// </summary>
        public class Adaptor : GameEntity, CrossBindingAdaptorType
        {
            private ILTypeInstance instance;
            private ILRuntime.Runtime.Enviorment.AppDomain appdomain;

            private IMethod mInit;
            /// <summary>
            /// True only while the script's Init runs; Init reads it to break re-entry.
            /// </summary>
            private bool mInitInvoking;

            private IMethod mDispose;
            private bool mDisposeInvoking;

            public Adaptor() { }

            public Adaptor(ILRuntime.Runtime.Enviorment.AppDomain appdomain, ILTypeInstance instance)
            {
                this.appdomain = appdomain;
                this.instance = instance;

            }

            /// <summary>
            /// Both accessors are settable, so the wrapped instance and domain can be assigned
            /// after the parameterless constructor.
            /// </summary>
            public ILTypeInstance ILInstance
            {
                get { return instance; }
                set { instance = value; }
            }

            public ILRuntime.Runtime.Enviorment.AppDomain AppDomain
            {
                get { return appdomain; }
                set { appdomain = value; }
            }

            public override bool Init(GameObject go)
            {
                if (mInit == null)
                {
                    // Looks up an Init taking one parameter; the result is kept only once found,
                    // so a script without Init is searched again on each call.
                    mInit = instance.Type.GetMethod("Init", 1);
                }

                if (mInit != null && !mInitInvoking)
                {
                    mInitInvoking = true;
                    // The flag is reset on every return, so a script that threw is still called
                    // next time.
                    try
                    {
                        return (bool)appdomain.Invoke(mInit, instance, go);
                    }
                    finally
                    {
                        mInitInvoking = false;
                    }
                }

                return base.Init(go);
            }

            public override void Dispose(bool needDestroyObj = false)
            {
                if (mDispose == null)
                {
                    // Same lookup and re-entry guard as Init, with the flag cleared once the
                    // script call returns.
                    mDispose = instance.Type.GetMethod("Dispose", 1);
                }

                if (mDispose != null && !mDisposeInvoking)
                {
                    mDisposeInvoking = true;
                    appdomain.Invoke(mDispose, instance, needDestroyObj);
                    mDisposeInvoking = false;
                    return;
                }
                else
                {
                    base.Dispose(needDestroyObj);
                }
            }

            public override string ToString()
            {
                // No override or an interpreted override defers to ILTypeInstance.ToString; any
                // other result returns the script type's full name.
                IMethod m = appdomain.ObjectType.GetMethod("ToString", 0);
                m = instance.Type.GetVirtualMethod(m);
                if (m == null || m is ILMethod)
                {
                    return instance.ToString();
                }
                else
                    return instance.Type.FullName;
            }

        }
    }
}
