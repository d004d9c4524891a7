/*
 * Lets the user name a new state and choose how to create it from the view model's quickstart
 * options, which are shown as a vertical list. Tapping an option stores the option and the typed
 * title in the shared StateManagerViewModel and validates the title. It then pushes the
 * IPAPIMTesting options screen, opens a system file picker, or creates the state at once. A picked
 * file returns through OnActivityResult and is copied into a cache temp file whose path is given
 * to the view model. After creation, a non-null path becomes the user state database path and the
 * parent, which must be a DialogFragment, is dismissed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.OS;
using GalaSoft.MvvmLight;
using Java.IO;
using Gardezo.UnifyShared;
using static Gardezo.UnifyShared.AppResources;
using Gardezo.UnifyShared.ViewModels;
using static Gardezo.UnifyShared.ViewModels.StateManagerViewModel;
using AView = Android.Views.View;

namespace Gardezo.UnifyAndroid.Fragments {

    public class CreateStateFragment : AndroidX.Fragment.App.Fragment, AView.IOnClickListener, TextView.IOnEditorActionListener { 
        /// <summary>
        /// Request code passed to StartActivityForResult, so OnActivityResult can tell the file
        /// picker's result from any other.
        /// </summary>
        private const int IMPORT_FILE_REQUEST_CODE = 9843;
        private AndroidX.CoordinatorLayout.Widget.CoordinatorLayout m_root;
        private AndroidX.AppCompat.Widget.Toolbar m_toolbar;
        private AndroidX.RecyclerView.Widget.RecyclerView m_optionsList;
        /// <summary>
        /// The nested adapter reads this editor's Text directly when an option is tapped.
        /// </summary>
        private EditText m_stateTitleEditor;

        public StateManagerViewModel ViewModel { get; set; }
        /// <summary>
        /// When true, no back arrow or navigation listener is set, so OnClick is never wired and
        /// this screen never pops the back stack itself.
        /// </summary>
        public bool IsNavigationIconHidden { get; set; }

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
        }

        public override AView OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            m_root = (AndroidX.CoordinatorLayout.Widget.CoordinatorLayout)inflater.Inflate(Resource.Layout.CreateState_Fragment, container, false);
            m_toolbar = m_root.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.Toolbar);
            m_stateTitleEditor = m_root.FindViewById<EditText>(Resource.Id.StateTitleEditor);
            m_optionsList = m_root.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.OptionsList);

            m_toolbar.Title = Strings.T("StateManager_AddState_Title");
            if (!IsNavigationIconHidden) {
                m_toolbar.SetNavigationIcon(Resource.Drawable.ic_arrow_back_24dp);
                // Navigation clicks reach OnClick, which pops the parent's child back stack.
                m_toolbar.SetNavigationOnClickListener(this);
            }
            m_stateTitleEditor.Hint = Strings.T("StateManager_StateTitle");
            // Lets the keyboard's Done action hide the keyboard through OnEditorAction.
            m_stateTitleEditor.SetOnEditorActionListener(this);

            var layoutManager = new AndroidX.RecyclerView.Widget.LinearLayoutManager(this.Context, AndroidX.RecyclerView.Widget.LinearLayoutManager.Vertical, false);
            m_optionsList.SetLayoutManager(layoutManager);
            var divider = new SimpleDividerItemDecoration(Context);
            m_optionsList.AddItemDecoration(divider);
            // The adapter reads options from the view model and calls back into this fragment, so
            // ViewModel must be set before the view is created.
            var adapter = new CreationOptionsAdapter(this, ViewModel);
            m_optionsList.SetAdapter(adapter);

            // The default title is the current local time, formatted with the invariant culture:
            // year, abbreviated month and day, then 12-hour hour, minutes, seconds and the first
            // letter of the AM/PM designator. For example, 2:05:09 PM gives a time part of
            // "020509P".
            if (string.IsNullOrWhiteSpace(ViewModel.StateTitle)) {
                ViewModel.StateTitle = string.Format(CultureInfo.InvariantCulture, "{0:yyyyMMMdd_hhmmsst}", DateTime.Now);
            }

            return m_root;
        }

        /// <summary>
        /// Copies the view model title into the editor on every resume, so a title kept across a
        /// pause (such as while the picker is open) is shown again. A blank title leaves the editor
        /// as it is.
        /// </summary>
        public override void OnResume() {
            if (!string.IsNullOrWhiteSpace(ViewModel.StateTitle)) {
                this.m_stateTitleEditor.Text = ViewModel.StateTitle;
            }
            base.OnResume();
        }

        public override void OnPause() {
            // Saves what was typed back into the view model before the fragment leaves the screen.
            // This is the counterpart of OnResume.
            this.ViewModel.StateTitle = this.m_stateTitleEditor.Text;
            base.OnPause();
        }

        /// <summary>
        /// Only the Done action hides the soft keyboard and clears focus. Returning false leaves
        /// the event unconsumed, so default handling still runs.
        /// </summary>
        public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e) {
            if (actionId == ImeAction.Done) {
                var inputMethodManager = (InputMethodManager)this.Context.GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(this.m_stateTitleEditor.WindowToken, 0);
                this.m_stateTitleEditor.ClearFocus();
            }
            return false;
        }

        public void OnClick(AView itemView) {
            ParentFragment.ChildFragmentManager.PopBackStack();
        }

        /// <summary>
        /// Asks the system for any openable content, hinting at the two MIME types listed. The
        /// result comes back to OnActivityResult under IMPORT_FILE_REQUEST_CODE.
        /// </summary>
        public void PickFileToImport() {
            var intent = new Intent(Intent.ActionGetContent);
            intent.AddCategory(Intent.CategoryOpenable);
            intent.SetType("*/*");
            intent.PutExtra(Intent.ExtraMimeTypes, new[] { "application/octet-stream", "application/x-sqlite3"} );
            intent.PutExtra("android.content.extra.SHOW_ADVANCED", true);
            StartActivityForResult(intent, IMPORT_FILE_REQUEST_CODE);
        }

        /// <summary>
        /// Finishes the File option. It copies the picked content into a new ".ivs" temp file in
        /// the cache directory, sets that path as ImportFilePath, creates the state, then deletes
        /// the temp file and closes the dialog.
        /// </summary>
        public void CompleteFileImport(Intent result) {
            var tempFile = Java.IO.File.CreateTempFile("import", ".ivs", Context.CacheDir);
            // CreateTempFile has already created an empty file, so FileMode.Open succeeds and the
            // copy writes into it from the start.
            using (var tempStream = new FileStream(tempFile.AbsolutePath, FileMode.Open, FileAccess.Write)) {
                using (var sourceStream = Context.ContentResolver.OpenInputStream(result.Data)) {
                    sourceStream.CopyTo(tempStream);
                }
            }

            ViewModel.ImportFilePath = tempFile.AbsolutePath;

            // The suggested name is the picked file's name without its extension. If the lookup
            // throws, null is passed on as the suggestion.
            string suggestedName = null;
            try {
                suggestedName =  Path.GetFileNameWithoutExtension(FileBrowser.GetFileNameFromContentUri(result.Data));
            } catch {
                // the file name is just a nice to have, but not specifically necessary.
            }
            // The temp file still exists while AddStateFromOptions runs; it is deleted only
            // afterwards.
            var newStatePath = this.ViewModel.AddStateFromOptions(suggestedName);
            // A null path leaves the current user state database unchanged. The dialog is
            // dismissed either way.
            if (newStatePath != null) {
                AppResources.ConfigurationManager.ChangeUserStateDatabasePath(newStatePath);
            }
            tempFile.Delete();
            ((AndroidX.Fragment.App.DialogFragment)ParentFragment).Dismiss();
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent result) {
            // Only a successful pick with this request code imports. A cancelled picker leaves the
            // dialog open on this screen.
            if (requestCode == IMPORT_FILE_REQUEST_CODE && resultCode == (int)Result.Ok) {
                this.CompleteFileImport(result);
            }
        }

        #region "Nested Classes"
        /// <summary>
        /// Binds each quickstart option to a title and description row and handles row taps. It
        /// keeps the RecyclerView it is attached to, so a tapped view can be mapped back to a
        /// position.
        /// </summary>
        public class CreationOptionsAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter, AView.IOnClickListener {
            private readonly StateManagerViewModel m_viewModel;
            private readonly CreateStateFragment m_fragment;
            private AndroidX.RecyclerView.Widget.RecyclerView m_recyclerView;

            public CreationOptionsAdapter(CreateStateFragment fragment, StateManagerViewModel viewModel) {
                m_fragment = fragment;
                m_viewModel = viewModel;
            }

            /// <summary>
            /// The count reads the view model's list live, so changes to that list need a notify
            /// call before they show.
            /// </summary>
            public override int ItemCount => m_viewModel.QuickstartOptions.Count;

            private StateCreationOption GetItem(int position) {
                return m_viewModel.QuickstartOptions[position];
            }

            public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position) {
                if (holder is CreationOptionsViewHolder optionsViewHolder) {
                    var option = GetItem(position);
                    optionsViewHolder.Title.Text = option.Title;
                    optionsViewHolder.Description.Text = option.Description;
                }
            }

            public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) {
                AView itemView = LayoutInflater.From(m_fragment.Context).Inflate(Resource.Layout.CreationOption_Item, parent, false);
                // Every row shares this adapter as its click listener; OnClick works out which row
                // was hit from the view.
                itemView.SetOnClickListener(this);
                return new CreationOptionsViewHolder(itemView);
            }

            /// <summary>
            /// The view type is the option's template type cast to int. OnCreateViewHolder ignores
            /// it and inflates the same layout for every type.
            /// </summary>
            public override int GetItemViewType(int position) {
                return (int)GetItem(position).Type;
            }

            public override void OnAttachedToRecyclerView(AndroidX.RecyclerView.Widget.RecyclerView recyclerView) {
                base.OnAttachedToRecyclerView(recyclerView);
                m_recyclerView = recyclerView;
            }
            public void OnClick(AView itemView) {
                // A tap that arrives before the adapter is attached to a RecyclerView does
                // nothing.
                if (m_recyclerView != null) {
                    var position = m_recyclerView.GetChildLayoutPosition(itemView);
                    var item = GetItem(position);
                    m_fragment.ViewModel.SelectedOption = item;
                    m_fragment.ViewModel.StateTitle = m_fragment.m_stateTitleEditor.Text;
                    // Title validation comes first for every option type. On a non-null warning
                    // the alert is shown and nothing more happens, though SelectedOption and
                    // StateTitle have already been updated.
                    var titleWarning = m_fragment.ViewModel.ValidateStateTitle(m_fragment.ViewModel.StateTitle);
                    if (titleWarning != null) {
                        Popupper.Alert(Strings.T("StateManager_InvalidStateOptions"), titleWarning, Strings.T("Ok"));
                        return;
                    }
                    switch (item.Type) {
                        // Pushes the options screen into the parent's container and adds it to the
                        // back stack, so its back arrow returns here with the same view model.
                        case StateTemplateType.IPAPIMTesting: {
                            var optionsFragment = new IPAPIMTestingStateOptionsFragment {
                                ViewModel = m_fragment.ViewModel
                            };
                            var ft = m_fragment.ParentFragment.ChildFragmentManager.BeginTransaction();
                            ft.Replace(Resource.Id.FragmentContainer, optionsFragment);
                            ft.AddToBackStack(null);
                            ft.Commit();
                        } break;
                        case StateTemplateType.File: {
                            m_fragment.ViewModel.SelectedOption = item;
                            m_fragment.ViewModel.StateTitle = m_fragment.m_stateTitleEditor.Text;
                            // Creation continues in CompleteFileImport once the picker returns a
                            // result.
                            m_fragment.PickFileToImport();
                        } break;
                        default: {
                            // Other option types need no further input. Validate checks the whole
                            // option set; on success the state is created and the dialog closes,
                            // otherwise the error is shown and this screen stays.
                            string error = m_fragment.ViewModel.Validate();
                            if (error == null) {
                                var newStatePath = this.m_fragment.ViewModel.AddStateFromOptions();
                                if (newStatePath != null) {
                                    AppResources.ConfigurationManager.ChangeUserStateDatabasePath(newStatePath);
                                }
                                ((AndroidX.Fragment.App.DialogFragment)m_fragment.ParentFragment).Dismiss();
                            } else {
                                Popupper.Alert(Strings.T("StateManager_InvalidStateOptions"), error, Strings.T("Ok"));
                            }
                        } break;
                    }
                }
            }
        }

        /// <summary>
        /// Caches a row's Title and Description views, so binding doesn't search the layout each
        /// time.
        /// </summary>
        public class CreationOptionsViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder {
            public TextView Title { get; private set; }
            public TextView Description { get; private set; }

            public CreationOptionsViewHolder(AView itemView) : base(itemView) {
                Title = itemView.FindViewById<TextView>(Resource.Id.Title);
                Description = itemView.FindViewById<TextView>(Resource.Id.Description);
            }
        }
        #endregion
    }
}
