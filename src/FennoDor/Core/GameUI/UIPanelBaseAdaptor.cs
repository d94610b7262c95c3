/*
 * Lets script classes loaded into the ILRuntime AppDomain inherit from UIPanelBase. The outer
 * adaptor reports the CLR base and wrapper types and creates one Adaptor per script object. Each
 * overridden member in the Adaptor resolves the script's method of matching name and parameter
 * count once, caches it, and calls it on the wrapped instance. It falls back to the UIPanelBase
 * implementation when the script has no such method or when the same override is re-entered on
 * this wrapper.
 */
using System;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using FennoDor.Core.GameUI;
using UnityEngine;

namespace FennoDor.Core.GameUI
{
    public class UIPanelBaseAdaptor:CrossBindingAdaptor
    {
        internal class Adaptor : UIPanelBase, CrossBindingAdaptorType
        {
            /// <summary>
            /// The interpreted object behind this wrapper and the domain that executes it. Only the
            /// two-argument constructor assigns them.
            /// </summary>
            ILTypeInstance instance;
            ILRuntime.Runtime.Enviorment.AppDomain appdomain;

            /// <summary>
            /// With this constructor both fields stay null, and any forwarded call fails when it
            /// reads instance.Type.
            /// </summary>
            public Adaptor()
            {

            }

            public Adaptor(ILRuntime.Runtime.Enviorment.AppDomain appdomain, ILTypeInstance instance)
            {
                this.appdomain = appdomain;
                this.instance = instance;
            }

            public ILTypeInstance ILInstance { get { return instance; } }

			/// <summary>
			/// Cached getter lookup. A null result is not remembered, so the search repeats on each
			/// read until a method is found.
			/// </summary>
			IMethod mGetType;
			/// <summary>
			/// Guards against re-entry. While the script getter is running, another read of Type on
			/// this wrapper, such as a base.Type call from the script, is answered by UIPanelBase
			/// directly instead of recursing.
			/// </summary>
			bool isGetTypeInvoking = false;
	        public override UIComponentType Type
	        {
		        get
		        {
					if(mGetType==null){
						mGetType = instance.Type.GetMethod("get_Type", 0);
					}
					if(mGetType!=null && !isGetTypeInvoking)
					{
						isGetTypeInvoking = true;
						var res = (UIComponentType)appdomain.Invoke(mGetType, instance, null);
						isGetTypeInvoking = false;
						return res;
					}else{
                    		return base.Type;
					}
		        }

	        }


			IMethod mSetType;
			bool isSetTypeInvoking = false;


			IMethod mInit;
			bool isInitInvoking = false;
	        /// <summary>
	        /// The GameObject is the one argument passed to the script's Init, and the boxed return
	        /// is cast to bool.
	        /// </summary>
	        public override bool Init(UnityEngine.GameObject go)
	        {
				if(mInit==null){
					mInit = instance.Type.GetMethod("Init", 1);
				}
				if(mInit!=null && !isInitInvoking)
				{
					isInitInvoking = true;
					var res = (bool)appdomain.Invoke(mInit, instance, go);
					isInitInvoking = false;
					return res;
				}else{
                    return base.Init(go);
				}
	        }


			IMethod mShow;
			bool isShowInvoking = false;
	        /// <summary>
	        /// Whatever data holds, including null, is passed straight to the script's Show.
	        /// </summary>
	        public override void Show(System.Object data)
	        {
				if(mShow==null){
					mShow = instance.Type.GetMethod("Show", 1);
				}
				if(mShow!=null && !isShowInvoking)
				{
					isShowInvoking = true;
					appdomain.Invoke(mShow, instance, data);
					isShowInvoking = false;
				}else{
                    base.Show(data);
				}
	        }


			IMethod mHide;
			bool isHideInvoking = false;
	        public override void Hide()
	        {
				if(mHide==null){
					mHide = instance.Type.GetMethod("Hide", 0);
				}
				if(mHide!=null && !isHideInvoking)
				{
					isHideInvoking = true;
					appdomain.Invoke(mHide, instance);
					isHideInvoking = false;
				}else{
                    base.Hide();
				}
	        }


