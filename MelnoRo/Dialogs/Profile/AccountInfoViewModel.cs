using System.Collections.Generic;
using MelnoRo.DataAccess.DataTransferObjects;
using RalmeNo.Utilities;

namespace MelnoRo.Dialogs.Profile
{
    /// <summary>
    /// Holds the sign-in part of the profile: the e-mail address used as user name, the password
    /// and the secret question with its answer. The password boxes of the view are not bound, so
    /// the view hands their text to the Validate methods, which keep the values and the result.
    /// </summary>
    public class AccountInfoViewModel : ViewModelBase, INavigable
    {
        private const string MASK = "********";

        /// <summary>
        /// Set by SaveState and cleared by CancelChanges. IsDirty treats null as nothing changed.
        /// </summary>
        private AccountInfoViewModel _memento;
        private Dictionary<string, string> _SecretQuestionList;
        private string _UserName = string.Empty, _Password = string.Empty, _ConfirmedPassword = string.Empty;
        private string _SecretQuestion = string.Empty, _SecretQuestionAnswer = string.Empty;
        private string _EmailErrorString = string.Empty, _PasswordErrorString = string.Empty, _SecretQuestionAnswerErrorString = string.Empty;
        private bool _emailIsValid, _passwordIsValid, _answerIsValid, _allFieldsAreValid;

        /// <summary>
        /// A holder of a stored account may leave the password and the answer empty to keep them.
        /// </summary>
        private bool _isExistingAccount;

        public AccountInfoViewModel()
        {
            LoadSecretQuestions();
            // The only listed question is preselected, so a new account starts with a code. The
            // field is set directly, as nothing listens yet.
            _SecretQuestion = "FAVORITE_SPORTS_TEAM";
        }

        /// <summary>
        /// Starts from the stored account, whose fields count as valid until the user changes them.
        /// </summary>
        public AccountInfoViewModel(AccountTO account)
            : this()
        {
            // This flag lets ValidatePassword accept an empty box for this account.
            _isExistingAccount = true;
            _UserName = account.UserName ?? string.Empty;
            // Only the first challenge is read. Without challenges, the default question stays and
            // the answer is empty.
            if (account.SecurityChallenges != null && account.SecurityChallenges.Length > 0)
            {
                // A null stored question stays null. FormattedSecretQuestion then finds no entry
                // and returns null.
                _SecretQuestion = account.SecurityChallenges[0].SecurityQuestion;
                _SecretQuestionAnswer = account.SecurityChallenges[0].Answer ?? string.Empty;
            }
            // A new account leaves these false, so its page fails Validate until every field has
            // been checked.
            _emailIsValid = _passwordIsValid = _answerIsValid = true;
            _allFieldsAreValid = true;
        }

        #region INavigable

        public bool Validate()
        {
            return AllFiledsAreValid;
        }

        public void SaveState()
        {
            // A shallow copy suffices: the fields read back are strings and bools, and later edits
            // replace strings rather than change them.
            _memento = (AccountInfoViewModel)MemberwiseClone();
        }

        public void CancelChanges()
        {
            // Needs a prior SaveState. Values go back through the properties so the view updates;
            // the flags are set directly, and only AllFiledsAreValid notifies.
            UserName = _memento._UserName;
            Password = _memento._Password;
            ConfirmedPassword = _memento._ConfirmedPassword;
            SecretQuestion = _memento._SecretQuestion;
            SecretQuestionAnswer = _memento._SecretQuestionAnswer;
            _emailIsValid = _memento._emailIsValid;
            _passwordIsValid = _memento._passwordIsValid;
            _answerIsValid = _memento._answerIsValid;
            AllFiledsAreValid = _memento._allFieldsAreValid;
            _memento = null;
        }

        public bool IsDirty()
        {
            if (_memento == null)
            {
                return false;
            }

            // ConfirmedPassword and the flags are not compared, so changing only the confirmation
            // does not count as a change.
            return _UserName != _memento._UserName || _Password != _memento._Password
                || _SecretQuestion != _memento._SecretQuestion || _SecretQuestionAnswer != _memento._SecretQuestionAnswer;
        }

        #endregion

        #region Validation

        /// <summary>
        /// The address becomes the user name; it needs an "@" and a ".", as the login does.
        /// </summary>
        public void ValidateEmail(string email)
        {
            // A null address becomes empty, which fails the check below.
            UserName = email ?? string.Empty;
            _emailIsValid = UserName.Contains("@") && UserName.Contains(".");
            EmailErrorString = _emailIsValid ? string.Empty : "Please enter a valid email address.";
            UpdateAllFieldsAreValid();
        }

        public void ValidateEmail(string email, string confirmedEmail)
        {
            ValidateEmail(email);
            if (_emailIsValid && UserName != confirmedEmail)
            {
                _emailIsValid = false;
                EmailErrorString = "The email addresses do not match.";
                UpdateAllFieldsAreValid();
            }
        }

        /// <summary>
        /// A new account needs a password; a stored account keeps its own when the box is empty.
        /// </summary>
        public void ValidatePassword(string password)
        {
            Password = password ?? string.Empty;
            // For example, an empty box is invalid for a new account and valid for a stored one.
            _passwordIsValid = Password.Length > 0 || _isExistingAccount;
            PasswordErrorString = _passwordIsValid ? string.Empty : "Please enter a password.";
            UpdateAllFieldsAreValid();
        }

