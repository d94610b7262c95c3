/*
 * Animated UI component that reports the Panel component type.
 */
namespace FennoDor.Core.GameUI
{
    public abstract class UIPanelBase : UIAnimationComponent
    {
        public override UIComponentType Type => UIComponentType.Panel;
    }
}
