/*
 * Runs a delegate once inside Execute and marks itself complete straight after, so a chain can
 * move past it at the next completion check. Each run logs the type name and the description.
 */
using System;
using UnityEngine;
using Utils;
using FennoDor.Core.GamePatterns.GameAction;

namespace Assets.FennoDor.GameAction
{
    /// <summary>
    /// 单次执行方法动作，每次执行完成后完成
    /// </summary>
    public class ShortAction : LinkNodeAction
    {
        private readonly Action _action;
        private readonly string _desc;

        public ShortAction(Action action, string desc = "")
        {
            _action = action;
            _desc = desc;
        }

        public override void Execute()
        {
            Debug.Log("===================exe========" + GetType().Name + "-----" + _desc);
            _action.SafeInvoke();
            IsCompleted = true;
        }
    }
}
