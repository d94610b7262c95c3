/*
 * Contract for a game action that can be started, stopped, updated and checked for completion.
 */
namespace FennoDor.Core.GamePatterns.GameAction
{
    public interface IActionBase
    {
        void Execute();
        void Stop();

        void OnUpdate();

        bool IsComplete();
    }
}
