/*
 * A TabbedPage whose tab-bar layout is held in bindable properties. Most of them only store a
 * value with a default and have no change handler. Two carry logic: setting IsBackGestureAllowed
 * through its CLR setter also calls BackGestureAllowedHandler, and assigning Header makes the page
 * the view's parent and gives it the page's BindingContext. OnBindingContextChanged sends that
 * context to the header again whenever it changes later.
 */
using System;
using Xamarin.Forms;

namespace QuadaFen.Controls
{
    /// <summary>
    /// Where the tab strip sits.
    /// </summary>
    public enum TabBarPosition
    {
        /// <summary>
        /// Top is the first member and therefore the enum's default, which TabBarPositionProperty
        /// also uses as its default value.
        /// </summary>
        Top,
        Bottom
    }

    /// <summary>
    /// TabbedPage whose tab strip is drawn from templates: a Header view above it, the bar sizes
    /// and margin, and one cell template for the normal and one for the selected tab (each bound
    /// to its child page). The tabbed twin of ContentPageNoBack for the back gesture.
    /// </summary>
    public class STabbedPage : TabbedPage
    {
        /// <summary>
        /// Defaults to true, so the back gesture is allowed until a page turns it off. OneWay is
        /// the mode a binding on this property gets when it names none.
        /// </summary>
        public static readonly BindableProperty IsBackGestureAllowedProperty =
                BindableProperty.Create("IsBackGestureAllowed",
                   typeof(bool),
                   typeof(STabbedPage),
                   true,
                   defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// A public field rather than an event, so assigning it replaces any earlier handler. It is
        /// null until set, which the setter's null-conditional call allows for.
        /// </summary>
        public Action BackGestureAllowedHandler;

        public bool IsBackGestureAllowed
        {
            get
            {
                return (bool)GetValue(IsBackGestureAllowedProperty);
            }
            set
            {
                SetValue(IsBackGestureAllowedProperty, value);
                // As in ContentPageNoBack, the handler runs only through this setter.
                BackGestureAllowedHandler?.Invoke();
            }
        }

        /// <summary>
        /// The change callback runs on each change of value, however it is set (CLR setter,
        /// SetValue or a binding), so a new header is wired up on every path.
        /// </summary>
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(View), typeof(STabbedPage), null,
                propertyChanged: (bindable, oldValue, newValue) => ((STabbedPage)bindable).OnHeaderChanged((View)newValue));

        public View Header
        {
            get { return (View)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// The header belongs to the page: its bindings (e.g. a search bar's command) use the
        /// page's BindingContext.
        /// </summary>
        private void OnHeaderChanged(View header)
        {
            if (header != null)
            {
                // With the page as the header's parent, anything that walks up the parents from
                // the header reaches this page.
                header.Parent = this;
                // The context is inherited rather than set, so a BindingContext given to the
                // header explicitly still takes precedence over the page's.
                SetInheritedBindingContext(header, BindingContext);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The header is not one of the page's children, so the base call does not hand it the
            // new context. Without this step it would keep the context it had when it was
            // assigned.
            if (Header != null)
            {
                SetInheritedBindingContext(Header, BindingContext);
            }
        }

        public static readonly BindableProperty TabBarPositionProperty =
            BindableProperty.Create(nameof(TabBarPosition), typeof(TabBarPosition), typeof(STabbedPage), TabBarPosition.Top);

        public TabBarPosition TabBarPosition
        {
            get { return (TabBarPosition)GetValue(TabBarPositionProperty); }
            set { SetValue(TabBarPositionProperty, value); }
        }

        /// <summary>
        /// TopBarHeight, BottomBarHeight and SplitterWidth default to 0, while TabBarHeight
        /// defaults to 60.
        /// </summary>
        public static readonly BindableProperty TopBarHeightProperty =
            BindableProperty.Create(nameof(TopBarHeight), typeof(double), typeof(STabbedPage), 0d);

        public double TopBarHeight
        {
            get { return (double)GetValue(TopBarHeightProperty); }
            set { SetValue(TopBarHeightProperty, value); }
        }

        public static readonly BindableProperty TopBarColorProperty =
            BindableProperty.Create(nameof(TopBarColor), typeof(Color), typeof(STabbedPage), Color.Default);

        public Color TopBarColor
        {
            get { return (Color)GetValue(TopBarColorProperty); }
            set { SetValue(TopBarColorProperty, value); }
        }

        public static readonly BindableProperty TabBarHeightProperty =
            BindableProperty.Create(nameof(TabBarHeight), typeof(double), typeof(STabbedPage), 60d);

        public double TabBarHeight
        {
            get { return (double)GetValue(TabBarHeightProperty); }
            set { SetValue(TabBarHeightProperty, value); }
        }

        public static readonly BindableProperty BottomBarHeightProperty =
            BindableProperty.Create(nameof(BottomBarHeight), typeof(double), typeof(STabbedPage), 0d);

        public double BottomBarHeight
        {
            get { return (double)GetValue(BottomBarHeightProperty); }
            set { SetValue(BottomBarHeightProperty, value); }
        }

        public static readonly BindableProperty SplitterWidthProperty =
            BindableProperty.Create(nameof(SplitterWidth), typeof(double), typeof(STabbedPage), 0d);

        public double SplitterWidth
        {
            get { return (double)GetValue(SplitterWidthProperty); }
            set { SetValue(SplitterWidthProperty, value); }
        }

        public static readonly BindableProperty TabBarMarginProperty =
            BindableProperty.Create(nameof(TabBarMargin), typeof(Thickness), typeof(STabbedPage), default(Thickness));

        public Thickness TabBarMargin
        {
            get { return (Thickness)GetValue(TabBarMarginProperty); }
            set { SetValue(TabBarMarginProperty, value); }
        }

        /// <summary>
        /// Both cell templates default to null, and nothing in this class falls back from one to
        /// the other when either is left unset.
        /// </summary>
        public static readonly BindableProperty TabBarCellTemplateProperty =
            BindableProperty.Create(nameof(TabBarCellTemplate), typeof(DataTemplate), typeof(STabbedPage), null);

        public DataTemplate TabBarCellTemplate
        {
            get { return (DataTemplate)GetValue(TabBarCellTemplateProperty); }
            set { SetValue(TabBarCellTemplateProperty, value); }
        }

        public static readonly BindableProperty TabBarSelectedCellTemplateProperty =
            BindableProperty.Create(nameof(TabBarSelectedCellTemplate), typeof(DataTemplate), typeof(STabbedPage), null);

        public DataTemplate TabBarSelectedCellTemplate
        {
            get { return (DataTemplate)GetValue(TabBarSelectedCellTemplateProperty); }
            set { SetValue(TabBarSelectedCellTemplateProperty, value); }
        }
    }
}
