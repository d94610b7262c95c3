/*
 * Does nothing on Execute and reports complete whenever the supplied predicate returns true,
 * checking it again on every IsComplete call.
 */
using System;
using Utils;
using FennoDor.Core.GamePatterns.GameAction;

namespace Assets.FennoDor.GameAction
{
    public class WaitUntilAction : ActionBase
    {
        private readonly Func<bool> _predicate;

        /// <summary>
        /// 设置动作执执行前提条件，在满足条件后执行继续
        /// </summary>
        public WaitUntilAction(Func<bool> checkCondition)
        {
            _predicate = checkCondition;
        }

        public override bool IsComplete()
        {
            return _predicate.SafeInvoke();
        }

        public override void Execute()
        {
        }
    }
}
