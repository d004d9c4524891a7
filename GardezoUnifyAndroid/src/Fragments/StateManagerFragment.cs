/*
 * Shows the saved user-state database files as a list, marks the one in use, and lets the user
 * switch to another file, delete a file, rename the current one, create a new one or share one.
 * The list adapter reads ViewModel.States directly each time it runs, so every file-system change
 * is followed by RefreshStateFileList and then NotifyDataSetChanged on the main thread. ViewModel
 * must be assigned before the fragment resumes. The fragment expects a parent fragment whose child
 * fragment manager holds the container, and choosing a row dismisses that parent as a
 * DialogFragment.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.ViewModels;
using System;
using System.IO;
using System.Threading.Tasks;
using static AndroidX.AppCompat.Widget.Toolbar;
using Path = System.IO.Path;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Gardezo.UnifyAndroid.Fragments
{
    public class StateManagerFragment : Fragment, IOnMenuItemClickListener
    {
        /// <summary>
        /// Assigned by the creator and passed on to CreateStateFragment, so both screens work on
        /// the same list.
        /// </summary>
        public StateManagerViewModel ViewModel { get; set; }

        private CoordinatorLayout m_root;
        private Toolbar m_toolbar;
        private RecyclerView m_statesList;
        private StatesAdapter m_statesAdapter;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            m_root = (CoordinatorLayout)inflater.Inflate(Resource.Layout.StateManager, container, false);
            m_toolbar = m_root.FindViewById<Toolbar>(Resource.Id.my_toolbar);
            m_statesList = m_root.FindViewById<RecyclerView>(Resource.Id.stateList);

            m_toolbar.Title = Strings.T("StateManager_Title");

            m_toolbar.InflateMenu(Resource.Menu.state_manager);
            // The three toolbar actions get translated titles and the secondary app colour as icon
            // tint.
            m_toolbar.Menu.FindItem(Resource.Id.rename_state).SetTitle(Strings.T("Rename")).TintIcon(new Color(ContextCompat.GetColor(Context, Resource.Color.appColorSecondary)));
            m_toolbar.Menu.FindItem(Resource.Id.create_state).SetTitle(Strings.T("Add")).TintIcon(new Color(ContextCompat.GetColor(Context, Resource.Color.appColorSecondary)));
            m_toolbar.Menu.FindItem(Resource.Id.share_state).SetTitle(Strings.T("Share")).TintIcon(new Color(ContextCompat.GetColor(Context, Resource.Color.appColorSecondary)));

            m_toolbar.SetOnMenuItemClickListener(this);

            LinearLayoutManager layoutManager = new LinearLayoutManager(Context);
            m_statesList.SetLayoutManager(layoutManager);

            SimpleDividerItemDecoration itemDecoration = new SimpleDividerItemDecoration(Context);
            m_statesList.AddItemDecoration(itemDecoration);

            m_statesAdapter = new StatesAdapter(this);
            m_statesList.SetAdapter(m_statesAdapter);

            return m_root;
        }

        public override void OnResume()
        {
            // The list is reloaded on each resume, so a state made in CreateStateFragment shows up
            // when the back stack returns here.
            ViewModel.RefreshStateFileList();
            m_statesAdapter.NotifyDataSetChanged();
            base.OnResume();
        }

        public bool OnMenuItemClick(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.rename_state:
                    // The continuation can run off the UI thread, so the list refresh is sent to
                    // the main thread.
                    PromptToEditStateFileTitle().ContinueWith((Task task) =>
                    {
                        AppResources.MainThreadDispatcher.Invoke(() =>
                        {
                            ViewModel.RefreshStateFileList();
                            m_statesAdapter.NotifyDataSetChanged();
                        });
                    });

                    return true;
                case Resource.Id.create_state:
                    CreateStateFragment createStateFragment = new CreateStateFragment()
                    {
                        ViewModel = ViewModel
                    };

                    // The create screen replaces this one in the parent's container; adding it to
                    // the back stack lets Back bring the list back.
                    FragmentTransaction transaction = ParentFragment.ChildFragmentManager.BeginTransaction();
                    transaction.Replace(Resource.Id.FragmentContainer, createStateFragment);
                    transaction.AddToBackStack(null);
                    transaction.Commit();

                    return true;
                case Resource.Id.share_state:
                    // Sharing goes through a separate StatesViewModel rather than this fragment's
                    // ViewModel.
                    new StatesViewModel().ShareState();

                    return true;
            }

            return false;
        }

        private async Task PromptToEditStateFileTitle()
        {
            // The prompt is pre-filled with the current file's name without its extension, and
            // each entry is checked by ValidateStateTitle.
            string fileName = Path.GetFileNameWithoutExtension(AppResources.ConfigurationManager.AppState.UserStateDatabaseFileName);
            string title = await AppResources.Popupper.PromptSingleLineTextInput(
                Strings.T("StateManager_RenameStatePrompt_Title"),
                Strings.T("StateManager_RenameStatePrompt_Message"),
                Strings.T("FileOperation_Rename"),
                Strings.T("Cancel"),
                x => new StateManagerViewModel().ValidateStateTitle(x),
                fileName);

            // A null title means the prompt was cancelled, and the file is left as it was.
            if (title != null)
            {
                AppResources.ConfigurationManager.RenameCurrentUserStateDatabasePath(title);
            }
        }

        public class StatesAdapter : RecyclerView.Adapter, View.IOnClickListener
        {
            private readonly StateManagerFragment m_fragment;
            private RecyclerView m_recyclerView;

            public StatesAdapter(StateManagerFragment fragment)
            {
                m_fragment = fragment;
            }

            /// <summary>
            /// Counting the view model's list directly keeps the adapter in step with the last
            /// refresh.
            /// </summary>
            public override int ItemCount => m_fragment.ViewModel.States.Count;

            private FileInfo GetItem(int position)
            {
                return m_fragment.ViewModel.States[position];
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                if (holder is StateItemViewHolder viewHolder)
                {
                    FileInfo item = GetItem(position);
                    // The full file name, extension included, is compared with the name in app
                    // state; a file "Survey.db" is shown as "Survey".
                    bool selected = item.Name == AppResources.ConfigurationManager.AppState.UserStateDatabaseFileName;
                    viewHolder.Title.Text = Path.GetFileNameWithoutExtension(item.Name);
                    viewHolder.Status.Text = Strings.T("Selected");
                    viewHolder.Status.Visibility = selected ? ViewStates.Visible : ViewStates.Gone;
                    // The row in use shows "Selected" and hides its delete button, so the current
                    // database cannot be deleted from this list.
                    viewHolder.Delete.Visibility = selected ? ViewStates.Gone : ViewStates.Visible;
                }
            }

            public override void OnAttachedToRecyclerView(RecyclerView recyclerView)
            {
                base.OnAttachedToRecyclerView(recyclerView);
                m_recyclerView = recyclerView;
            }

            /// <summary>
            /// One handler serves both row taps and delete-button taps, and the view's Id tells
            /// them apart.
            /// </summary>
            public void OnClick(View itemView)
            {
                if (m_recyclerView != null)
                {
                    View view = null;
                    if (itemView.Id == Resource.Id.deleteItemButton)
                    {
                        // The delete button sits inside the row's layout, so its parent is the
                        // view whose list position is looked up.
                        view = (RelativeLayout)itemView.Parent;
                    }

                    else
                    {
                        view = itemView;
                    }

                    int position = m_recyclerView.GetChildLayoutPosition(view);
                    FileInfo item = GetItem(position);
                    bool selected = item.Name == AppResources.ConfigurationManager.AppState.UserStateDatabaseFileName;

                    if (itemView.Id == Resource.Id.deleteItemButton)
                    {
                        // Deletion needs confirmation; the file is only removed when the prompt
                        // returns true.
                        AppResources.Popupper.Prompt(
                            Strings.T("StateManager_DeleteStatePrompt_Title"),
                            Strings.T("StateManager_DeleteStatePrompt_Message"),
                            Strings.T("Delete"),
                            Strings.T("Cancel")).ContinueWith((Task<bool> task) =>
                        {
                            if (task.Result)
                            {
                                // The prompt's continuation may run on a background thread, so the
                                // delete and the list refresh run on the main thread.
                                AppResources.MainThreadDispatcher.Invoke(() =>
                                {
                                    System.IO.File.Delete(item.FullName);

                                    m_fragment.ViewModel.RefreshStateFileList();
                                    m_fragment.m_statesAdapter.NotifyDataSetChanged();
                                });
                            }
                        });

                        return;
                    }

                    // Tapping the row already in use changes nothing; either way the parent dialog
                    // is then dismissed.
                    if (!selected)
                    {
                        AppResources.ConfigurationManager.ChangeUserStateDatabasePath(item.Name);
                    }
                    
                    ((DialogFragment)m_fragment.ParentFragment).Dismiss();
                }
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                View itemView = LayoutInflater.From(m_fragment.Context).Inflate(Resource.Layout.StateManagerListItem, parent, false);

                // The adapter listens on both the row and its delete button, which is why OnClick
                // checks the view Id.
                itemView.SetOnClickListener(this);

                ImageButton deleteButton = itemView.FindViewById<ImageButton>(Resource.Id.deleteItemButton);
                deleteButton.SetOnClickListener(this);

                return new StateItemViewHolder(itemView);
            }
        }

        /// <summary>
        /// Keeps the row's title, status label and delete button so binding does not search the
        /// view each time.
        /// </summary>
        public class StateItemViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title { get; private set; }
            public TextView Status { get; private set; }
            public ImageButton Delete { get; private set; }

            public StateItemViewHolder(View view) : base(view)
            {
                Title = view.FindViewById<TextView>(Resource.Id.topLabel);
                Status = view.FindViewById<TextView>(Resource.Id.description);
                Delete = view.FindViewById<ImageButton>(Resource.Id.deleteItemButton);
            }
        }
    }
}
