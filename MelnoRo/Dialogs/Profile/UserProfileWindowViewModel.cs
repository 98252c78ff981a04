/*
 * Drives a single profile dialog that either walks a new user through registration or edits an
 * existing account, swapping one child view at a time into the window's ControlArea. The number in
 * _currentStep selects what Navigate shows: steps 1–6 form the wizard, 11 is the edit summary,
 * 12–14 are sub-editors opened from that summary, and 15 saves edits. Each Configure method sets
 * the header text, button captions and commands, and places a view bound to a view model obtained
 * from UserProfileViewModel. The Next and X commands are replaced as steps change, so what a
 * button does depends on the last step shown.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MelnoRo.SessionManagement;
using MelnoRo.DataAccess.DataTransferObjects;
using RalmeNo.Utilities;

namespace MelnoRo.Dialogs.Profile
{
    public class UserProfileWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// The wizard flag picks the entry step. True starts at step 1 with a Previous command.
        /// False starts at the edit summary (step 11), leaving PreviousCommand null and the left
        /// caption unset. The window must be stored before the final Navigate call, because every
        /// step clears and fills its ControlArea.
        /// </summary>
        public UserProfileWindowViewModel(Boolean useWizard, ProfileWindow window)
        {
            CloseCommand = new RelayCommand(OnClose);
            CloseXCommand = new RelayCommand(OnCloseWindowClicked);

            _useWizard = useWizard;
            if (useWizard)
            {
                PreviousCommand = new RelayCommand(OnPreviousCommand, OnPreviousCommandCanExecute);
                LeftButtonContent = "Previous";
                RightButtonContent = "Next";
                _currentStep = 1;
            }
            else
            {
                RightButtonContent = "Finish";
                _currentStep = 11;
            }
            NextCommand = new RelayCommand(OnNextCommand, OnNextCommandCanExecute);

            EditPersonalCommand = new RelayCommand(OnEditPersonal);
            EditAccountCommand = new RelayCommand(OnEditAccount);
            EditProfessionalCommand = new RelayCommand(OnEditProfessional);

            _window = window;

            Navigate(_currentStep);
        }

        /// <summary>
        /// Set only after the account service reports a successful creation in step 2 or 3. It
        /// stays false when creation fails or is never attempted.
        /// </summary>
        public Boolean AccountCreated { get { return _accountCreated; } }

        public String RecordSourceSystem { get; set; }

        #region Locals
        private Boolean _useWizard;
        /// <summary>
        /// Wizard steps use 1–6 and the edit summary uses 11. Handlers set 12–15 just before
        /// calling Navigate, which then turns 12–14 back into 11 and 15 into 6.
        /// </summary>
        private int _currentStep;
        private Boolean _accountCreated = false;

        private RelayCommand _previousCommand;
        private RelayCommand _nextCommand;
        private RelayCommand _closeCommand;
        private RelayCommand _closeXCommand;
        private ProfileWindow _window;
        private PersonalInfoViewModel _personalVM;
        private AccountInfoViewModel _accountVM;
        private ProfessionalInfoViewModel _professionalVM;
        private UserProfileViewModel _profileVM;

        private String _title = "Account Registration";
        private String _subTitle = "Update your Sweets account.";
        private String _instructions = String.Empty;

        private String _leftButtonContent;
        private String _rightButtonContent;
        private Visibility _leftButtonVisibility;
        private Visibility _rightButtonVisibility;

        /// <summary>
        /// The child view model whose view is shown, or null on summary and message steps.
        /// validate, IsDirty, OnClose and CancelChanges consult it, and ClearPreviousStep resets it
        /// on every navigation.
        /// </summary>
        private INavigable _currentViewModel;
        #endregion

        #region Public Properties
        public String Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        public String SubTitle
        {
            get { return _subTitle; }
            set
            {
                if (_subTitle != value)
                {
                    _subTitle = value;
                    OnPropertyChanged("SubTitle");
                }
            }
        }

        public String Instructions
        {
            get { return _instructions; }
            set
            {
                if (_instructions != value)
                {
                    _instructions = value;
                    OnPropertyChanged("Instructions");
                }
            }
        }

        public String LeftButtonContent
        {
            get { return _leftButtonContent; }
            set
            {
                if (_leftButtonContent != value)
                {
                    _leftButtonContent = value;
                    OnPropertyChanged("LeftButtonContent");
                }
            }
        }

        public String RightButtonContent
        {
            get { return _rightButtonContent; }
            set
            {
                if (_rightButtonContent != value)
                {
                    _rightButtonContent = value;
                    OnPropertyChanged("RightButtonContent");
                }
            }
        }

        public Visibility LeftButtonVisibility
        {
            get { return _leftButtonVisibility; }
            set
            {
                if (_leftButtonVisibility != value)
                {
                    _leftButtonVisibility = value;
                    OnPropertyChanged("LeftButtonVisibility");
                }
            }
        }

        public Visibility RightButtonVisibility
        {
            get { return _rightButtonVisibility; }
            set
            {
                if (_rightButtonVisibility != value)
                {
                    _rightButtonVisibility = value;
                    OnPropertyChanged("RightButtonVisibility");
                }
            }
        }

        /// <summary>
        /// Returns the account view model a step has already assigned. If there is none yet, it
        /// creates a standalone one marked all-valid. Steps 1, 11 and 15 overwrite the field later.
        /// </summary>
        public AccountInfoViewModel AccountInfo
        {
            get
            {
                if (_accountVM != null)
                {
                    return _accountVM;
                }
                _accountVM = new AccountInfoViewModel();
                _accountVM.AllFiledsAreValid = true;
                return _accountVM;
            }
        }

        public RelayCommand PreviousCommand
        {
            get { return _previousCommand; }
            set
            {
                if (_previousCommand != value)
                {
                    _previousCommand = value;
                    this.OnPropertyChanged("PreviousCommand");
                }
            }
        }

        public RelayCommand NextCommand
        {
            get { return _nextCommand; }
            set
            {
                if (_nextCommand != value)
                {
                    _nextCommand = value;
                    this.OnPropertyChanged("NextCommand");
                }
            }
        }

        public RelayCommand CloseCommand
        {
            get { return _closeCommand; }
            set
            {
                if (_closeCommand != value)
                {
                    _closeCommand = value;
                    this.OnPropertyChanged("CloseCommand");
                }
            }
        }

        public RelayCommand CloseXCommand
        {
            get { return _closeXCommand; }
            set
            {
                if (_closeXCommand != value)
                {
                    _closeXCommand = value;
                    this.OnPropertyChanged("CloseXCommand");
                }
            }
        }

        public RelayCommand EditPersonalCommand { get; set; }
        public RelayCommand EditAccountCommand { get; set; }
        public RelayCommand EditProfessionalCommand { get; set; }
        #endregion

        #region CommandHandlers
        protected void OnPreviousCommand(object source)
        {
            _currentStep--;
            Navigate(_currentStep);
        }

        protected void OnNextCommand(object source)
        {
            // Advances only when the shown child view model validates. With no child view, as on
            // summary steps, validate returns true and Next always moves on.
            if (validate())
            {
                _currentStep++;
                Navigate(_currentStep);

            }
        }

        protected Boolean OnPreviousCommandCanExecute()
        {
            // Previous is disabled on the first step. Only the wizard branch of the constructor
            // wires this predicate.
            return _currentStep > 1;
        }

        protected Boolean OnNextCommandCanExecute()
        {
            // Next stays enabled at step 1 and at 11 or above, and is disabled for steps 2–10.
            // Several steps replace NextCommand with a command that has no predicate. For example,
            // step 4 installs a plain OnNextCommand, so its Finish button moves on to step 5.
            return (_currentStep < 2 || _currentStep >= 11);
        }

        void OnEditPersonal(object source)
        {
            // Steps 12–14 open a sub-editor from the summary. Navigate resets _currentStep to 11
            // afterwards, so IsDirty and OnClose treat the editor as part of the summary.
            _currentStep = 12;
            Navigate(_currentStep);
        }

        void OnEditAccount(object source)
        {
            _currentStep = 13;
            Navigate(_currentStep);
        }

        void OnEditProfessional(object source)
        {
            _currentStep = 14;
            Navigate(_currentStep);
        }

        void OnFinish(object source)
        {
            // _currentStep is 15 while ConfigureStep15 runs, so its OnClose call closes the
            // window. Navigate then sets the value to 6.
            _currentStep = 15;
            Navigate(_currentStep);
        }

        void OnSubmit(object source)
        {
            // A sub-editor submit happens with _currentStep at 11. The wizard goes back to the
            // confirmation summary (step 4), while edit mode goes straight to saving (step 15).
            // Invalid input keeps the editor open.
            if (validate())
            {
                if (_useWizard)
                {
                    _currentStep = 4;
                }
                else
                {
                    _currentStep = 15;
                }
                Navigate(_currentStep);
            }
        }

        void OnCloseWindowClicked(object source)
        {
            // Any step other than the edit summary counts as dirty, so pressing X partway through
            // the wizard asks for confirmation. A declined dialog leaves the window open.
            if (IsDirty())
            {
                ConfirmationDialog diag = new ConfirmationDialog();
                diag.Owner = _window;
                if (diag.ShowDialog().Value)
                {
                    OnClose(source);
                }
            }
            else
            {
                OnClose(source);
            }
        }

        /// <summary>
        /// At step 11 the answer comes from the open sub-editor if there is one, otherwise from the
        /// whole profile view model, which ConfigureStep11 has loaded by then.
        /// </summary>
        private Boolean IsDirty()
        {
            if (_currentStep != 11)
            { 
                return true;
            }
            else if (_currentViewModel != null)
            {
                return _currentViewModel.IsDirty();
            }
            else
            {
                return _profileVM.IsDirty();
            }
        }

        void OnClose(object source)
        {
            // A sub-editor is open only when the step is 11 and a child view model is set. In that
            // case Close discards its edits, restoring the state saved on entry, and redraws the
            // summary instead of closing. Every other case closes the window.
            if (_currentStep == 11 && _currentViewModel != null)
            {
                CancelChanges();
                Navigate(_currentStep);
            }
            else
            {
                _window.Close();
            }
        }

        private Boolean validate()
        {
            if (_currentViewModel != null)
            {
                return _currentViewModel.Validate();
            }
            return true;
        }

        #endregion

        #region Public Methods
        public void CancelChanges()
        { 
            // Unsaved changes have been made, need to discard edits
            if (_currentViewModel != null)
            {
                _currentViewModel.CancelChanges();
            }
        }

        public void Navigate(int step)
        {
            // Clearing first means every step starts with an empty ControlArea and no child view
            // model. Step numbers without a branch (7–10, or above 15) leave the area empty.
            ClearPreviousStep();
            if (step == 1)          { ConfigureStep1(); }   // Initial ViewModel/Control
            else if (step == 2)     { ConfigureStep2(); }   
            else if (step == 3)     { ConfigureStep3(); }   // After successful Creation of the profile
            else if (step == 4)     { ConfigureStep4(); }
            else if (step == 5)     { ConfigureStep5(); }   // Enter Professional Info ViewModel/Control
            else if (step == 6)     { ConfigureStep6(); }   // Used to denote that the profile window is done
            else if (step == 11)    { ConfigureStep11(); }  // Initial ViewModel/Control for Edit Profile Window
            else if (step == 12)
            {                                   
                ConfigureStep12();              // Editing Personal Info ViewModel/Control from Edit Profile Window
                _currentStep = 11;              // don't actually want to move past this view
            }
            else if (step == 13)
            {                                   
                ConfigureStep13();              // Editing Account Info ViewModel/Control from Edit Profile Window
                _currentStep = 11;              // don't actually want to move past this view
            }
            else if (step == 14)
            {                                   
                ConfigureStep14();              // Editing Professional Info ViewModel/Control from Edit Profile Window
                _currentStep = 11;              // don't actually want to move past this view
            }
            else if (step == 15)
            {                                   
                ConfigureStep15();              // After successful edit of the profile
                _currentStep = 6;
            }
        }

        private void ClearPreviousStep()
        {
            // Removes the previous step's view. Steps 1, 4, 5 and 11–14 each add one new view;
            // steps 2, 3, 6 and 15 add none.
            _window.ControlArea.Children.Clear();
            _currentViewModel = null;
        }

        private void ConfigureStep1()
        {
            Title = "Account Registration";
            SubTitle = "Step 1: Create Account";
            Instructions = "* indicates mandatory fields.";
            RightButtonContent = "Create Account";
            HideLeftButton();

            // The profile view model is kept across wizard steps, so going back to step 1 shows
            // the data already entered instead of a blank form.
            if (_profileVM == null) { _profileVM = new UserProfileViewModel(); }

            _accountVM = _profileVM.GetAccountViewModel();
            _currentViewModel = _accountVM;
            UserControl uc = CreateControl(_accountVM);
            _window.ControlArea.Children.Add(uc);
        }

        private void ConfigureStep2()
        {
            Title = "Account Registration";
            SubTitle = "Step 2: Email Verification";
            Instructions = "We just sent you an Email. Please click the link in the email to verify your account.";
            RightButtonContent = "DONE";
            HideLeftButton();

            // From here both buttons only close. At step 2 there is no child view model, so
            // OnClose closes the window.
            NextCommand = new RelayCommand(OnClose);
            CloseXCommand = new RelayCommand(OnClose);

            AccountManager mgr = new AccountManager();
            // The account is created as soon as step 2 is entered, tagged with RecordSourceSystem.
            // On success AccountManager also stores the new session. A failure only changes the
            // header text, and Done still closes the window.
            AccountTO newAccount = mgr.CreateNewAccount(_profileVM.ToAccount(RecordSourceSystem));
            if (newAccount == null || !newAccount.Successful)
            {
                Title = "Error Creating Profile information";
                SubTitle = String.Empty;
                Instructions = "An error occurred while creating your profile information." + Environment.NewLine + Environment.NewLine +
                                "Please try again in a few minutes.";
            }
            else 
            { 
                _accountCreated = true;
            }
        }

        private void ConfigureStep5()
        {
            Title = "Account Registration";
            SubTitle = "Step 3: Enter Your Professional Profile";
            Instructions = "Tell us about your business so we can provide products and content tailored for you.";
            // Shows the professional editor. Its view model becomes current, so Next validates it
            // before moving on.
            _professionalVM = _profileVM.GetProfessionalViewModel();
            _currentViewModel = _professionalVM;
            UserControl uc = CreateControl(_professionalVM);
            _window.ControlArea.Children.Add(uc);
        }

        private void ConfigureStep4()
        {
            Title = "Account Registration";
            SubTitle = "Step 4: Confirm Your Account";
            Instructions = "Thank you for creating an account with Sweets. To complete your registration, please review your account information and click Finish below.";
            // Shows the whole-profile summary. The edit commands and a predicate-free Next are
            // installed here, and Next moves to step 5 because there is nothing to validate.
            UserControl uc = CreateControl(_profileVM);
            _window.ControlArea.Children.Add(uc);
            RightButtonContent = "Finish";
            HideLeftButton();
            EditPersonalCommand = new RelayCommand(OnEditPersonal);
            EditAccountCommand = new RelayCommand(OnEditAccount);
            EditProfessionalCommand = new RelayCommand(OnEditProfessional);
            NextCommand = new RelayCommand(OnNextCommand);
        }

        private void ConfigureStep3()
        {
            Title = "Profile information saved";
            SubTitle = String.Empty;
            Instructions = "Your Sweets account has been created. Please close the window to return to your project.";
            RightButtonContent = "Close";
            HideLeftButton();

            NextCommand = new RelayCommand(OnClose);
            CloseXCommand = new RelayCommand(OnClose);
            AccountManager mgr = new AccountManager();
            // Same creation and error handling as step 2, but with a Close caption and no record
            // source system taken from the property.
            AccountTO newAccount = mgr.CreateNewAccount(_profileVM.ToAccount(""));
            if (newAccount == null || !newAccount.Successful)
            {
                Title = "Error Creating Profile information";
                SubTitle = String.Empty;
                Instructions = "An error occurred while creating your profile information." + Environment.NewLine + Environment.NewLine +
                                "Please try again in a few minutes.";
            }
            else
            {
                _accountCreated = true;
            }
        }

        private void ConfigureStep6()
        {
            // Closes the window and drops the reference to it.
            _window.Close();
            _window = null;
        }

        private void ConfigureStep11()
        {
            Title = "Edit Profile";
            SubTitle = "Update your Sweets account.";
            Instructions = "";
            // The account is fetched only on the first visit. Returning from a sub-editor reuses
            // the cached view models, so unsaved edits stay visible in the summary.
            if (_profileVM == null)
            {
                AccountManager mgr = new AccountManager();
                AccountTO account = mgr.GetAccount();
                // A missing account, or one without a last name, aborts. OnClose(null) closes the
                // window because _currentViewModel was just cleared, and the early return skips
                // adding a view.
                if (account == null || account.LastName == null)
                {
                    MessageBox.Show("Error retrieving account information.");
                    OnClose(null);
                    _window = null;
                    return;
                }
                _profileVM = new UserProfileViewModel(account);
                _accountVM = _profileVM.GetAccountViewModel();
                _personalVM = _profileVM.GetPersonalViewModel();
                _professionalVM = _profileVM.GetProfessionalViewModel();
            }
            UserControl uc = CreateControl(_profileVM);
            _window.ControlArea.Children.Add(uc);
            RightButtonContent = "Finish";
            HideLeftButton();
            // Finish leads to step 15, which calls the service only if something changed.
            NextCommand = new RelayCommand(OnFinish);
        }

        private void ConfigureStep12()
        {
            Title = "Update Profile";
            SubTitle = "Edit Your Personal Information";
            Instructions = "To make changes to your personal information, enter your changes below and click Submit. Fields marked with an asterisk(*) are required.";
            RightButtonContent = "Submit";
            NextCommand = new RelayCommand(OnSubmit);
            UserControl uc = CreateControl(_accountVM); // As of now, there is personal information on the account
            _currentViewModel = _accountVM;
            // The snapshot taken here is what CancelChanges restores when the user closes the
            // sub-editor instead of submitting.
            _currentViewModel.SaveState();
            _window.ControlArea.Children.Add(uc);
        }

        private void ConfigureStep13()
        {
            Title = "Update Profile";
            SubTitle = "Edit Your Account Information";
            Instructions = "To make changes to your user name or password, enter your changes below and click Submit.";
            RightButtonContent = "Submit";
            NextCommand = new RelayCommand(OnSubmit);
            UserControl uc = CreateControl(_accountVM);
            _currentViewModel = _accountVM;
            _currentViewModel.SaveState();
            _window.ControlArea.Children.Add(uc);
        }

        private void ConfigureStep14()
        {
            Title = "Update Profile";
            SubTitle = "Edit Your Professional Information";
            Instructions = "To make changes to your professional information, enter your changes below and click Submit. Fields marked with an asterisk(*) are required.";
            RightButtonContent = "Submit";
            NextCommand = new RelayCommand(OnSubmit);
            UserControl uc = CreateControl(_professionalVM);
            _currentViewModel = _professionalVM;
            _currentViewModel.SaveState();
            _window.ControlArea.Children.Add(uc);
        }

        private void ConfigureStep15()
        {
            Title = "Profile information saved";
            SubTitle = String.Empty;
            Instructions = "Your profile information has been updated. Please close the window to return to your project.";
            RightButtonContent = "Close";

            NextCommand = new RelayCommand(OnClose);
            CloseXCommand = new RelayCommand(OnClose);
            
            // When nothing changed there is no service call. OnClose runs with _currentStep still
            // at 15 and closes the window.
            if (_profileVM.IsDirty())
            { 
                AccountManager mgr = new AccountManager();
                AccountTO account = mgr.GetAccount();
                _accountVM = _profileVM.GetAccountViewModel();
                // A fresh copy of the account is fetched from the service and overlaid with the
                // edits, so fields the dialog does not show keep their stored values. Without it
                // nothing is saved and the error below is shown.
                AccountTO updatedAccount = null;
                if (account != null && account.Successful)
                {
                    _accountVM.PopulateAccount(account);
                    updatedAccount = mgr.SaveAccount(account);
                }

                // Both a failed fetch (updatedAccount stays null) and a failed save end here. The
                // window stays on the error text with a Close button.
                if (updatedAccount == null || !updatedAccount.Successful)
                {
                    Title = "Error Saving Profile information";
                    SubTitle = String.Empty;
                    Instructions = "An error occurred while saving your profile information." + Environment.NewLine + Environment.NewLine +
                                    "Please try again in a few minutes.";
                }

            }
            else
            {
                OnClose(null);
            }
            
        }

        private void HideLeftButton()
        {
            LeftButtonVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// The overload is chosen by the static type of the argument. Each overload creates a fresh
        /// view with the given view model as its DataContext.
        /// </summary>
        internal UserControl CreateControl(UserProfileViewModel vm)
        {
            UserProfile up = new UserProfile();
            up.DataContext = vm;
            return up;
        }

        internal UserControl CreateControl(PersonalInfoViewModel vm)
        {
            PersonalInfo pi = new PersonalInfo();
            pi.DataContext = vm;
            return pi;
        }

        internal UserControl CreateControl(AccountInfoViewModel vm)
        {
            AccountInfo ai = new AccountInfo();
            ai.DataContext = vm;
            return ai;
        }

        internal UserControl CreateControl(ProfessionalInfoViewModel vm)
        {
            ProfessionalInfo pi = new ProfessionalInfo();
            pi.DataContext = vm;
            return pi;
        }
        #endregion
    }
}
