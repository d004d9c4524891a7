/*
 * Shows two pickers bound to an AddTestViewModel: one for the instrument, and one for the test
 * type, whose items are shown through a long-name converter. The dialog refreshes the instrument
 * list each time it opens, and OK runs the add command. Cancel puts both selections back through
 * the base dialog's kept settings.
 */
using Gardezo.Platform;
using Gardezo.UnifyMobile.Views.Controls;
using Gardezo.UnifyShared.ViewModels;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views.Dialogs
{
    /// <summary>
    /// Picks an instrument and a test type; OK adds the test.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AddTestDialog : Dialog
    {
        private readonly AddTestViewModel m_vm;

        public AddTestDialog(AddTestViewModel vm, DialogLayout layout) : base(layout, vm)
        {
            Keep(vm, nameof(AddTestViewModel.SelectedInstrument), nameof(AddTestViewModel.SelectedTestType));
            m_vm = vm;
            Title = Strings.T("AddTest");
            Body = new StackLayout
            {
                Children =
                {
                    Choice("Instrument", nameof(AddTestViewModel.Instruments), nameof(AddTestViewModel.SelectedInstrument)),
                    Choice("TestType", nameof(AddTestViewModel.TestTypes), nameof(AddTestViewModel.SelectedTestType), new Converters.InstrumentTypeToLongNameConverter()),
                },
            };
        }

        /// <summary>
        /// Lists the instruments reachable now.
        /// </summary>
        protected override void OnOpened()
        {
            // This runs after the base class has recorded the kept selections, so Cancel also
            // undoes any selection change the refresh makes.
            m_vm.RefreshCommand.Execute(null);
        }

        protected override void OnConfirmed()
        {
            // When the command refuses, nothing is added, but the dialog still closes because
            // validation has already passed.
            if (m_vm.AddCommand.CanExecute(null))
            {
                m_vm.AddCommand.Execute(null);
            }
        }
    }
}
