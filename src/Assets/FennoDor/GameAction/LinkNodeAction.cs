/*
 * Base for actions joined into a singly linked chain: each node holds its successor and a
 * completion flag that subclasses set. SetNextAction returns its argument with its own type, so
 * a.SetNextAction(b).SetNextAction(c) links a to b to c.
 */
using FennoDor.Core.GamePatterns.GameAction;

namespace Assets.FennoDor.GameAction
{
    /// <summary>
    /// 连接节点
    /// </summary>
    public abstract class LinkNodeAction : ActionBase
    {
        protected bool IsCompleted = false;
        public LinkNodeAction NextAction;

        protected LinkNodeAction()
        {
        }

        /// <summary>
        /// 动作是否执行完毕
        /// </summary>
        public override bool IsComplete()
        {
            return IsCompleted;
        }

        /// <summary>
        /// 获取下一个动作
        /// </summary>
        public virtual LinkNodeAction GetNextAction()
        {
            return NextAction;
        }

        /// <summary>
        /// 设置连接的下一个待执行的动作
        /// </summary>
        public T SetNextAction<T>(T nextAction) where T : LinkNodeAction
        {
            NextAction = nextAction;
            return NextAction as T;
        }
    }
}
