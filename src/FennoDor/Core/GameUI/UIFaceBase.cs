/*
 * Animated UI component reporting the Face type; OnInit only defers to the base.
 */
namespace FennoDor.Core.GameUI
{
    public abstract class UIFaceBase : UIAnimationComponent
    {
        

        public override UIComponentType Type => UIComponentType.Face;

        protected override void OnInit()
        {
            base.OnInit();
        }
    }
}
