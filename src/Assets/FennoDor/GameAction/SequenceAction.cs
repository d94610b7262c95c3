/*
 * Runs queued actions one at a time, driven by OnUpdate. The running action is updated until it
 * reports complete, then the next one is dequeued and executed. Actions are consumed as they
 * start, so a finished sequence is empty.
 */
using System.Collections.Generic;
using FennoDor.Core.GamePatterns.GameAction;

namespace Assets.FennoDor.GameAction
{
    public class SequenceAction : LinkNodeAction
    {
        private readonly Queue<IActionBase> _actions;
        private IActionBase _curAction;

        public SequenceAction()
        {
            _actions = new Queue<IActionBase>();
            _curAction = null;
        }

        public void AddAction(IActionBase action)
        {
            _actions.Enqueue(action);
        }

        public override void Execute()
        {
            if (_actions.Count == 0) return;
            _curAction = _actions.Dequeue();
            _curAction?.Execute();
        }

        public override void OnUpdate()
        {
            if (_curAction == null) return;
            if (_curAction.IsComplete()) {
                _curAction = null;
                Execute();
            }
            else {
                _curAction.OnUpdate();
            }
        }

        public override bool IsComplete()
        {
            // Complete once the queue is drained and nothing is running, so a sequence with no
            // actions reports complete at once.
            IsCompleted = _actions.Count == 0 && _curAction == null;
            return IsCompleted;
        }
    }
}
