/*
 * Contract for an object that stores and returns its assigned DropableContainer.
 */
namespace FennoDor.Core.GameUI.CommonControl.DragComp
{
    public interface IDropableObject
    {
        void SetContainer(DropableContainer container);
        DropableContainer GetContainer();
    }
}