			IMethod mHideWithCallback;
			bool isHideWithCallbackInvoking = false;
	        public override void HideWithCallback(System.Action onHide)
	        {
				if(mHideWithCallback==null){
					mHideWithCallback = instance.Type.GetMethod("HideWithCallback", 1);
				}
				if(mHideWithCallback!=null && !isHideWithCallbackInvoking)
				{
					isHideWithCallbackInvoking = true;
					appdomain.Invoke(mHideWithCallback, instance, onHide);
					isHideWithCallbackInvoking = false;
				}else{
                    base.HideWithCallback(onHide);
				}
	        }


			IMethod mDispose;
			bool isDisposeInvoking = false;
	        /// <summary>
	        /// The flag is boxed and forwarded; callers that leave it out pass false.
	        /// </summary>
	        public override void Dispose(bool needDestroyObj=false)
	        {
				if(mDispose==null){
					mDispose = instance.Type.GetMethod("Dispose", 1);
				}
				if(mDispose!=null && !isDisposeInvoking)
				{
					isDisposeInvoking = true;
					appdomain.Invoke(mDispose, instance, needDestroyObj);
					isDisposeInvoking = false;
				}else{
                    base.Dispose(needDestroyObj);
				}
	        }


	        IMethod mOnInit;
	        bool isOnInitInvoking = false;
	        /// <summary>
	        /// Protected hooks are forwarded the same way, so calls that UIPanelBase makes to
	        /// OnInit, OnEnable and OnDisable run the script's versions when they exist.
	        /// </summary>
	        protected override void OnInit()
	        {
		        if(mOnInit==null){
			        mOnInit = instance.Type.GetMethod("OnInit", 0);
		        }
		        if(mOnInit!=null && !isOnInitInvoking)
		        {
			        isOnInitInvoking = true;
			        appdomain.Invoke(mOnInit, instance);
			        isOnInitInvoking = false;
		        }else{
                    base.OnInit();
		        }

	        }


	        IMethod mOnEnable;
	        bool isOnEnableInvoking = false;
	        protected override void OnEnable()
	        {
		        if(mOnEnable==null){
			        mOnEnable = instance.Type.GetMethod("OnEnable", 0);
		        }
		        if(mOnEnable!=null && !isOnEnableInvoking)
		        {
			        isOnEnableInvoking = true;
			        appdomain.Invoke(mOnEnable, instance);
			        isOnEnableInvoking = false;
		        }else{
                    base.OnEnable();
		        }

	        }


	        IMethod mOnDisable;
	        bool isOnDisableInvoking = false;
	        protected override void OnDisable()
	        {
		        if(mOnDisable==null){
			        mOnDisable = instance.Type.GetMethod("OnDisable", 0);
		        }
		        if(mOnDisable!=null && !isOnDisableInvoking)
		        {
			        isOnDisableInvoking = true;
			        appdomain.Invoke(mOnDisable, instance);
			        isOnDisableInvoking = false;
		        }else{
                    base.OnDisable();
		        }

	        }


			IMethod mRefresh;
	        /// <summary>
	        /// Unlike the other members, this has neither a re-entry flag nor a fallback. A script
	        /// without a parameterless Refresh makes the call a no-op.
	        /// </summary>
	        public override void Refresh()
	        {
				if(mRefresh==null){
					mRefresh = instance.Type.GetMethod("Refresh", 0);
				}
				if(mRefresh!=null)
				{
					appdomain.Invoke(mRefresh, instance);
				}

	        }



	        public override string ToString()
	        {
		        // Resolves the script type's override of object.ToString. If that resolves to
		        // nothing or to a script method, the instance's ToString is used; if it resolves
		        // to a CLR method, the type's full name is returned.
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

        public UIPanelBaseAdaptor():base()
        {
        }
        
        /// <summary>
        /// Tells ILRuntime that script classes may derive from UIPanelBase through this adaptor.
        /// </summary>
        public override Type BaseCLRType
        {
            get
            {
                return typeof(UIPanelBase);
            }
        }
        
        public override Type AdaptorType
        {
            get
            {
                return typeof(Adaptor);
            }
        }
        
        /// <summary>
        /// Invoked by the runtime for each script object deriving from UIPanelBase. CLR code only
        /// ever sees the returned wrapper.
        /// </summary>
        public override object CreateCLRInstance(ILRuntime.Runtime.Enviorment.AppDomain appdomain, ILTypeInstance instance)
        {
            return new Adaptor(appdomain, instance);
        }
    }
}
