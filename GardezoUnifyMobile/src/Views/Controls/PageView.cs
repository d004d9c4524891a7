/*
 * Serves as a base content view carrying what a hosting page needs: a title, a one-way busy flag,
 * a fixed list of toolbar items, a reference to its page, an overridable back-button hook and an
 * overridable Dispose.
 */
using System;
using System.Collections.Generic;
using Gardezo.Platform;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Controls
{
    [Preserve(AllMembers = true)]
    public class PageView : ContentView, IDisposable
    {
        public PageView()
        {
            ToolbarItems = new List<DynamicToolbarItem>();
        }
        public virtual void Dispose()
        {
        }
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Keeps a page given to the constructor or found earlier; otherwise it takes the new
            // parent only if that parent is a Page, so Page stays null under any other parent.
            Page ??= Parent as Page;
        }
        public PageView(Page page)
        {
            Page = page;
            ToolbarItems = new List<DynamicToolbarItem>();
        }
        public Page Page { get; private set; }
        /// <summary>
        /// Both constructors create the list and the setter is private, so the list instance stays
        /// the same while its contents can change.
        /// </summary>
        public IList<DynamicToolbarItem> ToolbarItems { get; private set; }
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create
                          (propertyName: "Title",
                           returnType: typeof(string),
                           declaringType: typeof(PageView),
                           defaultValue: ""
                          );
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create
                          (propertyName: "IsBusy",
                           returnType: typeof(bool),
                           declaringType: typeof(PageView),
                           defaultValue: false,
                           defaultBindingMode: BindingMode.OneWay);
        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }
        /// <summary>
        /// Returns false unless a subclass overrides it.
        /// </summary>
        public virtual bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
