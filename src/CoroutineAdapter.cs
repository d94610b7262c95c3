/*
 * Lets ILRuntime script objects be used by CLR code as IEnumerator, IEnumerator<object>,
 * IEnumerator<float> and IDisposable. ILRuntime calls CreateCLRInstance to wrap an interpreted
 * instance in an Adaptor, and each interface member on the Adaptor forwards to the script method
 * of the same name through AppDomain.Invoke. Each member looks up its script method on first use
 * and records that it tried, so later calls reuse the result, even a missing one. When a script
 * method is absent, the member falls back to null, false or no action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.CLR.Method;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

public class CoroutineAdapter : CrossBindingAdaptor
{
    /// <summary>
    /// Null here; the interfaces to adapt are listed in BaseCLRTypes instead.
    /// </summary>
    public override Type BaseCLRType => null;


    public override Type[] BaseCLRTypes => new Type[]
    {
        typeof(IEnumerator<object>), typeof(IEnumerator<float>),
        typeof(IEnumerator), typeof(IDisposable),
    };

    public override Type AdaptorType => typeof(Adaptor);

    public override object CreateCLRInstance(AppDomain appdomain, ILTypeInstance instance)
    {
        return new Adaptor(appdomain, instance);
    }

    internal class Adaptor : IEnumerator<object>, IEnumerator<float>, IEnumerator,IDisposable,CrossBindingAdaptorType 
    {
        ILTypeInstance instance;
        ILRuntime.Runtime.Enviorment.AppDomain appdomain;
        
                    /// <summary>
                    /// Each method field pairs with a Got flag, so a lookup that found nothing is
                    /// not repeated; the field alone cannot tell "not looked up" from "not found".
                    /// </summary>
                    ILRuntime.CLR.Method.IMethod mCurrentMethod;
            bool mCurrentMethodGot;
                     ILRuntime.CLR.Method.IMethod mDisposeMethod;
            bool mDisposeMethodGot;
                     ILRuntime.CLR.Method.IMethod mMoveNextMethod;
            bool mMoveNextMethodGot;
                     ILRuntime.CLR.Method.IMethod mResetMethod;
            bool mResetMethodGot;
        
        public Adaptor()
        {

        }

        public Adaptor(AppDomain appdomain, ILTypeInstance instance)
        {
            this.appdomain = appdomain;
            this.instance = instance;
        }

        public ILTypeInstance ILInstance { get { return instance; } }
		
        public object Current
        {
            get
            {
                        if (!mCurrentMethodGot)
                {
                    // The plain name is tried first; a script that implements the interface
                    // explicitly has the method only under its qualified name.
                    mCurrentMethod = instance.Type.GetMethod("get_Current", 0, false);
                    if(mCurrentMethod == null)
                        mCurrentMethod = instance.Type.GetMethod("System.Collections.IEnumerator.get_Current", 0, false);
                    mCurrentMethodGot = true;
                }
                if (mCurrentMethod != null)
                {
                    var res = appdomain.Invoke(mCurrentMethod, instance, null);
                    return res;
                }
                else
                    return null;
            }
        }
        float IEnumerator<float>.Current
        {
            get
            {
                        // Unboxes the script's value, so Current must hold a float; a null or
                        // another boxed type throws.
                        return (float)Current;
                
            }
        }
		

        public void Dispose()
        {
                        if (!mDisposeMethodGot)
            {
                mDisposeMethod = instance.Type.GetMethod("Dispose", 0, false);
                if(mDisposeMethod == null)
                    mDisposeMethod = instance.Type.GetMethod("System.IDisposable.Dispose", 0, false);
                mDisposeMethodGot = true;
            }
            // With no Dispose on the script, disposing does nothing.
            if (mDisposeMethod != null)
            {
                appdomain.Invoke(mDisposeMethod, instance, null);
                return;
            }
		}

        public bool MoveNext()
        {
                        if (!mMoveNextMethodGot)
            {
                // Only the plain name is tried here, unlike Current and Dispose.
                mMoveNextMethod = instance.Type.GetMethod("MoveNext", 0, false);
                mMoveNextMethodGot = true;
            }
            // Returning false when MoveNext is missing ends any iteration at once.
            if (mMoveNextMethod != null)
            {
                return (bool)appdomain.Invoke(mMoveNextMethod, instance, null);
            }
            else
                return false;
		}
	

        
        

        public void Reset()
        {
                        if (!mResetMethodGot)
            {
                mResetMethod = instance.Type.GetMethod("Reset", 0, false);
                mResetMethodGot = true;
            }
            // A script without Reset makes this a no-op.
            if (mResetMethod != null)
            {
                appdomain.Invoke(mResetMethod, instance, null);
                return;
            }
		}

        public override string ToString()
        {
            // Resolves the script's override of object.ToString; with no override or an
            // interpreted one the ILTypeInstance's own ToString is used, otherwise the script
            // type's full name is returned.
            var m = appdomain.ObjectType.GetMethod("ToString", 0, false);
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
