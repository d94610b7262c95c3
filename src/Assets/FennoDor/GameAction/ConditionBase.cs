/*
 * Branches a linked action chain. Execute asks the subclass's CheckCondition and runs the true or
 * false action. From then on, updates, stops, completion and the next action all come from that
 * selected branch. Set both branches before Execute, since the selected one is executed without a
 * null check.
 */
using FennoDor.Core.GamePatterns.GameAction;

namespace Assets.FennoDor.GameAction
{
    /// <summary>
    /// 自定义条件判断
    /// </summary>
    public abstract class ConditionBase : LinkNodeAction
    {
        private LinkNodeAction _trueAction;
        private LinkNodeAction _falseAction;
        private LinkNodeAction _selectAction;

        private readonly string _des;

        protected ConditionBase(string desc = "")
        {
            _des = desc;
        }

        protected abstract bool CheckCondition();

        public T SetTrueAction<T>(T action) where T : LinkNodeAction
        {
            _trueAction = action;
            return _trueAction as T;
        }

        public T SetFalseAction<T>(T action) where T : LinkNodeAction
        {
            _falseAction = action;
            return _falseAction as T;
        }

        public override bool IsComplete()
        {
            return _selectAction != null && _selectAction.IsComplete();
        }

        public override void Execute()
        {
            _selectAction = CheckCondition() ? _trueAction : _falseAction;
            _selectAction.Execute();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            _selectAction?.OnUpdate();
        }

        public override void Stop()
        {
            base.Stop();
            _selectAction?.Stop();
        }

        /// <summary>
        /// The chain continues from the selected branch's own next action, not from this node's
        /// NextAction, and this returns null before Execute.
        /// </summary>
        public override LinkNodeAction GetNextAction()
        {
            return _selectAction?.GetNextAction();
        }
    }
}
