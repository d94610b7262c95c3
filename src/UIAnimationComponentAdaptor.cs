/*
 * Lets interpreted ILRuntime script classes derive from the CLR UIAnimationComponent. The adaptor
 * reports the CLR base type and its nested Adaptor type, and CreateCLRInstance wraps each script
 * object in an Adaptor bound to the AppDomain that runs it. Every override in Adaptor follows one
 * path: on first use it looks up the script method with the same name and caches it, then invokes
 * it through the AppDomain when found, and otherwise falls back to a base or default value. A
 * per-member flag marks that the script method is running, so a nested call to the same member
 * during that run takes the fallback instead of invoking the script again.
 */
using UnityEngine;using System;using System.Collections.Generic;using ILRuntime.Runtime.Enviorment;using ILRuntime.Runtime.Intepreter;using ILRuntime.CLR.Method;namespace FennoDor.Core.GameUI{public  class UIAnimationComponentAdaptor:CrossBindingAdaptor{    
public override System.Type BaseCLRType{    get{        return typeof(UIAnimationComponent);    }}    
public override System.Type AdaptorType{    get{        return typeof(Adaptor);    }}    
/// <summary>
/// Called by ILRuntime when a script object needs a CLR-side counterpart; the Adaptor it returns
/// keeps the script instance and AppDomain for all later dispatch.
/// </summary>
public override object CreateCLRInstance(ILRuntime.Runtime.Enviorment.AppDomain appdomain, ILRuntime.Runtime.Intepreter.ILTypeInstance instance){    
    return new Adaptor(appdomain, instance);}
/// <summary>
/// The parameterless constructor leaves instance and appdomain null, and every override below reads
/// instance.Type, so dispatch works only on an Adaptor built with the two-argument constructor.
/// </summary>
internal class Adaptor:UIAnimationComponent,ILRuntime.Runtime.Enviorment.CrossBindingAdaptorType{    ILRuntime.Runtime.Intepreter.ILTypeInstance instance;    ILRuntime.Runtime.Enviorment.AppDomain appdomain;    ILRuntime.CLR.Method.IMethod mGetType;    ILRuntime.CLR.Method.IMethod mSetType;    bool isGetTypeInvoking = false;    bool isSetTypeInvoking = false;    public Adaptor()    {    }    public Adaptor(ILRuntime.Runtime.Enviorment.AppDomain appdomain, ILRuntime.Runtime.Intepreter.ILTypeInstance instance)    {        this.appdomain = appdomain;        this.instance = instance;    }    public ILRuntime.Runtime.Intepreter.ILTypeInstance ILInstance { get { return instance; } }    
    /// <summary>
    /// Falls back to UIComponentType.Scene, not to the base class value, when the script type has
    /// no get_Type or the getter is re-entered during its own run.
    /// </summary>
    public override UIComponentType Type{        get {            if(mGetType == null) mGetType = instance.Type.GetMethod("get_Type", 0, false);             if (mGetType != null && !isGetTypeInvoking) {                isGetTypeInvoking = true;                 UIComponentType __res = (UIComponentType) appdomain.Invoke(mGetType, instance, null);                 isGetTypeInvoking = false;                 return __res;            } else return UIComponentType.Scene;         }     }
    
    IMethod mInit;    bool isInitInvoking = false;    
    public override bool Init(UnityEngine.GameObject go){        
        // GetMethod matches on name and parameter count only, here one. The flag is set before the
        // invoke, so a script override that calls base.Init lands in base.Init(go) rather than
        // invoking the script again. If the invoke throws, the flag stays set and later calls run
        // the base method. The boxed result is unboxed as bool.
        if (mInit == null) mInit = instance.Type.GetMethod("Init", 1, false);         if (mInit != null && !isInitInvoking) {            isInitInvoking = true;             bool __res = (bool) appdomain.Invoke(mInit, instance, go);             isInitInvoking = false;             return __res;        } else return base.Init(go);     }
    
    IMethod mShow;    bool isShowInvoking = false;    
    public override void Show(object data){        
        if (mShow == null) mShow = instance.Type.GetMethod("Show", 1, false);         if (mShow != null && !isShowInvoking) {            isShowInvoking = true;             appdomain.Invoke(mShow, instance, data);             isShowInvoking = false;        } else base.Show(data);     }
    
    IMethod mHide;    bool isHideInvoking = false;    
    public override void Hide(){        
        if (mHide == null) mHide = instance.Type.GetMethod("Hide", 0, false);         if (mHide != null && !isHideInvoking) {            isHideInvoking = true;             appdomain.Invoke(mHide, instance, null);             isHideInvoking = false;        } else base.Hide();     }
    
    IMethod mHideWithCallback;    bool isHideWithCallbackInvoking = false;    
    public override void HideWithCallback(System.Action onHide){        
        if (mHideWithCallback == null) mHideWithCallback = instance.Type.GetMethod("HideWithCallback", 1, false);         if (mHideWithCallback != null && !isHideWithCallbackInvoking) {            isHideWithCallbackInvoking = true;             appdomain.Invoke(mHideWithCallback, instance, onHide);             isHideWithCallbackInvoking = false;        } else base.HideWithCallback(onHide);     }
    
    IMethod mDispose;    bool isDisposeInvoking = false;    
    public override void Dispose(bool needDestroyObj = false){        
        if (mDispose == null) mDispose = instance.Type.GetMethod("Dispose", 1, false);         if (mDispose != null && !isDisposeInvoking) {            isDisposeInvoking = true;             appdomain.Invoke(mDispose, instance, needDestroyObj);             isDisposeInvoking = false;        } else base.Dispose(needDestroyObj);     }
    
    IMethod mOnInit;    bool isOnInitInvoking = false;    
    protected override void OnInit(){        
        if (mOnInit == null) mOnInit = instance.Type.GetMethod("OnInit", 0, false);         if (mOnInit != null && !isOnInitInvoking) {            isOnInitInvoking = true;             appdomain.Invoke(mOnInit, instance, null);             isOnInitInvoking = false;        } else base.OnInit();     }
    
    IMethod mOnEnable;    bool isOnEnableInvoking = false;    
    protected override void OnEnable(){        
        if (mOnEnable == null) mOnEnable = instance.Type.GetMethod("OnEnable", 0, false);         if (mOnEnable != null && !isOnEnableInvoking) {            isOnEnableInvoking = true;             appdomain.Invoke(mOnEnable, instance, null);             isOnEnableInvoking = false;        } else base.OnEnable();     }
    
    IMethod mOnDisable;    bool isOnDisableInvoking = false;    
    protected override void OnDisable(){        
        if (mOnDisable == null) mOnDisable = instance.Type.GetMethod("OnDisable", 0, false);         if (mOnDisable != null && !isOnDisableInvoking) {            isOnDisableInvoking = true;             appdomain.Invoke(mOnDisable, instance, null);             isOnDisableInvoking = false;        } else base.OnDisable();     }
    
    IMethod mRefresh;    
    /// <summary>
    /// Refresh has no re-entry flag and no base fallback: with no script Refresh the call does
    /// nothing, and base.Refresh never runs from here.
    /// </summary>
    public override void Refresh(){        
        if (mRefresh == null) mRefresh = instance.Type.GetMethod("Refresh", 0, false);         if (mRefresh != null) {            appdomain.Invoke(mRefresh, instance, null);        }    }
    
    IMethod mOnClose;    bool isOnCloseInvoking = false;    
    /// <summary>
    /// OnClose is protected, like OnInit, OnEnable and OnDisable, so outside callers cannot reach
    /// it directly; its dispatch matches the public members, with base.OnClose as fallback.
    /// </summary>
    protected override void OnClose(){        
        if (mOnClose == null) mOnClose = instance.Type.GetMethod("OnClose", 0, false);         if (mOnClose != null && !isOnCloseInvoking) {            isOnCloseInvoking = true;             appdomain.Invoke(mOnClose, instance, null);             isOnCloseInvoking = false;        } else base.OnClose();     }
    
    public override string ToString(){        
        // Resolves the script type's override of Object.ToString. A null or interpreted ILMethod
        // result hands off to instance.ToString(); a CLR method result yields the script type's
        // full name.
        IMethod m = appdomain.ObjectType.GetMethod("ToString", 0, false);         m = instance.Type.GetVirtualMethod(m);         if (m == null || m is ILMethod) {            return instance.ToString();        } else        return instance.Type.FullName;    }}}}
