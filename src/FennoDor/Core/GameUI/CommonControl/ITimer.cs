/*
 * Contract for a timer started with current and total seconds, counting down by default.
 */
namespace FennoDor.Core.GameUI.CommonControl
{
    public interface ITimer
    {
        void StartTimer(int timeForSecond, int timeForSecondTotal, bool countDown = true);
        void StopTimer();

        void SyncTime();
    }
}