        public void ValidatePassword(string password, string confirmedPassword)
        {
            ValidatePassword(password);
            ConfirmedPassword = confirmedPassword ?? string.Empty;
            // An empty password and an empty confirmation match, so a stored account may leave
            // both blank.
            if (_passwordIsValid && Password != ConfirmedPassword)
            {
                _passwordIsValid = false;
                PasswordErrorString = "The passwords do not match.";
                UpdateAllFieldsAreValid();
            }
        }

        /// <summary>
        /// An empty answer keeps the one already held, if there is one.
        /// </summary>
        public void ValidateSecretQuestionAnswer(string answer)
        {
            if (!string.IsNullOrEmpty(answer))
            {
                SecretQuestionAnswer = answer;
            }
            // A stored answer therefore stays valid when the box is left empty, while a new
            // account without one fails.
            _answerIsValid = !string.IsNullOrEmpty(SecretQuestionAnswer);
            SecretQuestionAnswerErrorString = _answerIsValid ? string.Empty : "Please enter an answer to the secret question.";
            UpdateAllFieldsAreValid();
        }

        private void UpdateAllFieldsAreValid()
        {
            // Every Validate method ends here, so the overall flag follows the last check of each
            // field.
            AllFiledsAreValid = _emailIsValid && _passwordIsValid && _answerIsValid;
        }

        #endregion

        #region Properties

        public bool AllFiledsAreValid
        {
            get { return _allFieldsAreValid; }
            set
            {
                if (value != _allFieldsAreValid)
                {
                    _allFieldsAreValid = value;
                    OnPropertyChanged("AllFiledsAreValid");
                }
            }
        }

        public string UserName
        {
            get { return _UserName; }
            set
            {
                if (value != _UserName)
                {
                    _UserName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }

        public string Password
        {
            get { return _Password; }
            set
            {
                if (value != _Password)
                {
                    _Password = value;
                    OnPropertyChanged("Password");
                    OnPropertyChanged("PasswordMasked");
                }
            }
        }

        public string ConfirmedPassword
        {
            get { return _ConfirmedPassword; }
            set
            {
                if (value != _ConfirmedPassword)
                {
                    _ConfirmedPassword = value;
                    OnPropertyChanged("ConfirmedPassword");
                }
            }
        }

        /// <summary>
        /// The stored password is never read back, so the mask does not tell its length.
        /// </summary>
        public string PasswordMasked
        {
            get { return MASK; }
        }

        public Dictionary<string, string> SecretQuestionList
        {
            get { return _SecretQuestionList; }
        }

        public string SecretQuestion
        {
            get { return _SecretQuestion; }
            set
            {
                if (value != _SecretQuestion)
                {
                    _SecretQuestion = value;
                    OnPropertyChanged("SecretQuestion");
                    OnPropertyChanged("FormattedSecretQuestion");
                }
            }
        }

        /// <summary>
        /// The question as shown to the user; a code the list does not know is shown as it is.
        /// </summary>
        public string FormattedSecretQuestion
        {
            get
            {
                string text;
                // The ?? keeps a null code away from TryGetValue, which throws on a null key.
                return _SecretQuestionList.TryGetValue(_SecretQuestion ?? string.Empty, out text) ? text : _SecretQuestion;
            }
        }

        public string SecretQuestionAnswer
        {
            get { return _SecretQuestionAnswer; }
            set
            {
                if (value != _SecretQuestionAnswer)
                {
                    _SecretQuestionAnswer = value;
                    OnPropertyChanged("SecretQuestionAnswer");
                    OnPropertyChanged("SecretQuestionAnswerMasked");
                }
            }
        }

        public string SecretQuestionAnswerMasked
        {
            // An empty answer shows nothing instead of the mask, so an unanswered question does
            // not look answered.
            get { return string.IsNullOrEmpty(_SecretQuestionAnswer) ? string.Empty : MASK; }
        }

        public string EmailErrorString
        {
            get { return _EmailErrorString; }
            set
            {
                if (value != _EmailErrorString)
                {
                    _EmailErrorString = value;
                    OnPropertyChanged("EmailErrorString");
                }
            }
        }

        public string PasswordErrorString
        {
            get { return _PasswordErrorString; }
            set
            {
                if (value != _PasswordErrorString)
                {
                    _PasswordErrorString = value;
                    OnPropertyChanged("PasswordErrorString");
                }
            }
        }

        public string SecretQuestionAnswerErrorString
        {
            get { return _SecretQuestionAnswerErrorString; }
            set
            {
                if (value != _SecretQuestionAnswerErrorString)
                {
                    _SecretQuestionAnswerErrorString = value;
                    OnPropertyChanged("SecretQuestionAnswerErrorString");
                }
            }
        }

        #endregion

        private void LoadSecretQuestions()
        {
            _SecretQuestionList = new Dictionary<string, string>();
            // The key is the code kept in the account; the value is the text shown.
            _SecretQuestionList.Add("FAVORITE_SPORTS_TEAM", "What is your favorite sports team?");
        }

        /// <summary>
        /// Writes the user name, and the password and secret answer when the user gave them, into
        /// the account record.
        /// </summary>
        internal void PopulateAccount(AccountTO result)
        {
            result.UserName = _UserName;
            // An empty password leaves result.Password untouched, which is null for a fresh
            // AccountTO, so the stored one is kept.
            if (!string.IsNullOrEmpty(_Password))
            {
                result.Password = _Password;
            }
            if (!string.IsNullOrEmpty(_SecretQuestionAnswer))
            {
                // The whole array is replaced by one challenge. With no answer, the record's
                // challenges stay as they were.
                result.SecurityChallenges = new SecurityChallengeTO[]
                {
                    new SecurityChallengeTO { SecurityQuestion = _SecretQuestion, Answer = _SecretQuestionAnswer }
                };
            }
        }
    }
}
