// Stands in for Rg.Plugins.Popup 2.x navigation (Contracts.IPopupNavigation, Services.PopupNavigation,
// Events.PopupNavigationEventArgs): a headless popup stack. Pushing parents the popup to the Application and
// plays the renderer's part (IsPlatformEnabled, Appearing); removing sends Disappearing and unparents it.
// Everything runs on the caller's thread; the events come in the order the real plugin raises them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Events
{
    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page, bool isAnimated)
        {
            Page = page;
            IsAnimated = isAnimated;
        }

        public PopupPage Page { get; }

        public bool IsAnimated { get; }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        event EventHandler<PopupNavigationEventArgs> Pushing;

        event EventHandler<PopupNavigationEventArgs> Pushed;

        event EventHandler<PopupNavigationEventArgs> Popping;

        event EventHandler<PopupNavigationEventArgs> Popped;

        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        static readonly Lazy<IPopupNavigation> instance = new Lazy<IPopupNavigation>(() => new PopupNavigationImpl());

        public static IPopupNavigation Instance => instance.Value;
    }

    class PopupNavigationImpl : IPopupNavigation
    {
        readonly List<PopupPage> popupStack = new List<PopupPage>();

        public event EventHandler<PopupNavigationEventArgs> Pushing;

        public event EventHandler<PopupNavigationEventArgs> Pushed;

        public event EventHandler<PopupNavigationEventArgs> Popping;

        public event EventHandler<PopupNavigationEventArgs> Popped;

        public IReadOnlyList<PopupPage> PopupStack => popupStack.AsReadOnly();

        /// <summary>
        /// The task comes back already complete, and animate only reaches the event args. When
        /// animate is true, the real plugin awaits the page's appearing animation before it raises
        /// Pushed; here Pushed follows at once.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (popupStack.Contains(page))
            {
                throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
            }
            var args = new PopupNavigationEventArgs(page, animate);
            Pushing?.Invoke(this, args);
            popupStack.Add(page);
            page.Parent = Application.Current;
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            Pushed?.Invoke(this, args);
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (popupStack.Count == 0)
            {
                throw new IndexOutOfRangeException("No Page in PopupStack");
            }
            return RemovePageAsync(popupStack.Last(), animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            if (popupStack.Count == 0)
            {
                throw new IndexOutOfRangeException("No Page in PopupStack");
            }
            foreach (var page in popupStack.ToList())
            {
                await RemovePageAsync(page, animate);
            }
        }

        /// <summary>
        /// As in PushAsync, animate goes only into the event args. When it is true, the real plugin
        /// awaits the page's disappearing animation before it raises Popped; here Popped follows at
        /// once.
        /// </summary>
        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new InvalidOperationException("Page can not be null");
            }
            if (!popupStack.Contains(page))
            {
                throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
            }
            var args = new PopupNavigationEventArgs(page, animate);
            Popping?.Invoke(this, args);
            page.SendDisappearing();
            page.Parent = null;
            popupStack.Remove(page);
            Popped?.Invoke(this, args);
            return Task.CompletedTask;
        }
    }
}
