/*
 * Runs a one-second timer for about 61 seconds, raising Ticked with the seconds left in remainTime
 * and then Completed once time runs out.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using QuadaFen.Api;
using QuadaFen.Consts;
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using System.Net.Http;
using Xamarin.Forms;
using static QuadaFen.Services.PINService;

namespace QuadaFen.Services
{
    public class CountDown : BindableObject
    {
        public System.DateTime EndDate;
        public int remainTime;

        public event System.Action Completed;
        public event System.Action Ticked;

        public void Start()
        {
            Logger.o.Info("NotificationDataStore.Start");
            EndDate = System.DateTime.Now.AddSeconds(61);
            Device.StartTimer(System.TimeSpan.FromSeconds(1), () =>
            {
                // The cast truncates toward zero; the tick that first goes negative raises
                // Completed, and returning false stops the timer.
                remainTime = (int)(EndDate - System.DateTime.Now).TotalSeconds;
                bool shouldContinue = remainTime >= 0;
                if (shouldContinue)
                {
                    Ticked?.Invoke();
                }
                else
                {
                    Completed?.Invoke();
                }
                return shouldContinue;
            });
        }
    }
}
