/*
 * Contract for an operation that can be executed and later undone.
 */
namespace FennoDor.Core.GamePatterns.CommandPattern
{
    public interface ICommand
    {
        void Execute();

        void Undo();
    }
}
