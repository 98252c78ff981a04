/*
 * User control for personal details that enables its state combo box only while the view model's
 * StateList has entries, and styles the state label as required to match. It tracks whichever view
 * model is its DataContext through PropertyChanged, and text boxes select all their text when they
 * gain keyboard focus.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelnoRo.Dialogs.Profile
{
    /// <summary>
    /// Interaction logic for PersonalInfo.xaml
    /// </summary>
    public partial class PersonalInfo : UserControl
    {
        public PersonalInfo()
        {
            InitializeComponent();

            // The handler is attached in the constructor so the first DataContext assignment is
            // already caught.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(PersonalInfo_DataContextChanged);
        }

        void PersonalInfo_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing from the old model keeps it from updating this control after it is
            // replaced.
            PersonalInfoViewModel oldVm = e.OldValue as PersonalInfoViewModel;
            if (oldVm != null)
                oldVm.PropertyChanged -= Vm_PropertyChanged;

            PersonalInfoViewModel vm = this.DataContext as PersonalInfoViewModel;

            if (vm != null)
                vm.PropertyChanged += new PropertyChangedEventHandler(Vm_PropertyChanged);
        }

        void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "StateList")
            {
                PersonalInfoViewModel vm = this.DataContext as PersonalInfoViewModel;

                // A null or empty StateList disables the combo box and drops the required marking,
                // while any entry enables both.
                if (vm.StateList == null || vm.StateList.Keys.Count == 0)
                {
                    StatesCombo.IsEnabled = false;
                    SetStateLabelStyle(false);
                }
                else
                {
                    StatesCombo.IsEnabled = true;
                    SetStateLabelStyle(true);
                }
            }
        }

        /// <summary>
        /// Sets the state label style depending if the field is required
        /// </summary>
        /// <param name="isRequired">Is the state required</param>
        private void SetStateLabelStyle(bool isRequired)
        {
            if (isRequired)
            {
                Style newStyle = this.TryFindResource("RequiredField") as Style;
                StatesLabel.Style = newStyle;
            }
            else
            {
                // Looking up by the label's type finds its default implicit style, or null if none
                // is found.
                Style newStyle = this.TryFindResource(StatesLabel.GetType()) as Style;
                StatesLabel.Style = newStyle;
            }
        }

        private void TextBox_PreviewGotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox txtBox = sender as TextBox;
                txtBox.SelectAll();
            }
        }
    }
}
