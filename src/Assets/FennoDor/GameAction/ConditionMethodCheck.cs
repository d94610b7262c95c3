/*
 * A condition node whose branch is chosen by a supplied delegate, called anew on each Execute. A
 * null delegate throws when the check runs, not at construction.
 */
using System;

namespace Assets.FennoDor.GameAction
{
    /// <summary>
    /// 方法检测委托
    /// </summary>
    public class ConditionMethodCheck : ConditionBase
    {
        public Func<bool> CheckFunc;

        public ConditionMethodCheck(Func<bool> checkFunc, string desc = "") : base(desc)
        {
            CheckFunc = checkFunc;
        }

        protected override bool CheckCondition()
        {
            if (CheckFunc == null) {
                throw new NullReferenceException("CheckFunc is null，please add check method");
            }

            return CheckFunc();
        }
    }
}
