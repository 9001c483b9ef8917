/*
 * Turns a settings option key into an action: page navigation, sharing, app review, opening a web
 * page or composing an email. Page options use the navigation service passed per call and return
 * quietly when it is null, while the other options use the share, review and app essentials
 * services given at construction. Keys that match no case do nothing.
 */
using velvivan.Constants;
using velvivan.Libraries.Services.Utils.Contracts;
using velvivan.Models.User;
using velvivan.Views.Me;
using Prism.Navigation;
using UraniumUI.Dialogs;
using velvivan.Libraries.i18n;
using velvivan.Views.Purchases;

// ReSharper disable StringLiteralTypo

namespace velvivan.Libraries.Services.OptionsSettingsNavigations;

public class OptionsSettingsNavigations 
    : IOptionsSettingsNavigations
{
    private readonly IAppEssentialService _appEssentialService;
    private readonly IReviewAppService _reviewAppService;
    private readonly IShareService _shareService;

    public OptionsSettingsNavigations(IAppEssentialService appEssentialService,
        IReviewAppService reviewAppService,
        IShareService shareService)
    {
        _appEssentialService = appEssentialService;
        _reviewAppService = reviewAppService;
        _shareService = shareService;
    }

    /// <summary>
    /// Keys are compared exactly, so a differing case such as myData matches nothing; subject and
    /// body are only used by Contact.
    /// </summary>
    public async Task SelectedOptionSetting(string optionsSetting, 
        UserModel user,
        INavigationService? navigationService = null, 
        string? subject = "",
        string? body = "")
    {
        switch (optionsSetting)
        {
            case "MyData":
                // Each navigation case checks this first and returns without navigating when no
                // service is given.
                if (navigationService == null) return;
                await navigationService.NavigateAsync(nameof(MyDataPage));
                break;
            case "MakePro":
                if (navigationService == null) return;
                await navigationService.NavigateAsync(nameof(SubscriptionPackPage));
                break;
            case "ChangeLanguage":
                if (navigationService == null) return;
                await navigationService.NavigateAsync(nameof(SelectLanguagePage));
                break;
            case "OnBoardingPage":
                if (navigationService == null) return;
                return;
            case "DeleteAccount":
                if (navigationService == null) return;
                await navigationService.NavigateAsync(nameof(UnsubscribeFormPage));
                break;

            case "ShareApp":
                // Shares a fixed link together with two translated texts, looked up under Share
                // and ShareApp.
                await _shareService.RequestUriAsync("https://links.example/tnrV", Translate.Text("Share"),
                    Translate.Text("ShareApp"));
                break;
            case "RateApp":
                // RateApp maps to ShowReviewDialog, while RateAppDialog maps to the service's
                // RateApp method.
                _reviewAppService.ShowReviewDialog();
                break;
            
            case "RateAppDialog":
                await _reviewAppService.RateApp();
                break;
            case "Acknowledgements":
                // Acknowledgements and Faq use shared URL constants rather than translations.
                await OpenBrowser(UrlConstants.AcknowledgementsUrl);
                break;
            case "Contact":
                await Contact(subject, body);
                break;
            case "Faq":
                await OpenBrowser(UrlConstants.FaqUrl); 
                break;

            case "WhatIsVelvivan":
                // Links read through Translate.Text here and for Instagram can differ per
                // language; the Facebook, TikTok and Twitter links are fixed.
                await OpenBrowser(Translate.Text("VelvivanUrl")); 
                break;
            case "PoliciesAndPrivacy":
                await OpenBrowser(Translate.Text("PoliciesAndPrivacyUrl"));
                break;
            case "TermsOfUse":
                await OpenBrowser(Translate.Text("TermsAndUseUrl"));
                break;
            case "Facebook":
                await OpenBrowser("https://www.facebook.com/exampleapp/");
                break;
            case "Instagram":
                await OpenBrowser(Translate.Text("InstagramUrl"));
                break;
            case "Tiktok":
                await OpenBrowser("https://www.tiktok.com/@exampleapp");
                break;
            case "Twitter":
                await OpenBrowser("https://twitter.com/exampleapp/");
                break;

            case "Logs":
                if (navigationService == null) return;
                return;
            case "Templates":
                if (navigationService == null) return;
                break;
        }
    }

    /// <summary>
    /// Thin wrapper that hands the URL to the app essentials service.
    /// </summary>
    private async Task OpenBrowser(string url)
    {
        await _appEssentialService.OpenBrowser(url);
    }

    /// <summary>
    /// Null and empty values both fall back to translated defaults, e.g. Contact(null, "Hi") sends
    /// the ContactEmail text as subject with body Hi; the recipient address is fixed.
    /// </summary>
    private async Task Contact(string? subject = "", string? body = "")
    {
        subject = string.IsNullOrEmpty(subject) ? Translate.Text("ContactEmail") : subject;
        body = string.IsNullOrEmpty(body) ? Translate.Text("EmailContactDescription") : body;
        await _appEssentialService.OpenEmail(subject, body, "info@company.example");
    }
}
