/*
 * Models a support request form with validation. The constructor registers one rule per property
 * with the inherited DataErrorSupport, and each rule returns an error message, or an empty string
 * when the value is valid. The chosen contact option decides which contact field is required:
 * option Id 0 requires an email address and Id 1 a phone number. Validating the option re-raises
 * change notifications for both contact fields so their rules are evaluated again.
 */
using System;
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public class Support : Model
    {
        public Support()
        {
            // Rules are keyed by the property name string, which must match the property exactly
            // for its error to be reported. Each call returns an object that accepts the next
            // rule, which allows the chained form.
            DataErrorSupport.AddValidationRule(
                "ContactOption", ValidatePreferredOption)
                .AddValidationRule(
                "EmailAddress", ValidateEmailAddress)
                .AddValidationRule(
                "PhoneNumber", ValidatePhoneNumber)
                .AddValidationRule(
                "QuestionOrProblem", ValidateQuestion)
                .AddValidationRule(
                "SupportSessionCode", ValidateSupportSessionCode);
        }        

        public PreferredContactOption ContactOption
        {
            get { return contactOptions; }
            set
            {
                contactOptions = value;
                RaisePropertyChanged("ContactOption");
            }
        }
        private PreferredContactOption contactOptions;

        public string EmailAddress
        {
            get { return emailAddress; }
            set
            {
                emailAddress = value;
                RaisePropertyChanged("EmailAddress");
            }
        }
        private string emailAddress;

        public string PhoneNumber
        {
            get { return phoneNumber; }
            set
            {
                phoneNumber = value;
                RaisePropertyChanged("PhoneNumber");
            }
        }
        private string phoneNumber;

        public string QuestionOrProblem
        {
            get { return questionOrProblem; }
            set
            {
                questionOrProblem = value;
                RaisePropertyChanged("QuestionOrProblem");
            }
        }
        private string questionOrProblem;

        public string SupportSessionCode
        {
            get { return supportSessionCode; }
            set
            {
                supportSessionCode = value;
                RaisePropertyChanged("SupportSessionCode");
            }
        }
        private string supportSessionCode;

        public string ValidatePreferredOption()
        {
            if (ContactOption == null)
                return "Select PreferredContact Option.";
            RaisePropertyChanged("EmailAddress");
            RaisePropertyChanged("PhoneNumber");
            return string.Empty;
        }

        public string ValidateEmailAddress()
        {
            // Example: with option Id 0, an empty address gives "Please fill Email Address."; with
            // option Id 1, an empty address is allowed. Any non-empty address must pass
            // IsValidEmailId.
            if (string.IsNullOrEmpty(EmailAddress) && ContactOption != null && ContactOption.Id == 0)
                return "Please fill Email Address.";
            if (string.IsNullOrEmpty(EmailAddress))
                return string.Empty;
            if (!EmailAddress.IsValidEmailId())
                return "Invalid EmailAddress.";
            return string.Empty;
        }

        public string ValidatePhoneNumber()
        {
            // A non-empty phone number always passes. Only presence is checked, and only when the
            // option Id is 1.
            if (string.IsNullOrEmpty(PhoneNumber) && ContactOption != null && ContactOption.Id == 1)
                return "Please fill Phone Number.";
            if (string.IsNullOrEmpty(PhoneNumber))
                return string.Empty;
            return string.Empty;
        }

        public string ValidateQuestion()
        {
            if (string.IsNullOrEmpty(QuestionOrProblem))
                return "Please fill problem statement.";
            // Length is counted in UTF-16 chars: 4000 passes and 4001 fails.
            if (QuestionOrProblem.Length > 4000)
                return "Only 4000 characters allowed.";
            return string.Empty;
        }

        public string ValidateSupportSessionCode()
        {
            // The alphanumeric check runs before the length check. A 30-character code containing
            // a hyphen reports the character error first, while 26 valid characters report the
            // length error.
            if (!SupportSessionCode.IsAlphanumeric())
                return "Only Alpha Numeric characters allowed.";
            if (SupportSessionCode.Length > 25)
                return "Only 25 characters allowed.";
            return string.Empty;
        }
    }
}
