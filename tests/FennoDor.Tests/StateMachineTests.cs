/*
 * Tests StateManagerBase keyed by the Screen enum and driven by Command values. Every
 * RecordingState appends its callbacks to the shared _log, so the asserts check the exact order of
 * init, enter, update, exit and dispose. A state's IsInitDone holds back its enter until Update
 * sees it ready.
 */
using System.Collections.Generic;
using FennoDor.Core.GamePatterns.StateMachine;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 9: State machine (StateManagerBase with StateBase states).
    /// </summary>
    public class StateMachineTests : EngineTest
    {
        public enum Screen
        {
            Title,
            Lobby,
            Game
        }

        public enum Command
        {
            Play,
            Start,
            Quit
        }

        private readonly List<string> _log = new List<string>();

        [Fact]
        public void CommandsMoveStatesAndEnterWaitsForInit()
        {
            // SetDefaultState inits Title with "boot". Title is ready, so the first Update enters
            // it and the second updates it.
            var manager = new StateManagerBase<Screen, Command>();
            var title = new RecordingState(Screen.Title, _log) { Ready = true };
            var lobby = new RecordingState(Screen.Lobby, _log);
            manager.AddState(title);
            manager.AddState(lobby);
            manager.SetStateTransition(Screen.Title, Command.Play, Screen.Lobby);
            manager.SetDefaultState(Screen.Title, "boot");
            manager.Update();
            manager.Update();

            // MoveTo exits Title, inits Lobby with 3 and returns it. The next Update does nothing
            // because Lobby is not ready yet; once it is, one Update enters it and the next one
            // updates it.
            Assert.Same(lobby, manager.MoveTo(Command.Play, 3));
            manager.Update();
            lobby.Ready = true;
            manager.Update();
            manager.Update();

            Assert.Equal(new[] { "Title init boot", "Title enter", "Title update", "Title exit", "Lobby init 3", "Lobby enter", "Lobby update" }, _log);
            Assert.Same(title, manager.PrevState);
            Assert.Equal(Screen.Lobby, manager.CurrentStateType);
        }

        [Fact]
        public void UnknownCommandKeepsTheStateAndAnyToStateReachesItFromEveryState()
        {
            var manager = new StateManagerBase<Screen, Command>();
            manager.AddState(new RecordingState(Screen.Title, _log));
            manager.AddState(new RecordingState(Screen.Lobby, _log));
            var game = new RecordingState(Screen.Game, _log);
            manager.AddState(game);
            manager.SetStateTransition(Screen.Title, Command.Play, Screen.Lobby);
            manager.SetAnyToStateTransition(Screen.Game, Command.Start);
            // Lobby is never ready here, so only its init is logged.
            manager.SetDefaultState(Screen.Lobby);

            // No transition is set from Lobby on Play, so the move is logged as invalid and Lobby
            // stays current without an exit.
            string console = CaptureConsole(() => Assert.Equal(Screen.Lobby, manager.MoveTo(Command.Play).StateType));
            Assert.Contains("Invalid transition", console);
            Assert.Equal(new[] { "Lobby init " }, _log);

            Assert.Same(game, manager.MoveTo(Command.Start));
            // The any-state transition also runs from Game itself, so PrevState becomes Game.
            Assert.Same(game, manager.MoveTo(Command.Start));
            Assert.Equal(Screen.Game, manager.PrevState.StateType);

            // Setting a default state again disposes the current Game state. Afterwards the Start
            // transition still reaches Game.
            manager.SetDefaultState(Screen.Title);
            Assert.Contains("Game dispose", _log);
            manager.MoveTo(Command.Start);
            Assert.Equal(Screen.Game, manager.CurrentStateType);

            var empty = new StateManagerBase<Screen, Command>();
            // A manager without a current state returns null from MoveTo and logs the problem.
            console = CaptureConsole(() => Assert.Null(empty.MoveTo(Command.Play)));
            Assert.Contains("[Default] Current State not set", console);
        }

        private sealed class RecordingState : StateBase<Screen>
        {
            private readonly List<string> _log;

            public RecordingState(Screen type, List<string> log) : base(type)
            {
                _log = log;
            }

            public bool Ready { get; set; }

            /// <summary>
            /// Ready stands for finished initialization, which lets a test hold back the enter
            /// step.
            /// </summary>
            public override bool IsInitDone => Ready;

            public override void OnStateInit(object args = null) => _log.Add(StateType + " init " + args);

            public override void OnStateEnter() => _log.Add(StateType + " enter");

            public override void OnStateUpdate() => _log.Add(StateType + " update");

            public override void OnStateExit() => _log.Add(StateType + " exit");

            public override void OnStateRefresh() => _log.Add(StateType + " refresh");

            public override void OnDispose() => _log.Add(StateType + " dispose");
        }
    }
}
