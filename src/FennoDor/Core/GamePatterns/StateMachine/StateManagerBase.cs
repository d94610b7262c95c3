/*
 * A generic finite state machine. States are registered by their StateType, transitions map a pair
 * of current state and command to a target type, and MoveTo follows that pair from the current
 * state. A state change exits the old state and calls OnStateInit on the new one with the given
 * args. Update then waits for IsInitDone, calls OnStateEnter on one call and OnStateUpdate on
 * later ones. Call AddState and SetDefaultState before Update or MoveTo; until a current state is
 * set, GetNext logs an error and MoveTo changes nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FennoDor.Core.Utils;

namespace FennoDor.Core.GamePatterns.StateMachine
{
    /// <summary>
    /// 状态管理基类
    /// </summary>
    public class StateManagerBase<TStateType, TStateCommand>
    {
        /// <summary>
        /// Created on first use. Keys compare by value through StateTransition, so there is one
        /// entry per pair of state and command.
        /// </summary>
        private Dictionary<StateTransition, TStateType> _transitions;
        private Dictionary<TStateType, StateBase<TStateType>> _stateDics;

        /// <summary>
        /// 状态实体类是否有触发过进入状态事件
        /// </summary>
        private bool _stateEntered;


        public StateManagerBase()
        {
        }

        /// <summary>
        /// 上一状态
        /// </summary>
        public StateBase<TStateType> PrevState { get; private set; }

        /// <summary>
        /// 当前状态
        /// </summary>
        public StateBase<TStateType> CurrentState { get; private set; }

        public TStateType CurrentStateType => CurrentState.StateType;

        /// <summary>
        /// 状态保存
        /// </summary>
        public void AddState(StateBase<TStateType> state)
        {
            // A state whose type is already registered replaces the earlier one.
            _stateDics ??= new Dictionary<TStateType, StateBase<TStateType>>();
            if (_stateDics.ContainsKey(state.StateType)) {
                _stateDics[state.StateType] = state;
            }
            else {
                _stateDics.Add(state.StateType, state);
            }
        }

        /// <summary>
        /// 移除状态
        /// </summary>
        public void RemoveState(StateBase<TStateType> state)
        {
            if (_stateDics == null)
                return;

            // Removes whatever is registered under this state's type, even if it is another
            // instance; transitions that name that type are kept.
            _stateDics.Remove(state.StateType);
        }

        /// <summary>
        /// 状态转移
        /// </summary>
        /// <param name="fromState">出发状态</param>
        /// <param name="transCommand">转移指令</param>
        /// <param name="toState">目标转移状态</param>
        public void SetStateTransition(TStateType fromState, TStateCommand transCommand, TStateType toState)
        {
            _transitions ??= new Dictionary<StateTransition, TStateType>();
            var transition = new StateTransition(fromState, transCommand);
            if (_transitions.ContainsKey(transition)) {
                _transitions[transition] = toState;
            }
            else {
                _transitions.Add(transition, toState);
            }
        }

        public void SetAnyToStateTransition(TStateType toState, TStateCommand cmd)
        {
            // Registers cmd to toState for each value that ProcessEnums passes in, with that value
            // as the starting state.
            EnumExtensions.ProcessEnums<TStateType>((fromState) => { SetStateTransition(fromState, cmd, toState); });
        }

        public void SetAnyFromStateTransition(TStateType fromState, TStateCommand cmd)
        {
            EnumExtensions.ProcessEnums<TStateType>((toState) => { SetStateTransition(fromState, cmd, toState); });
        }

        /// <summary>
        /// 设置默认的初初始状态
        /// </summary>
        public void SetDefaultState(TStateType state, object args = null)
        {
            // The previous state is disposed, not exited, and PrevState is left unchanged.
            if (CurrentState != null) {
                CurrentState.OnDispose();
            }

            // Indexing throws for a type that was never added, so call AddState first.
            CurrentState = _stateDics[state];
            if (CurrentState != null) {
                // Clearing the flag makes Update call OnStateEnter once the new state reports init
                // done.
                _stateEntered = false;
                CurrentState.OnStateInit(args);
            }
        }

        /// <summary>
        /// 获取下一个状态
        /// </summary>
        public StateBase<TStateType> GetNext(TStateCommand stateCommand)
        {
            if (CurrentState == null) {
                DebugManager.GetInstance().LogError("Current State not set");
                return null;
            }

            var transition = new StateTransition(CurrentState.StateType, stateCommand);
            // An unregistered pair, or none registered yet, is logged and returns null, so MoveTo
            // keeps the current state.
            if (_transitions == null || !_transitions.TryGetValue(transition, out var state)) {
                Debug.LogError("Invalid transition: " + CurrentState + " -> " + stateCommand);
                return null;
            }

            // Throws if the target type was never added or has since been removed.
            return _stateDics[state];
        }

        /// <summary>
        /// 指令执行状态转移，从当前状态转移到下一状态
        /// </summary>
        /// <param name="stateCommand">状态指令</param>
        /// <param name="args">状态参数</param>
        public StateBase<TStateType> MoveTo(TStateCommand stateCommand, object args)
        {
            var next = GetNext(stateCommand);
            // On an unknown transition nothing changes: the current state is returned without any
            // exit or init.
            if (next == null) {
                Debug.LogError("Next state is null");
                return CurrentState;
            }

            if (CurrentState != null) {
                // Order matters: the old state exits, is kept as PrevState, and only then does the
                // new one initialise. The new state's OnStateEnter waits for Update.
                CurrentState.OnStateExit();
            }

            PrevState = CurrentState;
            CurrentState = next;
            if (CurrentState != null) {
                _stateEntered = false;
                CurrentState.OnStateInit(args);
            }

            return CurrentState;
        }

        /// <summary>
        /// 指令执行状态转移，从当前状态转移到下一状态
        /// </summary>
        public StateBase<TStateType> MoveTo(TStateCommand stateCommand)
        {
            return MoveTo(stateCommand, null);
        }

        /// <summary>
        /// 状态机更新
        /// </summary>
        public void Update()
        {
            if (CurrentState == null)
                return;

            // Nothing runs while the state is still initialising, so OnStateInit can finish over
            // several frames.
            if (!CurrentState.IsInitDone)
                return;

            if (!_stateEntered) {
                CurrentState.OnStateEnter();
                _stateEntered = true;
                // The entering call skips OnStateUpdate, so the first update comes on the next
                // call.
                return;
            }

            CurrentState.OnStateUpdate();
        }

        /// <summary>
        /// 状态机销毁
        /// </summary>
        public void OnDestroy()
        {
            if (CurrentState == null)
                return;

            // Only the current state is disposed here; other registered states get no OnDispose.
            CurrentState.OnDispose();
        }

        /// <summary>
        /// 状态转移动作
        /// </summary>
        private class StateTransition
        {
            private readonly TStateCommand _stateCommand;
            private readonly TStateType _currentState;

            public StateTransition(TStateType currentState, TStateCommand stateCommand)
            {
                this._currentState = currentState;
                this._stateCommand = stateCommand;
            }

            /// <summary>
            /// Computes 17 + 31*a + 31*b from the two field hashes, so hashes 2 and 5 give 17 + 62
            /// + 155 = 234. Equals still compares each field, so equal hashes alone never merge two
            /// keys.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = 17;
                hash = hash + 31 * _currentState.GetHashCode();
                hash = hash + 31 * _stateCommand.GetHashCode();
                return hash;
            }

            public override bool Equals(object obj)
            {
                StateTransition other = obj as StateTransition;
                return other != null && this._currentState.Equals(other._currentState) &&
                       this._stateCommand.Equals(other._stateCommand);
            }
        }
    }
}
