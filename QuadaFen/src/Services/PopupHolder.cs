/*
 * Lets callers wait until the PIN input page is gone. Each waiting caller parks a
 * TaskCompletionSource in a shared queue, and ReleaseAllPopups completes every queued one with
 * true. The single instance is created lazily on first access.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QuadaFen.Util;
using QuadaFen.Views;

namespace QuadaFen.Services
{
    public class PopupHolder
    {
        private static PopupHolder instance;

        public static PopupHolder Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PopupHolder();
                }
                return instance;
            }
        }


        public async Task WaitForPINClosed()
        {
            // When the PIN page is not showing, the call returns at once and queues nothing.
            if (PINInputPage.IsPINInputPageDisplayed())
            {
                var popupWaiter = new PopupWaiter();
                popupQueue.Enqueue(popupWaiter);
                // Resumes only after ReleaseAllPopups dequeues this waiter and sets its result.
                await popupWaiter.PopupClosedTask;
                Logger.o.Info("PopupHolder.IsPINInputPageDisplayed");
            }
        }



        public void ReleaseAllPopups()
        {
            Logger.o.Info("PopupHolder.ReleaseAllPopups");
            try
            {
                while (popupQueue.Count > 0)
                {
                    var popup = popupQueue.Dequeue();
                    // Any exception ends the loop and is swallowed by the empty catch below.
                    popup._taskCompletionSource.SetResult(true);
                }
            }
            catch (System.Exception ) { }
        }
        readonly Queue<PopupWaiter> popupQueue = new Queue<PopupWaiter>();

        private PopupHolder()
        {

        }
        class PopupWaiter
        {
            public Task<bool> PopupClosedTask => _taskCompletionSource.Task;

            //仅等待PIN弹窗的时候使用，true表示PIN弹窗已经关闭
            public TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();
        }
    }
}
