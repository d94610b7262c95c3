/*
 * Makes the CLR UIControlBase inheritable from ILRuntime script code. The outer adaptor names the
 * base type and the nested Adaptor, and CreateCLRInstance builds one Adaptor per script object.
 * Each Adaptor member lazily resolves the script's method with the same name and parameter count,
 * caches it, and invokes it through the AppDomain, so script overrides run when the CLR side calls
 * the base type's members. Most members use a flag to send a nested call, made during the script
 * method's run, to the base implementation. OnInit and Refresh have no flag and no fallback.
 */
using UnityEngine;using System;using System.Collections.Generic;using ILRuntime.Runtime.Enviorment;using ILRuntime.Runtime.Intepreter;using ILRuntime.CLR.Method;namespace FennoDor.Core.GameUI{public class UIControlBaseAdaptor:CrossBindingAdaptor{    
public override System.Type BaseCLRType    { get { return typeof(UIControlBase); } }    
public override System.Type AdaptorType    { get { return typeof(Adaptor); } }    
/// <summary>
/// ILRuntime calls this to get the CLR object for a script instance; the Adaptor keeps both
/// arguments for dispatch.
/// </summary>
public override object CreateCLRInstance(ILRuntime.Runtime.Enviorment.AppDomain appdomain, ILRuntime.Runtime.Intepreter.ILTypeInstance instance){    
    return new Adaptor(appdomain, instance);}
/// <summary>
/// The parameterless constructor leaves instance and appdomain null; every override reads
/// instance.Type, so only Adaptors from the two-argument constructor can dispatch.
/// </summary>
public class Adaptor : UIControlBase,ILRuntime.Runtime.Enviorment.CrossBindingAdaptorType{ ILRuntime.Runtime.Intepreter.ILTypeInstance instance; ILRuntime.Runtime.Enviorment.AppDomain appdomain; ILRuntime.CLR.Method.IMethod mGetType; ILRuntime.CLR.Method.IMethod mSetType; bool isGetTypeInvoking = false; bool isSetTypeInvoking = false; public Adaptor() {} public Adaptor(ILRuntime.Runtime.Enviorment.AppDomain appdomain, ILRuntime.Runtime.Intepreter.ILTypeInstance instance) { this.appdomain = appdomain; this.instance = instance; } public ILRuntime.Runtime.Intepreter.ILTypeInstance ILInstance{ get { return instance; } }
        
        /// <summary>
        /// Returns base.Type when the script has no get_Type or the getter is re-entered, for
        /// example by a script getter that reads base.Type.
        /// </summary>
        public override UIComponentType Type{        get {            if(mGetType == null) mGetType = instance.Type.GetMethod("get_Type", 0, false);             if (mGetType != null && !isGetTypeInvoking) {                isGetTypeInvoking = true;                 UIComponentType __res = (UIComponentType) appdomain.Invoke(mGetType, instance, null);                 isGetTypeInvoking = false;                 return __res;            } else return base.Type;         }     }
        
            IMethod mInit;            bool isInitInvoking = false;            
            public override bool Init(UnityEngine.GameObject go){                
                // GetMethod matches on name and parameter count only. The script result is unboxed
                // to bool; on the fallback path base.Init(go) supplies the value. If the invoke
                // throws, isInitInvoking stays true and later calls take the base path.
                if (mInit == null) mInit = instance.Type.GetMethod("Init", 1, false);                 if (mInit != null && !isInitInvoking) {                    isInitInvoking = true;                     bool __res = (bool) appdomain.Invoke(mInit, instance, go);                     isInitInvoking = false;                     return __res;                } else return base.Init(go);             }
        
            IMethod mShow;            bool isShowInvoking = false;            
            public override void Show(object data){                
                if (mShow == null) mShow = instance.Type.GetMethod("Show", 1, false);                 if (mShow != null && !isShowInvoking) {                    isShowInvoking = true;                     appdomain.Invoke(mShow, instance, data);                     isShowInvoking = false;                } else base.Show(data);             }
        
            IMethod mHide;            bool isHideInvoking = false;            
            public override void Hide(){                
                if (mHide == null) mHide = instance.Type.GetMethod("Hide", 0, false);                 if (mHide != null && !isHideInvoking) {                    isHideInvoking = true;                     appdomain.Invoke(mHide, instance, null);                     isHideInvoking = false;                } else base.Hide();             }
        
            IMethod mHideWithCallback;            bool isHideWithCallbackInvoking = false;            
            public override void HideWithCallback(System.Action onHide){                
                // onHide is forwarded as is; when it runs is left to the script method or to
                // base.HideWithCallback.
                if (mHideWithCallback == null) mHideWithCallback = instance.Type.GetMethod("HideWithCallback", 1, false);                 if (mHideWithCallback != null && !isHideWithCallbackInvoking) {                    isHideWithCallbackInvoking = true;                     appdomain.Invoke(mHideWithCallback, instance, onHide);                     isHideWithCallbackInvoking = false;                } else base.HideWithCallback(onHide);             }
        
            IMethod mDispose;            bool isDisposeInvoking = false;            
            public override void Dispose(bool needDestroyObj = false){                
                // The default for needDestroyObj is supplied at the call site, so the script
                // receives an explicit boxed bool.
                if (mDispose == null) mDispose = instance.Type.GetMethod("Dispose", 1, false);                 if (mDispose != null && !isDisposeInvoking) {                    isDisposeInvoking = true;                     appdomain.Invoke(mDispose, instance, needDestroyObj);                     isDisposeInvoking = false;                } else base.Dispose(needDestroyObj);             }
        
            IMethod mOnInit;            
            protected override void OnInit(){                
                // Without a script OnInit the call does nothing; base.OnInit is never run from
                // here.
                if (mOnInit == null) mOnInit = instance.Type.GetMethod("OnInit", 0, false);                 if (mOnInit != null) {                    appdomain.Invoke(mOnInit, instance, null);                }            }
        
            IMethod mOnEnable;            bool isOnEnableInvoking = false;            
            protected override void OnEnable(){                
                // Same guarded dispatch as the public members, falling back to base.OnEnable.
                if (mOnEnable == null) mOnEnable = instance.Type.GetMethod("OnEnable", 0, false);                 if (mOnEnable != null && !isOnEnableInvoking) {                    isOnEnableInvoking = true;                     appdomain.Invoke(mOnEnable, instance, null);                     isOnEnableInvoking = false;                } else base.OnEnable();             }
        
            IMethod mOnDisable;            bool isOnDisableInvoking = false;            
            protected override void OnDisable(){                
                if (mOnDisable == null) mOnDisable = instance.Type.GetMethod("OnDisable", 0, false);                 if (mOnDisable != null && !isOnDisableInvoking) {                    isOnDisableInvoking = true;                     appdomain.Invoke(mOnDisable, instance, null);                     isOnDisableInvoking = false;                } else base.OnDisable();             }
        
            IMethod mRefresh;            
            public override void Refresh(){                
                // Refresh dispatches the same way as OnInit: it invokes the script method if found
                // and otherwise does nothing.
                if (mRefresh == null) mRefresh = instance.Type.GetMethod("Refresh", 0, false);                 if (mRefresh != null) {                    appdomain.Invoke(mRefresh, instance, null);                }            }
        
            public override string ToString(){                
                // Object.ToString is resolved on the script type: a null or ILMethod result
                // returns instance.ToString(), and a CLR method result returns the script type's
                // full name.
                IMethod m = appdomain.ObjectType.GetMethod("ToString", 0, false);                 m = instance.Type.GetVirtualMethod(m);                 if (m == null || m is ILMethod) {                    return instance.ToString();                } else                 return instance.Type.FullName;            }}}}
