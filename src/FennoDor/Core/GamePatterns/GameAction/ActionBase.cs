namespace FennoDor.Core.GamePatterns.GameAction
{
    /// <summary>
    /// Base of the game actions. Subclasses say how an action starts and when it is done; Stop and
    /// OnUpdate do nothing unless overridden.
    /// </summary>
    public abstract class ActionBase : IActionBase
    {
        /// <summary>
        /// Starts the action.
        /// </summary>
        public abstract void Execute();

        /// <summary>
        /// Tells whether the action has finished.
        /// </summary>
        public abstract bool IsComplete();

        /// <summary>
        /// Stops the action. Does nothing by default.
        /// </summary>
        public virtual void Stop()
        {
        }

        /// <summary>
        /// Called every frame while the action runs. Does nothing by default.
        /// </summary>
        public virtual void OnUpdate()
        {
        }
    }
}
