/*
 * Names each settings option with a string constant whose value matches its field name exactly, so
 * OptionSettingsTypes.Faq and nameof(OptionSettingsTypes.Faq) give the same text.
 */
namespace velvivan.Constants
{

    /// <summary>
    /// Holds only consts, which C# makes static, so every value is read through the type name and
    /// no instance is ever needed.
    /// </summary>
    public class OptionSettingsTypes
    {
        public const string ChangeLanguage = "ChangeLanguage";

        public const string Contact = "Contact";

        public const string Facebook = "Facebook";

        public const string Faq = "Faq";

        public const string Instagram = "Instagram";

        public const string Logs = "Logs";

        public const string Acknowledgements = "Acknowledgements";

        public const string RateApp = "RateApp";

        public const string RateAppDialog = "RateAppDialog";

        public const string ShareApp = "ShareApp";

        public const string Tiktok = "Tiktok";

        public const string Twitter = "Twitter";

        public const string WhatIsVelvivan = "WhatIsVelvivan";

        public const string DeleteAccount = "DeleteAccount";

        public const string PoliciesAndPrivacy = "PoliciesAndPrivacy";

        public const string TermsOfUse = "TermsOfUse";

        public const string MakePro = "MakePro";

        public const string Templates = "Templates";

        public const string OnBoardingPage = "OnBoardingPage";

        public const string MyData = "MyData";
    }
}
