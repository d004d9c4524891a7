/*
 * Builds the app shell as a MasterDetailPage whose detail is a NavigationPage around one
 * ContentPage, whose content is a DialogLayout. Each page shortcut of the shared
 * NavigationViewModel maps to a PageView. The PageView is built off the UI thread the first time
 * it is selected, added as a full-size child of DialogLayout.ContentLayout and then only shown or
 * hidden through IsVisible. The ContentPage title, busy flag and toolbar mirror whichever PageView
 * is visible. Menu visibility is kept in step both ways between IsPresented and the view model's
 * NavVisible, and pending notifications are shown as alerts.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using System.ComponentModel;
using Gardezo.Platform;
using Gardezo.UnifyShared.ViewModels;
using Gardezo.UnifyMobile.Views.Controls;
using iOS = Xamarin.Forms.PlatformConfiguration.iOS;
using System.Collections.Generic;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.Models;
using Gardezo.UnifyShared.Notifications;
using Gardezo.UnifyMobile.Views.Dialogs;

namespace Gardezo.UnifyMobile
{
    public partial class MainWindow : MasterDetailPage
    {
        /// <summary>
        /// Shared navigation view model from AppResources; its DisplayedPage and NavVisible drive
        /// what this window shows.
        /// </summary>
        private NavigationViewModel m_vm;

        /// <summary>
        /// The only page in the navigation stack, so its Title and ToolbarItems are the ones the
        /// bar displays.
        /// </summary>
        private ContentPage m_contentPage;
        /// <summary>
        /// Hosts every PageView in its ContentLayout and is handed to the Popupper as its dialog
        /// container, so alerts and AddTestDialog appear through it.
        /// </summary>
        private DialogLayout m_dialogLayout;

        private NavigationPage m_navigationPage;

        /// <summary>
        /// Essentially, PageShortcut-to-Page addressbook
        /// </summary>
        private Dictionary<NavigationViewModel.PageShortcut, PageView> m_views;

        /// <summary>
        /// The current view being displayed
        /// </summary>
        private PageView m_view;

        /// <summary>
        /// True until the first page is shown, so the menu stays open on startup.
        /// </summary>
        private bool m_startingUp;

        /// <summary>
        /// Built on the first request and reused for later ones.
        /// </summary>
        private AddTestDialog m_addTestDialog;

        public MainWindow()
        {
            m_views = new Dictionary<NavigationViewModel.PageShortcut, PageView>();
            m_startingUp = true;

            InitializeComponent();

            // This choice matters to the IsPresented setter, which only lets visibility change
            // under SplitOnPortrait, or under Split in portrait.
            MasterBehavior = AppResources.ConfigurationManager.AppState.IsNavPinned
                ? MasterBehavior.Split
                : MasterBehavior.SplitOnPortrait;

            m_vm = AppResources.NavigationViewModel;
            BindingContext = m_vm;

            m_contentPage = new ContentPage
            {
                BackgroundColor = (Color)App.Current.Resources["ThemeBackgroundColor"]
            };

            // Asks iOS to pad the page content away from the notch and home indicator areas.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(m_contentPage.On<iOS>(), true);

            m_dialogLayout = new DialogLayout()
            {
                BackgroundColor = (Color)App.Current.Resources["ThemeBackgroundColor"],
            };

            ((Popupper)AppResources.Popupper).DialogContainer = m_dialogLayout;
            m_contentPage.Content = m_dialogLayout;

            m_navigationPage = new NavigationPage(m_contentPage);

            Detail = m_navigationPage;

            // Removed shortcuts dispose their views, and property changes switch pages or sync the
            // menu.
            m_vm.PageShortcuts.CollectionChanged += OnPageShortcutsCollectionChanged;
            m_vm.PropertyChanged += OnNavigationPropertyChanged;

            // Shows whatever page is already selected. The handler is async void, so construction
            // continues while that page is still being built.
            OnNavigationPropertyChanged(null, new PropertyChangedEventArgs(nameof(NavigationViewModel.DisplayedPage)));

            m_vm.NotificationAlert += this.OnNotificationAlert;
            m_vm.AddTestDialogRequest += OnAddTestDialogRequest;

            IsPresentedChanged += OnIsPresentedChanged;
            // A null property name makes the handler apply the current bar and background colors
            // right away.
            OnAppStatePropertyChanged(null, new PropertyChangedEventArgs(null));
            AppResources.ConfigurationManager.AppState.PropertyChanged += OnAppStatePropertyChanged;

            // What's New in Current Release
            // --------------------------------------------------

            var images = AppResources.WhatsNewManager.WhatsNewAndUnseen.GetImages().ToList();

            // The What's New slider only appears when there are unseen images; it is pushed
            // modally over the navigation page and popped when it asks to close.
            if (images.Any())
            {
                var slider = new ImageSliderViewModel(images)
                {
                    Title = Strings.T("WhatsNewInThisRelease")
                };

                var modal = new NavigationPage(new ImageSlider(slider));

                slider.CloseRequest += (object sender, EventArgs e) =>
                {
                    // Routes the pop through the dispatcher so PopModalAsync runs on the main
                    // thread whichever thread raises CloseRequest.
                    AppResources.MainThreadDispatcher.Invoke(() => { m_navigationPage.Navigation.PopModalAsync(); });
                };

                // Not awaited, so the constructor finishes while the modal is being pushed.
                m_navigationPage.Navigation.PushModalAsync(modal);
            }

            // --------------------------------------------------

            IsPresented = true;
        }

        /// <summary>
        /// Exceptions are turned into system notifications because nothing awaits an async void
        /// handler. The first request builds the dialog on a background thread, and the assignment
        /// inside the lambda stores it for reuse.
        /// </summary>
        private async void OnAddTestDialogRequest(object sender, EventArgs e)
        {
            try
            {
                if (m_addTestDialog == null)
                {
                    await System.Threading.Tasks.Task.Run(() => { return m_addTestDialog = new AddTestDialog(new AddTestViewModel(), m_dialogLayout); });
                }

                await m_dialogLayout.Show(m_addTestDialog);
            }
            catch (Exception ex)
            {
                AppResources.NotificationManager.AddSystemExceptonNotification(ex);
            }
        }

        /// <summary>
        /// Hides the base property, so only writes made through a MainWindow reference pass this
        /// check. Under Split with Width 1024 and Height 768 the setter ignores the value and the
        /// menu stays as it is.
        /// </summary>
        public new bool IsPresented
        {
            get
            {
                return base.IsPresented;
            }

            set
            {
                if (MasterBehavior == MasterBehavior.SplitOnPortrait || (MasterBehavior == MasterBehavior.Split && Height > Width))
                {
                    // iOS makes us do try/catch to prevent race-condition exception (specifically for % width master behavior)

                    try
                    {
                        base.IsPresented = value;
                    }
                    catch
                    {
                        Console.WriteLine("Can't hide Master. {0}, {1}x{2}", MasterBehavior, Width, Height);
                    }
                }
            }
        }

        /// <summary>
        /// Replays notifications raised before the window appeared; each alert clears IsPending, so
        /// none is shown twice.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            foreach (var notification in AppResources.NotificationManager.Notifications.Where(n => n.IsPending))
            {
                OnNotificationAlert(this, new EventArgs<Notification>(notification));
            }
        }

        private void OnNotificationAlert(object sender, EventArgs<Notification> e)
        {
            // When parameters exist, Title and Summary are treated as string keys: a key
            // translating to "Sync failed: {0}" with the parameter "timeout" becomes "Sync failed:
            // timeout". Without parameters the text is used as it is.
            var title = e.Value.TitleParameters == null ? e.Value.Title : String.Format(Strings.T(e.Value.Title), e.Value.TitleParameters);
            var content = e.Value.SummaryParameters == null ? e.Value.Summary : String.Format(Strings.T(e.Value.Summary), e.Value.SummaryParameters);

            // The alert is not awaited, so the notification is marked handled as soon as it is
            // queued.
            AppResources.Popupper.Alert(title, content, "Ok");
            e.Value.IsPending = false;
        }

        /// <summary>
        /// Pushes the menu state to the view model, then makes the toolbar buttons re-query whether
        /// they can run.
        /// </summary>
        private void OnIsPresentedChanged(object sender, EventArgs e)
        {
            m_vm.NavVisible = IsPresented;
            UpdateContentPageToolbarItems();
        }

        /// <summary>
        /// Rereads the colors App has just written; App's handler sets the resources and this one
        /// copies them onto the bars and backgrounds.
        /// </summary>
        private void OnAppStatePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (String.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "IsLightTheme")
            {
                m_navigationPage.BarBackgroundColor = (Color)App.Current.Resources["ThemeBackgroundColor"];
                m_navigationPage.BarTextColor = (Color)App.Current.Resources["ThemeTextColor"];
                m_contentPage.BackgroundColor = (Color)App.Current.Resources["ThemeBackgroundColor"];
                m_dialogLayout.BackgroundColor = (Color)App.Current.Resources["ThemeBackgroundColor"];
            }
        }

        /// <summary>
        /// Only removals are handled. A shortcut with a null entry is still being built and has no
        /// view to detach yet, but its entry is removed and its Mode is still disposed.
        /// </summary>
        private void OnPageShortcutsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                // clean up removed pages

                foreach (NavigationViewModel.PageShortcut shortcut in e.OldItems)
                {
                    if (m_views.TryGetValue(shortcut, out PageView view))
                    {
                        m_views.Remove(shortcut);

                        if (view != null)
                        {
                            m_dialogLayout.ContentLayout.Children.Remove(view);
                            view.Dispose();
                        }

                        shortcut.Mode?.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Handles the two view-model properties this window mirrors; other property names are
        /// ignored.
        /// </summary>
        private async void OnNavigationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(NavigationViewModel.NavVisible):
                    {
                        // Setting IsPresented raises IsPresentedChanged, which writes NavVisible
                        // back. This inequality check stops that round trip from repeating.
                        if (IsPresented != m_vm.NavVisible)
                        {
                            IsPresented = m_vm.NavVisible;
                        }
                    }
                    break;
                case nameof(NavigationViewModel.DisplayedPage):
                    {
                        var shortcut = m_vm.DisplayedPage;

                        // Detaches the old page's events so its title and toolbar changes no
                        // longer reach the content page.
                        if (m_view != null)
                        {
                            // hide current page

                            m_view.IsVisible = false;

                            m_view.PropertyChanged -= this.OnPageViewPropertyChanged;
                            foreach (var item in m_view.ToolbarItems)
                            {
                                item.PropertyChanged -= this.OnToolbarItemPropertyChanged;
                            }
                        }

                        // hide Title, etc.
                        this.OnPageViewPropertyChanged(null, new PropertyChangedEventArgs(nameof(PageView.IsVisible)));

                        // remove toolbar items
                        this.OnToolbarItemPropertyChanged(null, new PropertyChangedEventArgs(nameof(DynamicToolbarItem.IsVisible)));

                        // The two calls above, made with the old page now hidden, leave the title
                        // at "Loading..." and the toolbar empty. A null selection keeps that
                        // state.
                        if (shortcut == null)
                            return;

                        // A missing key means this page was never built. The null placeholder
                        // added next marks it as under construction, so a repeat selection takes
                        // the bail-out branch below.
                        if (!m_views.TryGetValue(shortcut, out PageView view))
                        {
                            // prevent page from being created more than once

                            m_views.Add(shortcut, null);

                            // construct page on other thread

                            view = await System.Threading.Tasks.Task.Run(() => { return CreatePageView(shortcut); });

                            // setup view (must be on main thread)

                            m_views[shortcut] = view;
                            // Kept hidden until the code confirms it is still the selected page.
                            view.IsVisible = false;

                            // The proportional rectangle (0,0,1,1) with AbsoluteLayoutFlags.All
                            // stretches the view over the whole layout.
                            m_dialogLayout.ContentLayout.Children.Add(view, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
                            m_dialogLayout.ContentLayout.ForceLayout(); // ask for layout pass for new view

                            // If user has rapidly selected something else, quit configuring this page view
                            if (shortcut != m_vm.DisplayedPage)
                            {
                                // The later selection runs its own pass through this handler and
                                // shows its own page.
                                return;
                            }
                        }
                        else if (view == null)
                        {
                            // another task is still constructing the page, so bail here

                            return;
                        }

                        // Any open dialog is closed before the page changes.
                        await m_dialogLayout.CloseAll();

                        m_view = view;

                        // show current page
                        m_view.IsVisible = true;

                        m_view.PropertyChanged += this.OnPageViewPropertyChanged;
                        // The handler ignores its arguments, so null is enough to copy the new
                        // page's title and busy state.
                        this.OnPageViewPropertyChanged(null, null);

                        // add toolbar items
                        foreach (var item in m_view.ToolbarItems)
                        {
                            // Toolbar items get the page's binding context, so their bindings
                            // resolve against that page's view model.
                            item.BindingContext = m_view.BindingContext;
                            item.PropertyChanged += this.OnToolbarItemPropertyChanged;
                        }

                        // add toolbar items
                        this.OnToolbarItemPropertyChanged(null, new PropertyChangedEventArgs(nameof(DynamicToolbarItem.IsVisible)));

                        // collapse nav menu if we can but not on first page view (otherwise we won't see menu buttons during initial page view)

                        if (!m_startingUp)
                        {
                            // Later selections collapse the menu; the IsPresented setter may still
                            // ignore this under Split in landscape.
                            IsPresented = false;
                        }
                        else
                        {
                            m_startingUp = false;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// With no visible page the bar shows a busy "Loading..." title; otherwise it follows the
        /// current page.
        /// </summary>
        private void OnPageViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (m_view == null || !m_view.IsVisible)
            {
                // exiting mode - hide Title, etc.

                m_contentPage.Title = Strings.T("Loading") + "...";
                m_contentPage.IsBusy = true;
            }
            else
            {
                m_contentPage.Title = m_view.Title;
                m_contentPage.IsBusy = m_view.IsBusy;
            }
        }

        /// <summary>
        /// Only IsVisible changes rebuild the toolbar. The rebuild clears the toolbar and re-adds
        /// the current page's visible items in their order.
        /// </summary>
        private void OnToolbarItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DynamicToolbarItem.IsVisible))
            {
                m_contentPage.ToolbarItems.Clear();

                if (m_view != null && m_view.IsVisible)
                {
                    foreach (var item in m_view.ToolbarItems.Where(item => item.IsVisible))
                    {
                        m_contentPage.ToolbarItems.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Only RelayCommand instances are refreshed; toolbar items with other command types are
        /// skipped.
        /// </summary>
        public void UpdateContentPageToolbarItems()
        {
            foreach (var item in m_contentPage.ToolbarItems)
            {
                if (item.Command is GalaSoft.MvvmLight.Command.RelayCommand relayCommand)
                {
                    relayCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Back first closes the menu, otherwise it goes to the current page. The method always
        /// returns true, so the platform never handles back itself here.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (IsPresented)
            {
                IsPresented = false;
            }
            else if (m_view != null)
            {
                m_view.OnBackButtonPressed();
            }

            return true;
        }
    }
}
