namespace FennoDor.Core.GamePatterns.StateMachine
{
    /// <summary>
    /// 状态基类
    /// </summary>
    public abstract class StateBase<TStateType>
    {
        protected StateBase(TStateType stateType)
        {
            StateType = stateType;
        }

        /// <summary>
        /// 当状态被初始化
        /// </summary>
        public abstract bool IsInitDone { get; }

        public TStateType StateType { get; private set; }

        /// <summary>
        /// 状态初始化
        /// </summary>
        public abstract void OnStateInit(object args = null);

        /// <summary>
        /// 在状态进入
        /// </summary>
        public abstract void OnStateEnter();

        /// <summary>
        /// 状态更新
        /// </summary>
        public abstract void OnStateUpdate();

        /// <summary>
        /// 状态退出
        /// </summary>
        public abstract void OnStateExit();

        /// <summary>
        /// 状态再刷新
        /// </summary>
        public abstract void OnStateRefresh();

        /// <summary>
        /// 状态销毁
        /// </summary>
        public abstract void OnDispose();
    }
}
