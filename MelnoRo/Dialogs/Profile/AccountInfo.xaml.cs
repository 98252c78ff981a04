/*
 * Code-behind for the account-information form. When a field loses focus, it reads the text and
 * password boxes and passes their values to the AccountInfoViewModel's validation methods.
 * ConfirmFields copies the typed passwords into the view model. It listens for PropertyChanged on
 * whichever view model is currently the DataContext, and clears the secret-answer box when the
 * secret question changes. These handlers cast DataContext to AccountInfoViewModel, so they rely
 * on one being set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
namespace MelnoRo.Dialogs.Profile
{
    /// <summary>
    /// Interaction logic for AccountInfo.xaml
    /// </summary>
    public partial class AccountInfo : UserControl
    {
        /// <summary>
        /// Holds the view model's SecretQuestionAnswer as it was when that view model became the
        /// DataContext.
        /// </summary>
        string _originalSecretAnswer = string.Empty;
        public AccountInfo()
        {
            InitializeComponent();
            
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(AccountInfo_DataContextChanged);
        }

        void AccountInfo_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each change moves the handler from the old view model to the new one; any other
            // value, including null, leaves it unsubscribed.
            var oldVm = e.OldValue as AccountInfoViewModel;
            if (oldVm != null)
                oldVm.PropertyChanged -= vm_PropertyChanged;
            var vm =this.DataContext as AccountInfoViewModel;
            if (vm == null)
                return;
            vm.PropertyChanged += new PropertyChangedEventHandler(vm_PropertyChanged);
            _originalSecretAnswer = vm.SecretQuestionAnswer;
        }

        void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SecretQuestion")
            {
                // This stops the box from still showing an answer typed for the previous question.
                SecretAnswerTextBox.Password = string.Empty;
            }
        }

        /// <summary>
        /// Copies the entered passwords to the view model when a password was typed.
        /// </summary>
        public void ConfirmFields()
        {
            var vm =this.DataContext as AccountInfoViewModel;

            // An empty password box leaves the view model's Password and ConfirmedPassword as they
            // were.
            if (this.PasswordTextBox.Password.Length > 0)
            {
                vm.Password = PasswordTextBox.Password;
                vm.ConfirmedPassword = ConfirmPasswordTextBox.Password;
            }
        }

        private void TextBox_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // PasswordBox does not derive from TextBox, so it needs its own check before
            // SelectAll.
            if (sender is TextBox)
                ((TextBox)sender).SelectAll();
            else
            {
                if (sender is PasswordBox)
                    ((PasswordBox)sender).SelectAll();
            }
        }

        private void EmailTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as AccountInfoViewModel;
            // Until the confirmation box has text, only the single address is checked. This avoids
            // reporting a mismatch before the user has reached the second field.
            if (string.IsNullOrEmpty(ConfirmEmailTextBox.Text))
                vm.ValidateEmail(EmailTextBox.Text);
            else
                vm.ValidateEmail(EmailTextBox.Text, ConfirmEmailTextBox.Text);
        }

        private void ConfirmEmailTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as AccountInfoViewModel;
            vm.ValidateEmail(EmailTextBox.Text, ConfirmEmailTextBox.Text);
        }

        private void PasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as AccountInfoViewModel;
            // Follows the same rule as the email fields: the pair is compared only once the
            // confirmation password has been typed.
            if (string.IsNullOrEmpty(ConfirmPasswordTextBox.Password))
                vm.ValidatePassword(PasswordTextBox.Password);
            else
                vm.ValidatePassword(PasswordTextBox.Password, ConfirmPasswordTextBox.Password);
        }

        private void ConfirmPasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as AccountInfoViewModel;
            vm.ValidatePassword(PasswordTextBox.Password, ConfirmPasswordTextBox.Password);
        }

        private void SecretQuestionAnswerTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as AccountInfoViewModel;
            // The secret answer is entered in a PasswordBox, so its value is read from Password
            // rather than Text.
            vm.ValidateSecretQuestionAnswer(SecretAnswerTextBox.Password);
        }
    }
}
